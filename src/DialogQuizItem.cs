/*
 * One answer button, whose Init only sets its label text.
 */
using UnityEngine;

/// <summary>
/// クイズの解答ボタン
/// </summary>
public class DialogQuizItem : MonoBehaviour
{
	public UIButtonTween button;
	public UILabel label;

	public void Init(string p_Text)
	{
		label.text = p_Text;
	}
}
