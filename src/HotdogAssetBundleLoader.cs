/*
 * Downloads a version catalog that lists asset bundles, each with a CRC, an update stamp and an
 * "always" flag, and keeps it in a static dictionary keyed by bundle name. It compares the catalog
 * stamps with the ones saved in PlayerPrefs and loads each bundle that is newer or marked
 * "always", one at a time. During those loads it shows a progress dialog and rotating tips, then
 * saves the new stamps and reports success through the caller's callback. The static LoadAsync and
 * existsInCatalog both read that same catalog, so a Create run must have filled it before they are
 * called. Each Create or array LoadAsync call makes a GameObject to host its coroutine.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Security.Cryptography;
using System.Collections.Generic;
using obvitro.network;

public class HotdogAssetBundleLoader : MonoBehaviour
{
	/// <summary>
	/// Used as the name of every host GameObject and as the log tag.
	/// </summary>
	readonly static string			eTAG = "HotdogAssetBundleLoader";
	
	private const	string	c_VersionKey		= "BundleVersion";
	private const	string	c_VersionTimeKey	= "BundleVersionTime";
	/// <summary>
	/// Prefix for the per-bundle PlayerPrefs key: bundle "menu_bg" is stored under
	/// "BundleVersion_menu_bg" and holds that bundle's last loaded update stamp as a string.
	/// </summary>
	private const	string	c_PartVersionkey	= "BundleVersion_";
	
	/// <summary>
	/// Null until a version file has been parsed, and replaced by a new dictionary on each
	/// successful parse; Dictionary.Add throws if the catalog repeats a name.
	/// </summary>
	private static	Dictionary< string, CrcInfo >	s_CrcInfo;
	
	/// <summary>
	/// Returns to the state before any download: clears the done flag so the next Create runs in
	/// full, unloads every catalogued bundle with its objects, and drops the catalog.
	/// </summary>
	public	static	void	Cold_Init()
	{
		s_bDownloaded = false;
		
		if( s_CrcInfo != null )
		{
			foreach( CrcInfo p_Info in s_CrcInfo.Values )
			{
				Unload( p_Info.m_Name, true );
			}

			s_CrcInfo.Clear();
			s_CrcInfo = null;
		}
	}

	/// <summary>
	/// Linear scan of the entries; because keys equal entry names, the result matches a key lookup.
	/// </summary>
	public	static	bool			existsInCatalog( string p_AssetBundleName )
	{
		foreach( CrcInfo p_Info in s_CrcInfo.Values )
		{
			if( p_Info.m_Name == p_AssetBundleName )
			{
				return (true);
			}
		}

		return (false);
	}

	/// <summary>
	/// The host object destroys itself after calling the callback, which gets true only when the
	/// catalog loaded and every bundle load succeeded.
	/// </summary>
	public	static	HotdogAssetBundleLoader	Create( bool p_bForceDownload, Action < bool > p_Callback )
	{
		GameObject go = new GameObject( eTAG );
		HotdogAssetBundleLoader	instance = go.AddComponent<HotdogAssetBundleLoader>();
		
		instance.Download_Start( p_bForceDownload, p_Callback );
		
		return (instance);
	}

	/// <summary>
	/// Holds the result of the last finished run; while true, a new run calls back true without
	/// fetching anything.
	/// </summary>
	private static	bool	s_bDownloaded = false;
	private			Action< bool >	m_Callback;
	
	private			void	Download_Start( bool p_bForceDownload, Action < bool > p_Callback )
	{
		m_Callback = p_Callback;
		m_bForceDownload = p_bForceDownload;
		
		StartCoroutine("Download_Exec");
	}

	private			bool	m_bForceDownload = false;

	/// <summary>
	/// Waits until Unity's cache is enabled and ready, polling once per frame, before any cache
	/// call or bundle load.
	/// </summary>
	private			IEnumerator	Download_Exec()
	{
		while( Caching.enabled == false )
		{
			yield return 0;
		}
		
		while( Caching.ready == false )
		{
			yield return 0;
		}
		
		// The cache is cleaned before the done-flag check, so a forced call wipes the cache even
		// when it then returns early.
		if( m_bForceDownload == true )
		{
			Caching.CleanCache();
		}
		
		if( s_bDownloaded == true )
		{
			m_Callback( true );
			yield break;
		}
		
		// Becomes false if the catalog fails to load or any bundle load reports failure.
		bool	a_bCompleted = true;
		
		AssetBundleManager.Clear();
		
		TANetworkManager.DialogNetworkComm_Create(0f);

		JSONObject		a_JSON = null;
		bool			a_bWait = true;
		
		// The callback arrives later, and a_bWait keeps the coroutine polling until then. A null
		// result or unparsable JSON leaves a_JSON null and s_CrcInfo unchanged.
		TANetworkManager.instance.Download_resource( TANetworkManager.CONTENTS_URL, def.c_BundleVersionFileURL, delegate( System.Object results )
		{
			if( results != null )
			{
				byte[]	data = (byte[])results;
				string	StrContents = Encoding.UTF8.GetString(data);
				
				a_JSON = JSONObject.Create( StrContents );
				
				if( a_JSON != null )
				{
					s_CrcInfo          = new Dictionary<string, CrcInfo>();
					JSONObject	w_Crc = a_JSON["crc"];
		
					for( int i=0; i < w_Crc.Count; i++ )
					{
						CrcInfo p_Info = new CrcInfo( w_Crc[i] );
						s_CrcInfo.Add( p_Info.m_Name, p_Info );
					}
				}
			}
			
			a_bWait = false;
		});
		
		while( a_bWait == true )
		{
			yield return 0;
		}
		
		int		a_nNeedUpdateNum = 0;
		
		string	a_Version = null;
		string	a_Updated = null;
		
		string	a_LastVersion = null;
		string	a_LastUpdated = null;

		bool	a_bSomeNeedDownload = false;

		// A null a_JSON marks the run as failed even when an earlier catalog is still held.
		if( (null != s_CrcInfo) && (null != a_JSON) )
		{
			// A forced run forgets the overall and per-bundle stamps, so every bundle then
			// compares as newer than "0".
			if( m_bForceDownload == true )
			{
				if( PlayerPrefs.HasKey( c_VersionKey ) == true )
				{
					PlayerPrefs.DeleteKey( c_VersionKey );
				}
				
				if( PlayerPrefs.HasKey( c_VersionTimeKey ) == true )
				{
					PlayerPrefs.DeleteKey( c_VersionTimeKey );
				}
				
				foreach( CrcInfo w_Info in s_CrcInfo.Values )
				{
					string	w_Key = c_PartVersionkey + w_Info.m_Name;
					
					if( PlayerPrefs.HasKey(w_Key) == true )
					{
						PlayerPrefs.DeleteKey(w_Key);
					}
				}
				
				PlayerPrefs.Save();
			}
			
			a_LastVersion = PlayerPrefs.GetString( c_VersionKey );
			a_LastUpdated = PlayerPrefs.GetString( c_VersionTimeKey );
			
			if( string.IsNullOrEmpty( a_LastVersion ) == true )
			{
				a_LastVersion = "0.0.0";
			}
			
			if( string.IsNullOrEmpty( a_LastUpdated ) == true )
			{
				a_LastUpdated = "0";
			}
			
			a_Version = a_JSON["version"].str;
			a_Updated = a_JSON["updated"].str;

			// Stamps are compared as strings, so "1500" beats "1499", but the order follows the
			// numbers only when both have the same digit count. Bundles are flagged only when the
			// overall stamp is newer; otherwise none load, not even "always" ones.
			if( string.Compare( a_Updated, a_LastUpdated ) > 0 )
			{
				foreach( CrcInfo w_Info in s_CrcInfo.Values )
				{
					string	w_Key            = c_PartVersionkey + w_Info.m_Name;
					string	w_LastbandUpdate = "0";
					
					if( PlayerPrefs.HasKey( w_Key ) == true )
					{
						w_LastbandUpdate = PlayerPrefs.GetString( w_Key );
					}
					
					string	w_BandUpdated = w_Info.m_Updated.ToString();
					
					// A newer bundle is flagged and counted here, and continue skips the "always"
					// test so it is not counted twice.
					if( string.Compare( w_BandUpdated, w_LastbandUpdate ) > 0 )
					{
						a_bSomeNeedDownload = true;
						w_Info.m_bNeedDownload = true;
						a_nNeedUpdateNum++;
						continue;
					}
					
					// An "always" bundle reloads whenever the overall stamp moves, even if its own
					// stamp did not; it does not set a_bSomeNeedDownload.
					if( w_Info.m_Always == true )
					{
						w_Info.m_bNeedDownload = true;
						a_nNeedUpdateNum++;
						continue;
					}
				}
			}
		}
		else
		{
			a_bCompleted = false;
		}
		
		// When no bundle has a newer stamp, the dialog shows the localized now-reading message.
		if( a_bSomeNeedDownload == false )
		{
			string	a_Message = Localization.Get("dialog_net_msg_nowreading");
			TANetworkManager.DialogNetworkComm_MessageSet( a_Message );
		}
		
		if( (null != s_CrcInfo) )
		{
			// A 1-based position shown as "n of a_nNeedUpdateNum".
			int	a_nUpdateCount = 1;
			
			if( a_nNeedUpdateNum > 0 )
			{
				Tips_Start();
			}

			// Bundles load one after another, because the shared a_bWait holds the loop until each
			// load callback fires.
			foreach( CrcInfo w_Info in s_CrcInfo.Values )
			{
				if( w_Info.m_bNeedDownload == false )
				{
					continue;
				}
			
				string	w_PrefKey         = c_PartVersionkey + w_Info.m_Name;
				string	w_LastbandUpdated = "0";
					
				if( PlayerPrefs.HasKey(w_PrefKey) == true )
				{
					w_LastbandUpdated = PlayerPrefs.GetString( w_PrefKey );
				}
			
				string	w_BandUpdated = w_Info.m_Updated.ToString();
			
				string	w_Key	= w_Info.m_Name;
				uint	w_CRC	= (uint)w_Info.m_Crc;
				string	w_URL	= AssetBundleManager.BundleNameGet( w_Key );

				TADebug.Log( eTAG, "[" + w_Key + "] = " + w_CRC + " / " + w_URL );
				
				TANetworkManager.DialogNetworkComm_UpdateProgressCount( a_nUpdateCount, a_nNeedUpdateNum );

				a_bWait = true;
				
				AssetBundleManager.AssetBundleLoader.LoadAsync( w_URL, w_Key, w_CRC, false,
					delegate( bool comp, bool someupdate )
				{
					// A failure marks the whole run incomplete, and the loop goes on to the next
					// bundle.
					if( comp == false )
					{
						a_bCompleted = false;
					}
					
					a_bWait = false;
				},
					delegate( float progress )
				{
					TANetworkManager.DialogNetworkComm_UpdateProgress(progress);
				});
				
				while( a_bWait == true )
				{
					yield return 0;
				}
				
				// Bundles not marked "always" are unloaded with all objects straight after
				// loading; "always" bundles stay loaded.
				if( w_Info.m_Always == false )
				{
					AssetBundleManager.Unload( w_Key, true, false );
				}
				
				TANetworkManager.DialogNetworkComm_UpdateProgress(1f);
				
				yield return new WaitForSeconds(0.1f);
				
				// Saving each bundle's stamp right after its load means a run cut short will skip
				// that bundle next time, since its saved stamp no longer compares as older.
				PlayerPrefs.SetString( w_PrefKey, w_BandUpdated );
				PlayerPrefs.Save();
				
				a_nUpdateCount++;
			}
			
			if( a_nNeedUpdateNum > 0 )
			{
				Tips_Stop();
			}

			// The overall stamp is saved only after the loop, so an interrupted run repeats the
			// per-bundle comparison on the next start.
			if( string.Compare( a_Updated, a_LastUpdated ) > 0 )
			{
				PlayerPrefs.SetString( c_VersionKey, a_Version );
				PlayerPrefs.SetString( c_VersionTimeKey, a_Updated );
				PlayerPrefs.Save();
			}

			TANetworkManager.DialogNetworkComm_UpdateProgressCount( 0, 0 );
		}
		
		while( a_bWait == true )
		{
			yield return 0;
		}
		
		TANetworkManager.DialogNetworkComm_Close();
		
		// A failed run leaves the flag false, so the next Create tries again.
		s_bDownloaded = a_bCompleted;
		
		m_Callback( a_bCompleted );
		
		Destroy( gameObject );
	}
	
	/// <summary>
	/// Loads one catalogued bundle on demand. A name not in the catalog is only logged, and its
	/// callback is never called.
	/// </summary>
	public	static	void	LoadAsync( string p_BundleName, Action< bool > p_Callback )
	{
		if( s_CrcInfo.ContainsKey( p_BundleName ) == false )
		{
			TADebug.LogError( eTAG, "Load Error " + p_BundleName );
			return;
		}
		
		string	a_URL = AssetBundleManager.BundleNameGet( p_BundleName );
		CrcInfo	a_Info = s_CrcInfo[ p_BundleName ];
			
		AssetBundleManager.AssetBundleLoader.LoadAsync( a_URL, a_Info.m_Name, (uint)a_Info.m_Crc, true,
			delegate( bool comp, bool someupdate )
		{
			p_Callback( comp );
		},
			delegate( float progress )
		{
			
		});
	}

	public	static	void	LoadAsync( string[] p_BundleNames, Action< bool > p_Callback )
	{
		GameObject go = new GameObject( eTAG );
		HotdogAssetBundleLoader	instance = go.AddComponent<HotdogAssetBundleLoader>();

		instance.StartCoroutine( instance.LoadAsync_Exec( p_BundleNames, p_Callback ) );
	}
	
	/// <summary>
	/// Starts every load at once and counts down as callbacks arrive, calling back once all have
	/// reported. An empty array calls back on the first frame. A name missing from the catalog
	/// never decrements the count, so the callback then never runs.
	/// </summary>
	private		IEnumerator	LoadAsync_Exec( string[] p_BundleNames, Action< bool > p_Callback )
	{
		bool	a_bCompleted = true;
		int		a_nCount = p_BundleNames.Length;
		
		foreach( string w_BundleName in p_BundleNames )
		{
			LoadAsync( w_BundleName,
				delegate( bool stat )
			{
				if( stat == false )
				{
					a_bCompleted = false;
				}
				
				a_nCount--;
			});
		}
		
		while( a_nCount > 0 )
		{
			yield return 0;
		}
		
		if( p_Callback != null )
		{
			p_Callback( a_bCompleted );
		}
	}

	public	static	void	Unload( string p_BundleName, bool p_bAllObjects = true )
	{
		AssetBundleManager.Unload( p_BundleName, p_bAllObjects, false );
	}
	
	public	static	void	Unload( string[] p_BundleNames, bool p_bAllObjects = true )
	{
		foreach( string w_BundleName in p_BundleNames )
		{
			AssetBundleManager.Unload( w_BundleName, p_bAllObjects, false );
		}
	}

	//--------------------

	private class CrcInfo
	{
		public string	m_Name;
		public long     m_Crc;
		public bool		m_Always;
		public long		m_Updated;

		/// <summary>
		/// Set by Download_Exec. It starts false for every entry because the catalog is rebuilt on
		/// each parse.
		/// </summary>
		public bool		m_bNeedDownload = false;
		
		public CrcInfo( JSONObject p_JSON )
		{
			m_Name    = p_JSON["name"].str;
			m_Crc     = long.Parse( p_JSON["crc"].str );
			m_Always  = p_JSON["always"].b;
			m_Updated = long.Parse( p_JSON["updated"].str );
			
			m_bNeedDownload = false;
		}
	}

	//--------------------

	private TipsDraw	m_TipsDraw;

	/// <summary>
	/// Loads the TipsDraw prefab, attaches it to the bottom-aligned anchor 200 units up, and starts
	/// the rotation coroutine.
	/// </summary>
	private void	Tips_Start()
	{
		GameObject	TipsDrawObj = (GameObject)Resources.Load( defSystem.c_PrefabPath + "Common/" + "TipsDraw" );
		TipsDrawObj = Instantiate(TipsDrawObj) as GameObject;
		
		m_TipsDraw = TipsDrawObj.GetComponent<TipsDraw>();
		
		GameUtils.AttachChild(PanelManager.instance.alignmanMask.alignBottom.gameObject,  m_TipsDraw.gameObject, new Vector3(0, 200, 0 ) );
		
		StartCoroutine("Tips_Exec");
	}

	/// <summary>
	/// The coroutine is stopped before the object is destroyed, so Tips_Exec never touches a
	/// destroyed TipsDraw.
	/// </summary>
	private void	Tips_Stop()
	{
		StopCoroutine("Tips_Exec");
		
		Destroy( m_TipsDraw.gameObject );
		m_TipsDraw = null;
	}

	/// <summary>
	/// After 2 s it clears the panel and loads "tips" as an array of [title, text] pairs. It shows
	/// each pair for 3 s and wraps to the first with the modulo, running until Tips_Stop. Literal
	/// "\n" sequences in the text become real line breaks.
	/// </summary>
	private IEnumerator	Tips_Exec()
	{
		yield return new WaitForSeconds(2f);
		
		m_TipsDraw.TitleSet(null);
		m_TipsDraw.MessageSet(null);

		string		a_TipsJson = ResourceManager.TextLoad( "tips", false, false );
		JSONObject	a_Json = new JSONObject(a_TipsJson);
		int			a_nIndex = 0;

		while( true )
		{
			JSONObject	a_Text = a_Json[a_nIndex];
			
			string	a_TipsTitle = def.Keyword_Conv( a_Text[0].str ).Replace("\\n", "\n");
			string	a_TipsText = def.Keyword_Conv( a_Text[1].str ).Replace("\\n", "\n");
			
			m_TipsDraw.TitleSet( a_TipsTitle );
			m_TipsDraw.MessageSet( a_TipsText );
		
			yield return new WaitForSeconds(3f);
			
			a_nIndex = (a_nIndex+1) % a_Json.Count;
		}
	}
	
	void	Update()
	{
    }
	
	private static Action< float > OnDownloadProgress;
}
