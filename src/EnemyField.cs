/*
 * Once the first frame has ended, restricts the tagged 3D camera to the part of the screen above
 * bottomAnchor and sets its field of view from that region's shape.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using obvitro.consts;

public class EnemyField : MonoBehaviour
{
	public GameObject enemyRoot;
	[SerializeField] public UITexture bgTexture = null;
	[SerializeField] public GameObject bottomAnchor;

	IEnumerator Start ()
	{
		//最初一フレームだけ0,0,00になるのでそれを回避
		yield return new WaitForEndOfFrame();

		// 3Dカメラの設定を変更（プレイヤー枠範囲外を表示しない）
		float Y = (bottomAnchor.transform.position.y+1)/2;
		float W = 1;
		// H is the viewport height left above Y; e.g. anchor y -0.4 gives Y 0.3 and H 0.7, and the
		// fov becomes atan(0.7 × screen height / screen width) in degrees, times 0.85.
		float H = 1.0f - Y;
		// カメラ取得
		Camera cam3D = GameObject.FindGameObjectWithTag("3DCamera").GetComponent<Camera>();
		
		// 視野角計算
		float fov = Mathf.Atan(Screen.height*H / (Screen.width*W)) * Mathf.Rad2Deg * 0.85f;
		
		// カメラ設定
		cam3D.rect = new Rect(0.0f, Y, 1.0f, H);
		cam3D.fieldOfView = fov;
	}

	//	更新
	void Update ()
	{
	}
}
