using UnityEngine;

/// <summary>
/// Holds the label where an area's description text is shown.
/// </summary>
public class AreaInfomation : MonoBehaviour {

	public	UILabel		messageLabel;
	
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
