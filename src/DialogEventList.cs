/*
 * Lists the current events, one item per event, and pressing an item opens the help modal for that
 * event's type. Start waits for the end of a frame and then fills the list. It shows messageLabel
 * instead when there is no event list. It then clears m_bWaitOpen and waits for the open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogEventList : Dialog
{
	public static string eTAG = "DialogEventList";
	public TANGUIScrollContainer	scrollContainer;
	public DialogEventListItem		prefDialogEventListItem;
	
	List<DialogEventListItem>		m_Items;

	public static DialogEventList Create(Transform parent, Dialog.onDialogButtonDidPush del)
	{
		//ダイアログ作成.
		DialogEventList instance;
		string prefName = "Menu/DialogEventList";
		instance = ResourceManager.PrefabLoadAndInstantiate<DialogEventList>(prefName);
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
	
		yield return new WaitForEndOfFrame();

		// A null list shows the message. An empty but non-null list adds no items and hides the
		// message.
		if (GameInfo.instance.currentEventList == null)
		{
			messageLabel.enabled = true;
		}
		else
		{
			scrollContainer.Clear();

			foreach (NEvent a_Event in GameInfo.instance.currentEventList)
			{
				DialogEventListItem a_Item		= (DialogEventListItem)Instantiate(prefDialogEventListItem);
				a_Item.Init(a_Event);
				a_Item.button.onClickEventSet(this, "onItemButtonDidPush", "event", a_Item);
				TANGUIUtil.DepthOffset(a_Item.gameObject, 4);
				Container_Add(a_Item.gameObject);
			}

			scrollContainer.Reposition();
			messageLabel.enabled = false;
		}
		m_bWaitOpen = false;
		while (!m_bOpened)
		{
			yield return 0;
		}
	}

	// 選択状態になった
	void onCenter(GameObject p_Object)
	{
		// Centring is switched off once an item has been centred.
		scrollView.centerOnChild.enabled = false;
	}

	//	ボタンが押された
	void onItemButtonDidPush(UIButtonTween p_Sender)
	{
		TADebug.Log(eTAG, "onItemButtonDidPush " + p_Sender.intValue);

		// The button's intValue holds the event type set in DialogEventListItem.Init. The modal's
		// close callback does nothing.
		HotdogUtils.instance.Help_OpenModal
		(
			delegate()
			{
			},
			HotdogUtils.instance.hasEvent((NEvent.eType)p_Sender.intValue)
		);
	}

	// Update is called once per frame	
	void Update()
	{
	}
}

public class DialogEventListItem : MonoBehaviour
{
	public UISprite			background;
	public UILabel			messageLabel;
	public UIButtonTween	button;
	public GameObject		iconRoot;

	public void Init(NEvent p_Event)
	{
		messageLabel.text		= p_Event.title;
		// The button carries the event type for the list's click handler.
		button.intValue			= (int)p_Event.event_type;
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
