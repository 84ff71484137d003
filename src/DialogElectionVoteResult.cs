/*
 * Result dialog for the player's vote. Init only stores the election, the cat's result and the
 * player's vote. Start builds the ranking row and a large cat icon, then waits for the open. It
 * then plays a rank effect whose digit sprites show the ranking, and reveals the first button two
 * seconds later.
 */
using UnityEngine;
using System.Collections;

public class DialogElectionVoteResult : Dialog
{
	public static string eTAG = "DialogElectionVoteResult";
	
	public UILabel						electionTitleLabel;
	public GameObject					electionResultItemRoot;
	public GameObject					catIconDrawLRoot;
	public GameObject					effectRoot;
	public DialogElectionResultItem		prefDialogElectionResultItem;
	public CatIconDrawL					prefCatIconDrawL;
	public GameObject					prefEffect;
	
	DialogElectionResultItem		m_ElectionResultItem;
	CatIconDrawL					m_CatIconDrawL;
	NElection						m_Election;
	NElectionResultCat				m_ElectionResultCat;
	NElectionVote					m_MyVote;

	public static DialogElectionVoteResult Create(NElection p_Election, NElectionResultCat p_ElectionResultCat, NElectionVote p_MyVote, Transform parent, Dialog.onDialogButtonDidPush del)
	{
		//ダイアログ作成.
		DialogElectionVoteResult instance;
		string prefName = "Election/DialogElectionVoteResult";
		instance = ResourceManager.PrefabLoadAndInstantiate<DialogElectionVoteResult>(prefName);
		instance.AttachParent(parent);
		instance.gameObject.SetActive(false);
		instance.Init(p_Election, p_ElectionResultCat, p_MyVote, del);
		return instance;
	}
	
	public void Init(NElection p_Election, NElectionResultCat p_ElectionResultCat, NElectionVote p_MyVote, Dialog.onDialogButtonDidPush p_Del)
	{
		del						= p_Del;
		m_Election				= p_Election;
		m_ElectionResultCat		= p_ElectionResultCat;
		m_MyVote				= p_MyVote;

		// m_bWaitOpen stays true from here until Start has built the content.
		m_bWaitOpen = true;
	}
	
	void OnDestroy()
	{
	}

	// Use this for initialization
	IEnumerator Start()
	{
		// The window is stretched to the panel's full height.
		window.GetComponent<UIWidget>().height = PanelManager.instance.height;

		// ヘッダー + ウェートを処理の間にはさむ
		electionTitleLabel.text = string.Format("{0} {1}", m_Election.title, m_Election.times).Replace("\\", string.Empty);

		// The first button stays hidden until the rank effect has played for two seconds.
		buttons[0].gameObject.SetActive(false);

		// ランキング表示
		m_ElectionResultItem = (DialogElectionResultItem)Instantiate(prefDialogElectionResultItem);
		m_ElectionResultItem.Init(m_MyVote, m_ElectionResultCat);
		GameUtils.AttachChild(electionResultItemRoot, m_ElectionResultItem.gameObject);

		// キャラ情報表示
		m_CatIconDrawL = (CatIconDrawL)Instantiate(prefCatIconDrawL);
		m_CatIconDrawL.Set(m_MyVote.cat_id, m_MyVote.cat_rank, 0, false, 0);
		GameUtils.AttachChild(catIconDrawLRoot, m_CatIconDrawL.gameObject);

		m_bWaitOpen = false;
		while (!m_bOpened)
		{
			yield return 0;
		}

		// The ranking is split into digits. A ranking of 23 gives ones 3 and tens 2, drawn as
		// "ui_numg_3" on the effect's "Null_1" child and "ui_numg_2" on "Null_10".
		int		a_nRank = m_ElectionResultCat.ranking;
		int		a_1 = (a_nRank % 10);
		int		a_10 = (a_nRank /10);
		
		FxDraw		a_Fx = FxDraw.Create(prefEffect, effectRoot.transform, Vector3.zero, 28);

		TANGUIUtil.DepthOffset(a_Fx.gameObject, 4);

		Transform		a_Null1 = GameUtils.FindChildRecursive(a_Fx.transform, "Null_1");
		UISprite		a_Sp1 = a_Null1.GetComponent<UISprite>();
		a_Sp1.spriteName = "ui_numg_" + a_1;
		a_Sp1.MakePixelPerfect();

		Transform		a_Null10 = GameUtils.FindChildRecursive(a_Fx.transform, "Null_10");
		UISprite		a_Sp10 = a_Null10.GetComponent<UISprite>();
		a_Sp10.spriteName = "ui_numg_" + a_10;
		a_Sp10.MakePixelPerfect();

		// １０位未満なら１０の位はなし
		if (a_10 == 0)
		{
			// For rankings below 10 the tens sprite is hidden. "PA_ranking" then moves 50 left and
			// "glitter1" 50 right to close the gap.
			a_Sp10.enabled = false;
			Transform		a_PA = GameUtils.FindChildRecursive(a_Fx.transform, "PA_ranking");
			Vector3			a_Pos = a_PA.localPosition;
			a_Pos.x -= 50f;
			a_PA.localPosition = a_Pos;

			Transform		a_GT = GameUtils.FindChildRecursive(a_Fx.transform, "glitter1");
			a_Pos = a_GT.localPosition;
			a_Pos.x += 50f;
			a_GT.localPosition = a_Pos;
		}



		// The first button appears only after this pause.
		yield return new WaitForSeconds(2.0f);

		buttons[0].gameObject.SetActive(true);
	}

	/// <summary>
	/// Only logs the pressed item's intValue.
	/// </summary>
	public void onItemDidPush(UIButtonTween p_Sender)
	{
		int			a_nUID = p_Sender.intValue;
		TADebug.Log(eTAG, "onItemDidPush" + a_nUID);
	}

	//	ボタンが押された
	void onItemButtonDidPush(UIButtonTween p_Sender)
	{
		// Only logs the sender's intValue.
		TADebug.Log(eTAG, "onItemButtonDidPush " + p_Sender.intValue);
	}

	// Update is called once per frame	
	void Update()
	{
	}
}
