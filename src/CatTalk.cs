/*
 * Shows a speech bubble over a cat, types out its line one character at a time, then destroys the
 * bubble. Create loads the bubble prefab and keeps it as a lazily created single instance.
 * Talk_Exec fetches the line for a talk type from the cat's character info and runs Set. Set
 * parents the bubble to the cat, plays the bubble animation for the cat's slot, starts LabelUpdate
 * and waits out the display time before destroying the object.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class CatTalk : MonoBehaviour {
	public UISprite fukiSp;
	public UILabel label;
	public Animator animator;

	// -----------------------------------
	#region Definition

	// 台詞の種類
	public enum eTalkType
	{
		None = 0,

		Skill,				// スキル発動
		Fever,				// フィーバー開始
		Continue,			// 同じ目が来た
		Election,			// 今回の精霊
		ElectionTop,		//お気に入りの精霊がいる場合
		Caption,			// フィーバー突入までの台詞
		LeftSpin,			// 左リールだけ止まる

		LP_Good,			// LPが高い
		LP_Bad,				// LPが低い
		LP_Denger,			// LPが危ない
		LP_Worst,			// LPが赤
		PresentItem,		// プレゼント取得

		Max,
	}


	#endregion
	// -----------------------------------

	/// <summary>
	/// セルフのインスタンス
	/// </summary>
	private static CatTalk s_Instance;
	/// <summary>
	/// After the bubble is destroyed, Unity's overloaded null check makes this create a fresh one.
	/// </summary>
	public static CatTalk instance
	{
		get{
			if(s_Instance == null)
			{
				s_Instance = Create();
			}
			return s_Instance;
		}
	}

	/// <summary>
	/// 表示を1文字表示にかける時間
	/// </summary>
	private const float c_fInterval_1chara = 0.03f;

	/// <summary>
	/// 表示時間
	/// </summary>
	public static float c_fViewTime = 2.0f;

	/// <summary>
	/// 生成
	/// </summary>
	/// <returns></returns>
	public static CatTalk Create()
	{
		if(s_Instance != null)
		{
			return s_Instance;
		}

		GameObject A_fukidasi= ResourceManager.PrefabLoadAndInstantiate(defSystem.c_AnimPath+"A_fukidasi", Vector3.zero, null, true);
		s_Instance = A_fukidasi.GetComponent<CatTalk>();
		return s_Instance;
	}

	/// <summary>
	/// 複数回呼び出し制限"コルーチンの不調を防ぐ"
	/// </summary>
	/// <returns></returns>
	public IEnumerator CreateAndExec(eTalkType p_TalkType, CatBattle p_CatBattle, System.Action<CatTalk> p_CallBack=null)
	{
		CatTalk talk = CatTalk.Create();
		// The callback receives the bubble after Init and before the talk starts.
		talk.Init();
		if(p_CallBack != null)
		{
			p_CallBack(talk);
		}
		yield return StartCoroutine(talk.Talk_Exec(p_TalkType, p_CatBattle));
	}

	/// <summary>
	/// コルーチン
	/// </summary>
	/// <param name="p_TalkType"></param>
	/// <param name="p_CatBattle"></param>
	public IEnumerator Talk_Exec(eTalkType p_TalkType, CatBattle p_CatBattle)
	{
		// The talk type's enum value is the index into the character's lines.
		string line = p_CatBattle.work.charInfo.LinesText_Get((int)p_TalkType);
		yield return StartCoroutine(Set(
				p_TalkType
			,	p_CatBattle.draw.pivot
			,	(p_CatBattle.work.workIndex+1)
			,	line
		));
	}

	/// <summary>
	/// 台詞設定
	/// </summary>
	/// <returns></returns>
	public IEnumerator Set(eTalkType p_TalkType, Transform p_Parent, int p_nIndex, string p_TalkText)
	{
		// 初期化
		transform.parent = p_Parent;
		Init();
		
		yield return null;

		// 猫を囲む吹き出しを表示
		animator.SetTrigger("fuki"+p_nIndex.ToString());

		// アニメ時間
		yield return new WaitForSeconds(0.05f+0.05f);
		
		// StartCoroutine runs LabelUpdate up to its first yield, so the callback sets this time
		// before the wait below; a 20-character line gives 20 × 0.03 + 2.0 = 2.6 seconds. An empty
		// line never calls back, so the bubble is destroyed right after the 0.1 second animation
		// wait.
		float a_fTime = 0.0f;
		// ラベルに更新
		StartCoroutine(LabelUpdate(p_TalkType, p_TalkText, (float p_fViewTime)=>{
			// 表示時間を文字数に合わせて設定
			a_fTime = p_fViewTime + c_fViewTime;
		}));

		// 指定秒後に開放
		yield return new WaitForSeconds(a_fTime);
		// Destroying the object also ends the single shared instance.
		Destroy(this.gameObject);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init()
	{
		// ラベルをリセット
		label.text = string.Empty;
		// Scale and height are reset each time because the bubble is reparented under a different
		// cat.
		transform.localScale = Vector3.one;
		Vector2 plus = transform.localPosition;
		plus.y = 65;
		transform.localPosition = plus;

		// 吹き出しとラベルの深度に8を足す
		fukiSp.depth += 8;
		// The increase is relative to the current depth, so every call adds another 8.
		label.depth += 8;
	}

	/// <summary>
	/// ラベルがだんだん表示されていく演出
	/// </summary>
	/// <param name="p_Text"></param>
	/// <returns></returns>
	public IEnumerator LabelUpdate(eTalkType p_TalkType, string p_Text, System.Action<float> p_CallBack)
	{
		if(string.IsNullOrEmpty(p_Text)){
			yield break;
		}

		//　一定間隔にすると時間がかかりすぎるから文字数で時間設定
		float a_fTime = 0.0f;
		// The callback gets the total typing time, 0.03 seconds per character, before any
		// character is shown.
		a_fTime = p_Text.Length * c_fInterval_1chara;
		p_CallBack(a_fTime);

		int a_nIndex = 0;
		a_fTime = 0f;
		// Each frame adds deltaTime, and once 0.03 seconds have passed one character is appended
		// with a sound and the timer restarts, so at most one character appears per frame.
		while(label.text.Length != p_Text.Length)
		{
			a_fTime += Time.deltaTime;
			if(a_fTime >= c_fInterval_1chara)
			{
				SoundHelper.instance.SePlay(SoundHelper.eNo.se_text_display);
				if(p_Text.Length <= a_nIndex)
				{
					// インデックス超えの停止
					break;
				}

				string a_Char = p_Text[a_nIndex].ToString();
				
				label.text += a_Char;
				// Commas, full stops and the middle dot add a 0.3 second pause after they appear.
				if(a_Symbol.Contains(a_Char))
				{
					yield return new WaitForSeconds(0.3f);

				}
				a_nIndex ++;
				a_fTime = 0f;
			}
			yield return null;

		}
	}

	/// <summary>
	/// 記号
	/// </summary>
	private List<string> a_Symbol = new List<string>{",", "、", "。", "・", "."};
}
