using UnityEngine;

/// <summary>
/// Scene Base Class
/// </summary>
public class SceneBase : MonoBehaviour
{
	private static string eTAG = "SceneBase";
	
    protected bool m_bInitialized; 
	public bool isInitialized{
		get{
			return m_bInitialized;
		}
		set{
			m_bInitialized = value;
		}
	}
	
	private object m_InitParam;
	public object initParam{
		get{
			return m_InitParam;
		}
		set{
			m_InitParam = value;
		}
	}

	void Awake() 
	{
        // Runs before any Start, so a scene reads as uninitialized until isInitialized is set.
        m_bInitialized = false;
	}
    // Use this for initialization
    void Start()
    {
    }
	
	// Update is called once per frame
    void Update()
    {
    }
	/// <summary>
	/// Empty by default so a derived scene overrides only the hooks it needs.
	/// </summary>
	public virtual void OnUpdate() {}
	public virtual void OnLateUpdate() {}
	public virtual void OnFixedUpdate() {}
	
	// 削除始まる前
	public virtual void OnSceneMoving() {}
}
