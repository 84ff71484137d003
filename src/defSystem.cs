/*
 * Holds game-wide constants: scene identifiers with a matching array of scene file names, frame
 * settings, time-unit conversion factors, and resource folder prefixes from which the string-table
 * paths are built.
 */
using UnityEngine;

public class defSystem : MonoBehaviour
{
	public enum Scene
	{
		NULL,
		BOOT,
		NOTICE,
		DOWNLOAD,
		TITLE,
		ROOM,
		MAP,
		BAR,
		BATTLE,
		GACHA,
		SHOP,
		ELECTION,
		SBOX,
		ITEM,
		BOOK,
		TEST,
		PARTICLE_EDIT,
		TEST_NET,
		CACHECLEAR,
		REBOOT,
		TEMPORARILY,
		DESIGN,
		IAB_TEST_A,
		IAB_TEST_I,
		SYSTEM,
	}
	
	/// <summary>
	/// Each name sits at the same index as its Scene member, with 25 entries in each. BAR is index
	/// 7 and lines up with scn_Bar. A new scene must be inserted at the same position in both
	/// lists.
	/// </summary>
	public static string[] c_SceneFileName =
	{
		"Null",
		"scn_Boot",
		"scn_Notice",
		"scn_Download",
		"scn_Title",
		"scn_Room",
		"scn_Map",
		"scn_Bar",
		"scn_Battle",
		"scn_Gacha",
		"scn_Shop",
		"scn_Election",
		"scn_SBox",
		"scn_Item",
		"scn_Book",
		"scn_Test",
		"scn_ParticleEdit",
		"scn_TestNet", 
		"scn_CacheClear", 
		"scn_Reboot", 
		"scn_Temporarily",
		"scn_Design",
		"IABTestScene",
		"StoreKitTestScene",
		"scn_System"
	};
	
	//----------------------------------------------
	public static int c_FPS = 60;
	public static int c_VSYNC = 0;
	public static int c_dbgLoadLevel = 0;
	
	public static float c_MinToSec = 60;
	/// <summary>
	/// These are multiplying factors between time units. For example, 2 minutes times
	/// c_MinToMillisec gives 120000, and 1500 ms times c_MillisecToSec gives 1.5.
	/// </summary>
	public static float c_HourToMillisec = (60.0f * 60.0f * 1000.0f);
	public static float c_MinToMillisec = (60.0f * 1000.0f);
	public static float c_SecToMillisec = 1000.0f;
	public static float c_MillisecToMin = 1.0f / (60.0f * 1000.0f);
	public static float c_MillisecToSec = 1.0f / 1000.0f;

	/// <summary>
	/// Folder prefixes that end in a slash, so a file or table name can be appended directly.
	/// </summary>
	public static string c_PrefabPath  	 = "Prefabs/";
	public static string c_AnimPath  	 = "Animations/";
	public static string c_BytesAssetPath = "Bytes/";
	public static string c_TextAssetPath  = "Texts/";
	public static string c_SoundAssetPath = "Sounds/";
	public static string c_TextureAssetPath = "Textures/";

	/// <summary>
	/// Concatenation with c_TextAssetPath gives Texts/Strings_jp and Texts/Strings_en when the
	/// class is initialized.
	/// </summary>
	public static string c_StringTablePath_Jp 		= c_TextAssetPath + "Strings_jp";
	public static string c_StringTablePath_En		= c_TextAssetPath + "Strings_en";


}
