/*
 * Resets the game in place by restarting and destroying every object except this one and
 * MainCamera. It then unloads assets, cold-initialises, clears asset bundles and loads scn_Title,
 * with short waits between the steps.
 */
using UnityEngine;
using System.Collections;

public class scn_Reboot : SceneBase {
	IEnumerator Start ()
	{
		def.Restart();
		yield return new WaitForSeconds(0.2f);

		Transform[] a_Objs = FindObjectsOfType<Transform>();
		foreach(var a_Tr in a_Objs){
			// Keeping this object alive lets the coroutine finish the steps that follow.
			if(a_Tr != transform){
				if(a_Tr.gameObject.name != "MainCamera"){
					Destroy(a_Tr.gameObject);
				}
			}
		}
		Resources.UnloadUnusedAssets();
		def.ColdInit();
		yield return new WaitForSeconds(0.2f);

		AssetBundleManager.Clear();
		yield return new WaitForSeconds(0.5f);

		UnityEngine.SceneManagement.SceneManager.LoadScene("scn_Title");
	}

	void Update()
	{
	}
}
