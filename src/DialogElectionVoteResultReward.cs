/*
 * Reward dialog shown after an election result. It puts the ranking in the title, picks a frame
 * sprite by rank, and shows coin and ticket rewards, an evolution line and an oshimen line. Each
 * section that does not apply is hidden and its height is taken off the window. The visible
 * sections are stacked downward from the top.
 */
using UnityEngine;
using System.Collections;

public class DialogElectionVoteResultReward : Dialog
{
	public static string eTAG = "DialogElectionVoteResultReward";

	public UILabel						coinNumLabel;
	public UILabel						ticketNumLabel;
	public UILabel						evoLabel;
	public UISprite						coinIcon;
	public UISprite						ticketIcon;
	public UIWidget						rewardRoot;
	public GameObject					coinNumRoot;
	public GameObject					ticketNumRoot;
	public UIWidget						evoRoot;
	public UIWidget						oshimenRoot;

	/// <summary>
	/// Indexed by the ranking capped at 4. Ranking 1 uses "ui_wind06_4", and any ranking of 4 or
	/// more uses "ui_wind06_1".
	/// </summary>
	static string[] c_BodySpriteName = new string[]{ "ui_wind06_0", "ui_wind06_4",  "ui_wind06_3",  "ui_wind06_2", "ui_wind06_1" };
	int			m_nRanking;
	int			m_nCoinNum;
	int			m_nVoteTicketNum;
	bool		m_bReelEvo;
	bool		m_bOhimen;

	public static DialogElectionVoteResultReward Create(int p_nRanking, int p_nCoinNum, int p_nVoteTicketNum,
		bool p_bReelEvo, bool p_bOhimen, Transform parent, Dialog.onDialogButtonDidPush del)
	{
		//ダイアログ作成.
		DialogElectionVoteResultReward instance;
		string prefName = "Election/DialogElectionVoteResultReward";
		instance = ResourceManager.PrefabLoadAndInstantiate<DialogElectionVoteResultReward>(prefName);
		instance.AttachParent(parent);
		instance.gameObject.SetActive(false);
		instance.Init(p_nRanking, p_nCoinNum, p_nVoteTicketNum, p_bReelEvo, p_bOhimen, del);
		return instance;
	}
	
	public void Init(int p_nRanking, int p_nCoinNum, int p_nVoteTicketNum, bool p_bReelEvo, bool p_bOhimen,
			Dialog.onDialogButtonDidPush p_Del)
	{
		del						= p_Del;
		m_nRanking				= p_nRanking;
		m_nCoinNum				= p_nCoinNum;
		m_nVoteTicketNum		= p_nVoteTicketNum;
		m_bReelEvo				= p_bReelEvo;
		m_bOhimen				= p_bOhimen;
	}
	
	void OnDestroy()
	{
	}

	/// <summary>
	/// Only calls the base implementation.
	/// </summary>
	public override void onClosed()
	{
		base.onClosed();
	}

	// Use this for initialization
	IEnumerator Start()
	{
		int			a_nSubHeight = 0;

		// ヘッダー + ウェートを処理の間にはさむ
		messageLabel.text = string.Format(Localization.Get("dialog_election_vote_result_reward_title"), m_nRanking);
		bodySprite.spriteName = c_BodySpriteName[(m_nRanking <= 4 ? m_nRanking : 4)];

		// 報酬
		bool		a_bReward = m_nCoinNum > 0 || m_nVoteTicketNum > 0;
		if (!a_bReward)
		{
			rewardRoot.gameObject.SetActive(false);
			a_nSubHeight += rewardRoot.height;
		}
		else
		{
			if (m_nCoinNum == 0)
			{
				coinNumRoot.gameObject.SetActive(false);
			}
			else
			{
				coinNumLabel.text		= m_nCoinNum.ToString();
			}
			if (m_nVoteTicketNum == 0)
			{
				ticketNumRoot.gameObject.SetActive(false);
			}
			else
			{
				ticketNumLabel.text		= m_nVoteTicketNum.ToString();
			}
		}

		// 進化
		if (!m_bReelEvo)
		{
			evoRoot.gameObject.SetActive(false);
			a_nSubHeight += evoRoot.height;
		}

		// 推しメン
		if (!m_bOhimen)
		{
			oshimenRoot.gameObject.SetActive(false);
			a_nSubHeight += oshimenRoot.height;
		}

		// The window shrinks by the summed heights of the hidden sections. For example, hiding
		// both evo and oshimen removes both of their heights.
		UIWidget	a_WD = window.GetComponent<UIWidget>();
		a_WD.height -= a_nSubHeight;

		// Visible sections are placed top down. The reward section takes 120 units with its centre
		// at -60, and evo and oshimen take 64 each. With only reward and oshimen shown, reward
		// sits at -60 and oshimen at -152.
		float		a_Y = 0f;
		Vector3 	a_Pos;

		if (a_bReward)
		{
			a_Y += -60f;
			a_Pos = rewardRoot.transform.localPosition;
			a_Pos.y = a_Y;
			rewardRoot.transform.localPosition = a_Pos;
			a_Y += -60f;
		}
		if (m_bReelEvo)
		{
			a_Y += -32f;
			a_Pos = evoRoot.transform.localPosition;
			a_Pos.y = a_Y;
			evoRoot.transform.localPosition = a_Pos;
			a_Y += -32f;
		}
		if (m_bOhimen)
		{
			a_Y += -32f;
			a_Pos = oshimenRoot.transform.localPosition;
			a_Pos.y = a_Y;
			oshimenRoot.transform.localPosition = a_Pos;
			a_Y += -32f;
		}

		// Everything is laid out before the wait for the open.
		while (!m_bOpened)
		{
			yield return 0;
		}
	}
	
	// Update is called once per frame	
	void Update()
	{
	}
}
