/*
 * Holds a string, an int and a string array for a GameObject.
 */
using UnityEngine;

/// <summary>
/// ボタン等に持たせる汎用データ
/// </summary>
public class GeneralData : MonoBehaviour
{
	public string stringValue = "";
	public int intValue = 0;
	public string[] stringArrayValue;
}
