/*
 * Keeps particles animating while Time.timeScale is 0 by advancing a private clock with unscaled
 * time and re-simulating to it each frame until time resumes.
 */
using UnityEngine;

public class ParticleIgnoreTimeScale : MonoBehaviour {
	float m_Time;
	private ParticleSystem m_ParticleSystem;
	bool m_bIgnoreMode;

	// Initialization-time method.
	void Start () {
		m_ParticleSystem = GetComponent<ParticleSystem>();
		m_bIgnoreMode = false;
	}

	// Game update
	void Update () {
		if( m_bIgnoreMode == false ){
			if( Time.timeScale == 0 ){
				m_Time = m_ParticleSystem.time;
				m_bIgnoreMode = true;
			}
		} else {
			m_Time += Time.unscaledDeltaTime;
			m_ParticleSystem.Simulate (m_Time, true, true);
			if (Time.timeScale > 0) {
				m_bIgnoreMode = false;
			}
		}
	}
}
