/*
 * Static helpers for attaching, finding, clearing and relayering objects in the scene hierarchy,
 * NGUI and timed animations, range parsing and random choice, string unescaping, a stored device
 * id, an in-app browser and Unix time conversion. Some build on others: the find helpers share
 * FindChildRecursive, and most time helpers wrap TANetworkUtils.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using obvitro.network;

/// <summary>
/// 共通ユーティリティ
/// </summary>
public static class GameUtils
{
	//------------------------------------------------------------------------------
	// 階層

	// 子として付ける（ローカル座標を指定）
	public static void AttachChild(this GameObject p_Parent, GameObject p_Child, Vector3 p_LocalPos = default(Vector3))
	{
		Transform t = p_Child.transform;
		t.parent = p_Parent.transform;
		t.localPosition = p_LocalPos;
		// Rotation and scale are reset so the child sits in the parent's space as if it were new,
		// at p_LocalPos.
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
	}

	public static GameObject InstantiateAndAttach(GameObject p_Prefab, GameObject p_Parent, Vector3 p_LocalPos)
	{
		GameObject a_Go = UnityEngine.Object.Instantiate(p_Prefab);
		AttachChild(p_Parent, a_Go, p_LocalPos);
		return a_Go;
	}

	public static T InstantiateAndAttach<T>(GameObject p_Prefab, GameObject p_Parent, Vector3 p_LocalPos) where T : Component
	{
		return InstantiateAndAttach(p_Prefab, p_Parent, p_LocalPos).GetComponent<T>();
	}

	// 子を全て削除（p_bForceDestroy なら即時、そうでなければ非表示にしてフレーム終わりに削除）
	public static void RemoveChildAll(GameObject p_Parent, bool p_bForceDestroy)
	{
		Transform t = p_Parent.transform;
		// Children are walked from the last index down because DestroyImmediate removes a child at
		// once and would shift the indices of the children after it.
		for (int i = t.childCount - 1; i >= 0; i--) {
			GameObject a_Child = t.GetChild(i).gameObject;
			if (p_bForceDestroy) {
				UnityEngine.Object.DestroyImmediate(a_Child);
			} else {
				// Destroy takes effect only later in the frame, so the child is deactivated first
				// to vanish at once.
				a_Child.SetActive(false);
				UnityEngine.Object.Destroy(a_Child);
			}
		}
	}

	// 子孫のNGUIの描画順をずらす
	public static void DepthOffset(this GameObject p_Go, int p_nOffset)
	{
		TANGUIUtil.DepthOffset(p_Go, p_nOffset);
	}

	public static void UnlinkChildAll(GameObject p_Parent)
	{
		p_Parent.transform.DetachChildren();
	}

	// 名前で子孫を探す
	public static Transform FindChildRecursive(Transform p_Root, string p_Name)
	{
		Transform a_Found = FindChild(p_Root, p_Name);
		// FindChild looks for an exact name, depth first. If nothing matches, Transform.Find is
		// tried, which also accepts a slash-separated path such as "a/b".
		return a_Found != null ? a_Found : p_Root.Find(p_Name);
	}

	static Transform FindChild(Transform p_Root, string p_Name)
	{
		for (int i = 0; i < p_Root.childCount; i++) {
			Transform c = p_Root.GetChild(i);
			// Each child is checked before its own children, so the first match in depth-first
			// order wins over a same-named object in a later branch.
			Transform a_Found = c.name == p_Name ? c : FindChild(c, p_Name);
			if (a_Found != null) {
				return a_Found;
			}
		}
		return null;
	}

	public static GameObject FindGameObjectByName(GameObject p_Root, string p_Name)
	{
		Transform t = FindChildRecursive(p_Root.transform, p_Name);
		return t != null ? t.gameObject : null;
	}

	public static T FindComponentByObjectName<T>(GameObject p_Root, string p_Name) where T : Component
	{
		Transform t = FindChildRecursive(p_Root.transform, p_Name);
		return t != null ? t.GetComponent<T>() : null;
	}

	public static UICamera FindCameraWithTag(string p_Tag)
	{
		GameObject a_Go = GameObject.FindGameObjectWithTag(p_Tag);
		return a_Go != null ? a_Go.GetComponent<UICamera>() : null;
	}

	// 子孫も含めてレイヤーを設定
	public static void LayerSet(GameObject p_Go, int p_nLayer)
	{
		p_Go.layer = p_nLayer;
		Transform t = p_Go.transform;
		for (int i = 0; i < t.childCount; i++) {
			LayerSet(t.GetChild(i).gameObject, p_nLayer);
		}
	}

	// p_From のローカル座標を p_To のローカル座標に
	public static Vector3 Local2Local(Transform p_From, Transform p_To, Vector3 p_Pos)
	{
		return p_To.InverseTransformPoint(p_From.TransformPoint(p_Pos));
	}

	// UI座標系での画面サイズ
	public static Vector2 ScreenSize()
	{
		float h = PanelManager.instance.uiRoot.manualHeight;
		// Height is fixed at the UI root's manualHeight and width follows the screen aspect; for
		// example, 1136 on a 750 by 1334 screen gives about 638.7 by 1136.
		return new Vector2(h * Screen.width / Screen.height, h);
	}

	//------------------------------------------------------------------------------
	// アニメーション

	public static Color Alpha_Set(Color p_Color, int p_nAlpha)
	{
		// Alpha is given as 0 to 255; for example, 128 becomes about 0.502.
		p_Color.a = p_nAlpha / 255f;
		return p_Color;
	}

	// p_fTime 秒かけてアルファを変化させる
	public static IEnumerator AlphaAnim(Color p_Color, float p_fTime, float p_fFrom, float p_fTo, Action<Color> p_Callback)
	{
		for (float t = 0; t < p_fTime; t += Time.deltaTime) {
			p_Color.a = Mathf.Lerp(p_fFrom, p_fTo, t / p_fTime);
			p_Callback(p_Color);
			yield return null;
		}
		// This final call sets the exact target, since the loop stops before t reaches p_fTime.
		// With a time of zero or less, only this call happens.
		p_Color.a = p_fTo;
		p_Callback(p_Color);
	}

	// ラベルの数値をカウントアップ（ダウン）させる
	public static IEnumerator LabelUpdate_Lerp(UILabel p_Label, int p_nFrom, int p_nTo, Action<UILabel> p_Callback)
	{
		const float c_fTime = 0.5f;
		for (float t = 0; t < c_fTime; t += Time.deltaTime) {
			// Each frame shows the interpolated value rounded to a whole number, and the line
			// after the loop sets p_nTo exactly.
			p_Label.text = Mathf.RoundToInt(Mathf.Lerp(p_nFrom, p_nTo, t / c_fTime)).ToString();
			p_Callback(p_Label);
			yield return null;
		}
		p_Label.text = p_nTo.ToString();
		p_Callback(p_Label);
	}

	public static void AnimTimeScaleSet(GameObject p_Go, float p_fScale)
	{
		foreach (Animator a in p_Go.GetComponentsInChildren<Animator>()) {
			a.speed = p_fScale;
		}
	}

	public static float CurrentAnimatorTimeGet(Animator p_Animator, int p_nLayer)
	{
		return p_Animator.GetCurrentAnimatorStateInfo(p_nLayer).length;
	}

	// パーティクルが終わるまでの時間
	public static float ParticleResumeTime_Get(this GameObject p_Go)
	{
		float a_fTime = 0;
		foreach (ParticleSystem p in p_Go.GetComponentsInChildren<ParticleSystem>()) {
			// Takes the longest duration plus start lifetime among all child systems, or 0 when
			// there are none; for example, duration 2 with lifetime 1.5 gives 3.5.
			a_fTime = Mathf.Max(a_fTime, p.duration + p.startLifetime);
		}
		return a_fTime;
	}

	//------------------------------------------------------------------------------
	// 値

	public static T EnumGet<T>(string p_Name) where T : struct
	{
		T a_Value;
		// A name that does not parse gives default(T), the enum's zero value.
		return Enum.TryParse(p_Name, out a_Value) ? a_Value : default(T);
	}

	// "all" / "1-3,5" → ページ番号のリスト
	public static List<int> ParseRange(string p_Range, int p_nMax)
	{
		List<int> a_List = new List<int>();
		if (p_Range == "all") {
			for (int i = 1; i <= p_nMax; i++) a_List.Add(i);
			return a_List;
		}
		// A null range is treated as empty and gives an empty list.
		foreach (string s in (p_Range ?? "").Split(',')) {
			string[] a_Part = s.Split('-');
			int a_nFrom, a_nTo;
			if (!int.TryParse(a_Part[0], out a_nFrom)) continue;
			// A part without a valid end counts as a single page, and ends above p_nMax are cut to
			// it, so "1-3,5" with max 4 gives [1,2,3]. Starts are not clamped, reversed ranges
			// give nothing, and duplicates are kept.
			a_nTo = a_Part.Length > 1 && int.TryParse(a_Part[1], out a_nTo) ? a_nTo : a_nFrom;
			for (int i = a_nFrom; i <= Math.Min(a_nTo, p_nMax); i++) a_List.Add(i);
		}
		return a_List;
	}

	// リストからランダムに一つ（空なら0）
	public static int RandomChoose(List<int> p_List)
	{
		return p_List.Count == 0 ? 0 : p_List[UnityEngine.Random.Range(0, p_List.Count)];
	}

	public static void RandomSort(List<int> p_List)
	{
		for (int i = p_List.Count - 1; i > 0; i--) {
			// Fisher-Yates shuffle in place: the int Range excludes its upper bound, so j falls in
			// 0..i.
			int j = UnityEngine.Random.Range(0, i + 1);
			int w = p_List[i]; p_List[i] = p_List[j]; p_List[j] = w;
		}
	}

	// p_nRate %の確率で成功
	public static bool Success_Check(int p_nRate)
	{
		// Range(0,100) yields 0..99, so a rate of 30 succeeds on 30 of the 100 values. A rate of 0
		// or less never succeeds, and 100 or more always does.
		return UnityEngine.Random.Range(0, 100) < p_nRate;
	}

	//------------------------------------------------------------------------------
	// 文字列

	// \uXXXX を文字に
	public static string String_DecodeFromEscapedUnicode(string p_Str)
	{
		return Regex.Replace(p_Str, @"\\u([0-9a-fA-F]{4})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
	}

	public static string String_UnEscape(string p_Str)
	{
		// A backslash before n or t gives a newline or a tab. Before any other character the
		// backslash is dropped and the character kept, so \" becomes a quote.
		return Regex.Replace(p_Str, @"\\(.)", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value);
	}

	// 端末の識別子（初回に生成して保存）
	public static string UuidGet()
	{
		const string c_Key = "GameUtils_Uuid";
		// The id is generated once and kept in PlayerPrefs, so later calls return the same value
		// until the preferences are cleared.
		if (!PlayerPrefs.HasKey(c_Key)) {
			PlayerPrefs.SetString(c_Key, Guid.NewGuid().ToString());
			PlayerPrefs.Save();
		}
		return PlayerPrefs.GetString(c_Key);
	}

	// アプリ内ブラウザで開く
	public static void OpenURL(string p_URL, bool p_bEnableCancel, bool p_bEnablePrevButton, Action p_Callback = null)
	{
		DialogWebView.Create(p_URL, p_bEnableCancel, p_bEnablePrevButton, null, (dialog, tag) => {
			// Any button closes the browser dialog, and p_Callback runs only after the close
			// finishes.
			dialog.Close(true, d => { if (p_Callback != null) p_Callback(); });
		}).Open();
	}

	//------------------------------------------------------------------------------
	// 時間

	public static long Now()
	{
		return UnixTime();
	}

	// p_bUTC = false なら現地時刻のまま
	public static long UnixTime(bool p_bUTC = true)
	{
		return TANetworkUtils.DateTimeToUnixTime(DateTime.Now, p_bUTC);
	}

	public static long UnixTime(DateTime p_Date)
	{
		return TANetworkUtils.DateTimeToUnixTime(p_Date);
	}

	public static long UnixMilliTime(DateTime p_Date)
	{
		// Gives milliseconds since the Unix epoch, after converting p_Date to UTC.
		return (long)(p_Date.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalMilliseconds;
	}

	public static DateTime UnixTimeToDateTime(long p_UnixTime)
	{
		return TANetworkUtils.UnixTimeToDateTime(p_UnixTime);
	}

	// その日の0時
	public static long UnixTimeDayStart(long p_UnixTime)
	{
		// Rounds down to a multiple of 86400 seconds, so the boundary is midnight UTC; for
		// example, 90000 gives 86400.
		return p_UnixTime - p_UnixTime % (24 * 60 * 60);
	}

	// 1970/1/1からの日数（現地時刻）
	public static int DayCountFromEpocTime(long p_UnixTime)
	{
		return (int)(UnixTimeToDateTime(p_UnixTime).Date - new DateTime(1970, 1, 1)).TotalDays;
	}

	// 年*100+月（現地時刻）
	public static int YearMonthFromEpocTime(long p_UnixTime)
	{
		DateTime d = UnixTimeToDateTime(p_UnixTime);
		return d.Year * 100 + d.Month;
	}

	public static TimeSpan TimeCountFromEpocTime(long p_Sec)
	{
		return TimeSpan.FromSeconds(p_Sec);
	}

	// 残りミリ秒
	public static double RemainTimeCalc(DateTime p_Date)
	{
		// The result is negative once p_Date has passed.
		return (p_Date - DateTime.Now).TotalMilliseconds;
	}
}
