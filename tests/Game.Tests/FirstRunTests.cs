/*
 * Checks the first run against the in-process server: registration with its nickname length limit,
 * the starter cat and the downloaded bundles, a registration surviving a kill right after it, news
 * with the once-a-day login bonus, and a transfer-in to a new data directory. Title and InScene
 * are the waits most steps rest on: the title scene initialized, or a given scene current and
 * initialized. Where a test restarts, it calls Host.Boot again and checks what the next boot
 * finds.
 */
using System;
using System.Linq;
using obvitro.network;
using UnityEngine;
using Xunit;

/// <summary>Title and registration (new player, transfer-in), download, the room with news and the daily login bonus.</summary>
public class FirstRunTests
{
	/// <summary>
	/// The null-conditional keeps the wait false while no title object exists yet.
	/// </summary>
	static void Title(GameRun run) => run.Until(() => UnityEngine.Object.FindObjectOfType<scn_Title>()?.isInitialized == true, "title");

	/// <summary>
	/// Both must hold, so a wait on it passes only once the scene itself reports initialized.
	/// </summary>
	static bool InScene(defSystem.Scene p_Scene) => GameSystem.currentSceneNo == p_Scene && UnityEngine.Object.FindObjectOfType<SceneBase>()?.isInitialized == true;

	[Fact]
	public void NewPlayerRegistersPicksStarterCatAndDownloads()
	{
		using var run = new GameRun();
		Title(run);
		run.Tap("startButton");
		run.TapIn("newGameButton");
		// One character over the maximum: the register button is greyed, and the tap after it
		// sends nothing, so the server has no users.
		run.TypeIn("nicknameInput", new string('a', def.c_UserNameLengthMax + 1));
		Assert.Equal(Color.gray, Host.Find("registButton").GetComponent<UIButtonTween>().tweenTarget.GetComponent<UIWidget>().color);
		run.TapIn("registButton");
		run.Frames(60);
		Assert.Empty(run.server.Users());

		// Typed directly, the field being already on screen.
		Host.Type("nicknameInput", "tama");
		run.TapIn("registButton");
		run.Until(() => Host.Find("DialogUserRegistConfirm(Clone)/messageLabel")?.GetComponent<UILabel>().text.Contains("tama") == true, "the confirm names the player");
		run.TapIn("DialogUserRegistConfirm(Clone)/okButton");
		var user = Assert.Single(run.server.Users());
		Assert.Equal("tama", user.nickname);
		// The stored id, uuid and token must match what the server created.
		Assert.Equal(user.id, PlayerInfo.instance.getLong(PlayerInfo.eKey.UserID));
		Assert.Equal(user.uuid, PlayerInfo.instance.getStr(PlayerInfo.eKey.Uuid));
		Assert.NotEmpty(PlayerInfo.instance.getStr(PlayerInfo.eKey.Token));

		// The starter at index 2 opens its detail, whose level-1 stats are checked next.
		run.TapIn("Cat2/button");
		run.Until(() => Host.Find("costLabel/m_uiLabel")?.GetComponent<UILabel>().text.Trim() == "5", "the starter's detail");	// grow_cat_csv, level 1: life 60, attack 24, guard 13, cost 5
		Assert.Equal(new[] { "60", "24", "13" }, new[] { "lifeLabel", "attackLabel", "guardLabel" }.Select(n => Host.Find(n + "/m_uiLabel").GetComponent<UILabel>().text.Trim()));
		run.TapIn("DialogCatDetail(Clone)/okButton");
		run.Until(() => InScene(defSystem.Scene.ROOM), "room");
		// Party slot 0 holds the starter chosen by index 2 of the registration list.
		Assert.Equal(def.c_RegistSelectCat[2], GameInfo.instance.myInfo.Party_Get(0).charID);
		// The download stored its bundle versions in PlayerPrefs.
		Assert.Equal("20260101000000", PlayerPrefs.GetString("BundleVersionTime"));
		Assert.Equal("20260101000000", PlayerPrefs.GetString("BundleVersion_catf0003"));
		Assert.Equal("1", PlayerInfo.instance.getStr(PlayerInfo.eKey.VersionData));
	}

	[Fact]
	public void Registration_OutlivesAKillRightAfterIt()
	{
		using var run = new GameRun();
		Title(run);
		run.Tap("startButton");
		run.TapIn("newGameButton");
		run.TypeIn("nicknameInput", "tama");
		run.TapIn("registButton");
		run.TapIn("DialogUserRegistConfirm(Clone)/okButton");
		// Waits only for the registered flag, then boots again at once with no quit or pause
		// before it.
		run.Until(() => PlayerInfo.instance.isRegistered(), "registered");
		// the app killed: no quit, no pause
		Host.Boot();
		Title(run);
		// The fresh boot sees the registration only if it was already stored.
		Assert.True(PlayerInfo.instance.isRegistered());
		Assert.Equal(run.server.Users()[0].id, PlayerInfo.instance.getLong(PlayerInfo.eKey.UserID));
	}

	[Fact]
	public void RoomShowsNewsAndGivesTheLoginBonusOnceADay()
	{
		using var run = new GameRun();
		run.NewPlayer("tama", 0);
		run.ReadUntil(() => Host.Find("DialogNews(Clone)/closeButton") != null, "news");
		run.TapIn("prefDialogNewsItem(Clone)/button");
		run.TapIn("DialogLA(Clone)/button0");
		// Reading the first news item is sent to the server, which records item 1 as read.
		run.Until(() => run.server.Users()[0].newsRead.Contains(1), "news_user_read");

		var info = GameInfo.instance.myInfo;
		// Each currency the bonus may give, paired with the name its item label shows, so the test
		// holds whichever one the bonus gives.
		var counts = new (string name, Func<int> get)[] { ("コイン", () => info.nCoinFree), ("ダイヤ", () => info.nDiaFree), ("投票券", () => info.nVoteN) };
		int[] before = counts.Select(c => c.get()).ToArray();
		run.TapIn("DialogNews(Clone)/closeButton");
		run.Until(() => Host.Find("DialogLoginBonus(Clone)/okButton") != null, "login bonus");
		string name = Host.Find("DialogLoginBonus(Clone)/itemListItemRoot/prefItemListItem(Clone)/nameLabel").GetComponent<UILabel>().text;
		// The count label reads like x5, so the leading x is trimmed before parsing.
		int num = int.Parse(Host.Find("DialogLoginBonus(Clone)/itemListItemRoot/prefItemListItem(Clone)/numLabel").GetComponent<UILabel>().text.TrimStart('x'));
		// Finds which count the bonus item names; with no match FindIndex gives -1 and the indexer
		// after it throws.
		int k = Array.FindIndex(counts, c => c.name == name);
		Assert.Equal(before[k] + num, counts[k].get());
		Assert.NotNull(run.server.Users()[0].bonusDay);
		run.TapIn("DialogLoginBonus(Clone)/okButton");
		run.Until(() => Host.Find("DialogLoginBonus(Clone)") == null, "bonus closed");
		// After the bonus closes, the room's four buttons are present.
		Assert.All(new[] { "Bar", "Config", "News", "Hotdog" }, b => Assert.NotNull(Host.Find(b + "Button(Clone)")));

		// the same day again: the app closed and started anew, no bonus and nothing new
		Host.Quit();
		Host.Boot();
		Title(run);
		run.Tap("startButton");
		// The room and its event list together mean the room's request has been answered, so
		// nothing more is due before the checks.
		run.Until(() => InScene(defSystem.Scene.ROOM) && GameInfo.instance.currentEventList != null, "room's request answered");
		run.Frames(120);
		Assert.Null(Host.Find("DialogLoginBonus(Clone)"));
		Assert.Null(Host.Find("DialogNews(Clone)"));
		Assert.Empty(EngineLoop.Exceptions);
		// Unchanged: no second bonus the same day.
		Assert.Equal(before[k] + num, counts[k].get());
	}

	[Fact]
	public void TransferInTakesTheOtherPlayersData()
	{
		using var run = new GameRun();
		run.NewPlayer("mike", 1);
		// Waits in the download scene, where the transfer request is sent directly.
		run.Until(() => InScene(defSystem.Scene.DOWNLOAD), "download");
		string code = null;
		// Asks the server for a transfer code with the current game data; the callback sets code.
		TANetworkManager.instance.Get(TANetworkManager.instance.user_transferout(GameInfo.instance.Serialize()),
			r => code = r.Get<ResultUserTransferOut>().transfer_code, false);
		run.Until(() => code != null, "transfer code");

		// another device
		Host.Quit();
		// A new empty data directory for the next boot, so nothing stored locally carries over;
		// only the code does.
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", System.IO.Directory.CreateTempSubdirectory("catslot").FullName);
		Host.Boot();
		Title(run);
		run.Tap("startButton");
		run.TapIn("transferInButton");
		run.TypeIn("codeInput", code);
		run.TapIn("transferButton");
		run.TapIn("DialogUserRegistConfirm(Clone)/okButton");
		run.Until(() => InScene(defSystem.Scene.ROOM), "room");
		// The account, nickname and starter all come from the first player.
		Assert.Equal(run.server.Users()[0].id, PlayerInfo.instance.getLong(PlayerInfo.eKey.UserID));
		Assert.Equal("mike", PlayerInfo.instance.getStr(PlayerInfo.eKey.NickName));
		Assert.Equal(def.c_RegistSelectCat[1], GameInfo.instance.myInfo.Party_Get(0).charID);
	}
}
