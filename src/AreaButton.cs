/*
 * Drives how one map area button looks for a given area status. Init stores the ID and status,
 * starts the two swaying cloud masks, hides the selection sprite and icons, then sets icons,
 * clouds and gray-out by status. Afterwards, callers can fade the clouds away with
 * cloudClaerAnim_Start, flash the selection sprite once, or give it a looping highlight with
 * select and unselect. The fade callbacks are bound by method name through NGUI EventDelegate, so
 * renaming onCloudClear or onFlashEnd breaks them.
 */
using UnityEngine;

public class AreaButton : MonoBehaviour {

	public UIButtonTween	button;
	public UISprite 		maskSp;
	public UISprite 		maskSp2;
	public UISprite 		newIconSp;
	public UISprite			stopIconSp;
	public UISprite			selectSp;
	public UISprite			grayOutSp;

	[HideInInspector] public MapTable.eAREASTAT 	m_Stat;
	[HideInInspector] public int					m_nID;

	public void Init( int p_nID , MapTable.eAREASTAT p_Stat )
	{
		m_nID = p_nID;
		m_Stat = p_Stat;

		button.uiButton.hover = new Color( 1.0f , 1.0f , 1.0f , 0.2f );


		// Clouds are re-enabled on every Init so that a status change resets them; only the OPENED
		// and CLEARED cases then remove them.
		cloudInit();
		onFlashEnd();

		iconClear();

		switch( m_Stat )
		{
		case MapTable.eAREASTAT.OPENED :
			grayOutSp.enabled = false;
			newIconSet();
			onCloudClear();
			break;

		case MapTable.eAREASTAT.CLEARED :
			grayOutSp.enabled = false;
			onCloudClear();
			break;

		// Keeps clouds and gray-out showing with no icon, until cloudClaerAnim_Start or another
		// Init.
		case MapTable.eAREASTAT.NEW_OPEN :
			break;

		case MapTable.eAREASTAT.AVAILABLE :
			stopIconSet();
			break;

		case MapTable.eAREASTAT.SECRET :
		case MapTable.eAREASTAT.LOCKED :
			break;

		}
	}

	public void iconClear()
	{
		newIconSp.enabled = false;
		stopIconSp.enabled = false;

		maskSp.alpha = 1.0f;

	}

	public void newIconSet()
	{
		newIconSp.enabled = true;
		stopIconSp.enabled = false;

		maskSp.alpha = 1.0f;
	}

	public void stopIconSet()
	{
		newIconSp.enabled = false;
		stopIconSp.enabled = true;

		// Lowers the cloud alpha so the area shows partly through; the other two icon setters
		// restore it to 1.
		maskSp.alpha = 0.3f;
		
	}

	public void cloudInit()
	{
		maskSp.enabled = true;
		maskSp2.enabled = true;

		// 雲0
		Transform	trans		= maskSp.transform;

		// The integer overload excludes the maximum, so this gives 0 to 89 degrees.
		float	fRotZ	= UnityEngine.Random.Range( 0 , 90 );

		trans.localRotation = Quaternion.Euler( 0.0f , 0.0f , fRotZ );

		TweenRotation TRot	= TweenRotation.Begin( trans.gameObject , 5.0f , Quaternion.Euler( 0.0f , 0.0f , fRotZ + 22.0f ) );

		TRot.method = UITweener.Method.EaseInOut;
		TRot.delay  = UnityEngine.Random.Range( 0 , 1000 )/1000.0f;
		// The 5-second duration passed to Begin is replaced here by a value from 5.0 to 6.999
		// seconds.
		TRot.duration = 5.0f + UnityEngine.Random.Range( 0 , 2000 )/1000.0f;
		TRot.style = UITweener.Style.PingPong;

		// 雲1
		trans		= maskSp2.transform;
		// Offsets the second cloud by a further 45 to 89 degrees. It swings the opposite way, and
		// its duration of 6.0 to 7.999 seconds overrides the 3.0 passed to Begin.
		fRotZ = fRotZ + UnityEngine.Random.Range( 45 , 90 );
		trans.localRotation = Quaternion.Euler( 0.0f , 0.0f , fRotZ );

		TRot	= TweenRotation.Begin( trans.gameObject , 3.0f , Quaternion.Euler( 0.0f , 0.0f , fRotZ - 22.0f ) );
		
		TRot.method = UITweener.Method.EaseInOut;
		TRot.delay  = UnityEngine.Random.Range( 0 , 1000 )/1000.0f;
		TRot.duration = 6.0f + UnityEngine.Random.Range( 0 , 2000 )/1000.0f;
		TRot.style = UITweener.Style.PingPong;



	}

	// 雲消し開始
	public void cloudClaerAnim_Start()
	{
		// Only the mask fade calls onCloudClear. The second cloud is not faded and is simply
		// disabled at the end.
		TweenAlpha.Begin( grayOutSp.gameObject , 1.0f , 0.0f );

		TweenAlpha	TAlpha	= TweenAlpha.Begin( maskSp.gameObject , 1.0f , 0.0f );
		EventDelegate Delegate = new EventDelegate();
		
		Delegate.Set( this , "onCloudClear" );
		TAlpha.SetOnFinished( Delegate );


	}

	void onCloudClear()
	{
		maskSp.enabled = false;
		maskSp2.enabled = false;

		grayOutSp.enabled = false;
	}

	public void flash()
	{
		selectSp.enabled = true;
		selectSp.alpha = 1.0f;

		TweenAlpha	TAlpha	= TweenAlpha.Begin( selectSp.gameObject , 0.5f , 0.0f );
		
		EventDelegate Delegate = new EventDelegate();
		
		Delegate.Set( this , "onFlashEnd" );
		TAlpha.SetOnFinished( Delegate );


	}

	void onFlashEnd()
	{
		selectSp.enabled = false;

	}

	public void select()
	{
		selectSp.enabled = true;
		selectSp.alpha = 1.0f;

		// NGUI starts the tween from the current alpha of 1, so the loop fades 1 to 0.9 every half
		// second.
		TweenAlpha	TAlpha	= TweenAlpha.Begin( selectSp.gameObject , 0.5f , 0.9f );
		TAlpha.method = UITweener.Method.Linear;
		TAlpha.style = UITweener.Style.Loop;

	}

	public void unselect()
	{
		selectSp.enabled = false;

	}



	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
