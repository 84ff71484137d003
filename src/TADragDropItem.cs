/*
 * Extends NGUI's UIDragDropItem with start, move, release and cancel callbacks, a half-transparent
 * clone left at the start spot during a drag, and a handshake with drop receivers. A press raises
 * the depth and records the start parent and position. A release sets a flag. LateUpdate turns a
 * release that no handler answered with DropAccepted or DropHold into a rejection, which
 * re-enables the collider and raises onDragDropCanceled. PositionReset then returns the item to
 * its start.
 */
using UnityEngine;

public class TADragDropItem : UIDragDropItem {
	private static string eTAG = "TADragDropItem";

	//-----------------------------------------------
	// values
	public string stringValue;
	public int    intValue;
	public object objValue;
	/// <summary>
	/// The cast throws InvalidCastException when objValue is not a T.
	/// </summary>
	public T objectValue<T>() { return (T)objValue; }

	//-----------------------------------------------
	// delegate
	public delegate void OnDDStart( TADragDropItem p_Sender );
	public delegate void OnDDMove( TADragDropItem p_Sender, Vector2 p_Delta );
	public delegate void OnDDRelease( TADragDropItem p_Sender, TADropReceiver p_DropSurface );
	public delegate void OnDDCancel( TADragDropItem p_Sender );

	public OnDDStart  onDragDropStart;
	public OnDDMove   onDragDropMove;
	public OnDDRelease onDragDropRelease;
	public OnDDCancel onDragDropCanceled;

	private Transform m_DragStartParent;
	private Vector3   m_DragStartPos;

	private bool m_bReleased;

	private bool m_bDropAccepted;
	private bool m_bDropRejected;

	/// <summary>
	/// Added to the depth on the first press and subtracted once on release; m_bDepthChanged keeps
	/// the two paired.
	/// </summary>
	public int depthOffsetAtDrag = 16; // interface と同じならね
	private bool m_bDepthChanged;

	private bool m_bDropHolding;		// ドロップが有効だったときtrueになる

	private GameObject m_Clone;
	private bool m_bCloneAtDrag = true;

	private UIButtonTween m_Button;
	private bool m_bKeepButtonEnabled;

	private bool m_bInputDisable;
	private bool m_bDragStarted;

	public Transform dragStartParent{ get { return m_DragStartParent; } }
	public Vector3 dragStartPos{ get { return m_DragStartPos; } }

	public bool isHolding { get { return m_bDropHolding; } }

	private Transform m_TmpParent;

	/// <summary>
	/// If any guard returns early, m_bDragStarted stays false. Move, release and end then
	/// ignore the gesture.
	/// </summary>
	protected override void OnDragDropStart(){
		// Cleared first so a flag left from an earlier gesture cannot carry into this one.
		m_bDragStarted = false;
		if( !enabled ){ return; }
		if( m_bInputDisable ){ return; }
		if( UIButtonTween.isBusy ){ return; }

		m_bReleased = false;
		m_bDropHolding = false;
		m_bDragStarted = true;

		base.OnDragDropStart();

		// The clone exists before onDragDropStart fires, so start handlers already see it.
		if( m_bCloneAtDrag ){
			CloneItem();
		}

		if( onDragDropStart != null ){ onDragDropStart(this); }

		// こいつがボタンだったらボタン効きを殺す
		ButtonDisable();
	}


	protected override void OnDragDropMove(Vector2 delta){
		if( !enabled ){ return; }
		if( m_bInputDisable ){ return; }
		if( !m_bDragStarted ){ return; }

		base.OnDragDropMove (delta);

		if( onDragDropMove != null ){ onDragDropMove(this, delta); }
	}


	void OnDestroy(){
		if( m_Clone != null ){
			Destroy(m_Clone);
			m_Clone = null;
		}
	}

	// 複製
	void CloneItem(){
		CloneDelete();

		m_Clone = GameObject.Instantiate(gameObject) as GameObject;
		BoxCollider2D boxCol = m_Clone.GetComponent<BoxCollider2D>();
		// The clone loses its BoxCollider2D so it cannot take input, and alpha 0.5 makes it look
		// like a ghost.
		if( boxCol != null ){ Destroy(boxCol); }

		UIWidget widget = m_Clone.GetComponent<UIWidget>();
		if( widget != null ){ widget.alpha = 0.5f; }

		// The clone goes under the same parent at the item's local position, so it marks the start
		// spot while the original moves.
		GameUtils.AttachChild(transform.parent.gameObject, m_Clone, transform.localPosition);
	}

	// 複製解除
	void CloneDelete(){
		if( m_Clone != null ){
			Destroy(m_Clone);
			m_Clone = null;
		}
	}

	// ドロップされた！Holdの設定をこっちでする
	protected override void OnDragDropRelease(GameObject surface){
		if( !m_bDragStarted ){ return; }
		// Drops onto the item itself, onto nothing, or onto an object without a TADropReceiver are
		// ignored: no callback and no base release.
		if(surface == gameObject){ return; }
		if(surface == null){ return; }

		TADropReceiver receiver = surface.GetComponent<TADropReceiver>();
		if( receiver == null ){ return; }

		TADebug.Log(eTAG, "OnDragDropRelease " + surface.name);

		// The callback runs before the base release, so a handler can call DropAccepted or
		// DropHold on the item first.
		if(onDragDropRelease != null){ onDragDropRelease(this, receiver); }
		base.OnDragDropRelease(surface);
	}

	protected override void OnDragDropEnd(){
		TADebug.Log(eTAG, "OnDragDropEnd ");

		if( !m_bDragStarted ){ return; }

		// Clearing m_bReleased here keeps LateUpdate from treating this end as an unanswered
		// release.
		m_bReleased = false;
		base.OnDragDropEnd();
	}


	override protected void OnPress(bool isPressed) {
		if(m_bInputDisable){ return; }

		if( isPressed ){
			// Runs only when no release is pending, so a press before LateUpdate clears the flag
			// does not raise the depth or overwrite the start point again.
			if( !m_bReleased ){
				// 初めてなら深度下げて始点を記録する
				TANGUIUtil.DepthOffset(gameObject, depthOffsetAtDrag);

				m_DragStartParent = gameObject.transform.parent;
				m_DragStartPos    = gameObject.transform.localPosition;
				m_bDropAccepted		  = false;
				m_bDepthChanged		  = true;

				TADebug.Log(eTAG, "OnPress " + m_DragStartPos.ToString() );
			}
		} else {
			if( !m_bReleased ){
				TADebug.Log(eTAG, "OnPress released");
				m_bReleased = true;

				if( m_bDepthChanged ){
					TANGUIUtil.DepthOffset(gameObject, -depthOffsetAtDrag);
					m_bDepthChanged = false;
				}
			}
		}

		base.OnPress(isPressed);// base の処理はreleaseはreleaseにすることでDragDropItem にやらしてる。これしないとサスペンド後2発目からドラッグがこなくなることがある
	}

	// releaseされたときに使う
	void LateUpdate(){
		// Runs after the frame's input. If a release happened and nothing set m_bDropAccepted, the
		// gesture counts as rejected.
		if( m_bReleased ){
			if( !m_bDropAccepted ){
				TADebug.Log(eTAG, "LateUpdate !m_bDropAccepted");

				// release はされてるがdrop先がない
				m_bDropRejected = true;
			}
			m_bReleased = false;
		}

		if( m_bDropRejected ){
			// dropされなかった！
			TADebug.Log(eTAG, "Release but not Dropped");

			// This requires a 3D BoxCollider on the item itself.
			BoxCollider boxCol = GetComponent<BoxCollider>();
			boxCol.enabled = true;

			if( onDragDropCanceled != null ) { onDragDropCanceled(this); }

			if(m_Button != null){
				// ボタンが押された状態を解除
				m_Button.uiButton.SetState(UIButtonColor.State.Normal, true);
			}

			// Cleared so the cancel fires once for each rejection.
			m_bDropRejected = false;
		}
	}

	public void DropAccepted(){
		// ドロップ成功。複製item削除
		m_bDropAccepted = true;
		CloneDelete();
		ButtonEnable();

		// Accepted drops remove the clone and restore the button at once; DropHold keeps both
		// until PositionReset finishes or DropAccepted is called.
		m_bDropHolding = false;
	}

	public void DropHold(){
		// ドロップ成功。複製itemを残す
		m_bDropAccepted = true;
		m_bDropHolding = true;
	}

	public void DropRejected(bool p_bAnim = true){
		// ドロップ失敗。
		m_bDropRejected = true;
		// The rejection itself is handled in the next LateUpdate.
		m_bDropHolding = false;
	}

	public void PositionReset(bool p_bAnim){
		if(p_bAnim){
			// Converts the start position from the original parent's space into the current
			// parent's space, so the tween still lands right after a reparent.
			Vector3 to = GameUtils.Local2Local(m_DragStartParent, transform.parent, m_DragStartPos);
			TweenPosition tp = TweenPosition.Begin(gameObject, 0.2f, to);
			EventDelegate.Add(tp.onFinished, onPositionResetFinished, true);
			// Input stays off until the one-shot finish handler runs onPositionResetFinished.
			m_bInputDisable = true;
		} else {
			onPositionResetFinished();
		}
	}

	void onPositionResetFinished(){
		CloneDelete();

		TADebug.Log(eTAG, "onPositionResetFinished");

		ParentChange(m_DragStartParent);
		transform.localPosition = m_DragStartPos;
		ButtonEnable();
		m_bInputDisable = false;
	}

	private void ButtonDisable(){
		m_Button = gameObject.GetComponent<UIButtonTween>();
		if(m_Button != null)
		{
			// Remembers whether the button was enabled, so ButtonEnable re-enables only a button
			// that was enabled before the drag.
			m_bKeepButtonEnabled = m_Button.isEnabled;
			m_Button.forceDisable();
		}
	}

	private void ButtonEnable(){
		if(m_Button != null){
			if(m_bKeepButtonEnabled) {
				m_Button.forceEnable();
				m_bKeepButtonEnabled = false;
			}
			m_Button = null;
		}
	}

	public void ParentChange(Transform p_Parent){
		TADebug.Log(eTAG, "ParentChange");

		transform.parent = p_Parent;
		// NGUI's MarkParentAsChanged makes the widgets under this object find their panel again
		// after the move.
		NGUITools.MarkParentAsChanged(gameObject);
	}




	public void ParentTmp_Change( Transform p_TmpParent ){
		// Only one earlier parent is kept; a second change before ParentTmp_Restore overwrites it.
		m_TmpParent = transform.parent;
		ParentChange(p_TmpParent);
	}

	public void ParentTmp_Restore(){
		ParentChange(m_TmpParent);
	}
}
