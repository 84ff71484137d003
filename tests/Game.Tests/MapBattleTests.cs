/*
 * Drives the running game through its UI to check the world map, area fees, pre-battle setup, slot
 * battles and their results. Private helpers chain into scenario paths: ToRoom registers a player
 * and can advance scenarios before the title tap, ToMap continues to the world map, and Fight,
 * FightOn and Spin keep stopping reels and tapping through dialogue until a condition holds. Each
 * test owns one GameRun through using. FirstBattle brings a new player to the reels, and the
 * battle-formula tests then call scn_Battle and BattleCommand directly. Some tests post to the
 * run's server over HTTP to seed another player, and others redirect Console.Out to search the log
 * text.
 */
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using obvitro.network;

/// <summary>World map and area fee, pre-battle setup, the slot battle and its result.</summary>
public class MapBattleTests
{
	/// <summary>
	/// Joins every one-character label whose grandparent is the speech-bubble clone, which yields
	/// the text on screen. With no bubble it yields an empty string, which the tests use to mean
	/// that no dialogue is showing.
	/// </summary>
	static string Talk() => string.Concat(Object.FindObjectsOfType<UILabel>()
		.Where(l => l.text.Length == 1 && l.transform.parent?.parent?.name == "A_fuki(Clone)").Select(l => l.text));

	/// <summary>
	/// Waits until the bubble shows exactly p_Text, then taps once to move past it. p_Text is also
	/// the wait's description.
	/// </summary>
	static void Read(GameRun run, string p_Text)
	{
		run.Until(() => Talk() == p_Text, p_Text);
		run.Tap("screen");
	}

	// ダイアログは開き終えてから押せる
	static void Press(GameRun run, string p_Name)
	{
		run.Until(() => Host.Find(p_Name) != null, p_Name);
		run.Frames(40);
		run.Tap(p_Name);
	}

	/// <summary>
	/// Reads the coin count shown in the header, so the fee and bet checks compare what the player
	/// sees.
	/// </summary>
	static int Coin() => CommonUI.instance.header.Coin_Get();

	// 登録はゲームの登録ダイアログと同じ呼び出しで、タイトル → ルーム (t001)。シナリオ p_nScenario まではデバッグの章送りと同じ呼び出し (レベルはそのまま) で t012 も読む
	static void ToRoom(GameRun run, int p_nScenario)
	{
		run.Registered();
		if (p_nScenario > 1) GameInfo.instance.ScenarioTo(p_nScenario, 1, true, stat => { });
		run.Tap("startButton");
		// Scenario 1 starts the room at t001; a player moved further along starts it at t012.
		Read(run, p_nScenario > 1 ? "tuto_t012" : "tuto_t001");
		Press(run, "DialogNews(Clone)/closeButton");
		Press(run, "DialogLoginBonus(Clone)/okButton");
		// ヘッダーはボーナス (ダイヤのこともある) をダイアログが閉じ終えてから読み直す
		run.Until(() => Host.Find("DialogLoginBonus(Clone)") == null, "login bonus closed");
		// The bar is entered only after the bonus dialog is gone, so the header already holds the
		// re-read values.
		run.Tap("BarButton(Clone)");
	}

	// そしてバーからフッターでマップへ
	static void ToMap(GameRun run, int p_nScenario)
	{
		ToRoom(run, p_nScenario);
		run.Tap("mapButton");
		// Waits for the WorldMap component itself, not a scene number.
		run.Until(() => Object.FindObjectOfType<WorldMap>() != null, "map");
	}

	// リールを止め続け、会話は読み進めて結果まで
	static DialogBattleResult Fight(GameRun run)
	{
		// Each pass stops the first reel if it exists, taps to advance any dialogue and waits 20
		// frames, until the result dialog appears.
		run.Until(() => {
			if (Host.Find("Reel_00") != null) Host.Tap("Reel_00");
			Host.Tap("screen");
			run.Frames(20);
			return Object.FindObjectOfType<DialogBattleResult>() != null;
		}, "battle result", 400);
		return Object.FindObjectOfType<DialogBattleResult>();
	}

	// 最終ではないポイントの勝利: 結果は出ず、レイドの誘いを断ってエリアマップに戻る
	static void FightOn(GameRun run)
	{
		// Area map Point0 already exists before the battle starts, so the loop latches that the
		// battle scene was seen. Without this it would return at once on the pre-battle map.
		bool fought = false;
		run.Until(() => {
			fought |= GameSystem.currentSceneNo == defSystem.Scene.BATTLE;
			if (Host.Find("Reel_00") != null) Host.Tap("Reel_00");
			// A raid offer can follow the win; declining it returns the flow to the area map.
			if (Host.Find("DialogEventRaid(Clone)/noButton") != null) Host.Tap("DialogEventRaid(Clone)/noButton");
			Host.Tap("screen");
			run.Frames(20);
			return fought && Host.Find("AreaMap(Clone)/pointRoot/Point0") != null;
		}, "the area map after the win", 400);
	}

	// リールを止め、会話は読み進めて、条件が成り立つまで
	static void Spin(GameRun run, System.Func<bool> p_Cond, string p_What) =>
		run.Until(() => { Host.Tap("Reel_00"); Host.Tap("screen"); run.Frames(10); return p_Cond(); }, p_What, 600);

	// 最初のエリア (18) の最初のポイント: 準備で t003、戦闘で t008 (ここで t002 が済み、敵が倒れる)。勝つとそのエリアマップがまた開く
	static void WinFirstBattle(GameRun run)
	{
		run.Tap("Point0");
		Read(run, "tuto_t003");
		Press(run, "battleButton");
		Read(run, "scn_001_18_start");
		Read(run, "tuto_t008");
		FightOn(run);
		// A non-final win reopens the area map, not the world map.
		Assert.Null(Object.FindObjectOfType<WorldMap>());
	}

	// ワールドマップに出ると、lp_heal の割合 (なければ 67) に満たない猫の SP はその割合まで戻る (0.01f を掛けて切り捨てると 80% が 79 だった)
	[Fact]
	public void Map_CatBelowTheLpHealRate_ComesBackToIt()
	{
		using var run = new GameRun();
		ToRoom(run, 5);
		NCat cat = GameInfo.instance.myInfo.cats.Values.First();
		cat.sp = 10;
		run.Tap("mapButton");
		// The refill happens when the map opens, so the test waits for SP to move off the 10 it
		// set.
		run.Until(() => cat.sp != 10, "the refill");
		// Multiplying before dividing keeps integers throughout. For example, rate 67 with spMax
		// 150 gives 10050 / 100 = 100.
		Assert.Equal(HotdogUtils.instance.EventParam_Get(NEvent.eType.lp_heal) * cat.spMax / 100, cat.sp);
	}

	[Fact]
	public void Map_Area22sClear_CompletesTheTutorial_AnnouncedOnTheMap_TouchBackAfterOk_EventBanners()
	{
		using var run = new GameRun();
		ToMap(run, 5);	// エリア 22 が開く
		// Before area 22 is cleared, t099 is open and no event banner exists.
		Assert.False(TutoHelper.instance.isCompleted(TutoHelper.eTuto.t099));
		Assert.Null(Host.Find("ToEventBanner(Clone)"));
		run.Tap("Area22/button");
		run.Tap("Point0");
		Press(run, "battleButton");
		Fight(run);
		Press(run, "clearButtonRoot/okButton");
		// The achievement is awarded by the tutorial's completion, which the area 22 clear
		// triggers.
		run.Until(() => run.Shows("実績「チュートリアル完了」"), "the tutorial's achievement");
		Press(run, "DialogAchievementArrival(Clone)/okButton");
		run.Until(() => Host.Find("DialogAchievementArrival(Clone)") == null, "closed");
		// Touch input must be enabled again once the achievement dialog closes.
		Assert.False(TouchDisable.isDisable);
		Assert.NotNull(Host.Find("ToEventBanner(Clone)"));
		// Checks that the engine loop recorded no exceptions anywhere along the path.
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void Map_NewPlayer_FirstAreaPointByPoint_ClearLevelsUp_LockedByTheTutorial_OpensPricedArea_FeeRefundedWhenLeft()
	{
		using var run = new GameRun();
		ToRoom(run, 1);	// t002 の間、ルームのボタンは最初のエリアへ
		run.Until(() => run.Shows("AreaMap(Clone)/nameLabel: area18"), "area 18's map");
		NMyInfo me = GameInfo.instance.myInfo;
		WinFirstBattle(run);
		run.Tap("Point1");
		Press(run, "battleButton");
		FightOn(run);
		// 最後のポイント 2 の戦闘で t018、クリアでレベルアップ
		run.Tap("Point2");
		Press(run, "battleButton");
		// The wait for t018 happens before Fight, which would otherwise tap through it unseen.
		run.Until(() => Talk() == "tuto_t018", "t018 in the battle");
		Fight(run);
		Press(run, "clearButtonRoot/okButton");
		// The label shows the old and the new level, L1 and L2.
		run.Until(() => run.Shows("DialogLevelUp(Clone)/levelLabel: `L1 `> `L2"), "level-up dialog");
		Press(run, "DialogLevelUp(Clone)/okButton");
		Press(run, "DialogAchievementArrival(Clone)/okButton");	// the level's bonus
		Read(run, "tuto_t015");
		// An empty Talk() means t015 has been read through and no bubble remains.
		run.Until(() => Object.FindObjectOfType<WorldMap>() != null && Talk() == "", "map after the clear");
		Assert.Equal(MapTable.eAREASTAT.CLEARED, me.AreaOpenInfo_Get(def.c_DefaultMapNo, def.c_DefaultAreaNo));
		Assert.Equal(2, me.level);
		Assert.True(run.Shows("levelNumLabel: `L2"));
		run.Tap("Area18/button");	// エリア 22 のクリアまで
		// Area 18 is cleared but stays closed by the tutorial until area 22 is cleared.
		run.Until(() => run.Shows(Localization.Get("scn_map_cant_play_by_tutorial")), "cleared area's reason");
		Press(run, "DialogMapLocked(Clone)/fade");
		run.Tap("Area20/button");
		run.Until(() => run.Shows(Localization.Get("scn_map_cant_play_yet")), "locked area's reason");
		Press(run, "DialogMapLocked(Clone)/fade");

		// Takes the coin count before opening priced area 19. Entering costs 50, and leaving
		// through back returns exactly that amount.
		int coin = Coin();
		run.Tap("Area19/button");
		Press(run, "DialogMapArea(Clone)/okButton");
		run.Until(() => Host.Find("AreaMap(Clone)/pointRoot/Point0") != null, "area 19 points");
		Assert.Equal(coin - 50, Coin());
		run.Tap("AreaMap(Clone)/backButton");
		run.Until(() => Coin() == coin, "fee refunded when the area is left");
	}

	// クリア20回の後、最初のエリアの最初のポイントに勝ってレイドの誘いまで
	static void ToRaidOffer(GameRun run)
	{
		ToMap(run, 7);	// イベントはチュートリアルの後
		// Event info 3 is set to arrival 3 and 20 clears, the inputs from which the offer's boss
		// and level follow.
		GameInfo.EventInfo raid = GameInfo.instance.EventInfoGet(3);
		raid.nEventNowArrival = 3;
		raid.nClearNum = 20;
		run.Tap("Area18/button");
		run.Tap("Point0");
		Press(run, "battleButton");
		// Stops at the offer's yes button, whereas FightOn declines the offer.
		run.Until(() => { if (Host.Find("Reel_00") != null) Host.Tap("Reel_00"); Host.Tap("screen"); run.Frames(20); return Host.Find("DialogEventRaid(Clone)/yesButton") != null; }, "the raid offer", 400);
	}

	// 誘いを受け、レイドの戦闘に勝って結果まで
	static void WinRaid(GameRun run)
	{
		// Keeps the story battle's scn_Battle so the wait can tell the new raid battle apart from
		// it while both may exist.
		var story = Object.FindObjectOfType<scn_Battle>();
		Press(run, "DialogEventRaid(Clone)/yesButton");
		run.Until(() => Object.FindObjectOfType<scn_Battle>() is var b && b != null && b != story && Host.Find("Reel_00") != null, "the raid battle");
		// 300 frames let the raid battle settle before the win is forced.
		run.Frames(300);
		var battle = Object.FindObjectOfType<scn_Battle>();
		battle.StartCoroutine(battle.AllDead_Enemy());	// 戦闘のデバッグウィンドウの Win
		run.Until(() => Object.FindObjectOfType<DialogBattleResult>() != null, "the raid's result");
	}

	// クリア20回のレイドは次のボス (cap_level 3 + 20 / 20 = mon04)。勝てば cat103 の魂
	[Fact]
	public void Raid_AtTwentyClearsOffersTheNextBoss_ItsWinGivesCat103sSoul()
	{
		using var run = new GameRun();
		ToRaidOffer(run);
		Assert.True(run.Shows("DialogEventRaid(Clone)/nameLabel: mon04 Lv 20"));
		WinRaid(run);
		// Cat_Find gives null when no cat matches, and Assert.True on a null bool? fails.
		Assert.True(GameInfo.instance.myInfo.Cat_Find(def.instance.catTable.tableByLabel["cat103"].ID)?.isKakera);
		Assert.Empty(EngineLoop.Exceptions);
	}

	// 結果の魂のアイコンは魂の詳細 (売却・合成なし) を開き、戻ると結果の OK で先へ
	[Fact]
	public void Raid_ResultsSoulIcon_OpensTheSoulsDetail_BackToTheResult()
	{
		using var run = new GameRun();
		ToRaidOffer(run);
		WinRaid(run);
		// 結果を出し終え (タッチが戻り)、宝箱が魂に変わってから押せる
		run.Until(() => !TouchDisable.isDisable && Host.Find("DialogBattleResult(Clone)/itemContainer/prefCatIconDraw(Clone)")?.GetComponent<CatIconDraw>().attrBackground.spriteName.StartsWith("ui_caticon_bg_") == true, "the soul revealed");
		Press(run, "DialogBattleResult(Clone)/itemContainer/prefCatIconDraw(Clone)/button");
		run.Until(() => run.Shows("DialogKakeraDetail(Clone)/catDetailRoot/prefCatDetailDraw(Clone)/nameLabel: ecat03"), "the soul's detail");
		// The soul's detail has neither a sell button nor a mix button.
		Assert.Null(Host.Find("DialogKakeraDetail(Clone)/sellButton"));
		Assert.Null(Host.Find("DialogKakeraDetail(Clone)/mixButton"));
		Press(run, "DialogKakeraDetail(Clone)/returnButton");
		run.Until(() => Host.Find("DialogKakeraDetail(Clone)") == null, "the detail closed");
		Press(run, "clearButtonRoot/okButton");
		run.Until(() => Object.FindObjectOfType<DialogBattleResult>() == null, "the result closed by its OK");
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// Wraps one action in the request envelope, sends it synchronously and returns the first
	/// result's data.
	/// </summary>
	static JsonNode Post(GameServer p_Server, JsonObject p_Header, string p_Action, JsonObject p_Data)
	{
		using var http = new HttpClient();
		// The header is deep-cloned because a JsonNode may have only one parent, and the caller
		// reuses the same header object.
		var body = new JsonObject { ["header"] = p_Header.DeepClone(), ["requests"] = new JsonArray(new JsonObject { ["action"] = p_Action, ["data"] = p_Data }) };
		return JsonNode.Parse(http.PostAsync(p_Server.Origin + "/php/" + def.c_NetApiGet, new StringContent(body.ToJsonString())).Result.Content.ReadAsStringAsync().Result)["results"][0]["data"];
	}

	// 他のプレイヤーが戦闘で助っ人を公開しておく
	static void OtherPlayersHelper(GameServer p_Server)
	{
		// Registration is posted with an empty header, and its uuid and token sign the later
		// request.
		JsonNode reg = Post(p_Server, new JsonObject(), "user_regist", new JsonObject { ["nickname"] = "mike" });
		var header = new JsonObject { ["uuid"] = (string)reg["uuid"], ["token"] = (string)reg["token"] };
		// Publishes helper cat 2 at rank 0 and level 3 with no items, so the setup screen can list
		// it.
		Post(p_Server, header, "user_modify", new JsonObject {
			["helper_cat"] = 2, ["helper_cat_rank"] = 0, ["helper_cat_level"] = 3, ["helper_item0"] = 0, ["helper_item1"] = 0, ["helper_item2"] = 0 });
	}

	[Fact]
	public void Setup_HelperFromServer_BetTakesCoins()
	{
		using var run = new GameRun();
		OtherPlayersHelper(run.server);
		ToMap(run, 13);	// 助っ人はシナリオ 12 の後
		run.Tap("Area18/button");
		run.Tap("Point0");
		Press(run, "DialogBattleHelper(Clone)/contentGrid/prefDialogItemListItemL(Clone)/okButton");
		run.Until(() => run.Shows("nicknameLabel: mike"), "helper in the confirm");
		// The chosen helper's charID matches the helper_cat that was posted.
		Assert.Equal(2, GameInfo.instance.helper.charID);
		Press(run, "betButton");
		// One bet press raises the bet to level 1, which shows as x100.
		run.Until(() => run.Shows("betLabel: x100"), "bet level 1");
		int coin = Coin();
		Press(run, "battleButton");
		// Taps through dialogue until the battle scene starts, since the bet is charged by then.
		run.Until(() => { Host.Tap("screen"); run.Frames(20); return GameSystem.currentSceneNo == defSystem.Scene.BATTLE; }, "battle", 300);
		// Bet level 1 takes 100 coins.
		Assert.Equal(coin - 100, Coin());
		Assert.Equal(1, GameInfo.instance.betLevel);
	}

	// 賭けの列は expBoostRoot の下: エリア 19 のクリア (BattleExpBoost) までの準備には出ない
	[Fact]
	public void Setup_NewPlayer_NoBetBeforeItsUnlock()
	{
		using var run = new GameRun();
		ToRoom(run, 1);
		run.Tap("Point0");
		Read(run, "tuto_t003");
		// The helper's check is present on the setup screen while the bet row is absent.
		Assert.NotNull(Host.Find("HelperConfirmDraw(Clone)/check"));
		Assert.Null(Host.Find("betButton"));
		Assert.False(run.Shows("betLabel"));
	}

	// 新しいプレイヤーの最初の戦闘 (t002 の間、ルームのボタンは最初のエリアへ) のリールまで
	static scn_Battle FirstBattle(GameRun run)
	{
		ToRoom(run, 1);
		run.Tap("Point0");
		Read(run, "tuto_t003");
		Press(run, "battleButton");
		run.ToReels();
		return Object.FindObjectOfType<scn_Battle>();
	}

	// 猫の一撃はプレイヤーの攻撃力 (grow_player_csv) に猫の補正をかけたもの: 最初の敵にも 1 より多く効く
	[Fact]
	public void Battle_CatHitDealsMoreThanOne()
	{
		using var run = new GameRun();
		var battle = FirstBattle(run);
		var command = BattleCommand.Create();
		// The base attack comes first; the damage against the enemy is derived from it.
		int attack = command.CatBaseAttack_Culc(battle.playerWork, battle.catWorkList[0], battle.enemyWorkList[0], battle.reelManagerPlayer);
		Assert.True(command.CatBaseDamage_Culc(attack, battle.enemyWorkList[0]) > 1);
	}

	// 敵の一撃は攻撃力から猫の防御を引いたもの、1回だけ (mon_data の列 13 は攻撃回数: 100 なら 100 倍だった)
	[Fact]
	public void Battle_MonsterHitIsItsAttackLessTheCatsGuard()
	{
		using var run = new GameRun();
		var battle = FirstBattle(run);
		var command = BattleCommand.Create();
		BattleCharWork enemy = battle.enemyWorkList[0];
		int guard = command.CatBaseGuard_Culc(battle.playerWork, battle.catWorkList[0]);
		Assert.True(enemy.attack > guard);	// 最初の敵 (mon01 Lv1) も防御を超える
		// One hit: the enemy's attack, truncated to int, minus the guard. Index 0 is the damage to
		// the first cat.
		Assert.Equal((int)enemy.attack - guard, command.EnemyDamage_Culc(battle.playerWork, enemy, battle.catWorkList)[0]);
	}

	// 猫の一撃は属性の相性 (attrmat_data) で変わる: 同じレベルの無の敵 (mon01) とアニマルの敵 (mon02) で、猫の属性の行の値だけ違う
	[Fact]
	public void Battle_CatHitFollowsItsAttributeRow()
	{
		using var run = new GameRun();
		var battle = FirstBattle(run);
		var command = BattleCommand.Create();
		BattleCharWork cat = battle.catWorkList[0];
		// Both enemies are built with the same arguments, so only their attribute differs.
		BattleCharWork plain = BattleCharWork.Create(def.instance.monsterTable.tableByLabel["mon01"].ID, 1, 2);
		BattleCharWork animal = BattleCharWork.Create(def.instance.monsterTable.tableByLabel["mon02"].ID, 1, 2);
		int rate = def.instance.attrTable.Attr_Get(cat.charInfo.Attr, animal.charInfo.Attr);
		// The test treats 100 as no change: a rate above 100 must make the animal hit larger, and
		// one below must make it smaller.
		Assert.NotEqual(100, rate);
		int hitPlain = command.CatBaseAttack_Culc(battle.playerWork, cat, plain, battle.reelManagerPlayer);
		int hitAnimal = command.CatBaseAttack_Culc(battle.playerWork, cat, animal, battle.reelManagerPlayer);
		Assert.Equal(System.Math.Sign(rate - 100), System.Math.Sign(hitAnimal - hitPlain));
	}

	// イベントの猫はランク 4 で作られる (NMyInfo.cs:2206)。戦闘はそのランクのリールセットを引く (2ランク分しかなく、ReelSetName Error でセット1に落ちていた)
	[Fact]
	public void EventCats_MadeAtRankFour_NameThatRanksReelSet()
	{
		using var run = new GameRun();
		run.Registered();
		foreach (int id in def.c_EventAchivementCats)
		{
			// Each event cat is created with the same second argument, 0.
			NCat cat = GameInfo.instance.myInfo.CreateNCat(id, 0);
			Assert.Equal(4, cat.charRank);
			// The reel set name for that rank must be a key in reelSetTable.
			Assert.True(def.instance.reelSetTable.tableByName.ContainsKey(def.instance.catTable.tableList[id].ReelSetName_Get(cat.charRank)));
		}
	}

	// 最後ではないポイントの勝利 (StageClearHeal) は減った HP の 30% を回復する (0.01f を掛けて切り捨てると、減った分が 10 の倍数のとき 1 少なかった)
	[Fact]
	public void Battle_NonFinalPointWin_HealsThirtyPercentOfTheLostHp()
	{
		using var run = new GameRun();
		var battle = FirstBattle(run);
		Header header = CommonUI.instance.header;
		// Losing 20 HP gives an expected heal of 20 * 30 / 100 = 6.
		int hp = header.HPMax_Get() - 20;
		header.HP_Set(hp, false);
		// With 1 HP the enemy falls to the first hit, so the point is won.
		battle.enemyCharList[0].work.hp = 1;
		Spin(run, () => header.HP_Get() != hp, "the stage's heal");
		Assert.Equal(hp + 20 * 30 / 100, header.HP_Get());
	}

	// 積んだコマンドを攻撃のときと同じく実行し、終わるまで待つ
	static void RunCommands(GameRun run, scn_Battle battle, BattleCommand command)
	{
		bool done = false;
		// The callback sets done only when the command coroutine finishes.
		command.StartCoroutine(command.BattlePlayerCommand_Exec(battle, () => done = true));
		run.Until(() => done, "the commands run");
	}

	// ターンの終わり (State_TurnEnd) に、パーティーの猫の SP は etcparam の LP_DECREASE_TURN だけ減る (リールを止めた分の SP はその前に入る)
	[Fact]
	public void Battle_TurnEnd_LowersEachPartyCatsSpByTheTable()
	{
		using var run = new GameRun();
		var battle = FirstBattle(run);
		NCat cat = battle.catCharList[0].NCat;
		// SP is lowered first so that a gain from the reel can show as a change.
		cat.SP_Add(-40);
		int sp = cat.sp;
		Spin(run, () => cat.sp != sp, "the reel's SP");
		sp = cat.sp;
		// This wait taps only the screen and stops no reel, so the next SP change is the turn-end
		// decrease.
		run.Until(() => { Host.Tap("screen"); run.Frames(10); return cat.sp != sp; }, "the turn's end", 600);
		Assert.True(cat.sp < sp);
		Assert.Equal(sp + def.instance.etcTable.table["LP_DECREASE_TURN"].toInt(2), cat.sp);
	}

	// 使われたスキルのコマンドは、リールのコマンドと同じく攻撃のときに実行される: 武器の直接攻撃は敵の HP を減らし、リール減速はリールを遅くし、SP回復 (drink01) は SP を回復する
	[Fact]
	public void Battle_WeaponSkillHits_ReelSlowItemSlowsTheReels_SpItemHeals()
	{
		using var run = new GameRun();
		var battle = FirstBattle(run);
		BattleCharWork enemy = battle.enemyCharList[0].work;
		float hp = enemy.hp;
		float speed = battle.catCharList[0].reel.fRXVS;
		var command = BattleCommand.Create();
		// The target is a bitmask with one bit per enemy slot; joinWorkIndex 0 gives mask 1.
		command.PlayerSkillCommand_Create(new SkillItemData(def.instance.skillTable.tableByName["skill01"]), battle.nCatWorkStart, 1 << enemy.joinWorkIndex);
		command.PlayerSkillCommand_Create(new SkillItemData(def.instance.skillTable.tableByName["skill04"]), battle.nCatWorkStart, 0);
		NCat cat = battle.catCharList[0].NCat;
		// SP is lowered by 60 so that skill03's +50 is seen in full.
		cat.SP_Add(-60);
		int sp = cat.sp;
		command.PlayerSkillCommand_Create(new SkillItemData(def.instance.skillTable.tableByName["skill03"]), battle.nCatWorkStart, 0);
		RunCommands(run, battle, command);
		Assert.True(enemy.hp < hp);
		// The reel speed must equal 0.7 times its start, to 3 decimal places.
		Assert.Equal(speed * 0.7f, battle.catCharList[0].reel.fRXVS, 3);
		Assert.Equal(sp + 50, cat.sp);
	}

	// ラベルの DefaultParent は割り当てなし: ダメージラベルの作成も猫と敵のラベルの Clear も、ラベルを自分の子の下へ移そうとしない
	[Fact]
	public void Battle_LabelsClearWithoutMovingUnderTheirOwnChild()
	{
		using var run = new GameRun();
		var battle = FirstBattle(run);
		var log = new System.IO.StringWriter();
		System.IO.TextWriter console = System.Console.Out;
		// The console is captured so that the warning text can be searched. finally restores it
		// even if a call throws.
		System.Console.SetOut(log);
		try { actionLabel.Create(battle.catField.transform, Vector3.zero, 32, actionLabel.c_DamageLabel_Name); battle.ActionLabel_AllClear(); }
		finally { System.Console.SetOut(console); }
		Assert.DoesNotContain("of its own child", log.ToString());
	}

	// 敵のダメージはラベルの写しに数え上がって出て、写しは消える (写しは敵の原点にあり、位置を待つループから出なかった)
	[Fact]
	public void Battle_EnemyDamageLabel_ShowsTheNumberThenGoes()
	{
		using var run = new GameRun();
		var battle = FirstBattle(run);
		EnemyBattle enemy = battle.enemyCharList[0];
		// 1000 HP keeps the enemy alive through 12 damage, so the label runs its full course.
		enemy.work.hp = 1000;
		battle.StartCoroutine(enemy.DamageExec(12));
		run.Until(() => Object.FindObjectsOfType<actionLabel>().Any(l => l.label.text == "-12"), "the damage shown");
		// The copy label must disappear, within a limit of 300.
		run.Until(() => !Object.FindObjectsOfType<actionLabel>().Any(l => l.name.EndsWith("(copy)")), "the damage label gone", 300);
	}

	// 武器のスキルが最後の敵を倒したら、攻撃リールのないターンの攻撃 (PlayerCommandCreate_NoAttackReel の値 "0"、対象は選んだ敵) は続かない
	[Fact]
	public void Battle_WeaponSkillKillsTheLastEnemy_TheTurnsAttackDoesNotFollow()
	{
		using var run = new GameRun();
		var battle = FirstBattle(run);
		BattleCharWork enemy = battle.enemyCharList[0].work;
		enemy.hp = 1;
		var command = BattleCommand.Create();
		command.PlayerSkillCommand_Create(new SkillItemData(def.instance.skillTable.tableByName["skill01"]), battle.nCatWorkStart, 1 << enemy.joinWorkIndex);
		// This queues the turn's reel attack after the skill, so that the attack has a dead
		// target.
		command.PlayerReelCommand_Create(obvitro.consts.eAIAct.ATTACK, new() { "0" }, new() { battle.nCatWorkStart }, 1 << battle.nCatWorkStart);
		// ゲームでは場面が攻撃の間この実行を待つが、ここではリール待ちの場面が全滅を見て先に勝ちへ進むので、コマンドは場面の後まで残す
		Object.DontDestroyOnLoad(command.gameObject);
		RunCommands(run, battle, command);
		// HP must end at exactly 0 after the skill's hit, with no attack landing after it.
		Assert.Equal(0f, enemy.hp);
		Assert.Empty(EngineLoop.Exceptions);
	}

	// タッチを待つメッセージ (使えないアイテムの知らせなど) はウィンドウのボタンで閉じ、次のメッセージが出る
	[Fact]
	public void Battle_TouchClosesAMessage_TheNextShows()
	{
		using var run = new GameRun();
		var battle = FirstBattle(run);
		BattleMessage message = BattleMessage.instance;
		bool closed = false;
		battle.StartCoroutine(Show(message, "one", () => closed = true));
		// The button can be tapped only once the message shows and touch is enabled.
		run.Until(() => message.label.text == "one" && !message.isTouchDisable, "the first message");
		run.Tap("A_Message(Clone)/btn/btnTween");
		run.Until(() => closed, "the first message closed");
		battle.StartCoroutine(Show(message, "two", () => { }));
		run.Until(() => message.label.text == "two", "the next message");
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>
	/// Wraps LabelUpdate so the caller learns when the message coroutine has finished.
	/// </summary>
	static System.Collections.IEnumerator Show(BattleMessage p_Message, string p_Text, System.Action p_Done)
	{
		yield return p_Message.StartCoroutine(p_Message.LabelUpdate(BattleMessage.MessageData.Create(BattleMessage.eViewLevel.HIGH, p_Text, BattleMessage.eWinSize.L, Color.white)));
		p_Done();
	}

	[Fact]
	public void Battle_PauseAndBack_ContinueWithDia_GiveUpBackToMap()
	{
		using var run = new GameRun();
		ToMap(run, 7);	// チュートリアル完了の実績まで済み
		// 負けるのはヘルイベントのいちばん難しい難易度 (Lv50 の mon02)。そのバナーはコイン、ソウル、ボンボンの後
		run.Tap("ToEventBanner(Clone)#4");
		Press(run, "veryhardButton");
		run.Tap("Point0");
		Press(run, "battleButton");
		run.ToReels();
		// The very hard hell event battle uses set ebset03.
		Assert.Equal("ebset03", GameInfo.instance.currentBattleSetName);
		Press(run, "pauseButton");
		// Pausing stops time completely.
		Assert.Equal(0f, Time.timeScale);
		Press(run, "DialogPause(Clone)/retreatButton");
		// Choosing retreat and then back cancels giving up, and timeScale returns to 1.
		Press(run, "giveupButtonRoot/backButton");
		run.Until(() => Time.timeScale == 1f, "battle resumed");
		// Here Fight ends at the losing result, which offers continue and give up.
		Fight(run);
		int dia = CommonUI.instance.header.Dia_Get();
		Press(run, "continueButtonRoot/btn_0");
		run.Until(() => CommonUI.instance.header.HP_Get() > 0 && Object.FindObjectOfType<DialogBattleResult>() == null, "battle goes on");
		// Continuing costs c_NeedDiaNumContinue diamonds.
		Assert.Equal(dia - def.c_NeedDiaNumContinue, CommonUI.instance.header.Dia_Get());
		Fight(run);
		Press(run, "continueButtonRoot/giveupButton");
		run.Until(() => GameSystem.currentSceneNo == defSystem.Scene.MAP && Object.FindObjectOfType<WorldMap>() != null, "map after giving up");
	}
}
