/*
 * Bingo cell holding its button and row-major card index for DialogBingo.
 */
using UnityEngine;

public class DialogBingoItem : MonoBehaviour
{
	public UIButtonTween button;
	const string eTAG = "DialogBingoItem";

	public int index;

	public void Init(int p_nIndex)
	{
		index = p_nIndex;
	}
}
