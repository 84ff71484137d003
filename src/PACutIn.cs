/*
 * Loads a trimmed character image asynchronously into the cut-in texture and lets the caller's
 * coroutine wait until it arrives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// PA前カットインクラス
/// </summary>
public class PACutIn : MonoBehaviour
{
	public UITexture trimTexture;
	public Animator animator;

	//カットインの覆いテクスチャ読み込みコルーチン
	public IEnumerator LoadTrimTexture(int p_nCharID, int p_nCharRank)
	{
		bool t_bWait = true;
		
		HotdogResourceManager.CatImageTrim_LoadAsync(p_nCharID, p_nCharRank, false, delegate(Texture2D tex, Rect trimRect) {
			
			trimTexture.mainTexture = tex;
			
			if(trimTexture.mainTexture != null)
			{
				trimTexture.uvRect = trimRect;
			}
			
			t_bWait = false;
			
		});
		
		// Polls once per frame until the load callback clears the flag; the UV rect is applied
		// only if a texture arrived.
		while(t_bWait)
		{
			yield return 0;
		}
	}

	//	開始
	void Start()
	{
	}
	
	//	更新
	void Update()
	{
	}
}
