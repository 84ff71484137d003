/*
 * Moves its GameObject every frame by a velocity that is multiplied by accel after each step. The
 * step is per frame, not per second, so the speed depends on the frame rate. With autoDestroy set,
 * the component removes only itself, not the GameObject, once the speed drops below 0.1 units per
 * frame.
 */
using UnityEngine;

public class AutoVelocity : MonoBehaviour {

	Vector3		m_Velocity;
	float		m_Accel;
	bool		m_bAutoDestroy;
	
	public Vector3 velocity
	{
		get{ return ( m_Velocity ); }
		set{ m_Velocity = value; }
	}
	
	public float accel
	{
		get{ return ( m_Accel ); }
		set{ m_Accel = value; }
	}
	
	public bool autoDestroy
	{
		get{ return (m_bAutoDestroy) ; }
		set{ m_bAutoDestroy = value ; }
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update ()	{
		Vector3	pos = gameObject.transform.localPosition ;

		pos += m_Velocity;
		// accel below 1 slows the motion geometrically; the default of 0 applies the velocity once
		// and then stops.
		m_Velocity *= m_Accel;
		
		gameObject.transform.localPosition = pos;
		
		if( autoDestroy )
		{
			// The squared magnitude avoids a square root; 0.01 squared corresponds to a speed of
			// 0.1.
			if( m_Velocity.sqrMagnitude < 0.01f )
			{
				Destroy( this );
			}
		}
	}
}
