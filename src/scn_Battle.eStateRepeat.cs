/*
 * Declares scn_Battle's private eState enum; None is zero, the rest follow in order.
 */
using UnityEngine;
using UnityEngine.UI;













public class scn_Battle : SceneBase
{
	private enum eState
	{
		None = 0,
		Init,
		Intro,
		TurnStart,
		TurnEnd,
		ReelRotation,
		PlayerDead,
		EnemyDead,
		Win,
		Loose,
		Giveup,
		Continue,
	}
}
