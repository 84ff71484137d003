/*
 * Shows a meter made of the container's child sprites, drawing the first num sprites with spNameOn
 * and the rest with spNameOff; 3 out of 5 sprites gives three on and two off. Setting num redraws
 * at once when the sprites are known, and Update redraws whenever the value differs from the last
 * one drawn.
 */
using UnityEngine;

#pragma warning disable 219
public class IconMeterDraw : MonoBehaviour
{

    public GameObject container;
    public string spNameOn;
    public string spNameOff;

    private UISprite[] m_Sp;
    private int m_nNum;

    public int num
    {
        get{ return m_nNum; }
        set{ m_nNum=value; UpdateDraw(); }
    }
    private int m_nLastNum;

    private static string eTAG = "IconMeterDraw";

    void Awake()
    {
        m_nNum = 0;
        m_nLastNum = -1;
    }

    void Start ()
    {
        m_Sp = container.GetComponentsInChildren<UISprite>();
        if (m_Sp == null)
        {
            TADebug.LogError(eTAG, "Sprite is null");
        }
        UpdateDraw();
    }

    void Update ()
    {
        if ( m_nNum != m_nLastNum )
        {
            UpdateDraw();
            m_nLastNum = m_nNum;
        }
    }
    private void UpdateDraw()
    {
        // Until Start has collected the sprites, setting num only stores the value; Start then
        // draws it.
        if ( m_Sp == null ) { return; }
        for ( int a_nLength=m_Sp.Length, i=0 ; i<a_nLength ; i++ )
        {
            m_Sp[i].spriteName = (i<m_nNum) ? spNameOn : spNameOff;
            m_Sp[i].MakePixelPerfect();
        }
    }
}
