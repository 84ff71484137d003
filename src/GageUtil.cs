/*
 * Sets a gauge sprite's x scale to the current value as a fraction of the maximum, and uses a
 * second sprite to show the change. When animated, one sprite jumps to the new width at once while
 * the other tweens to it after a delay. Which sprite jumps depends on whether the value rose or
 * fell.
 */
using UnityEngine;

/// <summary>
/// ゲージ関連
/// </summary>
public class GageUtil {

	/// <summary>
	/// ゲージ情報更新
	/// </summary>
	/// <param name="p_Gage">ゲージ</param>
	/// <param name="p_GageSub">減りゲージ</param>
	/// <param name="p_nValue">現在の値</param>
	/// <param name="p_nValueMax">最大値</param>
	/// <param name="p_nValueLast">直前の値</param>
	/// <param name="p_nGageWidth">ゲージの幅</param>
	/// <param name="p_bAnim">アニメさせるか</param>
	/// <param name="p_GageAddColor">ゲージ加算時の色</param>
	/// <param name="p_GageSubColor">ゲージ減算の色</param>
	public static void Update(UISprite p_Gage, UISprite p_GageSub, float p_nValue, float p_nValueMax, float p_nValueLast, int p_nGageWidth, bool p_bAnim, Color p_GageAddColor, Color p_GageSubColor) {
		//幅
		float fWidth = 0;
		// Ratio of value to max, e.g. 30 of 120 gives 0.25; it stays 0 when max is not positive.
		if (p_nValueMax > 0) {
			fWidth = p_nValue / (float)p_nValueMax;
		}
		// A positive value whose ratio comes out as exactly 0 is given 1/max instead.
		if ((fWidth == 0) && (p_nValue > 0)) {
			fWidth = 1 / p_nValueMax;
		}
		// Values above max clamp to a full gauge.
		if (fWidth > 1) {
			fWidth = 1;
		}

		//アニメする場合
		if (p_bAnim) {

			// Equal values take the decrease branch. Color.clear means keep the current colour,
			// and both tweens wait 0.5 s and then run for 0.3 s.
			if (p_nValue > p_nValueLast) {
				//加算する場合
				Vector3 v = p_GageSub.transform.localScale;
				v.x = fWidth;
				p_GageSub.transform.localScale = v;
				if (p_GageAddColor != Color.clear) {
					p_GageSub.color = p_GageAddColor;
				}
				TweenScale T = TweenScale.Begin(p_Gage.gameObject, 0.3f, v);
				T.delay = 0.5f;
			} else {
				//減算
				Vector3 v = p_Gage.transform.localScale;
				v.x = fWidth;
				p_Gage.transform.localScale = v;
				if (p_GageSubColor != Color.clear) {
					p_GageSub.color = p_GageSubColor;
				}
				TweenScale T = TweenScale.Begin(p_GageSub.gameObject, 0.3f, v);
				T.delay = 0.5f;
			}
		} else {
			//そのままセットする場合
			Vector3 v = p_Gage.transform.localScale;
			v.x = fWidth;
			p_Gage.transform.localScale = v;

			//減りゲージの場合
			if (p_GageSub != null) {
				p_GageSub.transform.localScale = v;
			}

		}
	}

}
