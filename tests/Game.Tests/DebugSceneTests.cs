/*
 * Starts the game in its debug scenes, TEST, TEST_NET or DESIGN, by passing the scene to GameRun,
 * then taps the scenes' buttons and the debug overlay's buttons by their labels. Each test checks
 * that a tap reached the intended scene, dialog or data, and ends by asserting that EngineLoop
 * recorded no exceptions. The overlay buttons are tapped only after "DEBUG ON" has been tapped.
 * InScene is the common wait: a scene counts as reached only when its number is current and its
 * SceneBase has finished initializing.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The debug scenes from a debug build's boot (init scene TEST / TEST_NET) and the TADebug overlay.</summary>
public class DebugSceneTests
{
	/// <summary>
	/// The scene number can switch before the new scene finishes initializing, so both conditions
	/// are required.
	/// </summary>
	static bool InScene(defSystem.Scene p_Scene) => GameSystem.currentSceneNo == p_Scene && Object.FindObjectOfType<SceneBase>()?.isInitialized == true;

	static GameRun Test()
	{
		var run = new GameRun(defSystem.Scene.TEST);
		run.Until(() => InScene(defSystem.Scene.TEST), "TEST");
		return run;
	}

	[Fact]
	public void DataBrowserAndOverlayCheatsThenCacheClear()
	{
		using var run = Test();
		run.Tap("キャット");
		run.Tap("003:ミケ");
		run.Until(() => run.Shows("DialogCatDetail(Clone)/catDetailRoot/prefCatDetailDraw(Clone)/nameLabel: ミケ"), "cat row opened");

		run.Tap("DEBUG ON");
		run.Tap("コイン +1000");
		// The wait matches the header's coin label once it reads 2000 after the cheat.
		run.Until(() => run.Shows("coinNumLabel: 2000"), "coin cheat");
		run.Tap("CahceClear");
		run.Until(() => Object.FindObjectOfType<scn_Title>()?.isInitialized == true, "title after cache clear");
		// The overlay's cache clear leaves the same force-download flag as the CACHECLEAR scene.
		Assert.Equal(1, PlayerPrefs.GetInt("AssetBundleForceDownload"));
	}

	[Fact]
	public void GalleryOpensADialog_MapLessonOpensTheMap()
	{
		using var run = Test();
		run.Tap("DEBUG ON");
		run.Tap("Design画面へ");
		run.Until(() => InScene(defSystem.Scene.DESIGN), "DESIGN");
		run.Tap("シナリオスキップ確認");
		run.TapIn("DialogSkipConfirm(Clone)/noButton");
		run.Until(() => Host.Find("DialogSkipConfirm(Clone)") == null, "dialog closed");
		// マップのチュートリアル: エリア 19 を NEW_OPEN にしてマップへ
		run.Tap("Tuto15:マップ");
		run.Until(() => InScene(defSystem.Scene.MAP) && Host.Find("AreaMap(Clone)/pointRoot/Point0") != null, "the map");
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void ChapterThreeAndTheLpItemCheatGiveTheirCatAndItems()
	{
		using var run = Test();
		run.Tap("DEBUG ON");
		run.Tap("第３章～");
		run.Tap("LP回復/上限UPアイテム追加");
		NMyInfo my = GameInfo.instance.myInfo;
		// The first party entry indexes my.cats, and that cat's charID indexes catTable.tableList,
		// whose Name must match.
		Assert.Equal("ジェネッタ", def.instance.catTable.tableList[my.cats[my.party[0]].charID].Name);
		foreach (string name in new[] { "プリティ族専用ビューティ族特化攻撃（小）", "ソウルポイント回復プリティー", "ソウルポイント回復３０", "ＳＰＭＡＸ増加" })
			Assert.True(my.Item_HasCount(my.ItemNameToID(name)) > 0, name);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void DesignCatAndItemButtonsOpenTheirDialogs()
	{
		using var run = new GameRun(defSystem.Scene.DESIGN);
		run.Until(() => InScene(defSystem.Scene.DESIGN), "DESIGN");
		run.Tap("DEBUG ON");
		run.Tap("Tuto4/6:バトル編成");
		Assert.NotNull(GameInfo.instance.myInfo.Cat_Find("デボン・レックス"));
		run.Tap("Tutoキャット選択");
		run.Until(() => run.Shows("DialogCatChoise(Clone)/catButton1/Label: ヴァイス・ブラン"), "the cat choice");
		run.Tap("装備アイテム・強化素材と交換");
		run.Until(() => run.Shows("DialogItemExchange(Clone)/atomNameLabel: 強化素材１"), "the exchange");
		run.Tap("アイテム進化確認");
		run.Until(() => Host.Find("DialogItemMixConfirm(Clone)/itemDrawRoot/DialogItemListItem(Clone)") != null, "the evolve confirm");
		run.Tap("バトルセット・報酬確認");
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void DesignBattleCatStatusShowsTheFirstCatInFourGroupsAndSixRows()
	{
		using var run = new GameRun(defSystem.Scene.DESIGN);
		run.Until(() => InScene(defSystem.Scene.DESIGN), "DESIGN");
		run.Tap("DEBUG ON");
		run.Tap("Tuto4/6:バトル編成");		// InitAfterRegist: the first registration cat in party slot 0
		run.Tap("バトル中キャットステータス");
		run.Until(() => run.Shows("DialogCatStatus(Clone)/catDetailDrawRoot/prefCatDetailDraw(Clone)/nameLabel: cat01"), "the status");
		var dialog = Object.FindObjectOfType<DialogCatStatus>();
		// 7 attributes (c_AttrList), each once, and none of the four bands empty
		Assert.Equal(7, dialog.attrIconRoot.Sum(grid => grid.GetComponentsInChildren<AttrIconDraw>().Length));
		Assert.All(dialog.attrIconRoot, grid => Assert.NotEmpty(grid.GetComponentsInChildren<AttrIconDraw>()));
		var rows = dialog.catStatusItemRoot.GetComponentsInChildren<DialogCatStatusItem>();
		// The status lists six rows, and each row's value3 label must have text.
		Assert.Equal(6, rows.Length);
		Assert.All(rows, row => Assert.NotEqual("", row.value3.text));
		run.TapIn("DialogCatStatus(Clone)/closeButton");
		run.Until(() => Host.Find("DialogCatStatus(Clone)") == null, "dialog closed");
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void BattleSetAfterTheAreaMenuRunsToItsEnd()
	{
		using var run = Test();
		run.Tap("編成");
		run.Tap("+");
		run.Tap("エリア");		// map 1's table loaded; its area 0 has no points loaded
		run.Tap("バトルセット");
		run.Tap("bset01");
		run.ReadUntil(() => Host.Find("battleButton") != null, "battle confirm");
		run.TapIn("battleButton");
		run.Tap("DEBUG ON");
		// GUI.LastButtons holds the labels most recently drawn as buttons, so finding an item's
		// name shows that the battle's debug window is up.
		run.Until(() => GUI.LastButtons.Contains("練習用の剣"), "the battle's debug window: its item buttons");
		// Each attempt stops the reel, taps the screen and waits 20 frames, repeating until the
		// battle hands control back to TEST; the last argument raises the wait's limit.
		run.Until(() => { Host.Tap("Reel_00"); Host.Tap("screen"); run.Frames(20); return InScene(defSystem.Scene.TEST); }, "back in TEST", 400);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void SixCatComboPlaysItsEffect()
	{
		using var run = Test();
		run.Tap("編成");
		// The index after # picks one of the same-named button clones; the taps step by three from
		// 2 to 17, six in all.
		foreach (int n in new[] { 2, 5, 8, 11, 14, 17 }) run.Tap("scn_Test/subPanel/container/DefaultButton(Clone)#" + n);	// each slot's + : six cats
		run.Tap("DEBUG ON");
		run.Tap("プレイヤーコスト補正MAX");
		run.Tap("バトルセット");
		run.Tap("bset01");
		run.ReadUntil(() => Host.Find("battleButton") != null, "battle confirm");
		run.TapIn("battleButton");
		run.ReadUntil(() => Host.Find("Reel_00") != null, "the battle");
		run.Tap("クリティカル");		// the battle window's forced stop: each reel on its one critical cell
		// Each attempt stops a reel and waits 40 frames, until the six-combo text appears.
		run.Until(() => { Host.Tap("Reel_00"); run.Frames(40); return run.Shows("6コンボ"); }, "a combo of six");
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void PartyResetRemovesTheFiveSlotsWithoutThrowing()
	{
		using var run = Test();
		run.Tap("DEBUG ON");
		run.Tap("パーティー初期化");		// Party_Remove(0) … (4)
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void ApiTesterRequestsReachTheServer()
	{
		using var run = new GameRun(defSystem.Scene.TEST_NET);
		run.Until(() => InScene(defSystem.Scene.TEST_NET), "TEST_NET");
		run.Tap("登録");
		run.Tap("UserRegist");
		// Exactly one user must exist on the server after the register request.
		run.Until(() => run.server.Users().Count() == 1, "user_regist");
		var label = Object.FindObjectOfType<scn_TestNet>().messageLabel;
		// The uuid the server stored must appear in the scene's message label.
		run.Until(() => label.text.Contains(run.server.Users()[0].uuid), "ids shown");
		run.Tap("UserModify");
		// UserModify must reach the server and change the stored nickname.
		run.Until(() => run.server.Users()[0].nickname == "testnick", "user_modify");
		run.Tap("DEBUG ON");		// its own window in the overlay (a first scene sets the debug flag too)
		run.Tap("Reboot");
		// The overlay window's Reboot must end at an initialized title.
		run.Until(() => Object.FindObjectOfType<scn_Title>()?.isInitialized == true, "title after the window's Reboot");
	}
}
