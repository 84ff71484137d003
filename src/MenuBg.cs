/*
 * Keeps one persistent background texture behind the menu UI and swaps it by screen type. Create
 * makes a singleton that survives scene loads and parents it under the low layer's top align. Set
 * records the current type and loads its image asynchronously from the menu_bg asset bundle. Push
 * saves the current type on a stack first, and Pop restores the last saved one. TextureSet
 * destroys the previous texture and reparents the object to the align matching the image's pivot.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class MenuBg : MonoBehaviour
{
	public UITexture background;

	Texture2D m_Tex;

	Stack<eType> typeStack;
	eType currentType;

	struct stBg {
		public string		fileName;
		public string		fileFormat;
		public UIWidget.Pivot	pivot;
		public stBg( string p_FileName, string p_Format, UIWidget.Pivot p_Pivot )
		{
			fileName	= p_FileName;
			fileFormat	= p_Format;
			pivot		= p_Pivot;
		}
	}
	/// <summary>
	/// Indexed by (int)eType, so entries must stay in the same order as the enum. None has no file
	/// and clears the background.
	/// </summary>
	static stBg[]	c_Bg = {
		new stBg(null, null, UIWidget.Pivot.Bottom),// None

		new stBg("ui_bg01", "jpg", UIWidget.Pivot.Bottom),// Menu       :メインと庁舎
		new stBg("ui_bg_title", "jpg", UIWidget.Pivot.Top),// Title
		new stBg("ui_bg_home", "jpg", UIWidget.Pivot.Center),// Room  :ルーム
		new stBg("ui_bg_bar", "jpg", UIWidget.Pivot.Center),// Bar   :バー
		new stBg("ui_picture_02", "jpg", UIWidget.Pivot.Bottom),// PalaceEnt   :宮殿
		new stBg("ui_bg_senkyo", "jpg", UIWidget.Pivot.Bottom),// Election   :選挙
		
		new stBg("ui_bg01", "jpg", UIWidget.Pivot.Bottom),
		new stBg("ui_bg01", "jpg", UIWidget.Pivot.Bottom),
		new stBg("ui_bg01", "jpg", UIWidget.Pivot.Bottom), //9:絵本選択


		new stBg("ui_bg01", "jpg", UIWidget.Pivot.Bottom), //10:絵本本体
	};


	#region instance
	public enum eType {
		None,

		Menu,
		Title, 
		Room, 
		Bar, 
		PalaceEnt, 
		Election, 

		Gacha,
		SBox,

		BookSelect,
		BookReader,
	}
	

	public static MenuBg instance
	{
		get { return s_Instance; }
	}
	static MenuBg	s_Instance = null;
	/// <summary>
	/// Destroys the existing singleton outright, so the next Create builds a fresh one.
	/// </summary>
	public static void ColdInit()
	{
		if (s_Instance != null) {
			DestroyImmediate(s_Instance.gameObject);
			s_Instance = null;
		}
	}
	
	public static MenuBg Create()
	{
		// Repeated calls return the existing object; Init runs only on first creation.
		if (s_Instance != null) {
			return s_Instance;
		}
		
		MenuBg l_NewObject = (new GameObject("MenuBg:"+GameSystem.currentSceneNo)).AddComponent<MenuBg>();
		l_NewObject.gameObject.AddComponent<DontDestroy> ();
		l_NewObject.Init();

		//通常のアラインに乗っかると、適当なアラインの高さに引っ張られる
		//中途半端に高さが足りなくて、Windowサイズが中途半端なのが出来上がっちゃう。
		//なので、アラインを変える
		l_NewObject.background.pivot = UIWidget.Pivot.Top;
		GameUtils.AttachChild( PanelManager.instance.alignmanLow.alignTop.gameObject, l_NewObject.gameObject );
		l_NewObject.background.transform.localScale = Vector3.one;
		
		s_Instance = l_NewObject;
		return l_NewObject;
	}
	#endregion

	void Init()
	{
		background	= gameObject.AddComponent<UITexture>();
		typeStack	= new Stack<eType>();
		currentType = eType.None;
	}

	/// <summary>
	/// 指定されたタイプの背景に設定
	/// </summary>
	/// <param name="p_Type">指定する背景</param>
	public void Set(eType p_Type, float p_FadeTime = 0, ResourceManager.OnTexturePngLoaded p_Callback = null)
	{
		// currentType changes at once, while the texture arrives later in the loader callback.
		currentType = p_Type;
		Load(p_Type, p_FadeTime, p_Callback);
	}

	/// <summary>
	/// 指定された背景に設定し、その前の背景を保存
	/// </summary>
	/// <param name="p_Type">指定する背景</param>
	public void Push(eType p_Type, float p_FadeTime = 0, ResourceManager.OnTexturePngLoaded p_Callback = null)
	{
		typeStack.Push(currentType);
		Set(p_Type, p_FadeTime, p_Callback);
	}

	/// <summary>
	/// 保存してあった背景に戻す
	/// </summary>
	public void Pop(float p_FadeTime = 0, ResourceManager.OnTexturePngLoaded p_Callback = null)
	{
		eType type = eType.None;
		// An empty stack falls back to None, which clears the background.
		if (typeStack.Count > 0)
		{
			type = typeStack.Pop();
		}
		Set(type, p_FadeTime, p_Callback);
	}

	/// <summary>
	/// 背景とストックをクリア
	/// </summary>
	public void Clear()
	{
		Set(eType.None);
		typeStack.Clear();
	}

	void Load(eType p_Type, float p_FadeTime, ResourceManager.OnTexturePngLoaded p_Callback = null)
	{
		string	a_FileName	= c_Bg[(int)p_Type].fileName;
		string	a_Format	= c_Bg[(int)p_Type].fileFormat;
		UIWidget.Pivot	a_Pivot	= c_Bg[(int)p_Type].pivot;

		// None skips the bundle load and calls back at once with a null texture.
		if (p_Type == eType.None) {
			TextureSet(null, a_Pivot);

			if( p_Callback != null )
				p_Callback( m_Tex, 0);
			return;
		}


		HotdogAssetBundleLoader.LoadAsync("menu_bg", (bool stat) =>
		{
			if (stat)
			{
				Texture2D tex = HotdogResourceManager.MenuBg_Load(a_FileName, "jpg");
				// A fade time of exactly zero swaps immediately; any other value goes through the
				// fade coroutine.
				if (p_FadeTime == 0)
				{
					TextureSet(tex, a_Pivot);

					if( p_Callback != null )
						p_Callback( tex, 0);
				}
				else
				{
					TextureSet_Fade(tex, a_Pivot, p_FadeTime, p_Callback);
				}
			}
			else
			{
				// On a failed load the background is cleared and the callback is not invoked.
				TextureSet(null, a_Pivot);
			}

			// The bundle is released after each load attempt, whether it succeeded or failed.
			HotdogAssetBundleLoader.Unload("menu_bg", true);
		});
	}

	void TextureSet(Texture2D p_Tex, UIWidget.Pivot a_Pivot)
	{
		// The previous texture is destroyed here, so any texture passed in is destroyed on the
		// next change.
		TextureDelete();

		m_Tex = p_Tex;
		background.mainTexture = m_Tex;

		if (m_Tex == null) {
			return;
		}

		// The widget is sized to the texture's pixels before the pivot and parent change, and
		// anchors are refreshed last.
		background.MakePixelPerfect();
		background.pivot = a_Pivot;

		//背景の場所を適切にする
		if (a_Pivot == UIWidget.Pivot.Center) {
			GameUtils.AttachChild( PanelManager.instance.alignmanLow.alignCenter.gameObject, gameObject );
			gameObject.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
		}
		else if(a_Pivot == UIWidget.Pivot.Top)
		{
			GameUtils.AttachChild( PanelManager.instance.alignmanLow.alignTop.gameObject, gameObject );
			gameObject.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
		}
		else if(a_Pivot == UIWidget.Pivot.Bottom)
		{
			GameUtils.AttachChild( PanelManager.instance.alignmanLow.alignBottom.gameObject, gameObject );
			gameObject.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
		}

		background.ResetAndUpdateAnchors();
	}

	void TextureSet_Fade(Texture2D p_Tex, UIWidget.Pivot p_Pivot, float p_FadeTime, ResourceManager.OnTexturePngLoaded p_Callback)
	{
		StartCoroutine(TextureSet_FadeExec(p_Tex, p_Pivot, p_FadeTime, p_Callback));
	}
	IEnumerator TextureSet_FadeExec(Texture2D p_Tex, UIWidget.Pivot p_Pivot, float p_FadeTime, ResourceManager.OnTexturePngLoaded p_Callback)
	{
		// The fade time is split evenly. With 1 second, alpha goes to 0 over 0.5 s, the texture
		// swaps, and alpha returns to 1 over 0.5 s before the callback runs.
		TweenAlpha.Begin(background.gameObject, p_FadeTime*0.5f, 0);
		yield return new WaitForSeconds( p_FadeTime*0.5f );

		TextureSet(p_Tex, p_Pivot);
		TweenAlpha.Begin(background.gameObject, p_FadeTime*0.5f, 1);
		yield return new WaitForSeconds( p_FadeTime*0.5f );
		if (p_Callback != null) p_Callback(p_Tex, 0);
	}

	void TextureDelete()
	{
		if (m_Tex != null) {
			background.mainTexture = null;
			Object.Destroy(m_Tex);
			m_Tex = null;
		}
	}

	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{	
	}	
}
