/*
 * Builds resource paths for character images, item icons, menu backgrounds, gacha and bingo
 * images, and map or event scenario data. It loads these through ResourceManager. Async loaders
 * first load the owning bundle through HotdogAssetBundleLoader, read the asset inside its
 * callback, and usually unload the bundle afterwards. Cat and item icons go through static
 * dictionaries that cache textures by path, only between the matching CacheStart and CacheClear
 * calls. Character paths combine a four-digit ID with a rank letter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using obvitro.network;
using System.Security.Cryptography;

public class HotdogResourceManager : MonoBehaviour
{
	//ランク分け
	private	static	char[]	c_RankName = new char[] { 'a','b','c','d','e','f','g','h','i','j','k','l','m','n'};
	
        private System.Action< UnityEngine.Texture2D > m_Callback;
	
	//--------------------
	//	牙アイコンキャッシュ
	//--------------------
	private static Dictionary< string, Texture2D >	s_CatIconCache;

	/// <summary>
	/// While the dictionary is null, every icon load goes straight to ResourceManager.
	/// </summary>
	public	static	void	CatIcon_CacheStart()
	{
		if( s_CatIconCache == null )
		{
			s_CatIconCache = new Dictionary<string, Texture2D>();
		}
	}
	
	/// <summary>
	/// Drops only the dictionary reference; the cached textures are not destroyed here.
	/// </summary>
	public	static	void	CatIcon_CacheClear()
	{
		s_CatIconCache = null;
	}

	/// <summary>
	/// Kakera icons are chosen by the character's attribute, so the rank is ignored. Other icons
	/// use the icon file name plus the rank letter, so name "x" at rank 2 gives "cat_icon/xc".
	/// </summary>
	public	static	Texture2D	CatIcon_Load( int p_nID, int p_nRank, bool p_bIsKakera )
	{
		// キャラ情報取得
		CharTable.Data	charData = def.instance.catTable.tableList[ p_nID ];
		
		string	a_AttrImageFileName;
		
		//各kakera画像名を取得
		if( p_bIsKakera == true )
		{
			a_AttrImageFileName = def.c_AttrKakeraIconName[ (int)charData.Attr ];
		}
		else
		{
			a_AttrImageFileName = charData.IconFileName;
			a_AttrImageFileName += c_RankName[ p_nRank ];
		}
		
		string	w_Key = string.Format( "cat_icon/{0}", a_AttrImageFileName );
		
		Texture2D	tex = ImageLoad_FromCache( w_Key, s_CatIconCache );
		
		return ( tex );
	}
	
	/// <summary>
	/// A cache miss, or a cached null, triggers a fresh load. The result is stored even if null, so
	/// a failed path is retried on the next call.
	/// </summary>
	private		static	Texture2D	ImageLoad_FromCache( string p_FileName, Dictionary< string, Texture2D > p_Cache )
	{
		Texture2D	a_Tex = null;
		
		if( ( p_Cache != null )&&( p_Cache.ContainsKey( p_FileName ) == true ) )
		{
			a_Tex = p_Cache[ p_FileName ];
		}

		if( a_Tex == null )
		{
			a_Tex = ResourceManager.TextureLoad(p_FileName, "png", true );
			
			if( p_Cache != null )
			{
				p_Cache[ p_FileName ] = a_Tex;
			}
		}
		
		return ( a_Tex );
	}
	
	/// <summary>
	/// The host GameObject exists only to call the instance method. The texture arrives later
	/// through the callback, and the trim rect is dropped.
	/// </summary>
	public	static	HotdogResourceManager	CatImage_LoadAsync( int p_nID, int p_nRank, bool p_bIsKakera, Action< Texture2D > p_Callback )
	{
		HotdogResourceManager	instance = new GameObject("HotdogImageManager").AddComponent<HotdogResourceManager>();
		
		instance.CatImage_Load_Exec(
				p_nID, p_nRank, p_bIsKakera, false,
				delegate( Texture2D tex, Rect rect )
				{
					p_Callback(tex);
				} );

		return instance;
	}

	/// <summary>
	/// The host is destroyed at once. The load callback uses only captured locals, not instance
	/// state, so it still delivers its result.
	/// </summary>
	public	static	HotdogResourceManager	CatImageTrim_LoadAsync( int p_nID, int p_nRank, bool p_bIsKakera, Action< Texture2D, Rect > p_Callback )
	{
		HotdogResourceManager	instance = new GameObject("HotdogImageManager").AddComponent<HotdogResourceManager>();
		
		instance.CatImage_Load_Exec( p_nID, p_nRank, p_bIsKakera, true, p_Callback );
		
		Destroy( instance.gameObject );
		
		return instance;
	}

	private	void	CatImage_Load_Exec( int p_nID, int p_nRank, bool p_bIsKakera, bool p_bTrim, Action< Texture2D, Rect > p_Callback )
	{
		// ID 12 at rank 1 gives bundle "catf0012" and path "catf0012/catf0012b".
		string	a_BundleName = string.Format("catf{0:D4}", p_nID);
		string	w_FilePath = string.Format( "{0}/{0}{1}", a_BundleName, c_RankName[ p_nRank ] );
		string	a_ImageFileName = w_FilePath;
		string	a_TrimFileName = w_FilePath;

		// Full-texture UV rect, returned when trimming is off or no trim data is found.
		Rect	a_TrimRect = new Rect( 0f, 0f, 1f, 1f );
		
		HotdogAssetBundleLoader.LoadAsync( a_BundleName,
				delegate( bool stat )
		{
			if( stat == true )
			{
				Texture2D	tex = ResourceManager.TextureLoad(a_ImageFileName, "png", true);
				
				if( p_bTrim == true )
				{
					JSONObject	a_Json = ResourceManager.JSONLoad( a_TrimFileName, true );
					
					// The first element is read as [x, y, w, h] in pixels, with y measured from
					// the top, and turned into a UV rect with its origin at the bottom. For a
					// 512×512 texture and [128, 64, 256, 128], this gives x 0.25, y 1 − 0.125 −
					// 0.25 = 0.625, width 0.5 and height 0.25.
					if( (a_Json != null) && (a_Json.IsArray == true) )
					{
						float	tw = a_Json[0][2].f;
						float	th = a_Json[0][3].f;
						
						float	bx = a_Json[0][0].f;
						float	by = a_Json[0][1].f;
						
						float	px = bx / tex.width;
						float	py = 1.0f - (by / tex.height) - (th / tex.height);
						float	pw = tw / tex.width;
						float	ph = th / tex.height;
						
						a_TrimRect.x = px;
						a_TrimRect.y = py;
						a_TrimRect.width = pw;
						a_TrimRect.height = ph;
					}
				}
				
				p_Callback( tex, a_TrimRect );
				
				// The bundle is unloaded with the default all-objects flag, only after the
				// callback has returned.
				HotdogAssetBundleLoader.Unload( a_BundleName );
			}
			else
			{
				// On failure the callback gets a null texture and the full-texture rect.
				p_Callback( null, a_TrimRect );
			}
		});
	}
	
	//--------------------
	//	アイテムアイコンキャッシュ
	//--------------------
	private	static	Dictionary< string, Texture2D >	s_ItemIconCache;
	
	public	static	void	ItemIcon_CacheStart()
	{
		if( s_ItemIconCache == null )
		{
			s_ItemIconCache = new Dictionary<string, Texture2D>();
		}
	}
	
	public	static	void	ItemIcon_CacheClear()
	{
		s_ItemIconCache = null;
	}

	public	static	Texture2D	ItemIcon_Load( int p_nID )
	{
		// The table row for the ID supplies the icon file name, which then goes through the same
		// cached path as the string overload.
		ItemTable.Data	itemData = def.instance.itemTable.table[ p_nID ];
		
		string	w_Filename = itemData.Filename;
		
		return ItemIcon_Load( w_Filename );
	}
	
	public	static	Texture2D	ItemIcon_Load( string p_ItemIconName )
	{
		string	w_FilePath = string.Format( "item_icon/{0}", p_ItemIconName );
		
		Texture2D	w_Tex = ImageLoad_FromCache( w_FilePath, s_ItemIconCache );
		
		return ( w_Tex );
	}

	//--------------------

	public	static	Texture2D	MenuBg_Load( string p_TexFileName, string p_Format = "jpg" )
	{
		// Synchronous load with no bundle step; the format defaults to jpg.
		string	a_FileName = string.Format( "menu_bg/{0}", p_TexFileName );
		
		Texture2D	a_Tex = ResourceManager.TextureLoad(a_FileName, p_Format, true );
		
		return ( a_Tex );
	}
	
	public	static	void	MenuBg_LoadAsync( string p_TexFileName, Action< Texture2D > p_Callback, string p_Format = "jpg" )
	{
		string	a_FileName = string.Format( "menu_bg/{0}", p_TexFileName );
		
		Texture2D	a_Tex = null;
		
		// Unlike the other async loaders, this does not unload the "menu_bg" bundle afterwards.
		// The callback gets null if the bundle failed.
		HotdogAssetBundleLoader.LoadAsync( "menu_bg",
				delegate( bool stat )
		{
			if( stat == true )
			{
				a_Tex = ResourceManager.TextureLoad(a_FileName, p_Format, true );
			}
			
			p_Callback( a_Tex );
		});
	}
	
	//--------------------
	
	public	static	Texture2D	GachaImage_Load( string p_ImageName )
	{
		string	a_FileName = string.Format( "gacha/{0}", p_ImageName );
		
		Texture2D	a_Tex = ResourceManager.TextureLoad(a_FileName, "png", true );
		
		return ( a_Tex );
	}
	
	//--------------------

	public	static	GameObject	GachaEffect_Load( string p_EffectName )
	{
		string	a_FileName = string.Format( "gacha/{0}", p_EffectName );
		
		GameObject	obj = ResourceManager.PrefabLoad(a_FileName, true);
		
		return obj;
	}

	//--------------------

	public	static	void	BingoImage_LoadAsync( int p_nID, Action< Texture2D > p_Callback )
	{
		// ID 3 gives "gacha/bingo_bg03". The callback runs only on success, and the bundle is
		// unloaded in both cases.
		string	a_FileName = string.Format( "gacha/bingo_bg{0:D2}", p_nID );
		
		HotdogAssetBundleLoader.LoadAsync( "gacha",
				delegate( bool stat )
		{
			if( stat == true )
			{
				Texture2D	a_Tex = ResourceManager.TextureLoad( a_FileName, true );
				
				p_Callback( a_Tex );
			}
			
			HotdogAssetBundleLoader.Unload( "gacha" );
		});
	}

	//--------------------

	public	static	void	Image_LoadAsync( string p_ImageBundlePath, Action< Texture2D > p_Callback )
	{
		// Everything before the last slash is the bundle name, so "a/b/img" loads bundle "a/b".
		// Without a slash, png then jpg are tried synchronously with the final argument false.
		int	w_ID = p_ImageBundlePath.LastIndexOf('/');
		
		if( w_ID != -1 )
		{
			string	a_BundleName = p_ImageBundlePath.Substring(0, w_ID);
			
			HotdogAssetBundleLoader.LoadAsync( a_BundleName,
					delegate( bool stat )
			{
				if( stat == true )
				{
					Texture2D	a_Tex = ResourceManager.TextureLoad( p_ImageBundlePath, true );
					// A null result from the first call is retried with the jpg extension.
					if( a_Tex == null )
					{
						a_Tex = ResourceManager.TextureLoad( p_ImageBundlePath, "jpg", true );
					}
					
					p_Callback( a_Tex );
				}
				
				HotdogAssetBundleLoader.Unload( a_BundleName );
			});
		}
		else
		{
			Texture2D	a_Tex = ResourceManager.TextureLoad( p_ImageBundlePath, "png", false );
			if( a_Tex == null )
			{
				a_Tex = ResourceManager.TextureLoad( p_ImageBundlePath, "jpg", false );
			}
			
			p_Callback( a_Tex );
		}
	}

	//--------------------

	public	static	void	Scenario_LoadAsync( int p_nMapNo, int p_nAreaNo, int p_nPointNo, int p_nTiming, int p_nClearCount, bool p_bEnableAssetBundle, Action< string > p_Callback )
	{
		// Map 5, area 2 gives bundle "map_005" and file "map_005/map_005_02st_data".
		string	a_BundleName = string.Format("map_{0:D3}", p_nMapNo );
		string	a_FileName = string.Format("map_{0:D3}/map_{0:D3}_{1:D2}st_data", p_nMapNo, p_nAreaNo );

		if( p_bEnableAssetBundle == true )
		{
			HotdogAssetBundleLoader.LoadAsync( a_BundleName,
					delegate( bool stat )
			{
				// Stays null when the bundle load fails, so the callback gets null rather than
				// scenario JSON.
				string	a_Json = null;
				
				if( stat == true )
				{
					string	a_Text = ResourceManager.TextLoad( a_FileName, false, def.c_EnableScenarioTextAssetFromAssetBundle );
					
					a_Json = MapScnTable.Build( p_nMapNo, p_nAreaNo, p_nPointNo, p_nTiming, p_nClearCount, a_Text );
				}
				
				p_Callback( a_Json );
					
				HotdogAssetBundleLoader.Unload( a_BundleName );
			});
		}
		else
		{
			string	a_Text = ResourceManager.TextLoad( a_FileName );
			string	a_Json = MapScnTable.Build( p_nMapNo, p_nAreaNo, p_nPointNo, p_nTiming, p_nClearCount, a_Text );
			
			p_Callback( a_Json );
		}

	}

	public	static	void	ScenarioEvent_LoadAsync( int p_nMapNo, int p_nEventNo, int p_nPointNo, int p_nTiming, int p_nClearCount, bool p_bEnableAssetBundle, Action< string > p_Callback )
	{
		// All events share the single "event" bundle, and the area number passed to
		// MapScnTable.Build is fixed at 1.
		string	a_BundleName = string.Format("event" );
		string	a_FileName = string.Format("event/event_map_{0:D3}_{1:D2}st_data", p_nMapNo, p_nEventNo );
		
		if( p_bEnableAssetBundle == true )
		{
			HotdogAssetBundleLoader.LoadAsync( a_BundleName,
					delegate( bool stat )
			{
				string	a_Json = null;
				
				if( stat == true )
				{
					string	a_Text = ResourceManager.TextLoad( a_FileName, false, def.c_EnableScenarioTextAssetFromAssetBundle );
					
					a_Json = MapScnTable.Build( p_nMapNo, 1, p_nPointNo, p_nTiming, p_nClearCount, a_Text );
				}
				
				p_Callback( a_Json );
					
				HotdogAssetBundleLoader.Unload( a_BundleName );
			});
		}
		else
		{
			string	a_Text = ResourceManager.TextLoad( a_FileName );
			string	a_Json = MapScnTable.Build( p_nMapNo, 1, p_nPointNo, p_nTiming, p_nClearCount, a_Text );
			
			p_Callback( a_Json );
		}
	}

	//--------------------

	public	static	string	ScriptCharNameToAssetBundleFileName( string p_CharName, out float a_fScale )
	{
		// Cuts everything from the last dot on, so "name.png" becomes "name". A name with no slash
		// is then looked up in the cat, monster and item tables in that order, and the first match
		// wins. A name with a slash, or one not found, comes back unchanged with scale 1.
		int w_ID = p_CharName.LastIndexOf('.');
		
		if( w_ID != -1 )
		{
			p_CharName = p_CharName.Substring(0, w_ID);
		}
		
		a_fScale = 1.0f;
		
		w_ID = p_CharName.LastIndexOf('/');
		if( w_ID == -1 )
		{
			if( def.instance.catTable.tableByName.ContainsKey( p_CharName ) == true )
			{
				CharTable.Data	a_Data = def.instance.catTable.tableByName[ p_CharName ];
				// Cat entries map to "{FileName}/{FileName}a" and use the table's script scale.
				p_CharName = string.Format( "{0}/{0}a", a_Data.FileName );
				a_fScale = a_Data.ScrScale;
			}
			else if( def.instance.monsterTable.tableByName.ContainsKey( p_CharName ) == true )
			{
				CharTable.Data	a_Data = def.instance.monsterTable.tableByName[ p_CharName ];
				p_CharName = string.Format( "monster/{0}a", a_Data.FileName );
				a_fScale = a_Data.ScrScale;
			}
			else if( def.instance.itemTable.tableByName.ContainsKey( p_CharName ) == true )
			{
				ItemTable.Data	a_Data = def.instance.itemTable.tableByName[ p_CharName ];
				p_CharName = string.Format( "item_icon/{0}", a_Data.Filename );
				// Item icons use a fixed scale of 4 instead of a table value.
				a_fScale = 4.0f;
			}
		}

		return ( p_CharName );
	}

	// Use this for initialization
	void	Start()
	{
	}
	
	// Update is called once per frame
	void	Update()
	{
	}
}
