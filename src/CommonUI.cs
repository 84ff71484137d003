/*
 * Lazily creates one persistent holder for the header and footer and hands back the same one on
 * every later call.
 */
using UnityEngine;

/// <summary>
/// シーンをまたいで使うヘッダーとフッター。Create で一度だけ作る（GameInfo 作成後）。
/// </summary>
public class CommonUI : MonoBehaviour
{
	private static CommonUI s_Instance = null;

	public Header header;
	public Footer footer;

	public static CommonUI instance
	{
		get { return s_Instance; }
	}

	public static CommonUI Create()
	{
		if( s_Instance != null ){
			return s_Instance;
		}
		s_Instance = new GameObject( "CommonUI" ).AddComponent<CommonUI>();
		// Kept across scene loads, so the header and footer survive scene changes.
		DontDestroyOnLoad( s_Instance.gameObject );
		s_Instance.header = ResourceManager.PrefabLoadAndInstantiate<Header>( "Menu/Header", Vector3.zero, s_Instance.transform );
		s_Instance.footer = ResourceManager.PrefabLoadAndInstantiate<Footer>( "Menu/Footer", Vector3.zero, s_Instance.transform );
		// Each part's Init runs only after both parts are instantiated.
		s_Instance.header.Init();
		s_Instance.footer.Init();
		return s_Instance;
	}
}
