using System.Linq;
using UnityEngine;
using Xunit;
using obvitro.network;

/// <summary>The cat box (souls, level up, sell, palace grade-up) and the player's status.</summary>
public class CatBoxTests
{
	// a new player registers at the title, the tutorial finished, reads the room's tutorial, takes the news and login bonus, goes to the bar; owns what p_Own gives, then to SBOX by the footer's box button
	static int s_nLoginCoins;
	static GameRun AtBox(System.Action<NMyInfo> p_Own = null)
	{
		var run = new GameRun();
		run.NewPlayer("tama", 0);
		run.TutorialDone();
		run.ReadUntil(() => Host.Find("DialogNews(Clone)/closeButton") != null, "room news");
		s_nLoginCoins = CommonUI.instance.header.Coin_Get();	// what the room's login batch told the server
		run.TapIn("DialogNews(Clone)/closeButton");
		run.TapIn("DialogLoginBonus(Clone)/okButton");
		run.TapIn("BarButton(Clone)");
		run.ReadUntil(() => Object.FindObjectOfType<scn_Bar>()?.isInitialized == true, "bar");
		p_Own?.Invoke(GameInfo.instance.myInfo);
		run.TapIn("Footer(Clone)/boxButton");
		run.Until(() => GameSystem.currentSceneNo == defSystem.Scene.SBOX && Object.FindObjectOfType<scn_SBox>()?.isInitialized == true, "box");
		return run;
	}

	// boot, register as the title's registration does (its starter cat), own what p_Own gives, then to the map's first area by the footer's map button
	static GameRun AtMap(System.Action<NMyInfo> p_Own)
	{
		var run = new GameRun();
		run.Registered();
		p_Own?.Invoke(GameInfo.instance.myInfo);
		scn_Download.nextScene = defSystem.Scene.SHOP;
		GameSystem.SceneMove(defSystem.Scene.DOWNLOAD, () => { });
		run.Tap("Footer(Clone)/mapButton");
		return run;
	}

	// the soul list from the box's button, its first row picked
	static void PickSoul(GameRun run)
	{
		run.Tap("kakeraListButton");
		run.Frames(60);
		run.Tap("prefDialogKakeraListItemL(Clone)/button");
	}

	static int BoxRows(string p_Label) => Host.Show().Split('\n').Count(l => l.Contains("SBoxCatListDraw(Clone)/contentGrid/") && l.EndsWith("/levelLabel: " + p_Label));

	[Fact]
	public void Soul_Enough_BecomesCat()
	{
		using var run = AtBox(my => my.Cat_Add(HotdogUtils.CreateNCatKakera("cat02", def.c_NeedSoulNumForCat, false)));
		run.ReadUntil(() => Host.Find("A_fuki(Clone)") == null, "t016 read");	// a ripe soul starts the soul tutorial, which opens the palace
		Assert.True(GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.Palace));
		PickSoul(run);
		run.Until(() => Host.Find("DialogCatGet(Clone)/okButton") != null, "cat got", 1200);
		Assert.True(run.Shows("DialogCatGet(Clone)/titleLabel: cat02"));
		run.Frames(30);
		run.Tap("DialogCatGet(Clone)/okButton");
		run.Frames(120);
		NCat cat = GameInfo.instance.myInfo.Cat_Find("cat02");
		Assert.False(cat.isKakera);
		Assert.Equal(1, cat.level);
		Assert.Equal(3, BoxRows("1"));	// the starter, クルル (area 20's) and the new cat
		run.Tap("DialogKakeraList(Clone)/retButtonRoot/returnButton");
		run.Until(() => Host.Find("kakeraListButton") != null && Host.Find("Footer(Clone)/boxButton") != null, "back in the box");
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void Soul_OfOwnedCat_LevelsItUp()
	{
		using var run = AtBox(my => my.Cat_Add(HotdogUtils.CreateNCatKakera("cat01", def.c_NeedSoulNumForCat, false)));
		NCat cat = GameInfo.instance.myInfo.Cat_Find("cat01");
		int level = cat.level;
		PickSoul(run);
		run.Until(() => Host.Find("DialogCatLevelUp(Clone)/okButton") != null, "level up", 600);
		run.Frames(120);
		run.Tap("DialogCatLevelUp(Clone)/okButton");
		run.Frames(60);
		Assert.True(cat.level > level);
		Assert.False(cat.canLevelUp);
		Assert.Equal(1, BoxRows(cat.level.ToString()));
		Assert.Empty(EngineLoop.Exceptions);
	}

	// taps the box card that shows this cat (the cards are alike by name; the player tells them by what they show)
	static void TapCard(GameRun run, string p_Cat)
	{
		NCat cat = GameInfo.instance.myInfo.Cat_Find(p_Cat);
		CatInfoDraw card = Object.FindObjectsOfType<CatInfoDraw>().First(d => d.m_NCat == cat && d.GetComponentInParent<SBoxCatListDraw>() != null);
		UICamera.Click(card.button.gameObject);
		run.Frames(60);
	}

	[Fact]
	public void Sell_Cat_PaysCoinsFromServer()
	{
		using var run = AtBox(my => my.Cat_Add(HotdogUtils.CreateNCat("cat02", 0, false)));
		int price = def.instance.catTable.tableByName["cat02"].SellPrice;
		TapCard(run, "cat02");
		run.Tap("DialogCatDetail(Clone)/sellButton");
		run.Frames(60);
		run.Tap("DialogCatSell(Clone)/yesButton");
		run.Frames(60);
		Assert.True(run.Shows("messageLabel: " + Localization.Get("dialog_cat_sell_done")));
		run.Tap("Dialog(Clone)/button0");
		run.Frames(60);
		Assert.Null(GameInfo.instance.myInfo.Cat_Find("cat02"));
		// both balances are the server's answer: the coins it last heard of (the room's login, before the login bonus) and the price
		Assert.Equal(s_nLoginCoins + price, CommonUI.instance.header.Coin_Get());
		Assert.False(run.Shows("DialogCatDetail(Clone)"));
		Assert.Equal(2, BoxRows("1"));	// the starter and クルル: the sold cat's card is an empty slot
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void Sell_OnlyPartyCat_Refused()
	{
		using var run = AtBox();
		TapCard(run, "cat01");
		run.Tap("DialogCatDetail(Clone)/sellButton");
		run.Frames(60);
		Assert.True(run.Shows("messageLabel: " + Localization.Get("dialog_battle_setting_no_member")));
		Assert.False(run.Shows("DialogCatSell(Clone)"));
		Assert.NotNull(GameInfo.instance.myInfo.Cat_Find("cat01"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void Palace_GradeUp_ByCoin_FinishedByDia()
	{
		using var run = AtBox();
		stPalace palace = GameInfo.instance.myInfo.palace[0];
		int coins = CommonUI.instance.header.Coin_Get(), dia = CommonUI.instance.header.Dia_Get();
		int coinPrice = def.instance.etcTable.table["PALACE_UPGRADE_PRICE_COIN"].Int(1), diaInstant = def.instance.etcTable.table["PALACE_UPGRADE_INSTANT"].Int(1);
		run.Tap("gradeupButton");
		run.Frames(60);
		run.Tap("DialogShopPalaceConfirm(Clone)/coinButton");
		run.Frames(60);
		Assert.True(palace.isBuilding());
		Assert.True(run.Shows("constTime/uiLabel: " + (def.instance.etcTable.table["PALACE_UPGRADE_TIME"].Int(1) - 1) + ":59"));	// hours:minutes left
		Assert.Equal(coins - coinPrice, CommonUI.instance.header.Coin_Get());
		Assert.True(run.Shows("messageLabel: " + Localization.Get("sbox_cat_list_draw_build_started")));
		run.Tap("Dialog(Clone)/button0");
		run.Frames(60);
		run.Tap("DialogShopBuildFinishConfirm(Clone)/diaButton");
		run.Frames(240);
		Assert.Equal(1, palace.grade);
		Assert.False(palace.isBuilding());
		Assert.Equal(dia - diaInstant, CommonUI.instance.header.Dia_Get());
		Assert.False(run.Shows("DialogShopBuildFinishConfirm(Clone)"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void Status_FromHeader()
	{
		using var run = AtBox();
		run.Tap("Header(Clone)/statusButton");
		run.Frames(60);
		Assert.True(run.Shows("DialogPlayerStatus(Clone)/playerStatusDrawRoot/prefPlayerStatusDraw(Clone)/nicknameLabel: tama"));
		run.Tap("DialogPlayerStatus(Clone)/closeButton");
		run.Frames(60);
		Assert.False(run.Shows("DialogPlayerStatus(Clone)"));
		Assert.False(DialogPlayerStatus.isEnable);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void Drag_CatOntoCat_SwapsTheirSlots()
	{
		using var run = AtBox(my => my.Cat_Add(HotdogUtils.CreateNCat("cat02", 0, false)));
		NMyInfo my = GameInfo.instance.myInfo;
		NCat cat1 = my.Cat_Find("cat01"), cat2 = my.Cat_Find("cat02");
		Assert.Equal((0, 2), (cat1.palaceIndex, cat2.palaceIndex));	// クルル in 1
		CatInfoDraw Card(NCat c) => Object.FindObjectsOfType<CatInfoDraw>().First(d => d.m_NCat == c && d.GetComponentInParent<SBoxCatListDraw>() != null);
		UICamera.Drag(Card(cat1).dragDrop.gameObject, Card(cat2).dropReceiver.gameObject);
		run.Frames(60);
		Assert.Equal((2, 0), (cat1.palaceIndex, cat2.palaceIndex));
		Assert.Equal(cat2.uid, my.palace[0].catUid);
		Assert.Equal(cat1.uid, my.palace[2].catUid);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void Party_CatDraggedIn_WithinCostLimit()
	{
		using var run = AtMap(my => { my.Cat_Add(HotdogUtils.CreateNCat("cat02", 0, false)); my.Feauture_Enable(NMyInfo.eFeauture.BattleParty); });
		NMyInfo mine = GameInfo.instance.myInfo;
		run.Tap("Point0");
		run.Frames(120);
		run.Tap("PartyDraw(Clone)/changeButton");
		run.Until(() => Host.Find("DialogParty(Clone)/partyCatDrawRoot/CatListDraw(Clone)/container/prefCatInfoDraw(Clone)") != null, "garden cats");
		run.Frames(60);
		CatInfoDraw[] cards = Object.FindObjectsOfType<CatInfoDraw>().Where(d => d.GetComponentInParent<DialogParty>() != null).ToArray();
		CatInfoDraw cat2 = cards.First(d => d.GetComponentInParent<CatListDraw>() != null && d.m_NCat.charID == 2);
		CatInfoDraw empty = cards.First(d => d.GetComponentInParent<PartyDraw>() != null && d.m_NCat.uid == 0);
		UICamera.Drag(cat2.dragDrop.gameObject, empty.dropReceiver.gameObject);
		run.Frames(60);
		Assert.Contains(cat2.m_NCat.uid, mine.party);
		int cost = mine.Cat_Find("cat01").Cost_Get() + cat2.m_NCat.Cost_Get();
		Assert.True(cost <= mine.cost);
		Assert.True(run.Shows("DialogParty(Clone)/partyDrawRoot/PartyDraw(Clone)/costLabel: " + cost + "/" + mine.cost));
		Assert.Empty(EngineLoop.Exceptions);
	}
}
