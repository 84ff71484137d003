/*
 * Shows a choice of cats from a name list, each with an icon, a name button and a description, and
 * opens a detail view when an icon is tapped. Init stores the lists and sets m_bWaitOpen. Start
 * fills slot i from the i-th name and description, then clears m_bWaitOpen. Icon taps go to
 * onCatButtonDidPush, which builds an NCat for that ID and opens a DialogCatDetail in Regist mode
 * that only closes itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogCatChoise : Dialog
{
	#region Inspectar

	public GameObject[] iconRoots;
	public UILabel[] descLabels;
	public CatIconDrawL prefCatIconDrawL;

	#endregion

	public static string eTAG = "DialogCatChoise";

	List<string> m_CatNameList;
	List<string> m_CatDescList;

	List<CatIconDrawL> m_CatIconDraw;

	string m_Title;

	/// <summary>
	/// Static, so it is shared by all instances of this dialog.
	/// </summary>
	static onDialogButtonDidPush localCloseDel;

	#region メソッド

	public static DialogCatChoise Create(string p_Title, List<string> p_CatNameList, List<string> p_CatDescList, Transform parent, onDialogButtonDidPush del)
	{
		DialogCatChoise dialog = ResourceManager.PrefabLoadAndInstantiate<DialogCatChoise>("Menu/DialogCatChoise");
		dialog.AttachParent(parent);
		dialog.gameObject.SetActive(false);
		dialog.Init(p_Title, p_CatNameList, p_CatDescList, del);

		return dialog;
	}

	public void Init(string p_Title, List<string> p_CatNameList, List<string> p_CatDescList, onDialogButtonDidPush p_Del)
	{
		m_Del = p_Del;
		m_CatNameList = p_CatNameList;
		m_CatDescList = p_CatDescList;
		m_Title = p_Title;

		m_bWaitOpen = true;
	}

	void Start()
	{
		titleLabel.text = def.Keyword_Conv(m_Title);

		m_CatIconDraw = new List<CatIconDrawL>();

		int nCatNum = 0;
		// Each name must be a key in tableByName. The description list, iconRoots, descLabels and
		// buttons need at least as many entries as there are names, matched by position.
		foreach(string s in m_CatNameList)
		{
			//	かっと表示
			CharTable.Data catData = def.instance.catTable.tableByName[s];
			int cat = catData.ID;

			CatIconDrawL a_CatIconDraw = Instantiate(prefCatIconDrawL) as CatIconDrawL;
			a_CatIconDraw.Set(cat, 0, catData.Sp, false, 0); 
			TANGUIUtil.DepthOffset(a_CatIconDraw.gameObject, 4);
			GameUtils.AttachChild(iconRoots[nCatNum], a_CatIconDraw.gameObject);

			a_CatIconDraw.button.enabled = true;
			// The icon tap sends the cat ID as the button's intValue, which onCatButtonDidPush
			// reads.
			a_CatIconDraw.button.onClickEventSet(this, "onCatButtonDidPush", "cat", cat);

			m_CatIconDraw.Add(a_CatIconDraw);

			//	名前
			buttons[nCatNum].buttonLabelTextSet(catData.DispName);
			// The name button holds the same ID as both int and string.
			buttons[nCatNum].intValue = cat;
			buttons[nCatNum].stringValue = cat.ToString();

			descLabels[nCatNum].text = def.Keyword_Conv(m_CatDescList[nCatNum]);

			nCatNum++;
		}

		m_bWaitOpen = false;
	}

	//	ボタンが押された
	void onCatButtonDidPush(UIButtonTween p_Sender)
	{
		TADebug.Log(eTAG, "onCatButtonDidPush " + p_Sender.intValue);

		NCat inCat = GameInfo.instance.myInfo.CreateNCat(p_Sender.intValue, 0);
		DialogCatDetail dialog = DialogCatDetail.Create(DialogCatDetail.eInfoType.Regist, inCat, false, null, (d, tag)=>{ d.Close(); });

		dialog.Open();
	}
	#endregion
}
