/*
 * Lazily creates one persistent object that holds the BGM and SE volume levels, seeded from
 * PlayerInfo on first access.
 */
using UnityEngine;

//-----------------------------------------------------------------------
//  音量 (設定のミュート・音量から始まる)。SoundHelper/SoundHelper2 が毎フレーム反映する
//-----------------------------------------------------------------------
public class SoundManager : MonoBehaviour
{
	static SoundManager s_Instance;
	public static SoundManager instance {
		get {
			if( s_Instance != null ) { return s_Instance; }
			s_Instance = new GameObject( "SoundManager" ).AddComponent<SoundManager>();
			DontDestroyOnLoad( s_Instance.gameObject );
			PlayerInfo a_Info = PlayerInfo.instance;
			// A muted channel starts at 0 instead of its stored volume.
			s_Instance.bgmVolume = a_Info.BgmMuteGet() ? 0f : a_Info.BgmVolumeGet();
			s_Instance.seVolume = a_Info.SeMuteGet() ? 0f : a_Info.SeVolumeGet();
			return s_Instance;
		}
	}

	public float bgmVolume;
	public float seVolume;

	/// <summary>
	/// Only the in-memory level changes; SoundHelper2 applies it on its next Update.
	/// </summary>
	public void BgmVolumeSet( float p_fVolume )
	{
		bgmVolume = p_fVolume;
	}

	public void SeVolumeSet( float p_fVolume )
	{
		seVolume = p_fVolume;
	}
}
