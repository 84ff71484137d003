using UnityEngine;
using obvitro.consts;

public class DialogIconMessage : Dialog
{
	public GameObject lineRoot0;
	public GameObject lineRoot1;
	public UISprite icon0;
	public UISprite icon1;
	public UILabel label0;
	public UILabel label1;
	public UITexture iconTex0;
	public UITexture iconTex1;
	public GameObject catIconRoot0;
	public GameObject catIconRoot1;
	/// <summary>
	/// Prefab cloned once for each cat line; the clones are parented under catIconRoot0 or
	/// catIconRoot1.
	/// </summary>
	public CatIconDraw prefCatIconDraw;

	/// <summary>
	/// Both title sprites stay as the prefab has them until TitleSet enables them.
	/// </summary>
	public UISprite titleBgSp;
	public UISprite titleLabelSp;

	// シンプルなダイアログ生成（文字一行、スプライト一枚）
	public static DialogIconMessage Create(string p_IconName0, string p_Message0, Transform parent, Dialog.onDialogButtonDidPush del)
	{
		DialogIconMessage dialog = ResourceManager.PrefabLoadAndInstantiate<DialogIconMessage>("Menu/DialogIconMessage");
		dialog.AttachParent(parent);
		// Init runs while the object is inactive, so nothing is drawn until the caller activates
		// it.
		dialog.gameObject.SetActive(false);
		// Null second icon and message make Init collapse the dialog to one line.
		dialog.Init(p_IconName0, p_Message0, null, null, del);
		return dialog;
	}

	// シンプルなダイアログ生成（文字二行、スプライト二枚）
	public static DialogIconMessage Create(string p_IconName0, string p_Message0, string p_IconName1, string p_Message1, Transform parent, Dialog.onDialogButtonDidPush del)
	{
		DialogIconMessage dialog = ResourceManager.PrefabLoadAndInstantiate<DialogIconMessage>("Menu/DialogIconMessage");
		dialog.AttachParent(parent);
		dialog.gameObject.SetActive(false);
		dialog.Init(p_IconName0, p_Message0, p_IconName1, p_Message1, del);
		return dialog;
	}

	public void Init(string p_IconName0, string p_Message0, string p_IconName1, string p_Message1, Dialog.onDialogButtonDidPush p_Del)
	{
		del = p_Del;

		// A null sprite name hides the icon; otherwise the sprite is resized to its source pixel
		// size.
		if (p_IconName0 != null) {
			this.icon0.spriteName = p_IconName0;
			this.icon0.MakePixelPerfect ();
		} else {
			this.icon0.enabled = false;
		}

		if (p_IconName1 != null) {
			this.icon1.spriteName = p_IconName1;
			this.icon1.MakePixelPerfect ();
		} else {
			this.icon1.enabled = false;
		}

		this.label0.text = def.Keyword_Conv (p_Message0);
		this.label1.text = def.Keyword_Conv (p_Message1);

		if (p_IconName1 == null && p_Message1 == null) {
			this.lineRoot1.SetActive (false);

			Vector3 pos = this.lineRoot0.transform.localPosition;
			pos.y = 0;
			this.lineRoot0.transform.localPosition = pos;
		}

		// This variant uses sprites, so the texture icons are turned off.
		this.iconTex0.enabled = false;
		this.iconTex1.enabled = false;
	}

	// シンプルなダイアログ生成（文字一行、スプライト一枚）
	public static DialogIconMessage CreateForItem(int p_nItemID0, string p_Message0, Transform parent, Dialog.onDialogButtonDidPush del)
	{
		DialogIconMessage dialog = ResourceManager.PrefabLoadAndInstantiate<DialogIconMessage>("Menu/DialogIconMessage");
		dialog.AttachParent(parent);
		dialog.gameObject.SetActive(false);
		// Item ID 0 and a null message for the second line give the single-line layout.
		dialog.InitForItem(p_nItemID0, p_Message0, 0, null, del);
		return dialog;
	}

	// シンプルなダイアログ生成（文字二行、スプライト二枚）
	public static DialogIconMessage CreateForItem(int p_nItemID0, string p_Message0, int p_nItemID1, string p_Message1, Transform parent, Dialog.onDialogButtonDidPush del)
	{
		DialogIconMessage dialog = ResourceManager.PrefabLoadAndInstantiate<DialogIconMessage>("Menu/DialogIconMessage");
		dialog.AttachParent(parent);
		dialog.gameObject.SetActive(false);
		dialog.InitForItem(p_nItemID0, p_Message0, p_nItemID1, p_Message1, del);
		return dialog;
	}

	public void InitForItem(int p_nItemID0, string p_Message0, int p_nItemID1, string p_Message1, Dialog.onDialogButtonDidPush p_Del)
	{
		del = p_Del;

		// Item ID 0 means no icon for that line.
		if (p_nItemID0 != 0) {
			this.iconTex0.mainTexture = HotdogResourceManager.ItemIcon_Load (p_nItemID0);
			this.iconTex0.MakePixelPerfect ();
		} else {
			this.iconTex0.enabled = false;
		}

		if (p_nItemID1 != 0) {
			this.iconTex1.mainTexture = HotdogResourceManager.ItemIcon_Load (p_nItemID1);
			this.iconTex1.MakePixelPerfect ();
		} else {
			this.iconTex1.enabled = false;
		}

		this.label0.text = def.Keyword_Conv (p_Message0);
		this.label1.text = def.Keyword_Conv (p_Message1);

		// Same collapse rule as Init, with item ID 0 standing for no icon.
		if (p_nItemID1 == 0 && p_Message1 == null) {
			this.lineRoot1.SetActive (false);

			Vector3 pos = this.lineRoot0.transform.localPosition;
			pos.y = 0;
			this.lineRoot0.transform.localPosition = pos;
		}

		// This variant uses item textures, so the sprite icons are turned off.
		this.icon0.enabled = false;
		this.icon1.enabled = false;
	}


	/// <summary>
	/// Shows the title background and puts the given sprite name on the title label, sized to its
	/// pixel size.
	/// </summary>
	public void TitleSet(string p_TitleSpName)
	{
		titleBgSp.enabled = true;
		titleLabelSp.spriteName = p_TitleSpName;
		titleLabelSp.MakePixelPerfect ();
		titleLabelSp.enabled = true;
	}



	/// <summary>
	/// マイキャットアイコン表示ダイアログ
	/// </summary>
	/// <param name="p_nCatID0">ネコID</param>
	/// <param name="p_nCatRank0">ネコランク</param>
	/// <param name="p_nSp0">特化レベル</param>
	/// <param name="p_bIsKakera"> かけらの場合 TRUE</param>
	/// <param name="p_Message0">ネコの横に表示させるメッセージ</param>
	/// <param name="parent">親object。基本的にないと思う。</param>
	/// <param name="del"></param>
	/// <returns></returns>
	public static DialogIconMessage CreateForCat(int p_nCatID0, int p_nCatRank0, int p_nSp0, bool p_bIsKakera, string p_Message0, Transform parent, Dialog.onDialogButtonDidPush del)
	{
		DialogIconMessage dialog = ResourceManager.PrefabLoadAndInstantiate<DialogIconMessage>("Menu/DialogIconMessage");
		dialog.AttachParent(parent);
		dialog.gameObject.SetActive(false);
		// Zero ID, rank and level, false and null for the second cat give one cat line and the
		// single-line layout.
		dialog.InitForCat(p_nCatID0, p_nCatRank0, p_nSp0, p_bIsKakera, p_Message0, 0, 0, 0, false, null, del);
		return dialog;
	}

	/// <summary>
	/// マイキャットアイコン表示ダイアログ
	/// </summary>
	/// <param name="p_nCatID0">ネコ０ ID</param>
	/// <param name="p_nCatRank0">ネコ０ ランク</param>
	/// <param name="p_nSp0"> ネコ０ 特化レベル</param>
	/// <param name="p_bIsKakera0"> ネコ０ かけらの場合 TRUE</param>
	/// <param name="p_Message0">ネコ０の横に表示させるメッセージ</param>
	/// <param name="p_nCatID1">ネコ１ ID</param>
	/// <param name="p_nCatRank1">ネコ１ ランク</param>
	/// <param name="p_nSp1"> ネコ１ 特化レベル</param>
	/// <param name="p_bIsKakera1"> ネコ１ かけらの場合 TRUE</param>
	/// <param name="p_Message1">ネコ１の横に表示させるメッセージ</param>
	/// <param name="p_Del"></param>
	public void InitForCat(int p_nCatID0, int p_nCatRank0, int p_nSp0, bool p_bIsKakera0, string p_Message0, int p_nCatID1, int p_nCatRank1, int p_nSp1, bool p_bIsKakera1, string p_Message1, Dialog.onDialogButtonDidPush p_Del)
	{
		del = p_Del;

		if (p_nCatID0 != 0) {
			// Each cat gets its own clone, set up from ID, rank, level and the fragment flag,
			// given a depth offset of 4 and parented under its line root.
			CatIconDraw catIconDraw = GameObject.Instantiate (prefCatIconDraw) as CatIconDraw;
			catIconDraw.Set (p_nCatID0, p_nCatRank0, p_nSp0, p_bIsKakera0);
			TANGUIUtil.DepthOffset(catIconDraw.gameObject, 4);
			GameUtils.AttachChild (catIconRoot0, catIconDraw.gameObject);
		}

		if (p_nCatID1 != 0) {
			CatIconDraw catIconDraw = GameObject.Instantiate (prefCatIconDraw) as CatIconDraw;
			catIconDraw.Set (p_nCatID1, p_nCatRank1, p_nSp1, p_bIsKakera1);
			TANGUIUtil.DepthOffset(catIconDraw.gameObject, 4);
			GameUtils.AttachChild (catIconRoot1, catIconDraw.gameObject);
		}

		this.label0.text = def.Keyword_Conv (p_Message0);
		this.label1.text = def.Keyword_Conv (p_Message1);

		// Collapse rule again, with cat ID 0 standing for no second icon.
		if (p_nCatID1 == 0 && p_Message1 == null) {
			this.lineRoot1.SetActive (false);

			Vector3 pos = this.lineRoot0.transform.localPosition;
			pos.y = 0;
			this.lineRoot0.transform.localPosition = pos;
		}

		// Cat icons are separate child objects, so all four sprite and texture icons are disabled.
		this.icon0.enabled = false;
		this.icon1.enabled = false;
		this.iconTex0.enabled = false;
		this.iconTex1.enabled = false;
	}



	/// <summary>
	/// ネコゲットダイアログ
	/// </summary>
	/// <param name="p_nCatID0">表示するネコのID</param>
	/// <param name="p_nCatRank0">表示するネコのランク</param>
	/// <param name="p_nSp0">表示するネコの特化レベル</param>
	/// <param name="p_bIsKakera">表示するネコのかけら時はTRUE</param>
	/// <param name="p_Message0">ネコの横に表示するメッセージ</param>
	/// <param name="parent">親object。基本的に指定しないと思います。</param>
	/// <param name="del"></param>
	/// <returns></returns>
	public static DialogIconMessage CreateForCatGet(int p_nCatID0, int p_nCatRank0, int p_nSp0, bool p_bIsKakera, string p_CatName0, string p_Message0, Transform parent, Dialog.onDialogButtonDidPush del)
	{
		DialogIconMessage dialog = ResourceManager.PrefabLoadAndInstantiate<DialogIconMessage>("Menu/DialogCatGet");
		dialog.AttachParent(parent);
		dialog.gameObject.SetActive(false);
		// After InitForCatGet, the cast on the next line binds the title call to Dialog's
		// TitleSet, not the sprite-name TitleSet declared in this class, so the cat name goes to
		// the base version.
		dialog.InitForCatGet(p_nCatID0, p_nCatRank0, p_nSp0, p_bIsKakera, p_Message0, del);
		((Dialog)dialog).TitleSet (p_CatName0);
		return dialog;
	}

	/// <summary>
	/// ネコゲットダイアログ
	/// </summary>
	/// <param name="p_nCatID0">表示するネコのID</param>
	/// <param name="p_nCatRank0">表示するネコのランク</param>
	/// <param name="p_nSp0">表示するネコの特化レベル</param>
	/// <param name="p_bIsKakera0">表示するネコのかけら時はTRUE</param>
	/// <param name="p_Message0">ネコの横に表示するメッセージ</param>
	/// <param name="p_Del"></param>
	public void InitForCatGet(int p_nCatID0, int p_nCatRank0, int p_nSp0, bool p_bIsKakera0, string p_Message0, Dialog.onDialogButtonDidPush p_Del)
	{
		del = p_Del;

		if (p_nCatID0 != 0) {
			CatIconDraw catIconDraw = GameObject.Instantiate (prefCatIconDraw) as CatIconDraw;
			catIconDraw.Set (p_nCatID0, p_nCatRank0, p_nSp0, p_bIsKakera0);
			TANGUIUtil.DepthOffset(catIconDraw.gameObject, 4);
			GameUtils.AttachChild (catIconRoot0, catIconDraw.gameObject);
		}

		// Only label0 is set; label1 keeps the prefab's text.
		this.label0.text = def.Keyword_Conv (p_Message0);

		this.icon0.enabled = false;
		this.iconTex0.enabled = false;
	}

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}

}
