/*
 * Difficulty picker. Start runs the base Start and then InitDraw, which fills the scroll container
 * with ten items for difficulties 0 to 9. It then clears m_bWaitOpen and waits for the open.
 * Pressing an item reports its difficulty as the tag through m_Del.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogEventIAN : Dialog
{
	public static string eTAG = "DialogEventIAN";
	public TANGUIScrollContainer	scrollContainer;
	public DialogEventIANItem		prefDialogEventIANItem;
	
	List<DialogEventIANItem>		m_Items;

	bool					m_bForce;

	public static DialogEventIAN Create(Transform parent, Dialog.onDialogButtonDidPush del)
	{
		//ダイアログ作成.
		DialogEventIAN instance;
		string prefName = "Menu/DialogEventIAN";
		instance = ResourceManager.PrefabLoadAndInstantiate<DialogEventIAN>(prefName);
		instance.AttachParent(parent);
		instance.gameObject.SetActive(false);
		instance.Init(del);
		return instance;
	}
	
	public void Init(Dialog.onDialogButtonDidPush p_Del)
	{
		del						= p_Del;
		m_bWaitOpen				= true;
	}
	
	void OnDestroy()
	{
	}

	// Use this for initialization
	new IEnumerator Start()
	{
		base.Start();
	
		InitDraw();

		m_bWaitOpen = false;
		while (!m_bOpened)
		{
			yield return 0;
		}
	}

	/// <summary>
	/// 描画の初期化
	/// </summary>
	void InitDraw()
	{
		Container_Clear();

		// The number of difficulties is fixed at ten.
		for (int i = 0; i < 10; i++)
		{

			DialogEventIANItem item		= (DialogEventIANItem)Instantiate(prefDialogEventIANItem);
			item.Init(i);
			// The item itself is passed as objValue, so the handler can read its difficulty.
			item.button.onClickEventSet(this, "onItemButtonDidPush", "ian" , item);

			TANGUIUtil.DepthOffset(item.gameObject, 4);
			Container_Add(item.gameObject);
		}

		Container_Reposition();
	}

	//	ボタンが押された
	void onItemButtonDidPush(UIButtonTween p_Sender)
	{
		TADebug.Log(eTAG, "onItemButtonDidPush " + p_Sender.objValue);
		DialogEventIANItem		a_Item = (DialogEventIANItem)p_Sender.objValue;
		int						a_nDifficult = -1;
		// A press with no item attached reports -1.
		if (a_Item != null)
		{
			a_nDifficult = a_Item.difficult;
		}
		m_Del(this, a_nDifficult.ToString());
	}

	// Update is called once per frame	
	void Update()
	{
	}
}

public class DialogEventIANItem : MonoBehaviour
{
	public UISprite			background;
	public UILabel			messageLabel;
	public UIButtonTween	button;
	public GameObject		iconRoot;

	bool					m_bDirect;
	int						m_nDifficult;

	public int difficult
	{
		get { return m_nDifficult; }
	}

	public void Init(int p_nDifficult)
	{
		// The displayed values are 1-based: difficulty 2 shows level 3 and a soul level of 30. The
		// heading is wrapped in a label colour tag.
		string	a_Msg = string.Format("[8080F0]{0}{1}[-]\n\n", Localization.Get("event_difficult"), (p_nDifficult + 1));
		a_Msg += string.Format(Localization.Get("event_soul_level"), ((p_nDifficult + 1) * 10));
		messageLabel.text = a_Msg;
		m_nDifficult = p_nDifficult;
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
