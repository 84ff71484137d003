/*
 * Shows a large trimmed character image, an attribute icon and a row of repeated mark sprites laid
 * out by a UIGrid. The image is loaded asynchronously and the attribute icon is instantiated from
 * a prefab. Set fills all three, adding p_nOshimenTimes marks and repositioning the grid once at
 * the end. Oshimen_Add and Oshimen_Clear change the marks afterwards, and OnDestroy destroys
 * whatever texture the async load assigned.
 */
using UnityEngine;

public class CatIconDrawL : MonoBehaviour 
{
	// UI
	public	UIButtonTween	button;
	public	UITexture	iconTex;
	public	GameObject	attrIconDrawRoot;
	public	AttrIconDraw	prefAttrIconDraw;
	public	UIGrid	oshimenContainer;
	public	UISprite	prefOshimenMarkDraw;
	private	AttrIconDraw	m_AttrIconDraw;
	
	// debug
	public int dbgCharID;
	public int dbgCharRank;
	public int dbgSp;
	public bool dbgIsKakera;

	//-----------------------------------------------------------------
	// set
	public void Set(int p_nCharID, int p_nCharRank, int p_nSp, bool p_bIsKakera, int p_nOshimenTimes)
	{
		CharTable.Data tableData = def.instance.catTable.tableList[p_nCharID];

		dbgCharID = p_nCharID;
		dbgCharRank = p_nCharRank;
		dbgSp = p_nSp;
		dbgIsKakera = p_bIsKakera;

		HotdogResourceManager.CatImageTrim_LoadAsync(p_nCharID, p_nCharRank, p_bIsKakera, delegate(Texture2D tex, Rect rect){
			iconTex.mainTexture = tex;

			// The callback may deliver a null texture, so the UV rect that selects the trimmed
			// region is applied only when a texture arrived.
			if(iconTex.mainTexture != null)
			{
				iconTex.uvRect = rect;
			}
		});

		CharTable.Data data = def.instance.catTable.tableList[p_nCharID];
		obvitro.consts.eATTR attr = data.Attr;

		// 属性アイコン表示
		m_AttrIconDraw = GameObject.Instantiate(prefAttrIconDraw) as AttrIconDraw;
		m_AttrIconDraw.attr = tableData.Attr;
		GameUtils.AttachChild(attrIconDrawRoot, m_AttrIconDraw.gameObject);
		TANGUIUtil.DepthOffset(m_AttrIconDraw.gameObject, 8);
		
		for(int i = 0; i < p_nOshimenTimes; ++i)
		{
			// Passing false defers layout, so the grid is repositioned once after the loop instead
			// of once per mark.
			Oshimen_Add(false);
		}

		oshimenContainer.Reposition();
	}

	//-----------------------------------------------------------------
	// 推し活動の状態を一つ追加する
	public void Oshimen_Add(bool p_bResetPosition)
	{
		UISprite spr = GameObject.Instantiate(prefOshimenMarkDraw) as UISprite;
		GameUtils.AttachChild(oshimenContainer.gameObject, spr.gameObject);

		if(p_bResetPosition)
		{
			oshimenContainer.Reposition();
		}
	}

	//-----------------------------------------------------------------
	public void Oshimen_Clear()
	{
		// Unity's Destroy takes effect at the end of the frame, so the children still count in the
		// grid during the current frame.
		foreach (Transform child in oshimenContainer.GetChildList())
		{
			GameObject.Destroy(child.gameObject);
		}
	}

	void OnDestroy ()
	{
		if(iconTex != null && iconTex.mainTexture != null)
		{
			Destroy(iconTex.mainTexture);
			iconTex.mainTexture = null;
		}
	}

	//-----------------------------------------------------------------
	void Start () 
	{
	}
	
	void Update () 
	{
	}
}
