/*
 * Covers the room's config dialog and the game's handling of server errors, driving the UI through
 * a GameRun and, where needed, changing the test server's Maintenance, AppVersion and DataVersion
 * or disposing it. Log captures console output, so platform calls such as opening a mail composer,
 * a web view or a URL are checked by the text the game writes. Regist and TitleAfter are used in
 * pairs: the first sends a registration, and the second waits for the resulting error dialog, taps
 * a button and requires a fresh title. In the error test, each stage depends on the server
 * settings left by the stage before it.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The room's config (settings, support mail, terms link, dia balance, transfer-out); server errors, maintenance, version-up, data update.</summary>
public class ConfigErrorTests
{
	/// <summary>
	/// The null-conditional makes this false while no title exists.
	/// </summary>
	static bool AtTitle() => UnityEngine.Object.FindObjectOfType<scn_Title>()?.isInitialized == true;

	/// <summary>What the game logs while the action runs.</summary>
	static string Log(Action p_Action)
	{
		// Console.Out is swapped only while the action runs, and the finally block restores the
		// previous writer even if the action throws, so a failed assertion inside it does not
		// leave later output captured.
		var sw = new StringWriter();
		TextWriter old = Console.Out;
		Console.SetOut(sw);
		try { p_Action(); }
		finally { Console.SetOut(old); }
		return sw.ToString();
	}

	[Fact]
	public void Config_SettingsSaved_SupportMail_TransferCodeTakenOnANewDevice()
	{
		using var run = new GameRun();
		run.NewPlayer("tama", 0);
		run.InRoom();
		run.TapIn("ConfigButton(Clone)");
		run.TapIn("DialogConfig(Clone)/soundButton");
		// Sound is switched off first and push second; both must still be off after the restart
		// below.
		run.Tap("DialogConfig(Clone)/pushButton");
		Assert.Equal(0f, SoundManager.instance.bgmVolume);
		// The five frames let the tap reach the mail call before the capture ends.
		string mail = Log(() => { run.Tap("DialogConfig(Clone)/supportButton"); run.Frames(5); });
		Assert.Contains("showEmailComposer to=" + def.c_SupportEMail, mail);

		string web = Log(() => { run.Tap("DialogConfig(Clone)/termsButton"); run.TapIn("DialogWebView(Clone)/closeButton"); });
		Assert.Contains("UniWebView.Load " + def.c_KiyakuURL, web);
		run.Until(() => Host.Find("DialogWebView(Clone)") == null, "web view closed");
		run.Tap("DialogConfig(Clone)/diaButton");
		run.Until(() => run.Shows("freeNumLabel: " + GameInfo.instance.myInfo.nDiaFree), "dia balance");
		run.TapIn("DialogDiaConfirm(Clone)/closeButton");
		run.Until(() => Host.Find("DialogDiaConfirm(Clone)") == null, "dia balance closed");
		run.Tap("DialogConfig(Clone)/transferButton");
		run.TapIn("DialogTransferConfirm(Clone)/okButton");
		run.TapIn("DialogTransferConfirm2(Clone)/yesButton");
		run.Until(() => Host.Find("DialogTransferComplete(Clone)/okButton") != null, "transfer code");
		// The transfer code is read from the completion dialog's message and typed back in on the
		// new device.
		string code = Host.Find("DialogTransferComplete(Clone)/messageLabel").GetComponent<UILabel>().text;
		long id = PlayerInfo.instance.userID;

		// the app started again: the settings stayed
		Host.Quit();
		Host.Boot();
		run.Until(AtTitle, "title");
		Assert.False(PlayerInfo.instance.sound);
		Assert.False(PlayerInfo.instance.push);
		Assert.Equal(0f, SoundManager.instance.bgmVolume);

		// another device takes the account with the code shown
		Host.Quit();
		// Pointing GAME_DATA_DIR at an empty temporary directory before Boot gives the game no
		// local player, so the account can only come back through the code, while the server stays
		// the same.
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory("catslot").FullName);
		Host.Boot();
		run.Until(AtTitle, "title");
		run.Tap("startButton");
		run.TapIn("transferInButton");
		run.Until(() => Host.Find("codeInput") != null, "codeInput");
		Assert.True(Host.Type("codeInput", code));
		run.TapIn("transferButton");
		run.TapIn("DialogUserRegistConfirm(Clone)/okButton");
		run.Until(() => PlayerInfo.instance.userID == id, "the account on the new device");
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>At the title, a new player's nickname sent (user_regist).</summary>
	static void Regist(GameRun run)
	{
		run.Until(AtTitle, "title");
		run.Tap("startButton");
		run.TapIn("newGameButton");
		run.Until(() => Host.Find("nicknameInput") != null, "nicknameInput");
		run.Frames(30);
		Assert.True(Host.Type("nicknameInput", "tama"));
		run.TapIn("registButton");
	}

	/// <summary>The error dialog shows the message; its button taken, the game starts again at the title.</summary>
	static void TitleAfter(GameRun run, string p_Message, string p_Button = "Dialog(Clone)/button0")
	{
		// The current title is captured before the error so that the wait below requires it to be
		// destroyed and replaced by a new initialized one; an error that closed without a restart
		// would time out here.
		scn_Title title = UnityEngine.Object.FindObjectOfType<scn_Title>();
		run.Until(() => run.Shows("Dialog(Clone)/messageLabel: " + p_Message), p_Message);
		run.TapIn(p_Button);
		run.Until(() => title == null && AtTitle(), "title after " + p_Message);
	}

	[Fact]
	public void Errors_Maintenance_VersionUp_ErrorStatus_CommError()
	{
		using var run = new GameRun();
		// With maintenance on, registration is refused and no user is stored.
		run.server.Maintenance = true;
		Regist(run);
		TitleAfter(run, Localization.Get("dialog_net_msg_maintenance"));
		Assert.Empty(run.server.Users());

		run.server.Maintenance = false;
		// A server version other than the app's leads to the 902 message, and the log must show
		// the market URL being opened.
		run.server.AppVersion = "1.0.1";
		string log = Log(() => { Regist(run); TitleAfter(run, Localization.Get("dialog_net_902")); });
		Assert.Contains("OpenURL: " + def.c_MarketURL, log);
		Assert.False(PlayerInfo.instance.isRegistered());

		// an error status: its message, then the caller's own answer, no restart
		run.server.AppVersion = null;
		run.Tap("startButton");
		run.TapIn("transferInButton");
		run.Until(() => Host.Find("codeInput") != null, "codeInput");
		Assert.True(Host.Type("codeInput", "1"));
		run.TapIn("transferButton");
		run.Until(() => run.Shows("Dialog(Clone)/messageLabel: no data\\nエラーコード：[406]"), "406");
		// After the error dialog, the transfer-in flow shows its own refusal and leaves the
		// transfer-in dialog open, so it has to be cancelled by hand.
		run.TapIn("Dialog(Clone)/button0");
		run.Until(() => run.Shows("messageLabel: " + Localization.Get("dialog_transferin_error_message")), "transfer-in refused");
		run.TapIn("Dialog(Clone)/button0");
		run.TapIn("DialogTransferIn(Clone)/cancelButton");
		run.Until(() => Host.Find("DialogTransferIn(Clone)") == null, "transfer-in closed");

		// no server: retry fails again; cancel asks, no keeps trying, yes goes to the title
		run.server.Dispose();
		Regist(run);
		run.Until(() => run.Shows("messageLabel: " + Localization.Get("dialog_net_comm_error")), "comm error");
		run.TapIn("Dialog(Clone)/button0");
		run.Until(() => Host.Find("Dialog(Clone)") == null, "retrying");
		// The retried error's message ends with a newline, and matching it tells the second dialog
		// apart from the first.
		run.Until(() => run.Shows("messageLabel: " + Localization.Get("dialog_net_comm_error") + "\n"), "comm error again");
		// button1 cancels and brings up the reboot question; button0 there declines and returns to
		// the retry dialog, and only button1 on the question leads to the title.
		run.TapIn("Dialog(Clone)/button1");
		run.Until(() => run.Shows("messageLabel: " + Localization.Get("dialog_net_comm_error_reboot")), "reboot question");
		run.TapIn("Dialog(Clone)/button0");
		run.Until(() => !run.Shows(Localization.Get("dialog_net_comm_error_reboot")), "the retry dialog again");
		run.TapIn("Dialog(Clone)/button1");
		TitleAfter(run, Localization.Get("dialog_net_comm_error_reboot"), "Dialog(Clone)/button1");
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void Error_AccountUnknownToTheServer_Reboots()
	{
		using var run = new GameRun();
		run.NewPlayer("tama", 0);
		// the server has lost its accounts
		run.server.Dispose();
		// A new server with no state file holds no accounts, so the next request for the
		// registered player gets 504, which sends the game back to the title.
		using var fresh = new GameServer().Start();
		Environment.SetEnvironmentVariable("GAME_SERVER", fresh.Origin);
		run.ReadUntil(() => run.Shows("messageLabel: " + Localization.Get("dialog_net_504")), "504");
		TitleAfter(run, Localization.Get("dialog_net_504"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void Error_DataUpdate_RestartsAndTakesTheNewData()
	{
		using var run = new GameRun();
		run.NewPlayer("tama", 0);
		run.InRoom();
		// the server's data updated while the player is in the room; the bar asks with a version check
		run.server.DataVersion = 2;
		run.TapIn("BarButton(Clone)");
		run.ReadUntil(() => run.Shows("messageLabel: " + Localization.Get("dialog_net_903")), "903");
		TitleAfter(run, Localization.Get("dialog_net_903"));
		run.Tap("startButton");
		run.Until(() => GameSystem.currentSceneNo == defSystem.Scene.ROOM, "room");
		Assert.Equal("2", PlayerInfo.instance.getStr(PlayerInfo.eKey.VersionData));
		run.Frames(120);
		Assert.False(run.Shows(Localization.Get("dialog_net_903")));
		Assert.Empty(EngineLoop.Exceptions);
	}
}
