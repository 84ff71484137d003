/*
 * Walks tutorial scripts, tutorial skips and event areas through the UI, identifying each scripted
 * scene by the bubble text that Talk reads. ToMap goes from the room through the bar to the world
 * map. EventAreaBattle waits for an event area, enters its first point and stops at the event's
 * scenario text. WinByDebug forces a win through scn_Battle.AllDead_Enemy once the reels are up.
 * Each test starts a new player in its own GameRun, and some tests set the server's clock or
 * redirect Console.Out.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ScriptEventTests
{
	// 吹き出しの文章 (1文字1ラベル)
	static string Talk() => string.Concat(Object.FindObjectsOfType<UILabel>()
		.Where(l => l.text.Length == 1 && l.transform.parent?.parent?.name == "A_fuki(Clone)").Select(l => l.text));

	// イベントエリアの最初のポイントから戦闘へ: そのイベントのシナリオまで
	static void EventAreaBattle(GameRun run, string p_Scenario)
	{
		// The area's name label shows the event name, so any event area satisfies this check.
		run.Until(() => run.Shows("AreaMap(Clone)/nameLabel: イベント"), "the event area");
		run.Tap("Point0");
		run.TapIn("battleButton");
		run.Until(() => Talk() == p_Scenario, "the event scenario");
	}

	// ルームからバー、フッターでマップへ (吹き出しは読み進める)
	static void ToMap(GameRun run)
	{
		run.InRoom();
		run.TapIn("BarButton(Clone)");
		// Waits until the bar is initialized before tapping the map button.
		run.ReadUntil(() => Object.FindObjectOfType<scn_Bar>()?.isInitialized == true, "bar");
		run.TapIn("mapButton");
		run.ReadUntil(() => Object.FindObjectOfType<WorldMap>() != null && Talk() == "", "map");
	}

	// 戦闘のデバッグウィンドウの Win と同じ呼び出しで勝つ
	static void WinByDebug(GameRun run)
	{
		run.ToReels();
		var battle = Object.FindObjectOfType<scn_Battle>();
		// The coroutine is started on the battle itself, so the win continues under the battle's
		// control.
		battle.StartCoroutine(battle.AllDead_Enemy());
	}

	[Fact]
	public void FirstTutorialWaitsForTouch_UnlocksTheRoom_T012WaitsForTheFirstArea()
	{
		using var run = new GameRun();
		run.NewPlayer("tama", 0);
		run.Until(() => Talk() == "tuto_t001", "t001 text");
		// Waiting 120 frames without a tap shows that t001 stays up until touched, with the bar
		// still locked.
		run.Frames(120);
		Assert.Equal("tuto_t001", Talk());
		Assert.False(GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.Bar));
		run.Tap("screen");
		// t012 は最初のエリアの戦闘 (t008 で t002 が済む) の後
		run.Until(() => Host.Find("NewsButton(Clone)") != null && Talk() == "", "room buttons");
		// 300 quiet frames show that t012 does not start by itself.
		run.Frames(300);
		Assert.Equal("", Talk());
		Assert.True(TutoHelper.instance.isCompleted(TutoHelper.eTuto.t001));
		Assert.False(TutoHelper.instance.isCompleted(TutoHelper.eTuto.t002));
		Assert.True(GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.Bar));
	}

	[Fact]
	public void SkipAllFromTheFirstTutorial_CompletesTheTutorials()
	{
		using var run = new GameRun();
		run.NewPlayer("tama", 0);
		run.Until(() => Talk() == "tuto_t001", "t001 text");
		run.Tap("skipButton");
		run.TapIn("skipAllCheckBox");
		// The skip-all box is checked before confirming, so every listed tutorial is skipped.
		run.Tap("yesButton");
		// 全スキップはシナリオ6まで進める (t099 まで完了)。t012 はその一覧に無いので続けて流れる
		run.Until(() => Talk() == "tuto_t012", "t012 text");
		Assert.True(TutoHelper.instance.isCompleted(TutoHelper.eTuto.t001));
		Assert.True(TutoHelper.instance.isCompleted(TutoHelper.eTuto.t099));
		Assert.True(GameInfo.instance.tutoAllSkipFlag);
		Assert.True(GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.Gacha));
	}

	[Fact]
	public void SkipFromTheFirstTutorial_OpensTheSecondArea_ItsLessons_TheThirdsClearGivesKururu_TheFourthsPartyLessons()
	{
		using var run = new GameRun();
		run.NewPlayer("tama", 2);	// ミケ
		run.Until(() => Talk() == "tuto_t001", "t001 text");
		run.Tap("skipButton");
		run.TapIn("yesButton");
		// シナリオ2まで: 最初のエリア (t002) は済み、次のエリア 19 が開く
		run.Until(() => Talk() == "tuto_t012", "t012 text");
		Assert.True(TutoHelper.instance.isCompleted(TutoHelper.eTuto.t002));
		// Area 19 is newly open but not yet entered.
		Assert.Equal(MapTable.eAREASTAT.NEW_OPEN, GameInfo.instance.myInfo.AreaOpenInfo_Get(def.c_DefaultMapNo, 19));
		ToMap(run);
		// エリア 19 と 20 の各ポイントに勝ち進む: 19 の最初のポイントの準備で t007、その戦闘で t019。20 のクリアで2匹目のクルル
		bool kururu = false;
		// Each area has two points, 0 and 1. area + p == 19 only for area 19 point 0, because area
		// 20 point 0 gives 20.
		foreach (int area in new[] { 19, 20 })
		{
			run.Tap($"Area{area}/button");
			run.Until(() => Host.Find("DialogMapArea(Clone)/okButton") != null, "the area's fee");
			// 60 frames let the fee dialog finish opening before its OK is tapped.
			run.Frames(60);
			run.Tap("DialogMapArea(Clone)/okButton");
			for (int p = 0; p < 2; p++)
			{
				run.Tap("Point" + p);
				if (area + p == 19) { run.Until(() => Talk() == "tuto_t007", "t007 at the setup"); run.Tap("screen"); }
				run.TapIn("battleButton");
				if (area + p == 19) { run.ReadUntil(() => Talk() == "tuto_t019", "t019 in the battle"); run.Tap("screen"); }
				WinByDebug(run);
			}
			// After the second win, taps every OK that might be up, plus the screen, until the map
			// shows with no bubble. The Kururu message is latched because it closes in the same
			// pass.
			run.Until(() => {
				kururu |= run.Shows("DialogIconMessage(Clone)/label0: クルルを手に入れた！");
				foreach (string d in new[] { "DialogIconMessage(Clone)", "clearButtonRoot", "DialogLevelUp(Clone)", "DialogAchievementArrival(Clone)" }) Host.Tap(d + "/okButton");
				Host.Tap("screen");
				run.Frames(30);
				return Object.FindObjectOfType<WorldMap>() != null && Talk() == "";
			}, "the map after the clear", 100);
		}
		Assert.True(kururu);
		// エリア 21: 準備で t004 (ミケ)、パーティ画面で t006 (2匹目)
		run.Tap("Area21/button");
		run.Tap("Point0");
		run.Until(() => Talk() == "tuto_t004", "t004 at the setup");
		run.Tap("screen");
		run.TapIn("changeButton");
		run.Until(() => Talk() == "tuto_t006", "t006 in the party screen");
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void HellEventFromServer_BannersStaminaBoughtAndUsed_EventAreaBattle()
	{
		using var run = new GameRun();
		// Moves the server clock 4 days ahead.
		run.server.Now = () => System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 4 * 86400;	// レイドの終了後 (開催中ならスタミナはレイドのもの)
		run.NewPlayer("tama", 0);
		run.TutorialDone();
		run.Until(() => Talk() == "tuto_t012", "t012 text");
		run.Tap("screen");
		run.Tap("DialogNews(Clone)/closeButton");
		run.Tap("BarButton(Clone)");
		run.Until(() => run.Shows("ToEventBanner(Clone): あと7日"), "the bar's event banner");
		run.Tap("mapButton");
		run.TapIn("DialogAchievementArrival(Clone)/okButton");	// チュートリアル完了
		// スタミナは最大 (reward_item_num_3) まで回復済み。ダイヤ1つで最大分を足す
		GameInfo.EventInfo info = GameInfo.instance.EventInfoGet(6);
		Assert.Equal(5, info.nStamina);
		run.Tap("plusButton");
		run.TapIn("Dialog(Clone)/button0");
		// Buying raises stamina from 5 to 10.
		run.Until(() => info.nStamina == 10, "stamina bought");
		Assert.Equal(9, GameInfo.instance.myInfo.Dia_Get());
		run.Until(() => run.Shows("messageLabel: " + string.Format(Localization.Get("event_stamina_heal_msg"), Localization.Get("event_stamina_6"), 5)), "stamina bought, said");
		run.TapIn("Dialog(Clone)/button0");
		run.Frames(30);
		run.Tap("ToEventBanner(Clone)#4");	// コイン、ソウル、ボンボンの後
		run.TapIn("veryeasyButton");
		EventAreaBattle(run, "scn_event_06");
		// Entering the event area uses one stamina, 10 to 9.
		Assert.Equal(9, info.nStamina);
		run.Tap("screen");
		run.Until(() => GameSystem.currentSceneNo == defSystem.Scene.BATTLE, "the event battle");
		Assert.Equal("ebset04", GameInfo.instance.currentBattleSetName);
	}

	[Fact]
	public void CoinEventFromServer_FirstTapShowsItsHelp_TheSecondItsArea_AClearOpensVariant02()
	{
		using var run = new GameRun();
		run.NewPlayer("tama", 0);
		ToMap(run);
		// 先頭のバナーはコインイベント (種別の順)。初回はヘルプだけ
		run.Tap("ToEventBanner(Clone)");
		run.Until(() => run.Shows("DialogBookReader(Clone)/titleLabel: event_coin"), "the coin event's help");
		// The first tap on the banner opens only the help, not the area map.
		Assert.Null(Host.Find("AreaMap(Clone)"));
		run.TapIn("DialogBookReader(Clone)/closeButton");
		run.Until(() => Host.Find("DialogBookReader(Clone)") == null, "help closed");
		run.Tap("ToEventBanner(Clone)");
		EventAreaBattle(run, "scn_event_01");
		Assert.Equal(NEvent.eType.coin, GameInfo.instance.currentEventType);
		// 一度クリアすると到着数が進み、マップは次の変種 (_02) のエリアを開き直す
		WinByDebug(run);
		run.Tap("Point1");
		run.TapIn("battleButton");
		WinByDebug(run);
		run.TapIn("DialogIconMessage(Clone)/okButton");
		run.TapIn("clearButtonRoot/okButton");
		run.TapIn("DialogLevelUp(Clone)/okButton");
		run.TapIn("DialogAchievementArrival(Clone)/okButton");
		// After two wins, coin event 1's arrival count is 1.
		Assert.Equal(1, GameInfo.instance.EventInfoGet(1).nEventNowArrival);
		System.IO.TextWriter console = System.Console.Out;
		var log = new System.IO.StringWriter();
		System.Console.SetOut(log);	// 変種のファイルが無ければ MapData Error がログに出る
		// Map data is reloaded for the variant while Console.Out is captured, so any MapData Error
		// lands in the log.
		try { run.Until(() => GameSystem.currentSceneNo == defSystem.Scene.MAP && Host.Find("AreaMap(Clone)/pointRoot/Point0") != null, "the event area again"); }
		finally { System.Console.SetOut(console); }
		Assert.DoesNotContain("MapData Error", log.ToString());
	}

	[Fact]
	public void IchiNaruEvent_WinsAtBothPoints_ReachTheResult()
	{
		using var run = new GameRun();
		run.NewPlayer("tama", 0);
		ToMap(run);
		run.Tap("ToEventBanner(Clone)#3");	// コイン、ソウルの後
		run.TapIn("prefDialogEventIANItem(Clone)/button");
		EventAreaBattle(run, "scn_event_05");
		WinByDebug(run);
		// Point1 appears only after point 0's win.
		run.Until(() => GameSystem.currentSceneNo == defSystem.Scene.MAP && Host.Find("AreaMap(Clone)/pointRoot/Point1") != null, "the event area after p00");
		// p01 のスロット1はドロップ列 (36 + n) の n
		run.Tap("Point1");
		run.TapIn("battleButton");
		WinByDebug(run);
		run.Until(() => Object.FindObjectOfType<DialogBattleResult>() != null, "p01's result");
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void HellEvent_WinsAtBothPoints_ThePointsReachItsTotal()
	{
		using var run = new GameRun();
		run.NewPlayer("tama", 0);
		ToMap(run);
		run.Tap("ToEventBanner(Clone)#4");	// コイン、ソウル、ボンボンの後
		run.TapIn("veryeasyButton");
		EventAreaBattle(run, "scn_event_06");
		WinByDebug(run);
		// Closes the dialog that announces the points gained.
		run.TapIn("Dialog(Clone)/button0");	// 呪毒ポイントの獲得
		run.Tap("Point1");
		run.TapIn("battleButton");
		WinByDebug(run);
		// Waits for both points' entries and for the result icon to show the second entry.
		run.Until(() => GameInfo.instance.currentEventPoints.Count == 2 && run.Shows("DialogBattleResult(Clone)/itemContainer/prefItemIcon(Clone)/numLabel: x" + GameInfo.instance.currentEventPoints[1]), "p01's points on the result's icon");
		// The event's total equals the sum of the points earned in the two battles.
		Assert.Equal(GameInfo.instance.currentEventPoints.Sum(), GameInfo.instance.EventInfoGet(6).nPoint);
	}
}
