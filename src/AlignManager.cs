/*
 * Holds the top, center and bottom anchor widgets of one panel and maps an alignment to one of
 * them; any value other than Top or Bottom gets the center widget.
 */
using UnityEngine;

/// <summary>
/// パネルの上・中央・下の配置基準
/// </summary>
public class AlignManager : MonoBehaviour
{
	public enum eAlign
	{
		Top,
		Center,
		Bottom,
	}

	public UIWidget alignTop;
	public UIWidget alignCenter;
	public UIWidget alignBottom;

	public UIWidget align( eAlign p_Align )
	{
		switch( p_Align ){
		case eAlign.Top:	return alignTop;
		case eAlign.Bottom:	return alignBottom;
		default:			return alignCenter;
		}
	}
}
