/*
 * Destroys every other object, unloads assets, clears the cache, stores a forced bundle download
 * flag, then loads scn_Title after short waits.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class scn_CacheClear : SceneBase
{
	IEnumerator Start()
	{
		Transform[] a_Objs = FindObjectsOfType<Transform>();
		foreach (Transform a_Tr in a_Objs)
		{
			// Skips its own transform so this coroutine keeps running.
			if (a_Tr != transform)
				Destroy (a_Tr.gameObject);
		}

		def.ColdInit ();
		Resources.UnloadUnusedAssets ();

		yield return new WaitForSeconds (1.0f);

		Caching.CleanCache ();

		PlayerPrefs.SetInt ("AssetBundleForceDownload", 1);
		PlayerPrefs.Save ();

		yield return new WaitForSeconds (0.5f);	

		SceneManager.LoadScene ("scn_Title");
	}
	
	void Update()
	{		
		
	}
}
