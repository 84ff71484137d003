/*
 * Spawns a popup prefab under a parent and shows coloured text on it; Create loads, attaches,
 * shifts its depth, then fills the label.
 */
using UnityEngine;

/// 吹き出しガイド、ポップアップ表示クラス

public class PopUpDraw : MonoBehaviour
{
	public	UILabel	label;


	public PopUpDraw()
	{
	}


	public static PopUpDraw	Create( string p_Str, Color p_Color, GameObject p_Parent, Vector3 p_OffsetPos, int p_nDepthOffset )
	{
		PopUpDraw	tInst;

		const string	popupPath = "Common/PopUpDraw";
		tInst = ResourceManager.PrefabLoadAndInstantiate<PopUpDraw>( popupPath );
		GameUtils.AttachChild( p_Parent, tInst.gameObject, p_OffsetPos );
		TANGUIUtil.DepthOffset( tInst.gameObject, p_nDepthOffset );
		// Init runs last, once the instance is attached, and writes straight to label, so the
		// prefab must have label assigned.
		tInst.Init( p_Str, p_Color );

		return tInst;
	}


	void	Init( string p_Str, Color p_Color )
	{
		label.text	= p_Str;
		label.color	= p_Color;
	}


	// Use this for initialization
	void Start ()
	{
	
	}
	

	// Update is called once per frame
	void Update ()
	{
	
	}
}
