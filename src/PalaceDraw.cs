using UnityEngine;

/// <summary>
/// Holds scene references only; it has no logic.
/// </summary>
public class PalaceDraw : MonoBehaviour {

	public UIWidget window;
	public UIScrollView scollView;
	public UIGrid container;
	public GameObject prefCatInfoDraw;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
