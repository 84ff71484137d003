/*
 * Plays the game's BGM and SE through AudioSources on one object that persists across scenes.
 * First access to instance creates that object, loads the sound table keyed by name and adds two
 * BGM sources. SePlay resolves an eNo to a cached clip through ClipGet and plays it on a source
 * for its table track, but not while that track plays a higher-priority sound. BgmPlay,
 * BgmPlay_CrossFade and BgmStop swap the two BGM sources and set their fade levels. Update then
 * moves those levels each frame and reapplies the SoundManager volumes.
 */
using UnityEngine;
using System.Collections.Generic;

//-----------------------------------------------------------------------
//  ゲームの BGM/SE。eNo の名前は音テーブル (sound_table_data) の NAME 列、
//  SE はテーブルの TRACK ごとに1音、鳴っている音より PRIORITY が低い音は鳴らさない
//-----------------------------------------------------------------------
public class SoundHelper : MonoBehaviour
{
	/// <summary>
	/// Names are looked up as strings in the table, so each member must match a table Name exactly.
	/// For Dummy, ClipGet returns null without loading anything.
	/// </summary>
	public enum eNo {
		Dummy,
		bgm_bar, bgm_battle_boss, bgm_battle_cat, bgm_battle_fever, bgm_battle_normal, bgm_election, bgm_event_hell,
		bgm_parallelworld, bgm_realworld, bgm_title,
		jin_arrival_boss, jin_battle_clear, jin_battle_clear_loop, jin_battle_lose, jin_levelup,
		se_atk_condition, se_atk_critical, se_atk_drain, se_atk_hit, se_atk_ref,
		se_combo_coinbox, se_combo_critical, se_combo_exp, se_combo_life, se_combo_miss,
		se_escape, se_fever_notice1, se_fever_notice2, se_fever_notice3, se_item_buysell, se_monster_dead,
		se_payout_coin_1, se_payout_coin_little, se_popup_close, se_popup_open,
		se_reel_guard, se_reel_heal, se_reel_miss, se_reel_resume, se_reel_slide, se_reel_stop,
		se_skill_dark, se_skill_earth, se_skill_fire, se_skill_light, se_skill_water, se_skill_wind,
		se_stone, se_text_display, se_ui_cancel, se_ui_noactive, se_ui_ok, se_ui_select, se_use_item,
	}

	static string eTAG = "SoundHelper";
	static float c_CrossFadeTime = 1.0f;

	static SoundHelper s_Instance;
	/// <summary>
	/// Created lazily: the first access builds the object, keeps it across scene loads and runs
	/// Init before returning it.
	/// </summary>
	public static SoundHelper instance {
		get {
			if( s_Instance != null ) { return s_Instance; }
			s_Instance = new GameObject( "SoundHelper" ).AddComponent<SoundHelper>();
			DontDestroyOnLoad( s_Instance.gameObject );
			s_Instance.Init();
			return s_Instance;
		}
	}

	public bool isReady;
	public eNo cuurentBgmNo;

	/// <summary>
	/// Filled by Init; a later entry with a duplicate name overwrites an earlier one.
	/// </summary>
	private Dictionary<string, SoundTable.SoundData> m_Table = new Dictionary<string, SoundTable.SoundData>();
	private Dictionary<eNo, AudioClip> m_Clips = new Dictionary<eNo, AudioClip>();
	/// <summary>
	/// One AudioSource per table track, added the first time that track is used. m_SePriority holds
	/// the priority of the last sound started on each track.
	/// </summary>
	private Dictionary<int, AudioSource> m_SeTracks = new Dictionary<int, AudioSource>();
	private Dictionary<int, int> m_SePriority = new Dictionary<int, int>();
	private AudioSource m_Bgm;
	private AudioSource m_BgmOut;		// フェードアウト中の BGM
	/// <summary>
	/// Fade levels from 0 to 1, multiplied into bgmVolume. This one starts at 1, so BGM started
	/// without a fade plays at full volume.
	/// </summary>
	private float m_fBgmIn = 1f;
	private float m_fBgmOut;
	private float m_fInTime;
	private float m_fOutTime;

	private void Init()
	{
		foreach( SoundTable.SoundData data in SoundTable.Create().tableList )
		{
			m_Table[data.Name] = data;
		}
		m_Bgm = gameObject.AddComponent<AudioSource>();
		m_BgmOut = gameObject.AddComponent<AudioSource>();
		isReady = true;
	}

	/// <summary>
	/// Loads each clip once and caches it. An eNo missing from the table logs an error and yields
	/// null.
	/// </summary>
	private AudioClip ClipGet( eNo p_No )
	{
		AudioClip a_Clip;
		if( p_No == eNo.Dummy ) { return null; }
		if( !m_Clips.TryGetValue( p_No, out a_Clip ) && m_Table.ContainsKey( p_No.ToString() ) )
		{
			a_Clip = ResourceManager.AudioClipLoad( m_Table[ p_No.ToString() ].FileName, false );
			m_Clips[ p_No ] = a_Clip;
		}
		if( a_Clip == null )
		{
			TADebug.LogError( eTAG, "Sound not found " + p_No );
		}
		return a_Clip;
	}

	public void SePlay( eNo p_No )
	{
		AudioClip a_Clip = ClipGet( p_No );
		if( a_Clip == null ) { return; }
		SoundTable.SoundData a_Data = m_Table[ p_No.ToString() ];
		AudioSource a_Src;
		if( !m_SeTracks.TryGetValue( a_Data.Track, out a_Src ) )
		{
			a_Src = gameObject.AddComponent<AudioSource>();
			m_SeTracks[ a_Data.Track ] = a_Src;
		}
		else if( a_Src.isPlaying && m_SePriority[ a_Data.Track ] > a_Data.Priority )
		{
			return;
		}
		// Reached when the track is new or idle, or when the new priority is at least the stored
		// one. With a 5 playing, a 3 is dropped but another 5 replaces it.
		m_SePriority[ a_Data.Track ] = a_Data.Priority;
		a_Src.clip = a_Clip;
		a_Src.volume = SoundManager.instance.seVolume;
		a_Src.Play();
	}

	public void SeStop()
	{
		foreach( AudioSource a_Src in m_SeTracks.Values )
		{
			a_Src.Stop();
		}
	}

	public void BgmPlay( eNo p_No, bool p_bLoop = true )
	{
		m_BgmOut.Stop();
		m_fBgmOut = 0f;
		BgmStart( p_No, p_bLoop, 0f );
	}

	// 今の BGM をフェードアウトしながら次をフェードイン (同じ曲なら何もしない)
	public void BgmPlay_CrossFade( eNo p_No )
	{
		if( cuurentBgmNo == p_No && m_Bgm.isPlaying ) { return; }
		// Swaps the sources so the playing track becomes the outgoing one and fades from its
		// current level. A track halfway faded in starts its fade-out at 0.5.
		AudioSource a_Src = m_BgmOut;
		m_BgmOut = m_Bgm;
		m_Bgm = a_Src;
		m_fBgmOut = m_fBgmIn;
		m_fOutTime = c_CrossFadeTime;
		BgmStart( p_No, true, c_CrossFadeTime );
	}

	public void BgmStop( float p_fFadeTime = 0f )
	{
		// The older outgoing source is stopped first, because the swap reuses it as the next
		// current source.
		m_BgmOut.Stop();
		AudioSource a_Src = m_BgmOut;
		m_BgmOut = m_Bgm;
		m_Bgm = a_Src;
		m_fBgmOut = p_fFadeTime > 0f ? m_fBgmIn : 0f;
		m_fOutTime = p_fFadeTime;
		if( p_fFadeTime <= 0f ) { m_BgmOut.Stop(); }
		cuurentBgmNo = eNo.Dummy;
	}

	private void BgmStart( eNo p_No, bool p_bLoop, float p_fFadeTime )
	{
		cuurentBgmNo = p_No;
		m_Bgm.clip = ClipGet( p_No );
		m_Bgm.loop = p_bLoop;
		// With a fade the new track starts silent and Update raises its level; without one it
		// plays at full volume.
		m_fBgmIn = p_fFadeTime > 0f ? 0f : 1f;
		m_fInTime = p_fFadeTime;
		m_Bgm.volume = SoundManager.instance.bgmVolume * m_fBgmIn;
		if( m_Bgm.clip != null ) { m_Bgm.Play(); }
	}

	void Update()
	{
		float a_fVol = SoundManager.instance.bgmVolume;
		if( m_fBgmIn < 1f )
		{
			// Unscaled time keeps fades moving while the time scale is zero. With a 1 s fade, a
			// 0.25 s frame adds 0.25.
			m_fBgmIn = Mathf.Min( 1f, m_fBgmIn + Time.unscaledDeltaTime / m_fInTime );
		}
		if( m_fBgmOut > 0f )
		{
			m_fBgmOut -= Time.unscaledDeltaTime / m_fOutTime;
			if( m_fBgmOut <= 0f ) { m_BgmOut.Stop(); }
		}
		m_Bgm.volume = a_fVol * m_fBgmIn;
		// Clamped because m_fBgmOut can step below zero on its last frame.
		m_BgmOut.volume = a_fVol * Mathf.Max( 0f, m_fBgmOut );
		foreach( AudioSource a_Src in m_SeTracks.Values )
		{
			a_Src.volume = SoundManager.instance.seVolume;
		}
	}
}
