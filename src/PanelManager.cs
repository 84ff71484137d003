/*
 * Holds the scene's main NGUI root and gives other code access to its six layered panels, each
 * panel's AlignManager and the over and under fade objects. The first instance to wake becomes the
 * static instance, and later ones remove their component. Start finds the panels and fades by
 * fixed GameObject names and fills both dictionaries, so every accessor works only after Start has
 * run. Clean empties the top, center and bottom aligns of the Low, Mid, High and Script layers.
 */
using UnityEngine;
using System.Collections.Generic;

// メインUIの管理
public class PanelManager : MonoBehaviour
{
	public		bool			dontDestroy = false;

	private	static	string 	eTAG		= "PanelManager";

	[HideInInspector]
	public Fade		fadeUnder;
	[HideInInspector]
	public Fade		fadeOver;

	//画面サイズ
	private	UIRoot							m_UIRoot;
	public	UIRoot							uiRoot{ 
		get{ return m_UIRoot;}
	}
	//Aligns
	public Dictionary<eLayer, AlignManager> m_Aligns;
	/// <summary>
	/// MenuBg parents its background under this layer's top, center or bottom align.
	/// </summary>
	public AlignManager	alignmanLow
	{
		get { return m_Aligns[eLayer.Low]; }
	}
	public AlignManager	alignmanMid
	{
		get { return m_Aligns[eLayer.Mid]; }
	}
	public AlignManager alignman(eLayer p_Layer)
	{
		return m_Aligns[p_Layer];
	}
	public AlignManager	alignmanHigh
	{
		get { return m_Aligns[eLayer.High]; }
	}

	public AlignManager alignmanMask
	{
		get { return m_Aligns[eLayer.Mask]; }
	}

	public AlignManager	alignmanScript
	{
		get { return m_Aligns[eLayer.Script]; }
	}

	public AlignManager	alignmanTouch
	{
		get { return m_Aligns[eLayer.Touch]; }
	}

	//panel
	private	Dictionary<eLayer, UIPanel>		m_Panels;
	public	UIPanel	panelLow
	{
		get { return m_Panels[eLayer.Low]; }
	}
	public	UIPanel	panelMid
	{
		get { return m_Panels[eLayer.Mid]; }
	}
	public	UIPanel	panelHigh
	{
		get { return m_Panels[eLayer.High]; }
	}
	
	public	UIPanel	panelMask
	{
		get { return m_Panels[eLayer.Mask]; }
	}

	public UIPanel panelScript
	{
		get { return m_Panels[eLayer.Script]; }
	}

	public UIPanel panelTouch
	{
		get { return m_Panels[eLayer.Touch]; }
	}



	/// <summary>
	/// Width and height come from the UIRoot's manual size settings.
	/// </summary>
	public	int					height
	{
		get { return m_UIRoot.manualHeight; }
	}
	public	int					width
	{
		get { return m_UIRoot.manualWidth; }
	}
	
	//Panelの指定
	public	enum eLayer {
		/// <summary>
		/// The same six values key both the panel and the align dictionaries filled in Start.
		/// </summary>
		Low,
		Mid,
		High,
		Mask,
		Script,
		Touch,
	}

	public UIPanel	panel(eLayer p_Layer)
	{
		return m_Panels[p_Layer];
	}

	public	Dictionary<eLayer, UIPanel>	panels{
		get { return m_Panels;}
	}


	#region instance
	public static PanelManager instance
	{
		get { return s_Instance; }
	}
	static PanelManager	s_Instance = null;

	public static void ColdInit()
	{
		// Only the static reference is cleared; the existing object is not destroyed, so the next
		// Awake can register itself.
		s_Instance = null;
	}

	void Awake()
	{
		TADebug.Log( eTAG , "PanaleManaget::Awake " + base.gameObject.name );
		// A second manager destroys only this component, leaving its GameObject in place, and
		// returns before registering.
		if (s_Instance != null) {
			Destroy(this);
			return;
		}

		s_Instance = this;
	}
	#endregion
	
	void Start()
	{
		TADebug.Log( eTAG , "PanaleManaget::Start " + base.gameObject.name );
		// Marked before the lookups, so the root and all its children survive scene loads.
		if (dontDestroy) {
			DontdestroySet(transform);
		}

		m_UIRoot			= GetComponent<UIRoot>();
		
		m_Panels			= new Dictionary<eLayer, UIPanel>();
		// Each panel is found by its GameObject name. If a name is missing, GameObject.Find
		// returns null and the GetComponent call fails.
		UIPanel	l_Panel		= GameObject.Find("PanelLow").GetComponent<UIPanel>();	
		m_Panels.Add(eLayer.Low, l_Panel);
		l_Panel				= GameObject.Find("PanelMid").GetComponent<UIPanel>();
		m_Panels.Add(eLayer.Mid, l_Panel);
		l_Panel				= GameObject.Find("PanelHigh").GetComponent<UIPanel>();
		m_Panels.Add(eLayer.High, l_Panel);
		l_Panel				= GameObject.Find("PanelMask").GetComponent<UIPanel>();
		m_Panels.Add(eLayer.Mask, l_Panel);
		l_Panel				= GameObject.Find("PanelScript").GetComponent<UIPanel>();
		m_Panels.Add(eLayer.Script, l_Panel);
		l_Panel				= GameObject.Find("PanelTouch").GetComponent<UIPanel>();
		m_Panels.Add(eLayer.Touch, l_Panel);

		m_Aligns			= new Dictionary<eLayer, AlignManager>();
		// Each AlignManager is taken from the same object as its panel.
		m_Aligns.Add(eLayer.Low,   m_Panels[eLayer.Low].GetComponent<AlignManager>());
		m_Aligns.Add(eLayer.Mid,   m_Panels[eLayer.Mid].GetComponent<AlignManager>());
		m_Aligns.Add(eLayer.High,  m_Panels[eLayer.High].GetComponent<AlignManager>());
		m_Aligns.Add(eLayer.Mask,  m_Panels[eLayer.Mask].GetComponent<AlignManager>());
		m_Aligns.Add(eLayer.Script,m_Panels[eLayer.Script].GetComponent<AlignManager>());
		m_Aligns.Add(eLayer.Touch, m_Panels[eLayer.Touch].GetComponent<AlignManager>());

		fadeOver			= GameObject.Find("FadeOver").GetComponent<Fade>();
		fadeUnder			= GameObject.Find("FadeUnder").GetComponent<Fade>();
	}

	void DontdestroySet( Transform p_Parent )
	{
		// Recurses so that the object and every descendant are passed to DontDestroyOnLoad.
		DontDestroyOnLoad(p_Parent.gameObject);
		for (int i = 0; i < p_Parent.childCount; ++i) {
			DontdestroySet(p_Parent.GetChild(i));
		}
	}

	void Update()
	{
		
	}
	
	public	void	Clean()
	{
		GameUtils.RemoveChildAll( m_Aligns[eLayer.Low].alignTop.gameObject, false );
		GameUtils.RemoveChildAll( m_Aligns[eLayer.Low].alignCenter.gameObject, false );
		GameUtils.RemoveChildAll( m_Aligns[eLayer.Low].alignBottom.gameObject, false );

		GameUtils.RemoveChildAll( m_Aligns[eLayer.Mid].alignTop.gameObject, false );
		GameUtils.RemoveChildAll( m_Aligns[eLayer.Mid].alignCenter.gameObject, false );
		GameUtils.RemoveChildAll( m_Aligns[eLayer.Mid].alignBottom.gameObject, false );
		
		GameUtils.RemoveChildAll( m_Aligns[eLayer.High].alignTop.gameObject, false );
		GameUtils.RemoveChildAll( m_Aligns[eLayer.High].alignCenter.gameObject, false );
		GameUtils.RemoveChildAll( m_Aligns[eLayer.High].alignBottom.gameObject, false );
		
		GameUtils.RemoveChildAll( m_Aligns[eLayer.Script].alignTop.gameObject, false );
		GameUtils.RemoveChildAll( m_Aligns[eLayer.Script].alignCenter.gameObject, false );
		GameUtils.RemoveChildAll( m_Aligns[eLayer.Script].alignBottom.gameObject, false );
	}
}
