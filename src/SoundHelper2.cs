/*
 * Keeps a per-object bank of audio clips looked up by name and plays them through two
 * AudioSources, one for BGM and one for sound effects. Create builds the GameObject with both
 * sources and registers the initial names through Clip_Add. BgmPlay and SePlay only play names
 * already in the bank and return quietly otherwise. Update recomputes both volumes every frame
 * from SoundManager's levels, with BGM multiplied by a fade factor that BgmStop drives down to
 * zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//-----------------------------------------------------------------------
//  スクリプト用の音のバンク。名前で登録した音を BGM/SE として鳴らす (音量は SoundManager)
//-----------------------------------------------------------------------
public class SoundHelper2 : MonoBehaviour
{
	static string eTAG = "SoundHelper2";

	private AssetBundle m_Bundle;
	private Dictionary<string, AudioClip> m_Clips = new Dictionary<string, AudioClip>();
	private AudioSource m_Bgm;
	private AudioSource m_Se;
	/// <summary>
	/// Fade multiplier for BGM volume: 1 while playing, lowered by Update during a fade-out and
	/// reset to 1 by BgmPlay.
	/// </summary>
	private float m_fFade = 1f;
	private float m_fFadeTime;
	private bool m_bFadeOut;

	// p_bKeep: シーンをまたいで残す
	public static SoundHelper2 Create( string[] p_Names, bool p_bKeep, AssetBundle p_Bundle )
	{
		SoundHelper2 a_Helper = new GameObject( "SoundHelper2" ).AddComponent<SoundHelper2>();
		if( p_bKeep ) { DontDestroyOnLoad( a_Helper.gameObject ); }
		a_Helper.m_Bundle = p_Bundle;
		a_Helper.m_Bgm = a_Helper.gameObject.AddComponent<AudioSource>();
		a_Helper.m_Se = a_Helper.gameObject.AddComponent<AudioSource>();
		foreach( string a_Name in p_Names )
		{
			a_Helper.Clip_Add( a_Name );
		}
		return a_Helper;
	}

	public static void Dispose( SoundHelper2 p_Helper )
	{
		p_Helper.m_Clips.Clear();
		Destroy( p_Helper.gameObject );
	}

	// 音を名前で登録 (バンドル指定が無ければ作成時のバンドル、それも無ければ Resources)
	public void Clip_Add( string p_Name, AssetBundle p_Bundle = null )
	{
		if( p_Bundle == null ) { p_Bundle = m_Bundle; }
		AudioClip a_Clip = null;
		if( p_Bundle != null )
		{
			a_Clip = (AudioClip)p_Bundle.LoadAsset( p_Name, typeof(AudioClip) );
		}
		if( a_Clip == null )
		{
			a_Clip = ResourceManager.AudioClipLoad( p_Name, false );
		}
		if( a_Clip == null )
		{
			TADebug.LogError( eTAG, "Sound not found " + p_Name );
			return;
		}
		// Registering a name that is already in the bank replaces its clip; when loading fails,
		// nothing is stored and later plays of that name are skipped.
		m_Clips[ p_Name ] = a_Clip;
	}

	public void Clip_Dispose( string p_Name )
	{
		m_Clips.Remove( p_Name );
	}

	public void BgmPlay( string p_Name, bool p_bLoop, float p_fDelay )
	{
		// Stopping coroutines first cancels a delayed start still waiting from an earlier BgmPlay,
		// so that start cannot play the new clip before this call's delay ends.
		StopAllCoroutines();
		m_Bgm.Stop();
		if( !m_Clips.ContainsKey( p_Name ) ) { return; }
		m_Bgm.clip = m_Clips[ p_Name ];
		m_Bgm.loop = p_bLoop;
		m_fFade = 1f;
		m_bFadeOut = false;
		StartCoroutine( BgmPlay_Exec( p_fDelay ) );
	}

	private IEnumerator BgmPlay_Exec( float p_fDelay )
	{
		if( p_fDelay > 0f ) { yield return new WaitForSeconds( p_fDelay ); }
		m_Bgm.Play();
	}

	public void BgmStop( float p_fFadeTime )
	{
		StopAllCoroutines();
		m_fFadeTime = p_fFadeTime;
		// A fade time of zero or less stops at once. Otherwise Update lowers m_fFade by elapsed
		// time over this duration; for example, 2 seconds at 60 fps takes about 120 frames to
		// reach zero.
		if( p_fFadeTime <= 0f ) { m_Bgm.Stop(); }
		m_bFadeOut = p_fFadeTime > 0f;
	}

	public void BgmPitch( float p_fPitch )
	{
		m_Bgm.pitch = p_fPitch;
	}

	public void SePlay( string p_Name )
	{
		if( !m_Clips.ContainsKey( p_Name ) ) { return; }
		m_Se.clip = m_Clips[ p_Name ];
		m_Se.volume = SoundManager.instance.seVolume;
		m_Se.Play();
	}

	void Update()
	{
		if( m_bFadeOut )
		{
			// Unscaled time keeps the fade running while Time.timeScale is 0. m_bFadeOut is only
			// set for a positive fade time, so the divisor is never zero here.
			m_fFade -= Time.unscaledDeltaTime / m_fFadeTime;
			if( m_fFade <= 0f ) { m_Bgm.Stop(); m_bFadeOut = false; }
		}
		// Max clamps the overshoot below zero left by the last fade step.
		m_Bgm.volume = SoundManager.instance.bgmVolume * Mathf.Max( 0f, m_fFade );
		m_Se.volume = SoundManager.instance.seVolume;
	}
}
