using System;
using System.Linq;
using UnityEngine;
using Xunit;
using obvitro.network;

/// <summary>Jobs 6, 20, 22–25: the bar hub, achievements, welcome bonus, present box, news, bingo.</summary>
public class BarTests
{
	static Results Call(GameRun run, JSONObject p_Request)
	{
		Results res = null;
		TANetworkManager.instance.Get(p_Request, r => res = r, false);
		run.Until(() => res != null, "reply");
		return res;
	}

	// boot, register as the title does, the features the scripts unlock, then to BAR as the footer does (through DOWNLOAD)
	static GameRun AtBar(Action<GameRun> p_Before = null, params NMyInfo.eFeauture[] p_Features)
	{
		var run = new GameRun();
		run.Until(() => UnityEngine.Object.FindObjectOfType<scn_Title>()?.isInitialized == true, "title");
		var x = Call(run, TANetworkManager.instance.user_regist("tama", "")).Get<ResultUserRegist>();
		PlayerInfo.instance.UserRegist(x.nickname, x.user_id, x.uuid, x.token, x.regist_date);
		PlayerInfo.instance.RegisteredSet(true);
		HotdogUtils.instance.Login_Done();
		if (p_Features.Length == 0) p_Features = new[] { NMyInfo.eFeauture.Achievement, NMyInfo.eFeauture.Bingo, NMyInfo.eFeauture.Present, NMyInfo.eFeauture.WelcomeBonus };
		foreach (var f in p_Features) GameInfo.instance.myInfo.Feauture_Enable(f);
		p_Before?.Invoke(run);
		scn_Download.nextScene = defSystem.Scene.BAR;
		GameSystem.SceneMove(defSystem.Scene.DOWNLOAD, () => { });
		run.Until(() => UnityEngine.Object.FindObjectOfType<scn_Bar>()?.isInitialized == true, "bar");
		run.Frames(30);	// bar_someupdate_check
		return run;
	}

	static void Open(GameRun run, string p_Button, string p_Shows)
	{
		run.Tap(p_Button);
		Shown(run, p_Shows);
	}

	static void Shown(GameRun run, string p_Text)
	{
		run.Until(() => run.Shows(p_Text), p_Text);
		run.Frames(30);	// open animation
	}

	static void Present(GameRun run, string p_Title, string p_Type, int p_nNum) =>
		Assert.Equal(200, Call(run, TANetworkManager.instance.present_set(p_Title, "", p_Type, "", p_nNum)).resCode);

	static int Coins => CommonUI.instance.header.Coin_Get();

	[Fact]
	public void Bar_ShowsTheUnlockedFeatures_WithUpdateBadges()
	{
		using var run = AtBar(r => Present(r, "gift", "COIN", 500), NMyInfo.eFeauture.Present, NMyInfo.eFeauture.Achievement);
		Assert.NotNull(Host.Find("RoomButton(Clone)"));
		Assert.NotNull(Host.Find("AchieveButton(Clone)"));
		Assert.Null(Host.Find("BingoButton(Clone)"));
		Assert.Null(Host.Find("VoteButton(Clone)"));
		Assert.Null(Host.Find("WelcomeButton(Clone)"));
		Assert.True(run.Shows("PresentButton(Clone)/badge/numberLabel: !"));	// an unreceived present
		Assert.False(run.Shows("AchieveButton(Clone)/badge"));	// nothing cleared
		run.Tap("PresentButton(Clone)");
		Assert.False(run.Shows("PresentButton(Clone)/badge"));
	}

	[Fact]
	public void Achievement_ClearedByALevelUp_ClaimedOnce_GivesItsReward()
	{
		using var run = AtBar();
		HotdogUtils.instance.StartCoroutine(GameInfo.instance.LevelUpBonus_Check(2));	// as a battle's level-up to 2 does
		Shown(run, "dialog_achievement_arrival_message");
		run.Tap("DialogAchievementArrival(Clone)/okButton");
		int coins = Coins;
		Open(run, "AchieveButton(Clone)", "achievement_level_2");
		run.Tap("prefDialogAchievementItem(Clone)/button");	// the cleared one sorts first
		Shown(run, "dialog_achievement_got_success");
		Assert.Equal(coins + 100, Coins);
		var mine = Call(run, TANetworkManager.instance.achievement_user_get()).Get<ResultAchievementUserGet>().user_achievements;
		Assert.True(mine.Single().got_date > 0);
		Assert.False(UnityEngine.Object.FindObjectsOfType<DialogAchievementItem>().Single(i => i.titleLabel.text == "achievement_level_2").button.gameObject.activeSelf);	// not twice
	}

	[Fact]
	public void WelcomeBonus_TodaysRewardClaimableOnce()
	{
		using var run = AtBar();
		Assert.True(run.Shows("WelcomeButton(Clone)/badge/numberLabel: !"));
		int coins = Coins;
		Open(run, "WelcomeButton(Clone)", "dialog_welcome_bonus_message");
		Assert.Equal(30, UnityEngine.Object.FindObjectsOfType<DialogWelcomeBonusItem>().Length);
		run.Tap("WelcomeBonusDay(Clone)/okButtonRoot/okButton");	// day 1, today
		Shown(run, "dialog_welcome_bonus_confirm");
		Assert.Equal(coins + 100, Coins);
		run.Tap("DialogIconMessage(Clone)/okButton");
		run.Tap("DialogWelcomeBonus(Clone)/closeButton");
		run.Until(() => Host.Find("DialogWelcomeBonus(Clone)") == null, "closed");
		Open(run, "WelcomeButton(Clone)", "dialog_welcome_bonus_message");
		run.Tap("WelcomeBonusDay(Clone)/okButtonRoot/okButton");	// now tomorrow's: not yet
		run.Frames(30);
		Assert.Equal(coins + 100, Coins);
		Assert.False(run.Shows("dialog_welcome_bonus_confirm"));
	}

	[Fact]
	public void PresentBox_APresentFromTheServer_ReceivedOnce()
	{
		using var run = AtBar(r => Present(r, "gift", "COIN", 500));
		int coins = Coins;
		Open(run, "PresentButton(Clone)", "gift");
		run.Tap("contentGrid/Present" + Call(run, TANetworkManager.instance.present_get()).Get<ResultPresentGet>().presents.Single().uid);
		Shown(run, "dialog_present_got");
		Assert.Equal(coins + 500, Coins);
		Assert.Empty(Call(run, TANetworkManager.instance.present_get()).Get<ResultPresentGet>().presents);
		run.Tap("Dialog(Clone)/button0");
		run.Tap("DialogPresentBox(Clone)/closeButton");
		run.Until(() => Host.Find("DialogPresentBox(Clone)") == null, "closed");
		Open(run, "PresentButton(Clone)", "DialogPresentBox(Clone)/closeButton");
		Assert.False(run.Shows("gift"));
	}

	[Fact]
	public void News_TheRoomListsIt_AnItemRead_TellsTheServer()
	{
		using var run = AtBar(r => { TutoHelper.instance.Completed(TutoHelper.eTuto.t001); TutoHelper.instance.Completed(TutoHelper.eTuto.t012); },
			NMyInfo.eFeauture.News);
		run.Tap("RoomButton(Clone)");
		Shown(run, "news_title_1");	// something new: shown by itself
		run.Frames(30);
		run.Tap("DialogNews(Clone)/contentGrid/prefDialogNewsItem(Clone)/button");
		Shown(run, "news_message_1");
		run.Tap("DialogLA(Clone)/button0");
		run.Until(() => run.server.Users().Single().newsRead.SequenceEqual(new long[] { 1 }), "news_user_read");
	}

	// a new day (the debug menu's bingo day reset) and the player's tile; the bonus rows shown
	static string[] BingoDay(GameRun run)
	{
		GameInfo.instance.Bingo_ResetDay();
		Open(run, "BingoButton(Clone)", "DialogBingo(Clone)/bingoButton");
		run.Tap("bingoButton");
		Shown(run, "DialogBingoBonus(Clone)/okButton");
		string[] rows = Host.Show().Split('\n').Where(l => l.Contains("/bonusLabel: ")).Select(l => l.Substring(l.IndexOf(": ") + 2)).ToArray();
		run.Tap("DialogBingoBonus(Clone)/okButton");
		run.Until(() => Host.Find("DialogBingo(Clone)") == null, "card closed");
		return rows;
	}

	[Fact]
	public void Bingo_OneTileADay_EachLinePaidOnce_AndTheFullCard()
	{
		using var run = AtBar();
		Assert.True(run.Shows("BingoButton(Clone)/badge/numberLabel: !"));
		Assert.Equal(new[] { "dialog_bingo_bonus_label_dairy" }, BingoDay(run).Take(1));
		Open(run, "BingoButton(Clone)", "dialog_bingo_error_day");	// the same day again
		Assert.Equal(24, UnityEngine.Object.FindObjectsOfType<DialogBingoItem>().Length);
		run.Tap("Dialog(Clone)/button0");
		run.Until(() => Host.Find("DialogBingo(Clone)") == null, "card closed");

		int lines = 0, tickets = GameInfo.instance.myInfo.GachaS_Get();
		string[] rows = null;
		for (int day = 2; day <= 25; day++)
		{
			rows = BingoDay(run);
			lines += rows.Count(r => r == "dialog_bingo_bonus_label_bingo");
		}
		Assert.Equal(12, lines);	// 5 rows, 5 columns, 2 diagonals
		Assert.Contains("dialog_bingo_bonus_label_complete", rows);
		Assert.Equal(tickets + 1, GameInfo.instance.myInfo.GachaS_Get());
	}
}
