/*
 * Shows one item's icon texture, with an optional count label, on an NGUI button. Init draws the
 * item at once. InitAsTreasureBox first shows a rarity-based treasure box with the label hidden
 * and the button disabled; the Start coroutine then waits the delay, loads the real item, plays a
 * particle effect and re-enables the button. The delay only takes effect if it is set before Start
 * runs.
 */
using UnityEngine;
using System.Collections;

public class ItemIconDraw : MonoBehaviour
{
	public UIButtonTween button;
	public UISprite bgSp;
	public UITexture iconTex;
	public UILabel numLabel;
	public GameObject prefParticle;

	//持たせたい情報安置用変数
	public object	objValue;

	float m_fChangeDelay;


	public int itemID
	{
		get { return m_nItemID; }
	}

	public int num
	{
		get { return m_nNum; }
	}

	int m_nItemID;
	int m_nNum;

	public void Init(int p_nItemID, int p_nNum)
	{
		m_nItemID = p_nItemID;
		m_nNum = p_nNum;
		m_fChangeDelay = 0.0f;

		
		Load();
	}

	public void InitAsTreasureBox(int p_nItemID, int p_nNum, float p_fChangeDelay)
	{
		m_nItemID = p_nItemID;
		m_nNum = p_nNum;
		m_fChangeDelay = p_fChangeDelay;

		int p_Rarity = def.instance.itemTable.table[m_nItemID].Rair;

		string texName = def.c_TreasureBoxTex[p_Rarity];
		Texture p_RairityTexture = HotdogResourceManager.ItemIcon_Load(texName);
		iconTex.mainTexture = p_RairityTexture;


		numLabel.enabled = false;

		button.forceDisable();
	}


	public void Change()
	{
		Load();
	}


	void Load()
	{
		Texture p_ItemTexture = HotdogResourceManager.ItemIcon_Load(m_nItemID);
		iconTex.mainTexture = p_ItemTexture;

		// Counts of 0 or 1 show no label. Counts above the display cap show as the cap followed by
		// a plus, except for the event point item, which shows its full count.
		if (m_nNum <= 1)
		{
			numLabel.enabled = false;
		}
		else
		{
			numLabel.enabled = true;
			//市長カードのみ100以上の所持が出来る
			bool bmayorcard = (m_nItemID == def.c_EventPointItemID);
			if (m_nNum > def.c_ItemMaxStackNumDisp && bmayorcard == false)
			{
				numLabel.text = string.Format("x{0}+", def.c_ItemMaxStackNumDisp);
			}
			else
			{
				numLabel.text = string.Format("x{0}", m_nNum);
			}
		}
	}

	IEnumerator Start()
	{
		if (m_fChangeDelay > 0.0f)
		{
			yield return new WaitForSeconds(m_fChangeDelay);

			Change();

			FxDraw.Create(prefParticle, transform, Vector3.zero, 24);
		
			button.forceEnable();
			m_fChangeDelay = 0.0f;
		}
	}
	
	void Update()
	{
	}
}
