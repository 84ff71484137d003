/*
 * Shows one row of the cat status grid: a reel sprite chosen by row index, plus four integer
 * labels.
 */
using UnityEngine;

public class DialogCatStatusItem : MonoBehaviour
{
	public UISprite iconSp = null;
	public UILabel value0 = null;
	public UILabel value1 = null;
	public UILabel value2 = null;
	public UILabel value3 = null;

	/// <summary>
	/// There are six sprite names, one per row that DialogCatStatus creates, so p_nReelPictType
	/// must be in the range 0 to 5.
	/// </summary>
	static string[] c_ReelSp = new string[]
	{
		"reel01", "reel02",
		"reel03", "reel06",
		"reel07", "reel08" 
	};

	public void Init ( int p_nReelPictType, int p_Value0, int p_Value1, int p_Value2, int p_Value3 )
	{
		iconSp.spriteName = c_ReelSp[p_nReelPictType];

		value0.text = ( p_Value0 ).ToString();
		value1.text = ( p_Value1 ).ToString();
		value2.text = ( p_Value2 ).ToString();
		value3.text = ( p_Value3 ).ToString();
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
