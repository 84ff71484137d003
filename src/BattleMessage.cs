/*
 * Runs a singleton battle message window that types text out one character at a time and waits for
 * taps. The window is closed when its scale is zero: Create builds it collapsed, Open scales it up
 * and Close scales it down and then calls Clear to reset the page, the text and the viewing state.
 * LabelUpdate coroutines queue on m_bViewing, so only one message types at a time. onWindowDidPush
 * either closes the window or advances m_nPageNo, and the list overload uses that page number to
 * step through several messages.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleMessage : MonoBehaviour
{
	//-----------------------------------
	//	プレファブが必要なもの
	public UILabel label;
	public UISprite windowSp;
	public UIButtonTween btnTween;	// 非活性時は、ボタンをoff
	public GameObject arrow;		// 活性時だけ、objactを有効にするためのもの。
	public GameObject btn;			// objactの有効化
	
	/// <summary>
	/// NONE has no case in SizeUpdate, so it leaves the layout unchanged.
	/// </summary>
	public enum eWinSize
	{
		NONE = 0,
		S,
		L,
	}

	public enum eViewLevel
	{
		LOW = 0,
		HIGH = 1,
	}

	public struct MessageData
	{
		public eViewLevel nViewLevel;
		public string text;
		public Color labelColor;
		public eWinSize winSize;

		public static MessageData Create(eViewLevel p_ViewLevel, string p_Text, eWinSize p_WinSize, Color p_LabelColor)
		{
			MessageData md_;

			md_ = new MessageData();
			md_.Init(p_ViewLevel, p_Text, p_WinSize, p_LabelColor);
			
			return (md_);
		}
		public void Init(eViewLevel p_ViewLevel, string p_Text, eWinSize p_WinSize, Color p_LabelColor)
		{
			nViewLevel = p_ViewLevel;
			text = p_Text;
			winSize = p_WinSize;
			labelColor = p_LabelColor;
		}
	};

	//-----------------------------------
	//	ぽいんた系
	int m_nPageNo;
	float m_fInterval;
	bool m_bViewing;	// 流れている文字を強制的に最後まで表示する。
	
	//-----------------------------------
	//	フレーム
	bool m_bDontClose;

	//-----------------------------------
	//	タッチ有効フラグ
	bool m_bTouchDisable;

	//-----------------------------------
	//	Property
	public bool isViewing { get { return m_bViewing; } }

	public bool bDontClose
	{
		get { return m_bDontClose; }
		set { m_bDontClose = value; }
	}

	public bool isOpen
	{
		get
		{
			if (transform.localScale == Vector3.zero)
			{
				return false;
			}

			return true;
		}
	}

	//-----------------------------------
	//	Virtual Function
	public void onWindowDidPush() // ボタンが押されたら呼び出して
	{
		// Taps arrive through onWindowDidPush; while the text is still being typed they are
		// discarded.
		if (m_bTouchDisable)
			return;

		// A shown message closes the window; Close then clears m_bViewing through Clear, which
		// releases any queued message.
		if (!m_bDontClose && m_bViewing)
		{
			StartCoroutine(Close());
		}
		else
		{
			m_nPageNo++;
			m_bViewing = false;
			ArrowSet(false);
		}
	}

	// ------------------------------------------------------------------------------
	//	Public Function
	public bool isTouchDisable
	{
		get { return m_bTouchDisable; }
	}

	//	-------------------------------
	//	singleton
	static BattleMessage s_Instance;

	/// <summary>
	/// Lazily builds the window on first access; the getter, not Create, stores the shared
	/// reference.
	/// </summary>
	public static BattleMessage instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = Create();
			}
			return (s_Instance);
		}
	}

	public static BattleMessage Create()
	{
		if (s_Instance != null)
		{
			return (s_Instance);
		}
		GameObject go = ResourceManager.PrefabLoadAndInstantiate(defSystem.c_AnimPath + "A_Message", new Vector3(0, 180, 0), PanelManager.instance.alignmanMid.alignBottom.transform, true);
		
		BattleMessage bm = go.GetComponent<BattleMessage>();
		// The scale is zeroed right after Init, so the window starts closed and isOpen reports
		// false.
		bm.Init();
		bm.transform.localScale = Vector3.zero;
		
		return bm;
	}

	public void Init()
	{
		// ターン移動、メッセージなど

		label.text = string.Empty;
		// 0.01 s is below one frame at 60 fps, so in practice the typing runs at about one
		// character per frame.
		m_fInterval = 0.01f;	// 一文字あたりの開き
		m_nPageNo = 0;
	}

	void Update()	//	表示管理は、ボタン側でやっておこう。
	{
		if (isOpen)
		{
			// The tap button is enabled only while the window has a non-zero scale.
			btn.SetActive(true);
		}
		else
		{
			btn.SetActive(false);
		}
	}

	// ------------------------------------------------------------------------------
	//	Event Function
	//	Private Function 
	public void SizeUpdate(eWinSize p_WinSize)
	{
		switch (p_WinSize)
		{
			case eWinSize.S:
				windowSp.transform.localPosition = new Vector3(0f, -130f, 0f);
				label.transform.localPosition = new Vector3(-280f, 32f, 0f);	
				label.maxLineCount = 2;
				label.width = 560;
				label.height = 80;
				arrow.transform.localPosition = new Vector3(295f, -30f, 0);
				// Moving the arrow changes the base position its bobbing tween starts from, so the
				// tween is restarted.
				ArrowAnim_Exec();
				windowSp.height = 100;
				break;
			
			case eWinSize.L:
				windowSp.transform.localPosition = Vector3.zero;
				label.transform.localPosition = new Vector3(-280f, 86, 0);	// 建設予定の説明文（他にも）
				label.maxLineCount = 5;
				label.width = 560;
				label.height = 200;
				arrow.transform.localPosition = new Vector3(295f, -100f, 0f);
				ArrowAnim_Exec();
				windowSp.height = 240;
				break;
		}
	}
	/// <summary>
	/// Acts only on a state change, so repeated calls do not restart the animation; it assumes the
	/// arrow has at least one child.
	/// </summary>
	void ArrowSet(bool p_bActive)
	{
		if (p_bActive && !arrow.activeSelf) // 自分のステートがアクティブじゃない時
		{
			arrow.SetActive(true);
			arrow.transform.GetChild(0).gameObject.SetActive(true);
			ArrowAnim_Exec();
		}
		else if (!p_bActive && arrow.activeSelf)
		{
			arrow.SetActive(false);
			arrow.transform.GetChild(0).gameObject.SetActive(false);
		}
	}

	public void ArrowAnim_Exec()
	{
		// Stops any running tween first so the ping-pong loops do not stack; the arrow then bobs
		// 15 units up and back every 0.3 s.
		iTween.Stop(arrow.gameObject);
		float startY = arrow.transform.localPosition.y;
		iTween.MoveTo(arrow.gameObject, iTween.Hash("y", startY + 15, "islocal", true, "time", 0.3f, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.easeInOutQuad));
	}

	public IEnumerator LabelUpdate(MessageData p_Message)
	{
		// When the player setting is above 1, LOW messages are skipped entirely and only HIGH ones
		// are shown.
		if (PlayerInfo.instance.BattleMessageGet() > 1)
		{
			if ((int)p_Message.nViewLevel == 0)	// HIGH = 1, LOW = 0のため
			{
				yield break;
			}
		}

		// Messages queue here. This resumes only after m_bViewing is reset, by Clear (which Close
		// calls) or by a tap that advances the page.
		while (m_bViewing)
		{
			yield return 0;
		}
		m_bViewing = true;
		m_bTouchDisable = true;

		float fTime = 0;
		fTime = p_Message.text.Length * m_fInterval;
		
		SizeUpdate(p_Message.winSize); // メッセージのラベル位置調整
		label.color = p_Message.labelColor;
		label.text = string.Empty;

		// Opening waits until the scale-up animation has finished, so typing starts on a visible
		// window.
		if (!isOpen)
		{
			yield return StartCoroutine(Open());
		}
		int nIndex = 0;
		fTime = 0; // タイムの初期化
		// At most one character is added per frame and only after m_fInterval has elapsed; each
		// one plays the typing sound. A 30-character message takes at least 30 frames.
		while (label.text.Length != p_Message.text.Length)
		{
			fTime += Time.deltaTime;
			if (fTime >= m_fInterval && p_Message.text.Length > nIndex)
			{
				SoundHelper.instance.SePlay(SoundHelper.eNo.se_text_display);
				label.text += p_Message.text[nIndex];
				nIndex++;
				fTime = 0;
			}
			yield return 0;
		}

		yield return new WaitForSeconds(0.3f); // メッセージ表示後の即閉じ防止
		ArrowSet(true);
		m_bTouchDisable = false;

		// Without bDontClose, the coroutine holds here until a tap closes the window.
		while (isOpen && !m_bDontClose) // ドントクローズを押すと抜けることが出来るので[-の表示がないだけ
		{
			yield return 0;
		}
		yield return new WaitForSeconds(0.1f);	// 明示的に抜けるためのタイミングを支店
	}

	public IEnumerator LabelUpdate(List<MessageData> p_MessageList, bool p_bCloseAnim = true)
	{
		// For each message, the current page number is taken as its index. The last message clears
		// m_bDontClose so that its tap closes the window; earlier ones rely on the caller's
		// setting and wait until a tap advances the page. Messages with empty text are skipped
		// without advancing the page.
		foreach (MessageData a_Message in (List<MessageData>)p_MessageList)
		{
			int a_nOpenNo;
			a_nOpenNo = m_nPageNo;
			// リストの最後表示なら、文字枠を消さず文字枠が消されないようにする
			if (a_nOpenNo == p_MessageList.Count - 1)
			{
				m_bDontClose = false;
				label.color = Color.yellow;
			}
			if (!string.IsNullOrEmpty(a_Message.text)) // 単体の文字があるか調べて
			{
				yield return StartCoroutine(LabelUpdate(a_Message));
				while (a_nOpenNo + 1 != m_nPageNo && m_bDontClose)
				{
					yield return 0;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the window to its initial state: page 0, empty white label, large layout and no
	/// arrow. Clearing m_bViewing also releases any queued LabelUpdate.
	/// </summary>
	public void Clear()
	{
		m_nPageNo = 0;
		label.text = string.Empty;
		label.color = Color.white;
		m_bDontClose = false;
		m_bViewing = false;
		ArrowSet(false);
		SizeUpdate(eWinSize.L);
	}

	public IEnumerator Open(bool p_bAnim = true)
	{
		if (!isOpen)
		{
			if (p_bAnim)
			{
				// 白い幕をめくる。
				float fTime = 0.1f;
				// Grows the window from zero to full scale over 0.1 s, which makes isOpen true.
				iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "islocal", true, "easetype", iTween.EaseType.linear, "time", fTime));

				yield return new WaitForSeconds(fTime);
			}
			else
			{
				transform.localScale = Vector3.one;
			}
		}
	}

	public IEnumerator Close(bool p_bAnim = true)
	{
		if (isOpen)
		{
			if (p_bAnim)
			{
				// 白い幕をおろす。
				iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(1f, 0.1f, 1f), "islocal", true, "easetype", iTween.EaseType.linear, "time", 0.1f));
				// First flattens the window to 10% height over 0.1 s, then collapses it to zero
				// over 0.1 s after a 0.15 s delay. The 0.35 s wait below covers both steps.
				iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "islocal", true, "easetype", iTween.EaseType.easeOutCubic, "time", 0.1f, "delay", 0.15f));

				yield return new WaitForSeconds(0.35f);
			}
			else
			{
				transform.localScale = Vector3.zero;
			}

			// Clear runs only when the window was open.
			Clear();
		}
	}
}
