/*
 * Exercises the gacha scene: priced and free draws, the event point row paid with hell points, the
 * refusal when coins run short, and the daily quiz that raises the rate. AtGacha registers
 * directly and moves through DOWNLOAD into GACHA, while the draw tests enter from the room's bar.
 * Draw runs one confirmed draw to its result list and reports whether a cat or an item came out,
 * and Owns checks the player now holds it.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using obvitro.network;

/// <summary>Gacha draws and the gacha quiz.</summary>
public class GachaTests
{
	/// <summary>
	/// The rows are ready once Gacha1 exists and no script bubble is left to read.
	/// </summary>
	static bool AtRows() => Host.Find("Gacha1") != null && Host.Find("A_fuki(Clone)") == null;

	// boot, register as the title does, then to GACHA as the footer button does (through DOWNLOAD for the bundles); the tutorial read
	static GameRun AtGacha()
	{
		var run = new GameRun();
		run.Registered();
		// Set before the move, so the download scene goes on to GACHA once the bundles are in.
		scn_Download.nextScene = defSystem.Scene.GACHA;
		GameSystem.SceneMove(defSystem.Scene.DOWNLOAD, () => { });
		run.ReadUntil(AtRows, "gacha rows");
		return run;
	}

	// a confirmed draw: the cat-get message for a cat, then the result list; returns the drawn cat or item id
	static (bool cat, int id) Draw(GameRun run, string p_Button)
	{
		run.Tap(p_Button);
		run.TapIn("yesButton");
		// A drawn cat brings a message with okButton first; an item goes straight to the list with
		// confirmButton.
		run.Until(() => Host.Find("confirmButton") != null || Host.Find("okButton") != null, "draw result");
		if (Host.Find("okButton") != null) run.TapIn("okButton");
		run.Until(() => Host.Find("confirmButton") != null, "result list");
		Transform grid = Object.FindObjectOfType<DialogGacha>().contentGrid.transform;
		// Only icons parented directly to the result grid count, so icons elsewhere on screen are
		// ignored.
		var cat = Object.FindObjectsOfType<CatIconDraw>().FirstOrDefault(c => c.transform.parent == grid);
		// No cat in the grid means an item; Single fails unless exactly one item icon is there.
		var result = cat != null ? (true, cat.dbgCharID) : (false, Object.FindObjectsOfType<ItemIconDraw>().Single(i => i.transform.parent == grid).itemID);
		run.Tap("confirmButton");
		run.Until(() => Host.Find("Gacha1") != null, "rows again");
		return result;
	}

	/// <summary>
	/// A cat is owned if Cat_Find finds it, an item if its count is above zero.
	/// </summary>
	static bool Owns(NMyInfo p_My, (bool cat, int id) p_Drawn) =>
		p_Drawn.cat ? p_My.Cat_Find(p_Drawn.id) != null : p_My.Item_HasCount(p_Drawn.id) > 0;

	[Fact]
	public void Draws_TakeThePrice_AndAddWhatWasDrawn_FreeOncePerTurn()
	{
		using var run = new GameRun();
		run.NewPlayer("tama", 1);
		run.InRoom();
		run.TapIn("BarButton(Clone)");
		run.TapIn("gachaButton");
		run.ReadUntil(AtRows, "gacha rows");
		Assert.Null(Host.Find("Gacha5"));	// its window has ended
		Header header = CommonUI.instance.header;
		NMyInfo my = GameInfo.instance.myInfo;
		// Balances before the draws; each draw is checked against them.
		int coins = header.Coin_Get(), dias = header.Dia_Get();

		Assert.True(Owns(my, Draw(run, "Gacha1/buttonDiaCoin")));
		// Gacha1 took 100 coins.
		Assert.Equal(coins - 100, header.Coin_Get());
		Assert.True(Owns(my, Draw(run, "Gacha2/buttonDiaCoin")));
		// Gacha2 took 5 diamonds.
		Assert.Equal(dias - 5, header.Dia_Get());
		Assert.True(Owns(my, Draw(run, "Gacha4/button")));
		// Gacha4 is free: coins stay where the first draw left them.
		Assert.Equal(coins - 100, header.Coin_Get());

		run.Tap("Gacha4/button");	// the free draw is used up until its next time
		run.Frames(60);
		// A second try shows when the next free draw comes and offers no confirmation.
		Assert.True(run.Shows(string.Format(Localization.Get("dialog_free_gacha_next_item_message"), GameInfo.instance.GetNextFreeGacha())));
		Assert.Null(Host.Find("yesButton"));
	}

	[Fact]
	public void HellPoints_PayThePointRow_ADrawTakes100()
	{
		using var run = new GameRun();
		run.NewPlayer("tama", 1);
		run.InRoom();
		run.TapIn("BarButton(Clone)");
		GameInfo.EventInfo hell = GameInfo.instance.EventInfoGet(6);
		hell.PointAdd(300);	// as a hell win adds them (scn_Battle.PoisonAndWin.cs)
		run.TapIn("gachaButton");
		run.ReadUntil(AtRows, "gacha rows");
		Assert.True(run.Shows("Gacha6/pointNum: 300"));
		Assert.True(Owns(GameInfo.instance.myInfo, Draw(run, "Gacha6/buttonDiaCoin")));
		// One draw took 100 of the 300 points.
		Assert.Equal(200, hell.nPoint);
		Assert.True(run.Shows("Gacha6/pointNum: 200"));
		// まとめ引き: 2 units paid, 2 drawn
		run.Tap("Gacha6/buttonEventPoint");
		run.TapIn("yesButton");
		run.Until(() => { if (Host.Find("okButton") != null) run.Tap("okButton"); return Host.Find("confirmButton") != null; }, "batch result");
		Transform grid = Object.FindObjectOfType<DialogGacha>().contentGrid.transform;
		// The remaining 200 points pay for two draws: two entries in the grid and 0 points left.
		Assert.Equal(2, grid.childCount);
		Assert.Equal(0, hell.nPoint);
	}

	[Fact]
	public void ShortOfCoins_OffersTheCoinShop_AndDrawsNothing()
	{
		using var run = AtGacha();
		Header header = CommonUI.instance.header;
		// Leaves 50 coins, under the 100 a draw costs.
		header.Coin_Use(950, false);
		int cats = GameInfo.instance.myInfo.cats.Count, items = GameInfo.instance.myInfo.items.Count;
		run.Tap("Gacha1/buttonDiaCoin");
		run.Frames(60);
		Assert.True(run.Shows(Localization.Get("dialog_shop_item_notenough_coin")));
		run.Tap("button0");	// yes
		run.Until(() => run.Shows("DialogShop(Clone)/contentGrid/ShopItem0/nameLabel: coin 1000"), "coin shop");
		Assert.Null(Object.FindObjectOfType<DialogGachaConfirm>());
		Assert.Equal(50, header.Coin_Get());
		// Nothing was added to the cats or items.
		Assert.Equal((cats, items), (GameInfo.instance.myInfo.cats.Count, GameInfo.instance.myInfo.items.Count));
	}

	static void Answer(GameRun run, bool p_bRight)
	{
		// The right answer for the current question number, so answers are chosen by their text.
		string right = QuizTable.Create().tableList[GameInfo.instance.GachaQuiz_QNo()].A;
		run.Until(() => Object.FindObjectsOfType<DialogQuizItem>().Length > 0, "answers");
		// For a wrong answer, the first item whose text differs from the right one.
		var item = Object.FindObjectsOfType<DialogQuizItem>().First(q => (q.label.text == right) == p_bRight);
		run.TapIn(item.name + "/button");
	}

	[Fact]
	public void Quiz_AllRight_RaisesTheRate_OnceADay()
	{
		using var run = AtGacha();
		run.Tap("Gacha3/button");
		run.TapIn("yesButton");
		// Every question answered right.
		for (int i = 0; i < def.c_QuizNum; i++) Answer(run, true);
		run.Frames(60);
		Assert.True(run.Shows(Localization.Get("dialog_quiz_complete")));
		run.Tap("button0");
		run.Until(() => run.Shows("Gacha3/messageLabel: " + string.Format(Localization.Get("dialog_gacha_item_quiz_message_success"), def.c_QuizNum)), "quiz row after");
		// The rate equals the number of right answers.
		Assert.Equal(def.c_QuizNum, GameInfo.instance.Gacha_RateGet());
		run.Tap("Gacha3/button");
		run.Frames(60);
		// A second try the same day is refused.
		Assert.True(run.Shows(Localization.Get("dialog_gacha_already_play_quiz")));
	}

	[Fact]
	public void Quiz_WrongAnswer_SaysSo_AndKeepsTheRightOnesSoFar()
	{
		using var run = AtGacha();
		run.Tap("Gacha3/button");
		run.TapIn("yesButton");
		Answer(run, true);
		Answer(run, false);
		run.Frames(60);
		Assert.True(run.Shows(Localization.Get("dialog_quiz_failed")));
		run.Tap("button0");
		run.Until(() => Object.FindObjectOfType<DialogQuiz>() == null, "quiz closed");
		// The one right answer before the wrong one still counts, and no quiz is left today.
		Assert.Equal(1, GameInfo.instance.Gacha_RateGet());
		Assert.False(GameInfo.instance.Gacha_canQuiz());
	}
}
