using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Jobs 26, 27: the room's config (settings, support mail, transfer-out); server errors, maintenance, version-up.</summary>
public class ConfigErrorTests
{
	static bool AtTitle() => UnityEngine.Object.FindObjectOfType<scn_Title>()?.isInitialized == true;

	/// <summary>What the game logs while the action runs.</summary>
	static string Log(Action p_Action)
	{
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
		run.ReadUntil(() => Host.Find("DialogNews(Clone)/closeButton") != null, "news");
		run.TapIn("DialogNews(Clone)/closeButton");
		run.TapIn("DialogLoginBonus(Clone)/okButton");
		run.TapIn("ConfigButton(Clone)");
		run.TapIn("DialogConfig(Clone)/soundButton");
		run.Tap("DialogConfig(Clone)/pushButton");
		Assert.Equal(0f, SoundManager.instance.bgmVolume);
		string mail = Log(() => { run.Tap("DialogConfig(Clone)/supportButton"); run.Frames(5); });
		Assert.Contains("showEmailComposer to=" + def.c_SupportEMail, mail);

		run.Tap("DialogConfig(Clone)/transferButton");
		run.TapIn("DialogTransferConfirm(Clone)/okButton");
		run.TapIn("DialogTransferConfirm2(Clone)/yesButton");
		run.Until(() => Host.Find("DialogTransferComplete(Clone)/okButton") != null, "transfer code");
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
}
