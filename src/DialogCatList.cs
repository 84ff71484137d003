/*
 * Lists the player's cats in a CatListDraw, built one frame after Start begins, with an optional
 * message and return button. Button tags go to the dialog delegate and picked cats go to the
 * selection callback. In the next LateUpdate, each nested panel's depth is raised by this dialog's
 * panel depth and its sorting order is copied, once.
 */
using UnityEngine;
using System.Collections;

public class DialogCatList : Dialog
{
	public static string eTAG = "DialogCatList";

	public GameObject		messageRoot;
	public UIWidget	catListRoot;
	public GameObject	retButtonRoot;
	public CatListDraw		prefCatListDraw;

	CatListDraw		m_CatListDraw;
	
	System.Action<DialogCatList, NCat> m_SelCallback;
	bool		m_bResetPanelOrder;
	
	CatListDraw.eListType 	m_ListType;
	CatListDraw.eOption		m_ListOption;
	//=========================================================
	public static DialogCatList Create(CatListDraw.eListType p_ListType, CatListDraw.eOption p_ListOption, string p_Message, bool p_bEnableReturn, Transform parent, Dialog.onDialogButtonDidPush del, System.Action<DialogCatList, NCat> sel)
	{
		string a_path = "Menu/DialogCatList";
		DialogCatList a = ResourceManager.PrefabLoadAndInstantiate<DialogCatList>(a_path);
		a.AttachParent(parent);
		a.gameObject.SetActive(false);
		a.Init(p_ListType, p_ListOption, p_Message, p_bEnableReturn, del, sel);
		return a;
	}
	
	public void Init(CatListDraw.eListType p_ListType, CatListDraw.eOption p_ListOption, string p_Message, bool p_bEnableReturn, Dialog.onDialogButtonDidPush p_Del, System.Action<DialogCatList, NCat> sel)
	{
		del = p_Del;
		m_SelCallback = sel;
		m_ListType 	= p_ListType;
		m_ListOption 	= p_ListOption;

		// A null message hides the whole message area; otherwise keywords in the text are
		// converted.
		if (p_Message == null) {
			messageRoot.SetActive(false);
		} else {
			messageLabel.text = def.Keyword_Conv(p_Message);
		}

		if (!p_bEnableReturn) {
			retButtonRoot.SetActive(false);
		}

	}

	void onButtonDidPush(string p_Tag)
	{
		m_Del(this, p_Tag);
	}
	
	void onCatDidSelect(NCat p_NCat)
	{
		// Calls the selection callback given to Create, which must not be null.
		m_SelCallback(this, p_NCat);
	}
	//========================================
	IEnumerator Start()
	{
		yield return 0;

		m_CatListDraw = GameObject.Instantiate<CatListDraw>(prefCatListDraw);

		// Each list entry shows Sp, cost and level.
		CatInfoDraw.eOption a_CatInfoDrawOption = CatInfoDraw.eOption.Sp | CatInfoDraw.eOption.Cost | CatInfoDraw.eOption.Level;
		m_CatListDraw.Init(m_ListType, m_ListOption, a_CatInfoDrawOption, GameInfo.instance.myInfo, onCatDidSelect, false);

		// The list window takes the root widget's height, truncated to an int.
		m_CatListDraw.window.height = (int)this.catListRoot.height;

		GameUtils.AttachChild(this.catListRoot.gameObject, m_CatListDraw.gameObject);

		//なんかエラーよけ
		m_bResetPanelOrder = true;
	}
	
	void Update()
	{
	}

	void LateUpdate()
	{
		//なんかエラーよけ
		if (m_bResetPanelOrder) {
			UIPanel a_Panel = GetComponent<UIPanel>();
			UIPanel[] panels = GetComponentsInChildren<UIPanel>();
			// Adds this dialog's panel depth to every child panel; for example, depth 10 and a
			// child at 2 gives 12. Sorting order is copied as well, and the flag makes this run
			// only once.
			foreach(UIPanel one in panels) {
				if (one != a_Panel) {
					one.depth += a_Panel.depth;
					one.sortingOrder = a_Panel.sortingOrder;
				}
			}
			m_bResetPanelOrder = false;
		}
	}

	//=========================================================
}
