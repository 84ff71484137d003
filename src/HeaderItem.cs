/*
 * Holds one header slot's item and icon, and links its button back to this component for click
 * handling.
 */
using UnityEngine;

public class HeaderItem : MonoBehaviour {
	
	[SerializeField]
	public UIButtonTween button = null;
	[SerializeField]
	public UITexture iconTexture = null;
	
	public NItem NItem;
	
	private static string eTAG = "HeaderItem";
	
	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void Set(NItem p_NItem, Texture2D p_IconTexture)
	{
		try {
			NItem = p_NItem;
			iconTexture.mainTexture = p_IconTexture;
			// Lets Header.OnButtonDidPush cast objValue back to this slot.
			button.objValue = this;
		}
		catch(System.Exception nExc) {
			Debug.LogError("HeaderItem Set Error " + nExc.ToString());
		}
	}
	public void Clear()
	{
		iconTexture.mainTexture = null;
		NItem = null;
	}
}
