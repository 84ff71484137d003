using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The book list and reader (BOOK) and the in-game help.</summary>
public class BookTests
{
	static DialogBookReader Reader => UnityEngine.Object.FindObjectOfType<DialogBookReader>();
	// the page shown, as the game decrypted and loaded it (the stand-in's page N is N pixels wide)
	static int Page => Reader?.texture.mainTexture?.width ?? 0;

	// a new player in the room, its news and login bonus closed
	static GameRun InRoom()
	{
		var run = new GameRun();
		run.NewPlayer("tama", 1);
		run.InRoom();
		return run;
	}

	// then the room's book button
	static GameRun AtBooks()
	{
		var run = InRoom();
		run.TapIn("HotdogButton(Clone)");
		run.Until(() => Host.Find("Book1") != null, "book list");
		return run;
	}

	static void Read(GameRun run, string p_Button, int p_nPages)
	{
		run.TapIn(p_Button);
		run.Until(() => Page == 1, "page 1");
		run.Frames(30);	// the reader slides in
		for (int i = 2; i <= p_nPages + 1; i++)
		{
			run.Tap("nextButton");
			run.Until(() => Page == Math.Min(i, p_nPages), "page " + i);
		}
		Assert.Equal(p_nPages + "/" + p_nPages, Reader.pageLabel.text);
		run.Tap("DialogBookReader(Clone)/closeButton");
		run.Until(() => Reader == null, "reader closed");
	}

	[Fact]
	public void FreeBook_PagesDownloadedDecryptedAndShown_CloseGoesToRoom()
	{
		using var run = AtBooks();
		Read(run, "Book0/readFreeButton", 3);
		run.Tap("DialogBookSelect(Clone)/closeButton");
		run.Until(() => GameSystem.currentSceneNo == defSystem.Scene.ROOM && Host.Find("HotdogButton(Clone)") != null, "room");
	}

	[Fact]
	public void PaidPages_RefusedUntilBoughtWithDia()
	{
		using var run = AtBooks();
		Read(run, "Book1/readFreeButton", 2);	// pages 3 and 4 are not free
		int dia = CommonUI.instance.header.Dia_Get();
		run.TapIn("Book1/buyButton");
		run.TapIn("DialogShopBookConfirm(Clone)/yesButton");
		run.TapIn("Dialog(Clone)/button0");
		Assert.Equal(dia - 3, CommonUI.instance.header.Dia_Get());	// a back number's price
		Read(run, "Book1/readButton", 4);
	}

	[Fact]
	public void Rental_ForADayWithCoins_ReadableUntilItExpires()
	{
		using var run = AtBooks();
		int coin = CommonUI.instance.header.Coin_Get();
		run.TapIn("Book1/buy1dayButton");
		run.TapIn("DialogShopBookConfirm(Clone)/yesButton");
		run.TapIn("Dialog(Clone)/button0");
		Assert.Equal(coin - 100, CommonUI.instance.header.Coin_Get());
		string until = DateTime.Now.AddDays(1).ToString("yyyy/MM/dd HH:mm");
		Assert.Equal(until, Host.Find("Book1/expireLabel").GetComponent<UILabel>().text);
		Read(run, "Book1/readButton", 4);

		// the book list again, a day later
		run.Tap("DialogBookSelect(Clone)/closeButton");
		long now = run.server.Now();
		run.server.Now = () => now + 86400 + 60;
		run.TapIn("HotdogButton(Clone)");
		run.Until(() => Host.Find("Book1/buyButton") != null, "book list");
		Assert.Null(Host.Find("Book1/readButton"));
	}

	// the free quiz's answer (the first choice of its row) or another
	static void Answer(GameRun run, bool p_bRight)
	{
		run.TapIn("freeQuizButton");
		run.Until(() => UnityEngine.Object.FindObjectsOfType<DialogQuizItem>().Length == 4, "answers");
		run.Frames(30);
		UICamera.Click(UnityEngine.Object.FindObjectsOfType<DialogQuizItem>().First(q => (q.label.text == QuizTable.Create().tableList[2].A) == p_bRight).button.gameObject);
		run.Until(() => run.Shows(Localization.Get(p_bRight ? "dialog_free_quiz_complete" : "dialog_quiz_failed")), "the quiz's result");
		run.TapIn("Dialog(Clone)/button0");
	}

	[Fact]
	public void FreeQuiz_WrongAnswerSaysSoAndCloses_RightOneOffersTheBookItNames()
	{
		using var run = AtBooks();
		Answer(run, false);
		run.Until(() => UnityEngine.Object.FindObjectOfType<DialogFreeQuiz>() == null, "quiz closed");
		Answer(run, true);
		Assert.True(run.Shows("container2/prefBookItem(Clone)/titleLabel: book_2"));	// b002, the row's answer
		Read(run, "prefBookItem(Clone)/readFreeButton", 2);
	}

	[Fact]
	public void Help_FromTheHeaderAtTheScenesPage_TimeStopped_AndTheEventsHelp()
	{
		using var run = InRoom();
		run.TapIn("BarButton(Clone)");
		run.ReadUntil(() => run.Shows("ToEventBanner(Clone): あと"), "bar's event banners");
		run.TapIn("helpButton");
		run.Until(() => Page == 2, "BAR's help page");	// HELP_PAGE_NO for BAR
		run.Frames(30);
		Assert.Equal("2/10", Reader.pageLabel.text);
		Assert.Equal(0f, Time.timeScale);
		run.Tap("DialogBookReader(Clone)/closeButton");
		run.Until(() => Reader == null, "help closed");
		Assert.Equal(1f, Time.timeScale);

		// the ichi_naru event's banner with its time left (the other one, of the same name, is its bingo; the first of ichi_naru and hell has them)
		UICamera.Click(UnityEngine.Object.FindObjectsOfType<UILabel>().Single(l => l.text?.StartsWith("あと") == true).gameObject);
		run.Until(() => Page == 1, "event help");
		Assert.Equal("1/2", Reader.pageLabel.text);
	}
}
