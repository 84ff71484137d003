/*
 * Shows one character icon, with a tween button that passes clicks to a callback supplied by the
 * caller. The icon's texture, scale and background sprites come from the attribute in the
 * character table entry. Set draws the icon straight away. SetAsTreasureBox first shows a box item
 * icon and stores a delay; the Start coroutine then waits that delay, swaps in the character
 * through Change, spawns the particle prefab and enables the button. Change reads the IDs back
 * from the dbg fields, so those fields carry real state and are not only for inspector display.
 */
using UnityEngine;
using System.Collections;
using System;

public class CatIconDraw : MonoBehaviour
{
	// UI
	public UIButtonTween button;
	public UISprite attrBackground;
	public UISprite attrFrame;
	public UITexture iconTex;
	public int dbgCharID;
	public int dbgCharRank;
	public int dbgSp;
	public bool dbgIsKakera;
	public GameObject prefParticle;

	//-----------------------------------------------------------------
	private object m_Tag;
	private Action<CatIconDraw, object> m_Callback;
	/// <summary>
	/// This is nonzero only after SetAsTreasureBox. Start reads it once, so SetAsTreasureBox must
	/// be called before Unity runs Start, normally in the same frame the object is created.
	/// </summary>
	private float m_fChangeDelay;
	private obvitro.consts.eATTR m_Attr;
	
	//-----------------------------------------------------------------
	// set
	public void Set(int p_nCharID, int p_nCharRank, int p_nSp, bool p_bIsKakera)
	{
		m_fChangeDelay = 0f;
		
		dbgCharID = p_nCharID;
		dbgCharRank = p_nCharRank;
		dbgSp = p_nSp;
		dbgIsKakera = p_bIsKakera;

		CharTable.Data data = def.instance.catTable.tableList[p_nCharID];
		m_Attr = data.Attr;

		iconTex.mainTexture = HotdogResourceManager.CatIcon_Load(p_nCharID, p_nCharRank, false);
		attrFrame.spriteName = def.c_AttrIconName[(int)m_Attr];
		
		// When p_bIsKakera is true, the icon is drawn at half scale on the alternate background
		// with the attribute frame hidden, which is the same look Change produces.
		if(!p_bIsKakera)
		{
			attrBackground.spriteName = def.c_AttrBgName[(int)m_Attr];
			iconTex.transform.localScale = new Vector3(1f, 1f, 1f);
			attrFrame.enabled = true;
		}
		else
		{
			attrBackground.spriteName = def.c_AttrCatIconBgSpName[(int)m_Attr];
			iconTex.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
			attrFrame.enabled = false;
		}

		button.forceDisable();
	}

	//-----------------------------------------------------------------
	// set as treasurebox
	public void SetAsTreasureBox(int p_nCharID, int p_nCharRank, int p_nSp, bool p_bIsKakera, float p_fChangeDelay)
	{
		m_fChangeDelay = p_fChangeDelay;

		dbgCharID = p_nCharID;
		dbgCharRank = p_nCharRank;
		dbgSp = p_nSp;
		dbgIsKakera = p_bIsKakera;

		CharTable.Data data = def.instance.catTable.tableList[p_nCharID];
		m_Attr = data.Attr;

		attrBackground.spriteName = "ui_item_waku";

		string texName = def.c_TreasureBoxTex[0];
		iconTex.mainTexture = HotdogResourceManager.ItemIcon_Load(texName);
		
		attrFrame.enabled = false;
		
		button.forceDisable();
	}

	//-----------------------------------------------------------------
	public void Button_Enable(object p_Tag, Action<CatIconDraw, object> p_Callback)
	{
		m_Callback = p_Callback;
		m_Tag = p_Tag;
		
		button.forceEnable();
		// The handler is passed by name as a string, so renaming onButtonClick means changing this
		// string too.
		button.onClickEventSet(this, "onButtonClick", "cat", 0);
	}
	
	//-----------------------------------------------------------------
	public void Button_Disable()
	{
		button.forceDisable();
	}

	private void onButtonClick(UIButtonTween p_Sender)
	{
		if(m_Callback != null)
		{
			m_Callback(this, m_Tag);
		}
	}

	public void Change()
	{
		iconTex.mainTexture = HotdogResourceManager.CatIcon_Load(dbgCharID, dbgCharRank, false);
		iconTex.transform.localScale = new Vector3(0.5f, 0.5f, 1f);

		button.buttonBgSpSet(def.c_AttrCatIconBgSpName[(int)m_Attr]);
		attrBackground.spriteName = def.c_AttrCatIconBgSpName[(int)m_Attr];
		attrFrame.spriteName = def.c_AttrIconName[(int)m_Attr];
		attrFrame.enabled = false;
	}

	//-----------------------------------------------------------------
	IEnumerator Start()
	{
		// A zero delay, as Set leaves it, skips the swap entirely and leaves the button disabled.
		if(m_fChangeDelay > 0f)
		{
			yield return new WaitForSeconds(m_fChangeDelay);
			Change();

			FxDraw.Create(prefParticle, transform, Vector3.zero, 24);

			button.forceEnable();
			m_fChangeDelay = 0f;
		}
	}
	
	// Update is called once per frame
	void Update()
	{
	}
}
