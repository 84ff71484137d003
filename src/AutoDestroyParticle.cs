/*
 * Removes a particle effect's GameObject once its particles have finished, and can fire a one-shot
 * onFinish callback earlier. Start sets the lifetime to duration plus startLifetime of the
 * object's own ParticleSystem or, when it has none, to the longest such sum among its children.
 * Update counts down that lifetime and the elapsed time. onFinish fires at eventCallTime or at
 * destruction, whichever comes first, and never twice.
 */
using UnityEngine;
using System;

// パーティクルの再生が完了したら削除

public class AutoDestroyParticle : MonoBehaviour
{
	public float eventCallTime;
	private float m_fRemainTime;
	private float m_fPastTime;
	public Action onFinish;
	
	void Start()
	{
		m_fPastTime = 0f;
		
		// 親だけについてたら終わり
		ParticleSystem	part = GetComponent<ParticleSystem>();
		
		if( part != null )
		{
			// For example, a 2 s duration with a 1.5 s particle lifetime gives 3.5 s, long enough
			// for the last emitted particle to expire.
			m_fRemainTime = part.duration + part.startLifetime ;
		}
		else
		{
			// 子にいろんなのついてたら、一番長いやつまでがんばる
			ParticleSystem[] parts = GetComponentsInChildren<ParticleSystem>();
			
			// パーティクルもないなら、即 die()
			if( parts == null || parts.Length == 0 )
			{
				Destroy(gameObject);
				
				return ;
			}
			
			foreach( ParticleSystem p in parts )
			{
				// 一番長いの
				float t = p.duration + p.startLifetime;
				
				// m_fRemainTime starts at 0, so the largest positive sum among the children wins.
				if( t > m_fRemainTime)
					m_fRemainTime = t ;
			}
		}
	}
	
	void Update ()
	{
		m_fRemainTime -= Time.deltaTime;
		
		m_fPastTime += Time.deltaTime;
		
		if (onFinish != null && m_fPastTime >= eventCallTime)
		{
			onFinish();
			// Nulling the callback keeps the check at destruction from firing it a second time.
			onFinish = null;
		}
		
		if( m_fRemainTime <= 0.0f)
		{
			if (onFinish != null)
			{
				onFinish();
				onFinish = null;
			}
			
			Destroy(gameObject) ;
		}
	}
}
