/*
 * Toggles an on/off switch animation on click and sends the new state to a configured target by
 * SendMessage; Start adds a button and a collider sized to the widget, then plays the starting
 * state.
 */
using UnityEngine;

public class TASlideSwitch : MonoBehaviour
{
	public Animator animator;
	public bool state;

	public EventDelegate onValueChanged;

	private UIButton button;

	static private string eTAG = "TASlideSwitch";

	void Start()
	{
		button = GetComponent<UIButton>();
		if(button == null)
		{
			button = gameObject.AddComponent<UIButton>();
			// The click handler is registered only when the button is created here.
			EventDelegate.Add(button.onClick, onClick);
		}

		BoxCollider boxCollider = GetComponent<BoxCollider>();
		if(boxCollider == null)
		{
			boxCollider = gameObject.AddComponent<BoxCollider>();
		}

		UIWidget widget = GetComponent<UIWidget>();

		if(widget != null)
		{
			widget.autoResizeBoxCollider = true;
			boxCollider.size = widget.localSize;
		}

		slideSwSet(state);
	}

	void slideSwSet(bool p_bState)
	{
		// Clearing the opposite trigger keeps a stale one from firing later.
		animator.ResetTrigger(p_bState == true ? "off" : "on" );
		animator.SetTrigger(p_bState == true ? "on" : "off");
	}

	void onClick()
	{
		if(this.enabled == false)
		{
			return;
		}

		state = !state;
		slideSwSet(state);
			
		if(onValueChanged != null )
		{
			onValueChanged.target.SendMessage(onValueChanged.methodName, state);
		}
	}

	void Update()
	{

	}
}
