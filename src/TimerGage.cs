/*
 * Counts a time limit down each frame and shrinks a gauge sprite in proportion to the time left,
 * calling the expiry action once at zero. Init must run first to capture the gauge's full width
 * and borders; Run then starts the count, and isPause or PauseAtCombo stop it.
 */
using UnityEngine;

/// タイマーゲージ表示クラス
public class TimerGage : MonoBehaviour
{
	public	UISprite	bar;
	public	UISprite	mask;
	public	UISprite	gage;
	public	UISprite	icon;

	// ゲージの幅
	private	float	m_fWidth;
	private	float	m_fMinWidth;

	// 一時停止中
	private	bool	m_bPause;
	public	bool	isPause
	{
		get { return m_bPause; }
		set { m_bPause = value; }
	}

	// 動作中
	private	bool	m_bRunning;

	// 満了処理
	private	System.Action	m_ExpireDelegate;

	// 時間
	private	float	m_MaxTime		= 60.0f;
	private	float	m_RemainTime	= 60.0f;
	public	float	remainTime
	{
		get { return m_RemainTime; }
	}

	// 生成
	public	static TimerGage	Create( Transform p_Parent, Vector3 p_Pos )
	{
		TimerGage	tInst = null;

		GameObject	tObj = ResourceManager.PrefabLoadAndInstantiate( "Game/TimerGage", p_Pos, p_Parent, true );
		tInst = tObj.GetComponent<TimerGage>();

		return tInst;
	}

	// 初期化
	public	void	Init( float p_fMaxTime, System.Action p_ExpireDelegate )
	{
		// The left and right borders form a minimum width that never shrinks.
		m_fMinWidth			= gage.border.x + gage.border.z;
		m_fWidth			= gage.width;
		m_ExpireDelegate	= p_ExpireDelegate;
		m_MaxTime			= p_fMaxTime;

		Reset();
	}

	// リセット
	public	void	Reset()
	{
		m_RemainTime	= m_MaxTime;
		m_bRunning		= false;
		m_bPause		= false;

		SpriteUpdate();
	}

	// 開始
	public	void	Run()
	{
		m_bRunning	= true;
	}

	// コンボ中の停止
	public	void	PauseAtCombo()
	{
		m_bRunning	= false;
	}

	// 時間延長
	public	void	TimeExtend( float p_fExtendTime )
	{
		m_RemainTime	+= p_fExtendTime;
		// Extensions are capped at the limit: 55 s left plus 10 s with a 60 s limit gives 60 s.
		if( m_RemainTime > m_MaxTime )	{m_RemainTime = m_MaxTime;}
	}

	// ゲージ幅の更新
	private	void	SpriteUpdate()
	{
		float	fWidth	= m_fWidth - m_fMinWidth;
		// Example: width 200, borders 20, half the time left gives 20 + 90 = 110.
		fWidth	*= m_RemainTime / m_MaxTime;

		// 残りがあるなら最低1ドットは表示する
		if( fWidth < 1.0f && fWidth > 0.0f )	{fWidth = 1.0f;}

		gage.width	= (int)( m_fMinWidth + fWidth );
	}

	void Start()
	{
		if( m_bRunning )	{return;}
		m_bRunning	= false;
		m_bPause	= false;
	}

	void Update()
	{
		if( m_bPause || !m_bRunning )	{return;}

		m_RemainTime	-= Time.deltaTime;
		if( m_RemainTime <= 0.0f )
		{
			m_RemainTime	= 0.0f;
			m_bRunning		= false;
			if( m_ExpireDelegate != null )	{m_ExpireDelegate();}
		}

		SpriteUpdate();
	}
}
