/*
 * Counts down m_fRemainTime every frame and destroys the GameObject once it reaches zero.
 * ignoreTimeScale keeps the countdown running while the game is paused with timeScale 0.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour
{
	public float		m_fRemainTime;
	public bool			ignoreTimeScale;

	public float Timer
	{
		get
		{
			return m_fRemainTime;
		}
		set
		{
			m_fRemainTime = value;
		}
	}

	void Update ()
	{
		if (ignoreTimeScale)
		{
			m_fRemainTime -= Time.unscaledDeltaTime;
		}
		else
		{
			m_fRemainTime -= Time.deltaTime;
		}

		// A time set to 0 or below destroys the object on its first Update.
		if( m_fRemainTime <= 0.0f)
		{
			Destroy(gameObject) ;
		}
	}
}
