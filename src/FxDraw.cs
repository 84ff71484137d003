/*
 * Spawns effect objects and attaches an FxDraw to each, using prefabs cached per battle by
 * Prefab_Load, a given prefab, or a loaded path. Every Create sets the renderers' sorting order
 * and calls Init, which finds the animator event helper. AnimState_Set only queues an Animator
 * parameter; the next Update applies it once to the target child and clears the request. ColdInit
 * drops the cache, so the table-based Create overloads need Prefab_Load to have run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using obvitro.consts;

public class FxDraw : MonoBehaviour
{
	//--------------------------------------------------------------
	//アクセス
	//--/ 定数
	private static string eTAG = "FxDraw";

	//--/public method
	public TAAnimatorEvent animEvent
	{
		get { return m_AnimEvent; }
	}

	//生成
	public static FxDraw Create(FxTable.Data p_FxData, Transform p_Parent, Vector3 p_Pos,
	                            int p_nSortingOrder = 24 )
	{
		// The cache is keyed by effect name; a name not loaded by Prefab_Load throws a
		// KeyNotFoundException.
		GameObject effect = UnityEngine.Object.Instantiate(s_Prefs[p_FxData.Name]) as GameObject;

		Renderer[] renderers = effect.GetComponentsInChildren<Renderer>();
		foreach( Renderer renderer in renderers )
		{
			renderer.sortingOrder = p_nSortingOrder;
		}

		GameUtils.AttachChild(p_Parent.gameObject, effect, p_Pos);
		FxDraw fx = effect.AddComponent<FxDraw>();
		fx.Init();

		return fx;
	}
	public static FxDraw Create(FxTable.Data p_FxData, Transform p_Parent, Vector3 p_Pos,
	                            Action<float> p_CallBack,
	                            int p_nSortingOrder = 24 )
	{
		GameObject effect = UnityEngine.Object.Instantiate(s_Prefs[p_FxData.Name]) as GameObject;

		// 停止時の処理
		float delayTime = GameUtils.ParticleResumeTime_Get(effect);
		// The callback runs synchronously with the particle resume time before the effect is
		// attached, so callers can schedule cleanup immediately.
		p_CallBack(delayTime);

		Renderer[] renderers = effect.GetComponentsInChildren<Renderer>();
		foreach( Renderer renderer in renderers )
		{
			renderer.sortingOrder = p_nSortingOrder;
		}

		GameUtils.AttachChild(p_Parent.gameObject, effect, p_Pos);
		FxDraw fx = effect.AddComponent<FxDraw>();
		fx.Init();

		return fx;
	}


	public static FxDraw Create(GameObject p_PrefFx, Transform p_Parent, Vector3 p_Pos,
	                            int p_nSortingOrder = 24)
	{
		GameObject effect = UnityEngine.Object.Instantiate(p_PrefFx) as GameObject;

		FxDraw fx = effect.AddComponent<FxDraw>();
		// Sorting order is set through SortingOrderSet before attaching, instead of the inline
		// loop used above.
		fx.SortingOrderSet(p_nSortingOrder);
		GameUtils.AttachChild(p_Parent.gameObject, effect, p_Pos);
		fx.Init();

		return fx;
	}

	public static FxDraw Create(string p_PrefFileName, Transform p_Parent, Vector3 p_Pos,
	                            int p_nSortingOrder = 24)
	{
		// Paths not starting with Animations/ are looked up under Particle/; e.g. "hit" becomes
		// "Particle/hit".
		if (p_PrefFileName.StartsWith("Animations/") == false)
		{
			p_PrefFileName = "Particle/" + p_PrefFileName;
		}
		
		GameObject effect = ResourceManager.PrefabLoadAndInstantiate(p_PrefFileName, p_Pos, p_Parent, false);
		FxDraw fx = effect.AddComponent<FxDraw>();
		fx.SortingOrderSet(p_nSortingOrder);
		fx.Init();

		return fx;
	}


	//初期化
	//※生成直後にしか使ってはなりませんぞ
	private void Init()
	{
		// Clears any pending animator request so a fresh effect starts with none queued.
		m_AnimEvent = GetComponentInChildren<TAAnimatorEvent>();

		m_AnimStatePath = null;
		m_AnimVarName = null;
		m_nAnimValue = 0;
	}

	//エフェクトレンダーのソーティングオーダー設定
	//※生成直後にしか使ってはならない
	public void SortingOrderSet(int p_nSortingOrder)
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach(Renderer renderer in renderers)
		{
			renderer.sortingOrder = p_nSortingOrder;
		}
	}

	//説明：UIパーティクルの深度を操作する。
	//引数：p_nDepthOffset = オフセット値
	//備考：UIのパーティクルの深度値を上げたり、下げたりできる。
	public void DepthOffset(int p_nDepthOffset)
	{
		TANGUIUtil.DepthOffset(gameObject, p_nDepthOffset);
	}


	//--------------------------------------------------------------
	/*!
	 * @brief	アニメステート設定
	 * @param[in]		p_ObjectPath	オブジェクト階層
	 * @param[in]		p_VarName	trigger名
	 * @param[out]		none

	 *	エフェクト生成後のAwakeでは、このAnimatorはまだnullと思われ
	 *	Updateで更新する・・・
	 */
	//--------------------------------------------------------------
	public void AnimState_Set(string p_ObjectPath, string p_VarName, int p_nValue)
	{
		m_isTrigger = false;
		m_AnimStatePath = p_ObjectPath;
		m_AnimVarName = p_VarName;
		m_nAnimValue = p_nValue;
	}

	public void AnimState_Set(string p_ObjectPath, string p_VarName)
	{
		// The trigger form leaves m_nAnimValue as it was; Update ignores it while m_isTrigger is
		// set.
		m_isTrigger = true;
		m_AnimStatePath = p_ObjectPath;
		m_AnimVarName = p_VarName;
	}

	//--/MonoBehaviour methods

	//	開始
	void Start()
	{
	}

	//	更新
	void Update ()
	{
		if (m_AnimStatePath != null)
		{
			Transform t;
			// An empty path targets this object; a path that finds no child, or a child without
			// Animator, discards the request silently.
			if (string.IsNullOrEmpty(m_AnimStatePath))
			{
				t = this.transform;
			}
			else
			{
				t = this.transform.Find(m_AnimStatePath);
			}
			if (t != null)
			{
				Animator animator = t.GetComponent<Animator>();
				if (animator != null)
				{
					if (m_isTrigger)
					{
						animator.SetTrigger(m_AnimVarName);
					}
					else
					{
						animator.SetInteger(m_AnimVarName, m_nAnimValue);
					}
				}
			}
			
			// The request is cleared after one attempt, so it is applied at most once.
			m_AnimStatePath = null;
			m_AnimVarName = null;
			m_nAnimValue = 0;
		}
	}


	//--/static method
	//ゲーム起動時に一度だけ初期化
	public static void ColdInit()
	{
		if (s_Prefs != null)
		{
			s_Prefs.Clear();
			s_Prefs = null;
		}
	}

	//バトル開始時に入る
	public static void Prefab_Load(FxTable p_FxTable)
	{
		// Rebuilds the cache from every table row, loading each file under Particle/ and keying it
		// by effect name; two rows with the same name throw on Add.
		s_Prefs = new Dictionary<string, GameObject>();
		foreach (string key in p_FxTable.table.Keys)
		{
			FxTable.Data data = p_FxTable.table[key];
			GameObject pref = ResourceManager.PrefabLoad("Particle/"+data.File, false);
			s_Prefs.Add(data.Name, pref);
		}
	}

	//--/private field
	private static Dictionary<string, GameObject> s_Prefs;
	private bool m_isTrigger;
	private string m_AnimStatePath;
	private string m_AnimVarName;
	private int m_nAnimValue;
	private TAAnimatorEvent m_AnimEvent;

}
