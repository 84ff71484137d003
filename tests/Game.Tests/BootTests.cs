using UnityEngine;
using Xunit;

/// <summary>Jobs 1, 2, 28, 29: boot (resuming a battle), notice and terms, cache clear, reboot.</summary>
public class BootTests
{
	static scn_Title Title() => Object.FindObjectOfType<scn_Title>();
	static bool AtTitle() => Title() != null && Title().isInitialized;

	[Fact]
	public void Notice_StoresTermsDate_ThenTitle()
	{
		using var run = new GameRun();
		run.Until(() => PlayerInfo.instance != null, "player info");
		Assert.False(PlayerInfo.instance.isRiyoukiyakuConfirmed());
		run.Until(AtTitle, "title");
		long date = PlayerInfo.instance.getLong(PlayerInfo.eKey.RiyoukiyakuConfirmDate);
		Assert.InRange(GameUtils.UnixTime(System.DateTime.Now) - date, 0, 60);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void Reboot_TearsDown_ThenTitle()
	{
		using var run = new GameRun();
		run.Until(AtTitle, "title");
		Object oldUi = PanelManager.instance, oldCommon = CommonUI.instance, oldTitle = Title();
		GameSystem.SceneMove(defSystem.Scene.REBOOT, () => { });
		run.Until(() => oldUi == null && oldCommon == null && oldTitle == null && AtTitle(), "title after reboot");
		Assert.NotNull(PanelManager.instance.alignmanMid);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void CacheClear_ForcesDownload_ThenTitle()
	{
		using var run = new GameRun();
		run.Until(AtTitle, "title");
		Object oldTitle = Title();
		GameSystem.SceneMove(defSystem.Scene.CACHECLEAR, () => { });
		run.Until(() => oldTitle == null && AtTitle(), "title after cache clear");
		Assert.Equal(1, PlayerPrefs.GetInt("AssetBundleForceDownload"));
		Assert.Empty(EngineLoop.Exceptions);
	}
}
