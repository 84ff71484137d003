/*
 * Lets a component react when a draggable item hovers over it, leaves it or stops being dragged,
 * through three callbacks set by Init. It remembers one dragged object at a time in
 * m_LastDraggedObject. The first OnDragOver from a new object fires onDropEnter and stores it, and
 * later ones fire onDropOver. OnDragOut fires onDropOut unless the first touch has ended or been
 * canceled, then forgets the object. OnDragEnd fires onDropOut with a null item if an object is
 * still remembered.
 */
using UnityEngine;

public class TADropReceiver : MonoBehaviour
{



    public string stringValue;
    public int intValue;
    public object objValue;


    //드롭이 됐을 때의 이벤트 콜백
    public delegate void OnDropEnter( TADropReceiver p_Sender, TADragDropItem p_DragItem );
    public delegate void OnDropOut( TADropReceiver p_Sender, TADragDropItem p_DragItem );
    public delegate void OnDropOver( TADropReceiver p_Sender, TADragDropItem p_DragItem );


    public OnDropEnter onDropEnter;
    public OnDropOver onDropOver;
    public OnDropOut onDropOut;

    private static string eTAG = "TADropReceiver";

    
    private GameObject m_LastDraggedObject;

    /// <summary>
    /// A direct cast, so a stored value of another type throws InvalidCastException, and a null
    /// value with a value-type T throws NullReferenceException.
    /// </summary>
    public T objectValue<T>()
    {
        return (T) objValue;
    }

    public void Init(OnDropEnter p_DropEnter, OnDropOver p_DropOver, OnDropOut p_DropOut)
    {
        onDropEnter = p_DropEnter;
        onDropOver = p_DropOver;
        onDropOut = p_DropOut;


        // Clearing this makes the next OnDragOver count as an enter, even for an object that was
        // already over the receiver.
        m_LastDraggedObject = null;
    }

    void OnDragOver( GameObject draggedObject ) {

        TADebug.Log( eTAG, "OnDragOver " + gameObject.name + " <= " + draggedObject.name);

        if ( !enabled )
            return;

        if ( draggedObject == gameObject )
            return;

        TADragDropItem item = draggedObject.GetComponent<TADragDropItem>();
        // The log above runs before these checks, so ignored calls are still logged; objects
        // without an enabled TADragDropItem change nothing here.
        if (item == null || !item.enabled) return;

        if (m_LastDraggedObject != draggedObject) //들어왔을 때 한번
        {
            TADebug.Log( eTAG, "TADropEnter " + gameObject.name + " <= " + draggedObject.name);

            if (onDropEnter != null)
                onDropEnter(this, item);

            m_LastDraggedObject = draggedObject;
        }
        else //들어와 있을 때
        {
            TADebug.Log( eTAG, "TADropReceiver " + gameObject.name + " <= " + draggedObject.name);

            if (onDropOver != null)
                onDropOver(this, item);

        }
    }

    void OnDragOut( GameObject draggedObject ) {
        if ( !enabled )
            return;

        if ( draggedObject == gameObject )
            return;

        // With no touches, as with a mouse, the phase stays Moved, so onDropOut fires.
        TouchPhase tphase = TouchPhase.Moved;
        if (Input.touchCount > 0)
        {
            Touch t = Input.touches[0];
            tphase = t.phase;
        }

        TADragDropItem item = draggedObject.GetComponent<TADragDropItem>();
        if (item == null || !item.enabled)
            return;

        //및바튼이니까 touch Phase가 되면 나가져야지 
        //콜라이더
        if (tphase != TouchPhase.Canceled && tphase != TouchPhase.Ended)
        {
            TADebug.Log( eTAG, "OnDragOut " + draggedObject.name + ", " + Input.GetMouseButton(0) + ", " + (Input.touchCount > 0));

            if (onDropOut != null)
                onDropOut( this, item);
        }

        // Cleared even when no callback fired, so a later hover counts as a new enter.
        m_LastDraggedObject = null;

    }

    void OnDragEnd() //어디서든 슬레이브 호출
    {
        TADebug.Log( eTAG, "OnDragEnd ");


        if (m_LastDraggedObject != null)
        {
            if (onDropOut != null)
                onDropOut(this, null);

            m_LastDraggedObject= null;
        }

    }

    void Start()
    {
    }

    void Update()
    {

    }
}
