/*
 * Gives a UIButtonTween a root-level BoxCollider matching its own. Create instantiates the prefab
 * and stores the button, and Start sizes the collider. Each Update moves the collider onto the
 * button, tests touch or mouse press and release against its bounds, and sends OnPressForce to the
 * button on a hit. The static isDisable pauses every proxy, and ColdInit clears it.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class ButtonProxy : MonoBehaviour
{
	private UIButtonTween m_Button;
	static private bool s_bDisable = false;

	static public bool isDisable
	{
		set{ s_bDisable = value; }
		get{ return s_bDisable; }
	}

	static public void ColdInit()
	{
		s_bDisable = false;
	}

	static public ButtonProxy Create( UIButtonTween p_Button )
	{
		ButtonProxy obj;

		string path = "ButtonProxy";
		obj = ResourceManager.PrefabLoadAndInstantiate<ButtonProxy>(path);
		obj.Init( p_Button );
		return ( obj );
	}

	private void Init( UIButtonTween p_Button )
	{
		m_Button = p_Button;
	}

	private void Start()
	{
		BoxCollider col = m_Button.gameObject.GetComponent<BoxCollider>();
		BoxCollider colSelf = this.gameObject.GetComponent<BoxCollider>();
		// Corners are computed in the button's transform, so pos2 - pos is its collider size at
		// world scale. Unparenting afterwards keeps that as the world size.
		colSelf.transform.parent = col.transform.parent;
		colSelf.transform.position = col.transform.position;

		Vector3 ajust;
		
		ajust = col.transform.localPosition;
		ajust.x -= col.size.x / 2;
		ajust.y -= col.size.y / 2;

		Vector3 ajust2 = col.transform.localPosition;
		ajust2.x += col.size.x / 2;
		ajust2.y += col.size.y / 2;

		Vector3 pos =col.transform.TransformPoint( ajust );
		Vector3 pos2 =col.transform.TransformPoint( ajust2 );
		colSelf.size = new Vector3( pos2.x - pos.x, pos2.y - pos.y, 1 );

		colSelf.transform.parent = null;
	}

	private void Update()
	{
		if (s_bDisable)
		{
			return;
		}

		// The proxy destroys itself once its button is gone.
		if ( m_Button == null || m_Button.gameObject == null )
		{
			Destroy( gameObject );
			return;
		}

		BoxCollider col = m_Button.gameObject.GetComponent<BoxCollider>();
		BoxCollider colSelf = this.gameObject.GetComponent<BoxCollider>();

		Vector3 pos = col.transform.position;
		// The proxy and the touch point share z = -11, so Contains compares them on one plane.
		pos.z = -11.0f;

		colSelf.transform.position = pos;

		bool bPress = false;
		bool bRelease = false;
		Vector3 mousePos = Vector3.zero;
		if( Input.touchCount > 0 )
		{
			mousePos = Input.GetTouch( 0 ).position;
			
			if( Input.GetTouch( 0 ).phase == TouchPhase.Began )
			{
				bPress = true;
			}
			else if( Input.GetTouch( 0 ).phase == TouchPhase.Ended  || Input.GetTouch( 0 ).phase == TouchPhase.Canceled )
			{
				bRelease = true;
			}
		}
		
		// Mouse input is read whenever touch did not begin a press, and it overwrites the
		// position.
		if( !bPress )
		{
			mousePos = Input.mousePosition;
			
			if( Input.GetMouseButtonDown( 0 ) )
			{
				bPress = true;
			}
			else if( Input.GetMouseButtonUp( 0 ) )
			{
				bRelease = true;
			}
		}

		if ( bPress || bRelease )
		{
			Vector3 worldPos = Camera.main.ScreenToWorldPoint( mousePos );

			worldPos.z = -11.0f;

			if ( colSelf.bounds.Contains( worldPos ) )
			{
				Debug.Log( "Hit" );

				if ( m_Button != null )
				{
					// A press sends true and a release sends false.
					m_Button.SendMessage( "OnPressForce", bPress, SendMessageOptions.DontRequireReceiver );
				}
			}
		}
	}
}
