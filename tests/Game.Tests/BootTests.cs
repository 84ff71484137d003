/*
 * Drives the game through boot-time paths with a GameRun and checks the resulting scene, player
 * data, server state and saved prefs. Several tests restart the app in place with Host.Quit then
 * Host.Boot, so whatever they assert afterwards must have been saved by the game. QuitInBattle
 * leaves the run at the continue question, and the two battle tests answer it with button0 or
 * button1. The reboot and cache-clear tests keep references to the old scene objects and wait
 * until Unity's overloaded equality reports them as null, which proves the old scene was destroyed
 * before the new title came up.
 */
using System.Linq;
using obvitro.network;
using UnityEngine;
using Xunit;

/// <summary>Boot (resuming a battle), notice and terms, cache clear, reboot.</summary>
public class BootTests
{
	static scn_Title Title() => Object.FindObjectOfType<scn_Title>();
	/// <summary>
	/// Requires both that a title exists and that it has finished initializing, so a title that is
	/// still starting up does not count.
	/// </summary>
	static bool AtTitle() => Title() != null && Title().isInitialized;

	/// <summary>A registered player enters an area (GameInfo's own battle save); the app is closed and started again.</summary>
	static void QuitInBattle(GameRun run)
	{
		run.Registered();
		// The map is set before area 1 is initialized and started, and this order puts GameInfo
		// into the battle that the next boot offers to resume.
		GameInfo.instance.MapChange(def.c_DefaultMapNo, MapTable.Create(def.c_DefaultMapNo));
		GameInfo.instance.AreaInit(1);
		GameInfo.instance.AreaStart_Main();
		Host.Quit();
		Host.Boot();
		run.Until(() => run.Shows("messageLabel: " + Localization.Get("scn_boot_continue_battle")), "the continue question");
		// Lets the dialog settle before the caller taps one of its buttons.
		run.Frames(60);
	}

	[Fact]
	public void Boot_InBattle_Yes_ResumesOnTheMap()
	{
		using var run = new GameRun();
		QuitInBattle(run);
		run.Tap("Dialog(Clone)/button0");
		run.Until(() => run.Shows("AreaMap(Clone)/nameLabel: area01"), "the area map");
		Assert.Equal(defSystem.Scene.MAP, GameSystem.currentSceneNo);
		Assert.True(GameInfo.instance.isInBattle());
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void Boot_InBattle_No_DropsIt_ThenTitle()
	{
		using var run = new GameRun();
		QuitInBattle(run);
		Assert.True(run.Shows("Dialog(Clone)/button1/Label: " + Localization.Get("btn_no")));	// the second button says what it does
		run.Tap("Dialog(Clone)/button1");
		run.Until(AtTitle, "title");
		Assert.False(GameInfo.instance.isInBattle());
	}

	[Fact]
	public void ServerStartedAgain_KnowsThePlayer_Room()
	{
		using var run = new GameRun();
		string state = System.IO.Path.Combine(run.dataDir, "server.json");
		// Each server built here reads the same state file and is announced to the game through
		// GAME_SERVER, so a second server starts from what the first one saved.
		GameServer Serve() { var s = new GameServer(null, state).Start(); System.Environment.SetEnvironmentVariable("GAME_SERVER", s.Origin); return s; }
		run.server.Dispose();
		// The first server is disposed when this statement ends, so the second one knows the
		// player only from server.json; Single() fails unless it holds exactly one user.
		using (Serve()) run.Registered();
		using var again = Serve();
		run.Tap("startButton");
		run.InRoom();
		Assert.Equal(PlayerInfo.instance.userID, again.Users().Single().id);
	}

	[Fact]
	public void Notice_StoresTermsDate_ThenTitle()
	{
		using var run = new GameRun();
		run.Until(() => PlayerInfo.instance != null, "player info");
		Assert.False(PlayerInfo.instance.isRiyoukiyakuConfirmed());
		run.Until(AtTitle, "title");
		long date = PlayerInfo.instance.getLong(PlayerInfo.eKey.RiyoukiyakuConfirmDate);
		// The terms date is stored as Unix seconds and must fall within the last minute.
		Assert.InRange(GameUtils.UnixTime(System.DateTime.Now) - date, 0, 60);
		Host.Quit();
		Host.Boot();
		run.Until(AtTitle, "title after a restart");
		// An identical value after the restart shows the date was loaded from storage rather than
		// stamped again.
		Assert.Equal(date, PlayerInfo.instance.getLong(PlayerInfo.eKey.RiyoukiyakuConfirmDate));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void Reboot_TearsDown_ThenTitle()
	{
		using var run = new GameRun();
		run.Until(AtTitle, "title");
		Object oldUi = PanelManager.instance, oldCommon = CommonUI.instance, oldTitle = Title();
		GameSystem.SceneMove(defSystem.Scene.REBOOT, () => { });
		run.Until(() => oldUi == null && oldCommon == null && oldTitle == null && AtTitle(), "title after reboot");
		Assert.NotNull(PanelManager.instance.alignmanMid);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void CacheClear_ThenTitle_ForcesTheNextDownload()
	{
		using var run = new GameRun();
		run.Registered();
		Object oldTitle = Title();
		GameSystem.SceneMove(defSystem.Scene.CACHECLEAR, () => { });
		run.Until(() => oldTitle == null && AtTitle(), "title after cache clear");
		Assert.Equal(1, PlayerPrefs.GetInt("AssetBundleForceDownload"));
		run.Tap("startButton");
		// Pressing start runs the forced download, which deletes the flag and writes
		// BundleVersionTime.
		run.Until(() => !PlayerPrefs.HasKey("AssetBundleForceDownload"), "the forced download");
		Assert.NotEmpty(PlayerPrefs.GetString("BundleVersionTime"));
		Assert.Empty(EngineLoop.Exceptions);
	}
}
