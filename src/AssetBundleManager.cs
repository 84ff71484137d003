using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using obvitro.network;


////////////////////////////////////////////////////////////////////////////////
static public class AssetBundleManager
{
	/// <summary>
	/// Registry entry pairing a bundle with its name and its reference count.
	/// </summary>
	private class stCache
	{
		public string assetBundleName;
		public AssetBundle assetBundle;
		public int refCount;
	
		/// <summary>
		/// The count starts at 0 and Load raises it, so a new entry always holds exactly one
		/// reference.
		/// </summary>
		public stCache(string p_AssetBundleName, AssetBundle p_AssetBundle)
		{
			refCount = 0;
			Load(p_AssetBundleName, p_AssetBundle);
		}
		
		public void Load(string p_AssetBundleName, AssetBundle p_AssetBundle)
		{
			assetBundleName = p_AssetBundleName;
			assetBundle = p_AssetBundle;
			refCount ++;
		}
	
		/// <summary>
		/// Drops one reference and unloads the bundle once the count is zero or below; the return
		/// value tells the caller whether the bundle was freed.
		/// </summary>
		public bool Unload( bool allObjects )
		{
			refCount--;
			if(refCount <= 0)
			{
				assetBundle.Unload( allObjects );
				assetBundle = null;
			}

			return refCount <= 0;
		}
	}

	/// <summary>
	/// Temporary MonoBehaviour that runs one download batch in its Start coroutine and then
	/// destroys its own GameObject.
	/// </summary>
	public class AssetBundleLoader : MonoBehaviour
	{
        List<string>        m_BundleUrl;
        List<string>        m_BundleName;
        private List<uint>  m_CRCs;
        private Action<bool,bool> m_Del;
        private Action<float>     m_Progress;
        private bool        m_bDrawProgress;
	
		// ------------------------------------------------------------------------------
		static string eTAG = "AssetBundleLoader";
		/// <summary>
		/// The lookup goes through isExists, which reduces the name to a bare key first
		/// ("foo.unity3d" becomes "foo"), and it only counts bundles that are non-null. On a hit
		/// the callback fires synchronously with (true, false) and no download starts.
		/// </summary>
		public static void LoadAsync( string p_AssetBundleURL, string p_AssetBundleName, uint a_nCRC, bool p_bDrawProgress, 
                                Action<bool, bool> p_Del, Action<float> p_Progress)
		{
			// bundle名からすでにロードしているか判定
			if( AssetBundleManager.isExists( p_AssetBundleName ) )
			{
				// カウンタだけ増やして返す
				AssetBundleManager.RefCountInc( p_AssetBundleName );

				if(p_Del != null)
				{
					p_Del( true, false );
				}
				return  ;
			}
		
			// The component's Start coroutine runs on a later frame and uses the lists filled in
			// below, so they have to be set here, right after AddComponent.
			GameObject	go = new GameObject(AssetBundleLoader.eTAG);
			AssetBundleLoader	abl = go.AddComponent<AssetBundleLoader>();
			
			abl.m_BundleUrl = new List<string> { p_AssetBundleURL };
			abl.m_BundleName = new List<string> { p_AssetBundleName };
			abl.m_CRCs = new List<uint> { a_nCRC };
			abl.m_Del = p_Del;
			abl.m_Progress = p_Progress;
			abl.m_bDrawProgress = p_bDrawProgress;
		}
		
		// ------------------------------------------------------------------------------
		IEnumerator Start()
		{
			// LoadFromCacheOrDownload relies on the cache system, so loading waits until
			// Caching.ready.
			while (!Caching.ready)
				yield return 0;

			var a_bSomeUpdated = false;
			bool a_bComp = true ;
		
			int		a_nNum = m_BundleUrl.Count ;
			
			for( int i = 0 ; i < a_nNum ; i++ )
			{
				if (m_bDrawProgress)
				{
					TANetworkManager.DialogNetworkComm_UpdateProgressCount(i + 1, a_nNum);
				}
				
	            string  a_BundleURL = m_BundleUrl[i];
	            string  a_BundleName = m_BundleName[i];
	            uint  a_CRC = m_CRCs[i];
		        TADebug.Log(eTAG, "Downloading " + a_BundleURL + " / " + a_BundleName + " / " + a_CRC + "/ " + a_CRC.ToString("X"));
				// The frame at the start is compared with the frame at completion to tell whether
				// the request took at least one frame.
				int a_StartTime = Time.frameCount;
				int a_Now = 0;
				// Version 0 is passed together with the CRC, so the cached copy is selected by URL
				// and CRC.
				using (WWW www = WWW.LoadFromCacheOrDownload(a_BundleURL, 0, a_CRC))
				{
					// 離散的に処理を行うためにここでのWaitはOffにした
					if (m_Progress != null)
					{
						m_Progress(0f);
						// Polling path: reports progress every frame until the request is done,
						// then sends a final 1 so listeners always see completion.
						while (!www.isDone)
						{
							m_Progress(www.progress) ;
							if (m_bDrawProgress)
							{
								TANetworkManager.DialogNetworkComm_UpdateProgress(www.progress);
							}
							yield return 0;
						}
						a_Now = Time.frameCount ;
						m_Progress(1f) ;
						if (m_bDrawProgress)
						{
							TANetworkManager.DialogNetworkComm_UpdateProgress(1f);
						}
						yield return 0 ;
					}
					else
					{
						// 処理を止めることが無いので、通常NGだが
						yield return www ;
			
						a_Now = Time.frameCount ;
					}
					// An error marks the whole batch as incomplete, but the loop still goes on
					// with the remaining bundles.
					if (www.error != null)
					{
                        TADebug.Log(eTAG, www.url + ":" + www.error);
						a_bComp = false;
					}
					else
					{
						TADebug.Log(eTAG, "WWW Done " + a_BundleURL + " / " + a_CRC);
				
						// インスタンスを生成しておく
			            if (www.assetBundle == null)
						{
							TADebug.LogError(eTAG, "WWW assetBundle is null " + a_BundleName) ;
						}
			            AssetBundle bundle = www.assetBundle;
			            // Registers the bundle with a count of 1; an entry already stored under
			            // the same name is handled by setAssetBundle.
			            AssetBundleManager.setAssetBundle(a_BundleName, bundle);
			            
			            // A bundle counts as updated when at least one frame passed before it
			            // finished. For example, a start at frame 100 and completion at frame 103
			            // sets the someUpdated flag.
			            bool a_bOnCached = a_Now != a_StartTime;
			            a_bSomeUpdated |= a_bOnCached;
						TADebug.Log(eTAG, "OnCached " + a_BundleName);
				
						www.Dispose();
					}
				}
			}
			
			if (m_bDrawProgress)
			{
				// Passing (0, 0) resets the progress counter display once the batch is over.
				TANetworkManager.DialogNetworkComm_UpdateProgressCount(0, 0);
			}

			// 終了解説
			if(m_Del != null)
			{
                m_Del(a_bComp, a_bSomeUpdated);
			}
			// The loader destroys itself after the callback, so each LoadAsync call is used once.
			Destroy(gameObject) ;
		}
	}
	
	// ------------------------------------------------------------------------------
	static string eTAG = "AssetBundleManager";
	/// <summary>
	/// Null until Clear runs; hasAssetBundle, getAssetBundle, setAssetBundle, both Unload overloads
	/// and RefCountInc index it without a null check.
	/// </summary>
	private static Dictionary<string, stCache>	s_AssetBundleDict;
	
	// ------------------------------------------------------------------------------
	public static void ColdInit()
	{
		Clear();
	}

	public static bool hasAssetBundle(string bundleName)
	{
		return s_AssetBundleDict.ContainsKey(bundleName);
	}

	public static AssetBundle getAssetBundle(string bundleName)
	{
		stCache cache;

		if (s_AssetBundleDict.TryGetValue(bundleName, out cache))
		{
			return (cache.assetBundle);
		}

		return (null);
	}

	public static void setAssetBundle(string bundleName, AssetBundle ab)
	{
		TADebug.Log(eTAG, "setAssetBundle:" + bundleName);

		if (ab != null)
		{
			TADebug.Log(eTAG, "from AssetBundle = " + ab.name);
		}


		// The new entry starts with a count of 1. When the name is already present, the old entry
		// first loses one reference through Unload (which may free it and remove the key), and
		// then the slot is overwritten with the new entry either way.
		stCache cache = new stCache(bundleName, ab);

		if (!s_AssetBundleDict.ContainsKey(bundleName))
		{
			// 新規
			s_AssetBundleDict.Add(bundleName, cache);
		}
		else
		{
			// 古いものをアンロード後、新しいものを保存
			Unload(bundleName, true, false);
			s_AssetBundleDict[bundleName] = cache;
		}
	}
	
	// ------------------------------------------------------------------------------
	public static void Unload( string bundleName, bool allObjects = false, bool forceUnload = false )
	{
		stCache cache;
		
		if (s_AssetBundleDict.TryGetValue(bundleName, out cache) && (cache != null))
		{
			cache.refCount --;
			if(cache.refCount <= 0 || forceUnload)
			{
				if(forceUnload)
				{
					cache.refCount = 0 ;
				}
				// 解放出来て
				if(cache.Unload( allObjects ) == true)
				{
					s_AssetBundleDict.Remove(bundleName);
					
					// 強制破棄なら、RefCountは強制的に0
					if(forceUnload)
					{
						cache.refCount = 0 ;
					}
				}
			}
			// 解放されていないものはremoveはしない。
		}
	}

	/// <summary>
	/// Scans every entry for this bundle instance, and the last match wins. A registered bundle
	/// goes through the name-based reference path; an unregistered one is unloaded directly.
	/// </summary>
	public static void Unload(AssetBundle a_AssetBundle, bool allObjects = false)
	{
		string bundleName = null;

		foreach (stCache entry in s_AssetBundleDict.Values)
		{
			if (entry.assetBundle == a_AssetBundle) {
				bundleName = entry.assetBundleName;
			}
		}

		if (bundleName != null)
		{
			Unload(bundleName, allObjects, false);
		}
		else
		{
			a_AssetBundle.Unload(allObjects);
		}
	}

	public static void UnloadAll( bool allObjects = true, bool forceUnload = false )
	{
		if (s_AssetBundleDict == null)
		{
			return ;
		}

		// The keys are copied first because Unload removes dictionary entries, and that would
		// break an enumeration over the live Keys collection.
		List<string> a_KeyList = new List<string>();
		foreach (string a_Key in s_AssetBundleDict.Keys)
		{
			a_KeyList.Add(a_Key);
		}
		
		foreach (string a_Key in a_KeyList)
		{
			Unload(a_Key, allObjects, forceUnload);
		}
		
		// Entries whose count did not reach zero are dropped from the registry here as well.
		s_AssetBundleDict.Clear();
	}

	// ------------------------------------------------------------------------------
	private static void RefCountInc(string p_AssetBundleName)
	{
		if( s_AssetBundleDict.ContainsKey( p_AssetBundleName ) )
	    {
			stCache	a_Cache = s_AssetBundleDict[ p_AssetBundleName ]; 
			a_Cache.refCount++;
		}
	}

    // ------------------------------------------------------------------------------
    // リソース名のチェック
    public static bool isExists(string p_AssetPathName, out string p_FileName, out AssetBundle p_AssetBundle)
    {
        p_FileName = null;
        p_AssetBundle = null;

        if (s_AssetBundleDict == null)
        {
            return (false);
        }

        string p_BundleNameUnderScore;

        // ディレクトリ部 + Assetname
        int finder = p_AssetPathName.LastIndexOf('/');
        if (finder == -1)
        {
            p_BundleNameUnderScore = p_AssetPathName;
        }
        else
        {
            // ファイル名取得
            p_FileName = p_AssetPathName.Substring(finder + 1);

            p_BundleNameUnderScore = p_AssetPathName.Substring(0, finder);

            // BundleName部の取得
            finder = p_BundleNameUnderScore.LastIndexOf('/');
            if (finder != -1)
            {
                p_BundleNameUnderScore = p_BundleNameUnderScore.Substring(finder + 1);
            }
        }

        // 拡張子から下
        finder = p_BundleNameUnderScore.LastIndexOf('.');
        if (finder != -1)
        {
            p_BundleNameUnderScore = p_BundleNameUnderScore.Substring(0, finder);
        }

        stCache cache;
        s_AssetBundleDict.TryGetValue(p_BundleNameUnderScore, out cache);
        if (cache != null)
        {
            p_AssetBundle = cache.assetBundle;
        }

        return p_AssetBundle != null;
    }

    public static bool isExists(string p_AssetPathName)
    {
       string fileName;
       AssetBundle assetBundle;
       return isExists(p_AssetPathName, out fileName, out assetBundle);
    }

    // ------------------------------------------------------------------------------
	public static void Clear()
	{
		// 全てのキャッシュを解放してから、キャッシュdictionaryを再生成
		UnloadAll(true, true) ;
		
		// 新しくインスタンスを生成
		s_AssetBundleDict = new Dictionary<string, stCache>();
	}

    // ------------------------------------------------------------------------------
    public static void CleanCache()
    {
        Caching.CleanCache();
    }
    
    /// <summary>
    /// Builds the URL as CONTENTS_URL/android/{type}{extension}; the platform segment is fixed to
    /// "android".
    /// </summary>
    public static string BundleNameGet(string p_StreamingType)
    {
		string	a_BundleName = string.Format("{0}/{1}/{2}{3}", TANetworkManager.CONTENTS_URL, "android", p_StreamingType, def.c_AssetBundleNameExt);
        return (a_BundleName);
    }
}
