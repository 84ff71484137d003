/*
 * Message handlers that show the badge as "!" with a count of 1, or hide it with a count of 0.
 */
using UnityEngine;

/// <summary>
/// ボタンの更新バッジ（BadgeDisp で「!」を表示、BadgeClear で消す）
/// </summary>
public class ButtonBadge : MonoBehaviour
{
	public BadgeNumberDraw badge;

	void BadgeDisp()
	{
		badge.asExclamation = true;
		badge.number = 1;
	}

	void BadgeClear()
	{
		badge.number = 0;
	}
}
