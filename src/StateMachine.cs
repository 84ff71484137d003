using UnityEngine;

/// <summary>
/// 状態遷移の基底。派生クラスは Update で StateUpdate を呼び m_State で分岐する。
/// m_nSw は状態内の段階（StateSet で 0 に戻る）、deltaTime はそのフレームの経過時間。
/// </summary>
public class StateMachine : MonoBehaviour
{
	protected int m_State;
	protected int m_nSw;
	protected float deltaTime;

	public bool isRolling
	{
		get { return m_State != 0; }
	}

	protected void StateInit()
	{
		m_State = 0;
		m_nSw = 0;
		deltaTime = 0;
	}

	protected void StateUpdate()
	{
		deltaTime = Time.deltaTime;
	}

	// p_bForce : 同じ状態でも段階をやり直す
	protected void StateSet( int p_State, bool p_bForce )
	{
		if( m_State == p_State && !p_bForce ){ return; }
		m_State = p_State;
		m_nSw = 0;
	}
}
