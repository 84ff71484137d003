/*
 * Creates a label from the Game/battleLabel prefab and styles its UILabel with either a bitmap
 * number font or a TrueType character font. Create places the label, applies the font, widens it
 * to fit the text and sets text and colour. FontSizeAnim_Exec can then grow the text from nothing
 * to the default size and signal completion through a callback.
 */
using System.Collections;
using UnityEngine;
using System;

/// <summary>
/// チュートリアル用戦闘開始前メッセージ表示用ラベル
/// </summary>
public class battleLabel : MonoBehaviour {
	/// <summary>
	/// NONE matches no case in FontUpdate, so the prefab's font settings stay as they are.
	/// </summary>
	public enum eFontType{
		NONE = 0,
		NUMBER = 1,
		CHARACTER = 2
	}

	public const int c_nDefaultFontSize = 32;

	public UIFont font_Number;
	public Font font_Character;

	public UILabel label;
	public UIWidget widget;

	/// <summary>
	/// The setter floors fractional sizes; for example, 185.9 becomes 185.
	/// </summary>
	public Vector2 labelSize
	{
		get { return new Vector2(label.width, label.height); }
		set 
		{
			label.width = Mathf.FloorToInt(value.x);
			label.height = Mathf.FloorToInt(value.y);
		}
	}

	/// <summary>
	/// 新しいラベルプレハブから、ラベルを生成する
	/// </summary>
	/// <param name="p_Font">フォントの種類</param>
	/// <param name="p_Text">表示する文字列</param>
	/// <param name="p_Pos">ポジション</param>
	/// <param name="p_Parent">親</param>
	/// <param name="p_Color">文字色</param>
	/// <returns>生成したバトルラベル</returns>
	public static battleLabel Create(eFontType p_Font, string p_Text, Vector3 p_Pos, Transform p_Parent, Color p_Color){
		GameObject newGameObject = ResourceManager.PrefabLoadAndInstantiate ("Game/battleLabel", p_Pos, p_Parent,false);
		
		
		battleLabel BL = newGameObject.GetComponent<battleLabel>();
		newGameObject.transform.SetParent(p_Parent);

		newGameObject.transform.localPosition = p_Pos;


		BL.FontUpdate(p_Font);
		// Width is 37 units per character, so a 5-character string gets 185; the height is kept.
		BL.labelSize = new Vector2(p_Text.Length * 37, BL.label.height);
		BL.label.text = p_Text;
		BL.label.color = p_Color;
		
		return BL;
	}

	/// <summary>
	/// 指定したフォントにフォントを変更し、設定を反映
	/// </summary>
	/// <param name="p_Font">P_ font.</param>
	public void FontUpdate(eFontType p_Font){
		switch( p_Font ){
			case eFontType.NUMBER:
			label.bitmapFont = font_Number;
			label.symbolStyle = NGUIText.SymbolStyle.Colored;

			label.effectDistance = Vector2.one;

			label.spacingX = 5;
			break;

			case eFontType.CHARACTER:
			label.maxLineCount = 2;
			// Two lines of 32 plus 6 gives a height of 70.
			label.height = c_nDefaultFontSize * label.maxLineCount + 6;

			label.trueTypeFont = font_Character;

			label.effectDistance = new Vector2( 3f, 3f );
			
			label.spacingX = 3;
			break;
		}
	}

	/// <summary>
	/// 文字が大きくなっていくアニメーション
	/// </summary>
	/// <param name="p_fAniTime">アニメーション時間</param>
	/// <param name="p_CallBack">アニメーション後に呼ばれるコールバック</param>
	/// <param name="p_fFontSize">フォントサイズ</param>
	/// <returns></returns>
	public IEnumerator FontSizeAnim_Exec( float p_fAniTime, Action p_CallBack, float p_fFontSize = 32f ){
		//処理開始からの時間管理用
		float f_Time = 0;
		
		while (f_Time < p_fAniTime) {
			f_Time += Time.deltaTime;   // 処理開始からの経過時間を加算
			
			// Size grows linearly from 0 to 32: with p_fAniTime 0.5, it is 16 after 0.25 s.
			int	a_nSize = Mathf.RoundToInt(
				Mathf.Lerp(0f, 32f, f_Time * (1 / p_fAniTime)));
			
			label.fontSize = a_nSize;
			
			yield return 0;
		}

		// Ends on the default size whatever the last frame produced, then calls p_CallBack, which
		// must not be null.
		label.fontSize = c_nDefaultFontSize;

		p_CallBack();
	}

	void Start () {
		
	}
	
	void Update () {
		
	}
}
