using System;
using System.IO;
using System.Linq;
using obvitro.network;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the game as the README starts it: the server stand-in in-process on a free loopback
/// port, a fresh GAME_DATA_DIR, and the host's own boot.
/// </summary>
public sealed class GameRun : IDisposable
{
	public readonly GameServer server;
	public readonly string dataDir;

	static GameRun s_Open;

	public GameRun(defSystem.Scene p_InitScene = defSystem.Scene.NOTICE, string p_DataDir = null)
	{
		s_Open?.Dispose();	// a helper that failed before handing its run to a using leaves no server behind
		s_Open = this;
		server = new GameServer().Start();
		dataDir = p_DataDir ?? Directory.CreateTempSubdirectory("catslot").FullName;
		Environment.SetEnvironmentVariable("GAME_SERVER", server.Origin);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
		Prime31.GoogleIAB.TestNewStore();	// a paid test that failed leaves no purchase for the next run
		Host.Boot(p_InitScene);
	}

	/// <summary>Runs frames until the condition holds; fails after p_nMaxFrames.</summary>
	public void Until(Func<bool> p_Cond, string p_What, int p_nMaxFrames = 6000)
	{
		for (int i = 0; i < p_nMaxFrames; i++)
		{
			if (p_Cond()) return;
			EngineLoop.Frame();
		}
		Assert.Fail("not reached: " + p_What + "\n" + Host.Show() + string.Join("\n", EngineLoop.Exceptions.Select(e => e.ToString())));
	}

	public void Frames(int n) => EngineLoop.Frames(n);

	/// <summary>Waits for an active object of that name or path, then taps it as a player would.</summary>
	public void Tap(string p_NameOrPath)
	{
		Until(() => p_NameOrPath == "screen" || Host.Find(p_NameOrPath) != null || GUI.LastButtons.Contains(p_NameOrPath), "tap " + p_NameOrPath);
		Assert.True(Host.Tap(p_NameOrPath));
		EngineLoop.Frame();
	}

	public bool Shows(string p_Text) => Host.Show().Contains(p_Text);

	/// <summary>Waits for the object, lets a dialog slide in, then taps it.</summary>
	public void TapIn(string p_Path)
	{
		Until(() => Host.Find(p_Path) != null, p_Path);
		Frames(30);
		Tap(p_Path);
	}

	/// <summary>After NewPlayer: the tutorial finished (TutorialDone) unless a skip or jump has passed its first area, the room's tutorial read on, its news and login bonus closed.</summary>
	public void InRoom()
	{
		if (!TutoHelper.instance.isCompleted(TutoHelper.eTuto.t002)) TutorialDone();
		ReadUntil(() => Host.Find("DialogNews(Clone)/closeButton") != null, "room's news");
		TapIn("DialogNews(Clone)/closeButton");
		TapIn("DialogLoginBonus(Clone)/okButton");
	}

	/// <summary>The tutorial finished as t001's skip all leaves it (ScenarioTo(6): t099 done, areas 18-22 cleared), the level kept.</summary>
	public void TutorialDone() => GameInfo.instance.ScenarioTo(6, 1, true, stat => { });

	/// <summary>At the title, the player registered by the game's own request and stored as the registration dialogs store it, without the dialogs themselves.</summary>
	public void Registered()
	{
		Until(() => UnityEngine.Object.FindObjectOfType<scn_Title>()?.isInitialized == true, "title");
		bool done = false;
		TANetworkManager.instance.Get(TANetworkManager.instance.user_regist("tama", ""), r =>
		{
			var x = r.Get<ResultUserRegist>();
			PlayerInfo.instance.UserRegist(x.nickname, x.user_id, x.uuid, x.token, x.regist_date);
			PlayerInfo.instance.RegisteredSet(true);
			HotdogUtils.instance.Login_Done();
			PlayerInfo.Save(true);
			GameInfo.instance.playMyInfo = x.myInfo;
			GameInfo.instance.playMyInfo.InitAfterRegist();
			GameInfo.instance.Party_Apply();
			GameInfo.Save(true);
			done = true;
		}, false);
		Until(() => done, "registered");
	}

	/// <summary>Waits for the input field, lets its dialog slide in, then types into it.</summary>
	public void TypeIn(string p_Path, string p_Text)
	{
		Until(() => Host.Find(p_Path) != null, p_Path);
		Frames(30);
		Assert.True(Host.Type(p_Path, p_Text));
	}

	/// <summary>Script texts are read on with a touch until the condition holds.</summary>
	public void ReadUntil(Func<bool> p_Cond, string p_What)
	{
		for (int i = 0; i < 100 && !p_Cond(); i++)
		{
			if (Host.Find("A_fuki(Clone)") != null) Host.Tap("screen");
			Frames(30);
		}
		Until(p_Cond, p_What, 1);
	}

	/// <summary>Touches the screen through a battle's opening until its reels show.</summary>
	public void ToReels() => Until(() => { Host.Tap("screen"); Frames(20); return Host.Find("Reel_00") != null; }, "reels", 300);

	/// <summary>A new player at the title: nickname, starter cat Cat{p_nCat}; the game goes on to the download and the room.</summary>
	public void NewPlayer(string p_Name, int p_nCat)
	{
		Until(() => UnityEngine.Object.FindObjectOfType<scn_Title>()?.isInitialized == true, "title");
		Tap("startButton");
		TapIn("newGameButton");
		TypeIn("nicknameInput", p_Name);
		TapIn("registButton");
		TapIn("DialogUserRegistConfirm(Clone)/okButton");
		TapIn("Cat" + p_nCat + "/button");
		TapIn("DialogCatDetail(Clone)/okButton");
	}

	public void Dispose()
	{
		if (s_Open == this) s_Open = null;
		server.Dispose();
		EngineLoop.Reset();
	}
}
