using UnityEngine;

public class DisableAtPlay : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// The object stays visible in the editor scene but is switched off once play runs.
		if ( Application.isPlaying )
		{
			gameObject.SetActive( false );
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
