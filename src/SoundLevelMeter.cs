/*
 * Measures loudness for debugging. Each frame it fills 1024 spectrum bins from one AudioSource and
 * 1024 from the AudioListener, then averages each set. OnGUI draws the two averages as box widths
 * scaled by 500 times 640. Create builds the host GameObject and hands the source to Init, which
 * Update then reads.
 */
using UnityEngine;

public class SoundLevelMeter : MonoBehaviour {

	// 音量を計測させたいAudioSource
	private AudioSource m_AudioSource;
	private float m_Average;
	private float[] m_Spectrum = new float[1024];
	private float m_AverageL;
	private float[] m_SpectrumL = new float[1024];

	public static SoundLevelMeter Create( AudioSource p_Source )
	{
		SoundLevelMeter p_SoundLevelMeter = new GameObject("SoundLevelMeter").AddComponent<SoundLevelMeter>();
		p_SoundLevelMeter.Init( p_Source );
		return p_SoundLevelMeter;
	}
	
	void Init( AudioSource p_Source ) 
	{
		m_AudioSource = p_Source;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		m_AudioSource.GetSpectrumData ( m_Spectrum, 0, FFTWindow.Rectangular );
		
		float sum = 0;
		// Bins 0 and 1023 are left out, but the sum is still divided by 1024.
		for ( int i = 1; i < 1024 - 1; i++ )
		{
			sum += m_Spectrum[i];
		}
		m_Average = sum / 1024.0f;
		
		AudioListener.GetSpectrumData ( m_SpectrumL, 0, FFTWindow.Rectangular );
		
		sum = 0;
		for ( int i = 1; i < 1024 - 1; i++ )
		{
			sum += m_SpectrumL[i];
		}
		m_AverageL = sum / 1024.0f;	
	}
	
	void OnGUI() 
	{
		GUI.Box(new Rect(0, 40, m_Average * 500 * 640, 200), "Source");
		GUI.Box(new Rect(0, 260, m_AverageL * 500 * 640, 200), "Listener");
	}
}
