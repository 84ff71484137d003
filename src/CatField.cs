using UnityEngine;

public class CatField : MonoBehaviour {

	/// <summary>
	/// View用猫ルート
	/// </summary>
	public GameObject catRoot;



	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
