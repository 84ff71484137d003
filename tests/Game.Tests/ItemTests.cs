/*
 * Tests items through the real screens against the server: using, selling, strengthening, evolving
 * and exchanging from the item list, equipping from a cat's detail, and setting an item slot in
 * the battle setup. At registers directly, enables the ItemSell and ItemMix features, marks the
 * shop tutorial done, adds each given item with its mix level, then passes through DOWNLOAD into
 * SHOP and taps a footer button. AtItems goes on to the ITEM scene and taps the type filter to the
 * wanted kind. Owned and Count read the player's data by item name through the item table, so
 * checks do not depend on what the list draws.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using obvitro.network;

/// <summary>Items — use, sell, strengthen, evolve, exchange, equip (cat, battle setup slot); a strengthen the code refuses.</summary>
public class ItemTests
{
	/// <summary>
	/// Path prefix of the material list that strengthen and evolve open.
	/// </summary>
	const string c_MixList = "itemListDrawRoot/ItemListDraw(Clone)/scrollContainer/";

	// boot, register as the title does, own the items, then to the footer button's scene (from the shop)
	static GameRun At(string p_Footer, (string name, int num, int mixLevel)[] p_Items)
	{
		var run = new GameRun();
		run.Registered();
		NMyInfo my = GameInfo.instance.myInfo;
		my.Feauture_Enable(NMyInfo.eFeauture.ItemSell);
		my.Feauture_Enable(NMyInfo.eFeauture.ItemMix);
		TutoHelper.instance.Completed(TutoHelper.eTuto.t014);	// the shop's first-visit tutorial
		foreach (var i in p_Items)
		{
			// Each item is created with its count, and its mixLevel is set before it is added.
			NItem n = my.CreateNItem(i.name, i.num, false);
			n.mixLevel = i.mixLevel;
			my.Item_Add(n);
		}
		// The download scene is told to go on to SHOP, whose footer then leads to the wanted
		// scene.
		scn_Download.nextScene = defSystem.Scene.SHOP;
		GameSystem.SceneMove(defSystem.Scene.DOWNLOAD, () => { });
		run.Tap("Footer(Clone)/" + p_Footer);
		return run;
	}

	// ITEM; p_nFilter taps of the type filter (0 consumables, 1 menu items, 2 weapons)
	static GameRun AtItems(int p_nFilter, params (string name, int num, int mixLevel)[] p_Items)
	{
		GameRun run = At("itemButton", p_Items);
		// A set drawHash means the list has drawn.
		run.Until(() => GameSystem.currentSceneNo == defSystem.Scene.ITEM && Object.FindObjectOfType<ItemListDraw>()?.drawHash != null, "item list");
		// Each tap moves the filter one kind on from consumables.
		for (int i = 0; i < p_nFilter; i++) run.Tap("filterButton");
		return run;
	}

	// taps once the dialog has opened
	static void TapOpened(GameRun run, string p_Button)
	{
		// A fixed wait for the dialog to open before the tap, since the button may already exist
		// while it slides in.
		run.Frames(60);
		run.Tap(p_Button);
	}

	/// <summary>
	/// Single: exactly one owned entry of that item must exist.
	/// </summary>
	static NItem Owned(string p_Name) => GameInfo.instance.myInfo.items.Values.Single(n => n.itemID == def.instance.itemTable.ItemIDGet(p_Name));
	static int Count(string p_Name) => GameInfo.instance.myInfo.Item_HasCount(def.instance.itemTable.ItemIDGet(p_Name));

	[Fact]
	public void Use_CoinItem_AddsCoinsByLevel()
	{
		using var run = AtItems(1, ("coinbag02", 2, 0));
		NMyInfo my = GameInfo.instance.myInfo;
		int coins = CommonUI.instance.header.Coin_Get();
		run.Tap("Item0/button");
		TapOpened(run, "useOkButton");
		run.Frames(60);
		int got = CommonUI.instance.header.Coin_Get() - coins;
		Assert.InRange(got, 10 * my.level, 29 * my.level);	// Random(value 10, turn 30) × level
		Assert.Equal(1, Count("coinbag02"));
		// The message shows the amount gained.
		Assert.True(run.Shows(got + "コイン"));
		run.Tap("okButton");
		Assert.True(run.Shows("Item0/numLabel: 1"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void Use_SpDrink_HealsTheChosenCat()
	{
		using var run = AtItems(0, ("drink01", 2, 0));
		NCat cat = GameInfo.instance.myInfo.cats.Values.Single();
		cat.SP_Add(-60);	// spent in battle
		run.Tap("Item0/button");
		TapOpened(run, "useOkButton");
		TapOpened(run, "prefCatInfoDraw(Clone)/button");
		run.Frames(60);
		Assert.Equal(40 + 50, cat.sp);	// the drink's skill value 50 at the cat's attribute rate 100%
		Assert.Equal(1, Count("drink01"));
		Assert.True(run.Shows(string.Format(Localization.Get("hotdogutils_sp_healed"), 50)));
	}

	// ソウルポイント回復３０ / １００ はそれぞれのスキルの量を回復する (どれも skill03 の 50 だった)。最大は超えない
	[Fact]
	public void Use_SpItems_HealTheirOwnAmounts_UpToTheMax()
	{
		using var run = AtItems(1, ("ソウルポイント回復３０", 2, 0), ("ソウルポイント回復１００", 2, 0));
		NCat cat = GameInfo.instance.myInfo.cats.Values.Single();
		// Drained to 0 so each heal is measured from empty.
		cat.SP_Add(-cat.spMax);
		run.Tap("Item0/button");
		TapOpened(run, "useOkButton");
		TapOpened(run, "prefCatInfoDraw(Clone)/button");
		run.Frames(60);
		// The first item heals 30.
		Assert.Equal(30, cat.sp);
		TapOpened(run, "button0");
		TapOpened(run, "Item1/button");
		TapOpened(run, "useOkButton");
		TapOpened(run, "prefCatInfoDraw(Clone)/button");
		run.Frames(60);
		// The second heals only up to spMax; the message shows the amount actually healed, spMax
		// less 30.
		Assert.Equal(cat.spMax, cat.sp);
		Assert.True(run.Shows(string.Format(Localization.Get("hotdogutils_sp_healed"), cat.spMax - 30)));
	}

	[Fact]
	public void Use_SpMaxUpOnTheChosenCat_AndCostUp()
	{
		using var run = AtItems(1, ("spup01", 2, 0), ("costup01", 2, 0));
		NMyInfo my = GameInfo.instance.myInfo;
		run.Tap("Item0/button");
		TapOpened(run, "useOkButton");
		TapOpened(run, "prefCatInfoDraw(Clone)/button");
		TapOpened(run, "button0");
		TapOpened(run, "Item1/button");
		TapOpened(run, "useOkButton");
		run.Frames(60);
		// spMaxRev rises by 10 on the chosen cat, and costRev by 5 for the player.
		Assert.Equal(10, my.cats.Values.Single().spMaxRev);
		Assert.Equal(5, my.costRev);
		Assert.Equal(1, Count("spup01"));
		Assert.Equal(1, Count("costup01"));
	}

	[Fact]
	public void Sell_Count_ForCoins_NoMoreThanOwned_IsSaved()
	{
		string dir;
		int coins;
		// The first run is disposed before the second starts on the same data directory.
		using (var run = AtItems(1, ("coinbag02", 3, 0)))
		{
			coins = CommonUI.instance.header.Coin_Get();
			run.Tap("Item0/button");
			TapOpened(run, "sellButton");
			TapOpened(run, "plus");
			// One plus already tapped, three more: the count stops at 3, all owned.
			for (int i = 0; i < 3; i++) run.Tap("plus");
			Assert.True(run.Shows("totalSellNum: 3 / 3"));	// no more than owned
			// Back to 2 sold, at 10 coins each.
			run.Tap("minus");
			run.Tap("sell");
			run.Frames(60);
			Assert.Equal(1, Count("coinbag02"));
			Assert.Equal(coins + 2 * 10, CommonUI.instance.header.Coin_Get());
			Assert.True(run.Shows("Item0/numLabel: 1"));
			Assert.Empty(EngineLoop.Exceptions);
			// Quits so the game stores its data before the run ends.
			Host.Quit();
			dir = run.dataDir;
		}
		using var again = new GameRun(p_DataDir: dir);
		again.Until(() => Object.FindObjectOfType<scn_Title>()?.isInitialized == true, "title");
		Assert.Equal(1, Count("coinbag02"));
		// Free and paid coins together equal the balance after the sale.
		Assert.Equal(coins + 20, GameInfo.instance.myInfo.nCoinFree + GameInfo.instance.myInfo.nCoinPayed);
	}

	[Fact]
	public void Strengthen_WithMaterial_RaisesLevel_UsesMaterial()
	{
		using var run = AtItems(2, ("練習用の剣", 1, 0), ("強化素材１", 3, 0));
		run.Tap("Item0/button");
		TapOpened(run, "mixButton");
		TapOpened(run, c_MixList + "Item0/button");
		run.Tap("mixOkButton");
		run.Until(() => Host.Find("useOkButton") != null, "result", 1200);	// the effect runs 12 s
		Assert.Equal(1, Owned("練習用の剣").mixLevel);
		// One material was used.
		Assert.Equal(2, Count("強化素材１"));
		TapOpened(run, "useOkButton");
		TapOpened(run, "returnButton");
		run.Frames(60);
		Assert.True(run.Shows("Item0/numLabel: `L2"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void Evolve_AtNeedLevel_BecomesItsEvo()
	{
		// The sword starts at the level evolution needs.
		using var run = AtItems(2, ("練習用の剣", 1, def.c_ItemEvoNeedLevel), ("練習用の素材", 1, 0));
		run.Tap("Item0/button");
		TapOpened(run, "evoButton");
		TapOpened(run, c_MixList + "Item0/button");
		run.Tap("mixOkButton");
		run.Until(() => Host.Find("useOkButton") != null, "result", 1200);
		TapOpened(run, "useOkButton");
		run.Frames(60);
		Assert.Equal(0, Count("練習用の剣"));
		Assert.Equal(0, Count("練習用の素材"));
		// The evolved item starts at mix level 0 and takes the place of both the sword and the
		// material.
		Assert.Equal(0, Owned("sword02").mixLevel);
		Assert.True(run.Shows("Item0/nameLabel: sword02"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void Exchange_Equipment_ForItsRarityMaterial()
	{
		using var run = AtItems(2, ("練習用の剣", 1, 0));
		run.Tap("Item0/button");
		TapOpened(run, "exchangeButton");
		TapOpened(run, "yesButton");
		run.Frames(60);
		Assert.Equal(0, Count("練習用の剣"));
		// The exchange gives the material at index 1 of c_EquipItemExchange.
		Assert.Equal(1, Count(def.c_EquipItemExchange[1]));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void Equip_AndUnequip_FromTheCatsDetail()
	{
		using var run = At("boxButton", new[] { ("練習用の剣", 1, 0) });
		NCat cat = GameInfo.instance.myInfo.cats.Values.Single();
		long sword = Owned("練習用の剣").uid;
		run.Tap("prefCatInfoDraw(Clone)/button");
		TapOpened(run, "weaponSlot");
		TapOpened(run, "Item0/button");
		TapOpened(run, "useOkButton");
		run.Frames(60);
		Assert.Equal(sword, cat.attachItemUid[0]);
		// Item_isAttached gives the uid of the cat holding the item, and 0 once it is unequipped.
		Assert.Equal(cat.uid, GameInfo.instance.myInfo.Item_isAttached(sword));
		TapOpened(run, "weaponSlot");
		TapOpened(run, "unsetButton");
		run.Frames(60);
		Assert.Equal(0, GameInfo.instance.myInfo.Item_isAttached(sword));
		Assert.Equal(1, Count("練習用の剣"));
	}

	[Fact]
	public void ItemSlot_SetAndUnset_InTheBattleSetup()
	{
		using var run = At("mapButton", new[] { ("drink01", 2, 0) });
		long drink = Owned("drink01").uid;
		run.Tap("Point0");
		TapOpened(run, "itemContainer/prefItem(Clone)/button");
		TapOpened(run, "Item0/button");
		TapOpened(run, "useOkButton");
		run.Frames(60);
		// Item slot 0 of the battle setup holds the drink's uid; unset returns it to 0 and both
		// drinks are still owned.
		Assert.Equal(drink, GameInfo.instance.myInfo.ItemBox_Get(0));
		TapOpened(run, "itemContainer/prefItem(Clone)/button");
		TapOpened(run, "unsetButton");
		run.Frames(60);
		Assert.Equal(0, GameInfo.instance.myInfo.ItemBox_Get(0));
		Assert.Equal(2, Count("drink01"));
	}

	[Fact]
	public void Strengthen_Refused_AtMaxLevel_AndWithoutMaterial()
	{
		// sword02 is already at the maximum level; the practice sword is at 0, with one material
		// owned.
		using var run = AtItems(2, ("練習用の剣", 1, 0), ("sword02", 1, def.c_ItemMixLevelMax), ("強化素材１", 1, 0));
		run.Tap("Item1/button");
		TapOpened(run, "mixButton");
		run.Frames(60);
		// The max-level item is refused with a message and no confirm button.
		Assert.True(run.Shows(Localization.Get("item_list_draw_lv_cant")));
		Assert.Null(Host.Find("mixOkButton"));
		run.Tap("button0");
		TapOpened(run, "Item0/button");
		TapOpened(run, "mixButton");
		// Confirming for the level-0 sword with no material chosen from the list changes nothing:
		// level and material count stay.
		TapOpened(run, "mixOkButton");
		run.Frames(60);
		Assert.Equal(0, Owned("練習用の剣").mixLevel);
		Assert.Equal(1, Count("強化素材１"));
		Assert.Empty(EngineLoop.Exceptions);
	}
}
