using System;
using System.Linq;
using UnityEngine;
using Xunit;
using obvitro.network;

/// <summary>The bar hub, achievements, welcome bonus, present box, news, bingo.</summary>
public class BarTests
{
	static Results Call(GameRun run, JSONObject p_Request)
	{
		Results res = null;
		TANetworkManager.instance.Get(p_Request, r => res = r, false);
		run.Until(() => res != null, "reply");
		return res;
	}

	// a new player registers at the title (the server's clock p_nDaysAgo back), the tutorial finished, and reads the room's tutorial up to the news it shows
	static GameRun InRoom(int p_nDaysAgo = 0)
	{
		var run = new GameRun();
		Func<long> now = run.server.Now;
		run.server.Now = () => now() - p_nDaysAgo * 86400L;
		run.NewPlayer("tama", 0);
		run.server.Now = now;
		run.TutorialDone();
		run.ReadUntil(() => Host.Find("DialogNews(Clone)/closeButton") != null, "room news");
		return run;
	}

	// then the login bonus, and the room's bar button
	static GameRun AtBar(int p_nDaysAgo = 0)
	{
		var run = InRoom(p_nDaysAgo);
		run.TapIn("DialogNews(Clone)/closeButton");
		run.TapIn("DialogLoginBonus(Clone)/okButton");
		run.TapIn("BarButton(Clone)");
		run.ReadUntil(() => UnityEngine.Object.FindObjectOfType<scn_Bar>()?.isInitialized == true, "bar");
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

	static int Coins => CommonUI.instance.header.Coin_Get();

	[Fact]
	public void Bar_ShowsTheUnlockedFeatures_WithUpdateBadges()
	{
		using var run = AtBar();
		foreach (string b in new[] { "Room", "Achieve", "Bingo", "Present", "Welcome" }) Assert.NotNull(Host.Find(b + "Button(Clone)"));
		Assert.Null(Host.Find("VoteButton(Clone)"));	// the election isn't unlocked yet
		Assert.True(run.Shows("PresentButton(Clone)/badge/numberLabel: !"));	// the master's presents, unreceived
		Assert.False(run.Shows("AchieveButton(Clone)/badge"));	// nothing cleared
		run.Tap("PresentButton(Clone)");
		Assert.False(run.Shows("PresentButton(Clone)/badge"));
	}

	[Fact]
	public void Bar_WelcomeBonusEnds30DaysAfterRegistration()
	{
		using var run = AtBar(30);
		Assert.NotNull(Host.Find("PresentButton(Clone)"));
		Assert.Null(Host.Find("WelcomeButton(Clone)"));
	}

	[Fact]
	public void Achievement_ClearedByALevelUp_ClaimedOnce_GivesItsReward()
	{
		using var run = AtBar();
		HotdogUtils.instance.StartCoroutine(GameInfo.instance.LevelUpBonus_Check(2));	// as a battle's level-up to 2 does
		Shown(run, string.Format(Localization.Get("dialog_achievement_arrival_message"), "レベル２達成"));
		run.Tap("DialogAchievementArrival(Clone)/okButton");
		int coins = Coins;
		Open(run, "AchieveButton(Clone)", "achievement_level_2");
		run.Tap("prefDialogAchievementItem(Clone)/button");	// the cleared one sorts first
		Shown(run, Localization.Get("dialog_achievement_got_success"));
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
		Open(run, "WelcomeButton(Clone)", Localization.Get("dialog_welcome_bonus_message"));
		Assert.Equal(30, UnityEngine.Object.FindObjectsOfType<DialogWelcomeBonusItem>().Length);
		run.Tap("WelcomeBonusDay(Clone)/okButtonRoot/okButton");	// day 1, today
		Shown(run, string.Format(Localization.Get("dialog_welcome_bonus_confirm"), 100, "コイン"));
		Assert.Equal(coins + 100, Coins);
		run.Tap("DialogIconMessage(Clone)/okButton");
		run.Tap("DialogWelcomeBonus(Clone)/closeButton");
		run.Until(() => Host.Find("DialogWelcomeBonus(Clone)") == null, "closed");
		Open(run, "WelcomeButton(Clone)", Localization.Get("dialog_welcome_bonus_message"));
		run.Tap("WelcomeBonusDay(Clone)/okButtonRoot/okButton");	// now tomorrow's: not yet
		run.Frames(30);
		Assert.Equal(coins + 100, Coins);
		Assert.False(run.Shows(string.Format(Localization.Get("dialog_welcome_bonus_confirm"), 100, "コイン")));
	}

	[Fact]
	public void PresentBox_TheMastersTwo_OneReceivedOnce_TheOtherLeft_WithItsBadge()
	{
		using var run = AtBar();
		int coins = Coins;
		Open(run, "PresentButton(Clone)", "Present2/Label: present_2");
		run.Tap("contentGrid/Present1");	// present_1: 500 coins
		Shown(run, string.Format(Localization.Get("dialog_present_got"), "present_1"));
		Assert.Equal(coins + 500, Coins);
		Assert.Equal(2, Call(run, TANetworkManager.instance.present_get()).Get<ResultPresentGet>().presents.Single().uid);
		run.Tap("Dialog(Clone)/button0");
		run.Tap("DialogPresentBox(Clone)/closeButton");
		run.TapIn("RoomButton(Clone)");
		run.TapIn("BarButton(Clone)");
		run.Until(() => run.Shows("PresentButton(Clone)/badge/numberLabel: !"), "the badge for the one left");
		Open(run, "PresentButton(Clone)", "present_2");
		Assert.False(run.Shows("present_1"));
	}

	[Fact]
	public void News_TheRoomListsIt_AnItemRead_TellsTheServer_TheNewsButtonListsItAgain()
	{
		using var run = InRoom();	// something new: shown by itself
		Shown(run, "prefDialogNewsItem(Clone)/messageLabel: お知らせ");
		run.Tap("DialogNews(Clone)/contentGrid/prefDialogNewsItem(Clone)/button");
		Shown(run, "ご利用ありがとうございます");
		run.Tap("DialogLA(Clone)/button0");
		run.Until(() => run.server.Users().Single().newsRead.SequenceEqual(new long[] { 1 }), "news_user_read");
		run.TapIn("DialogNews(Clone)/closeButton");
		run.TapIn("DialogLoginBonus(Clone)/okButton");
		run.TapIn("NewsButton(Clone)");	// nothing new now, but the player asks
		Shown(run, "prefDialogNewsItem(Clone)/messageLabel: お知らせ");
	}

	// the player's tile of the day on the card that button opens; the bonus rows shown
	static string[] Tile(GameRun run, string p_Button, string p_Card)
	{
		Open(run, p_Button, p_Card + "/bingoButton");
		run.Tap("bingoButton");
		Shown(run, "DialogBingoBonus(Clone)/okButton");
		string[] rows = Host.Show().Split('\n').Where(l => l.Contains("/bonusLabel: ")).Select(l => l.Substring(l.IndexOf(": ") + 2)).ToArray();
		run.Tap("DialogBingoBonus(Clone)/okButton");
		run.Until(() => Host.Find(p_Card) == null, "card closed");
		return rows;
	}

	static string[] BingoDay(GameRun run)
	{
		GameInfo.instance.Bingo_ResetDay();	// a new day, as the debug menu's bingo day reset
		return Tile(run, "BingoButton(Clone)", "DialogBingo(Clone)");
	}

	static void SameDayAgain(GameRun run, string p_Button, string p_Message)
	{
		Open(run, p_Button, p_Message);
		Assert.Equal(24, UnityEngine.Object.FindObjectsOfType<DialogBingoItem>().Length);
		run.Tap("Dialog(Clone)/button0");
		run.Until(() => Host.Find("DialogBingo(Clone)") == null && Host.Find("DialogBingoEvent(Clone)") == null, "card closed");
	}

	[Fact]
	public void Bingo_OneTileADay_EachLinePaidOnce_TheFullCard_AndTheEventCard()
	{
		using var run = AtBar();
		Assert.True(run.Shows("BingoButton(Clone)/badge/numberLabel: !"));
		Assert.Equal(new[] { Localization.Get("dialog_bingo_bonus_label_dairy") }, BingoDay(run));
		SameDayAgain(run, "BingoButton(Clone)", Localization.Get("dialog_bingo_error_day"));

		int lines = 0, tickets = GameInfo.instance.myInfo.GachaS_Get();
		string[] rows = null;
		for (int day = 2; day <= 25; day++)
		{
			rows = BingoDay(run);
			lines += rows.Count(r => r == Localization.Get("dialog_bingo_bonus_label_bingo"));
		}
		Assert.Equal(12, lines);	// 5 rows, 5 columns, 2 diagonals
		Assert.Contains(Localization.Get("dialog_bingo_bonus_label_complete"), rows);
		Assert.Equal(tickets + 1, GameInfo.instance.myInfo.GachaS_Get());

		// the server's ichi_naru event has its own card, from the bar's event banner (the first of ichi_naru and hell has it)
		Assert.Equal(new[] { Localization.Get("dialog_bingo_bonus_label_dairy") }, Tile(run, "ToEventBanner(Clone)", "DialogBingo(Clone)"));
		SameDayAgain(run, "ToEventBanner(Clone)", string.Format(Localization.Get("dialog_free_gacha_next_item_message"), GameInfo.instance.EventInfoGet(5).GetNextBingo()));

		// back in the room, its login batch sends the player's dogaga keys as such, not the S tickets
		run.Tap("RoomButton(Clone)");
		ResultUserInfo info = null;
		run.Until(() => (info = Call(run, TANetworkManager.instance.user_info()).Get<ResultUserInfo>()).gacha_s_num == tickets + 1, "the room's user_modify");
		Assert.Equal(GameInfo.instance.myInfo.DogagaN_Get(), info.dogaga_n_num);
	}
}
