/*
 * Drives the shop screen end to end through GameRun and checks the outcome in game state. ShopRun
 * registers a new player, goes from the room to the bar and opens the shop from the footer. Each
 * test then taps UI paths and waits with Until for balances to change. Results are checked against
 * the dia total, the header's coin count, item counts and the server's purchase log. A dia pack
 * that isn't marked paid by GoogleIAB.TestNextPurchase is logged as unpaid and grants nothing.
 */
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;

public class ShopTests
{
	// 新しいプレイヤーが登録し、部屋からバーへ出てフッターのショップボタンでショップを開く
	static GameRun ShopRun()
	{
		var run = new GameRun();
		run.NewPlayer("tama", 0);
		run.InRoom();
		run.TapIn("BarButton(Clone)");
		run.ReadUntil(() => Host.Find("Footer(Clone)/shopButton") != null, "the bar's footer");
		run.TapIn("Footer(Clone)/shopButton");
		run.Until(() => Host.Find("ShopItem0") != null, "shop list");
		run.Frames(60);
		return run;
	}

	// 一覧の先頭の品を選び、確認が開いたら「はい」
	static void BuyFirst(GameRun run)
	{
		run.Tap("ShopItem0/button");
		run.Frames(60);
		run.Tap("yesButton");
	}

	/// <summary>
	/// Free and paid dia are summed, so a check holds whichever pool a price is taken from.
	/// </summary>
	static int Dia => GameInfo.instance.myInfo.nDiaFree + GameInfo.instance.myInfo.nDiaPayed;

	[Fact]
	public void DiaPackUnpaidGrantsNothing()
	{
		using var run = ShopRun();
		int dia = Dia;
		run.Tap("diaTab");
		BuyFirst(run);
		run.Until(() => run.Shows(Localization.Get("dialog_shop_purchase_failed")), "player told the purchase failed");
		Assert.Equal(dia, Dia);
		// The server logs exactly one purchase, dia_10, with false for unpaid.
		Assert.Equal(new[] { ("dia_10", false) }, run.server.Purchases());
		Assert.False(PlayerInfo.instance.isPurchasing_Get());
	}

	[Fact]
	public void PaidOnlyByTestCall_TopUpFromNotEnoughCompletesTheItem()
	{
		using var run = ShopRun();
		int n = 0;
		// When the loop ends, n is the number of cards bought and fewer than 5 dia remain, so the
		// next buy must show the not-enough prompt.
		for (; Dia >= 5; n++)	// 復活カード (5 dia) でダイヤを使い切る（ログインボーナスで増えることもある）
		{
			BuyFirst(run);
			run.Until(() => GameInfo.instance.myInfo.Item_HasCount(11) == n + 1, "item bought");
		}
		int dia = Dia;
		BuyFirst(run);
		run.Frames(60);
		run.Tap("button0");	// 足りません。購入しますか？
		run.Until(() => run.Shows("nameLabel: dia 10"), "the dia shop offered");
		run.Frames(60);
		// This marks only the next store purchase as paid, so the dia pack bought below is
		// granted.
		GoogleIAB.TestNextPurchase("GPA.test-1");
		// 重なったダイヤのショップの行（同じパスのアイテムの行が先に見つかる）
		UICamera.Click(Object.FindObjectsOfType<DialogShop>().Last().transform.Find("contentGrid/ShopItem0/button").gameObject);
		run.Frames(60);
		run.Tap("yesButton");
		run.Until(() => Dia == dia + 10, "dia granted");
		Assert.Equal(new[] { ("dia_10", true) }, run.server.Purchases());
		run.Frames(60);
		run.Tap("closeButton");
		// Closing the dia shop finishes the pending card purchase. The card takes 5 of the 10 new
		// dia, leaving dia + 5.
		run.Until(() => GameInfo.instance.myInfo.Item_HasCount(11) == n + 1, "the item bought after the top-up");
		Assert.Equal(dia + 5, Dia);
	}

	[Fact]
	public void ItemAndCoinPackBoughtWithDia()
	{
		using var run = ShopRun();
		int dia = Dia, coin = CommonUI.instance.header.Coin_Get();
		BuyFirst(run);	// 復活カード: 5 dia
		run.Until(() => GameInfo.instance.myInfo.Item_HasCount(11) == 1, "item bought");
		Assert.Equal(dia - 5, Dia);
		run.Tap("coinTab");
		BuyFirst(run);	// 1000 coins: 3 dia
		run.Until(() => CommonUI.instance.header.Coin_Get() == coin + 1000, "coins bought");
		// 5 dia for the card plus 3 for the coins is 8 spent.
		Assert.Equal(dia - 8, Dia);
		Assert.Contains("diaNumLabel: " + (dia - 8), Host.Show());
		// 足りなければダイヤのショップへ案内され、買わずに閉じれば何も起きない
		run.Tap("itemTab");
		BuyFirst(run);
		run.Frames(60);
		run.Tap("button0");
		run.Until(() => run.Shows("nameLabel: dia 10"), "the dia shop offered");
		run.Frames(60);
		run.Tap("closeButton");
		run.Frames(60);
		// The card count and dia are unchanged, so no pending purchase completed.
		Assert.Equal(1, GameInfo.instance.myInfo.Item_HasCount(11));
		Assert.Equal(dia - 8, Dia);
	}

	[Fact]
	public void ItemConfirm_PlusBuysTwoForTwiceThePrice()
	{
		using var run = ShopRun();
		run.Tap("itemTab");
		run.Frames(60);
		int coin = CommonUI.instance.header.Coin_Get();
		run.Tap("ShopItem3/button");	// 練習用の剣: 100 coins
		run.Frames(60);
		run.Tap("plusButton");
		run.Tap("yesButton");
		run.Until(() => GameInfo.instance.myInfo.Item_HasCount(30) == 2, "two bought");
		// Two swords at 100 coins each cost 200.
		Assert.Equal(coin - 200, CommonUI.instance.header.Coin_Get());
	}

	// 1 つ分のコインしかなければ + は効かず、「はい」でその 1 つが買える
	[Fact]
	public void ItemConfirm_PlusStopsAtWhatTheCoinsBuy()
	{
		using var run = ShopRun();
		run.Tap("itemTab");
		run.Frames(60);
		GameInfo.instance.myInfo.Coin_Set(150, 0);
		CommonUI.instance.header.Coin_Load();
		run.Tap("ShopItem3/button");	// 練習用の剣: 100 coins
		run.Frames(60);
		run.Tap("plusButton");
		run.Tap("yesButton");
		run.Until(() => GameInfo.instance.myInfo.Item_HasCount(30) == 1, "one bought");
		// 150 − 100 leaves 50.
		Assert.Equal(50, CommonUI.instance.header.Coin_Get());
	}
}
