/*
 * Shows the points of one area as buttons and runs a tapped point through optional helper choice,
 * battle confirmation and a start script before the battle. Init builds the buttons and leaves
 * only the next point to fight enabled. The tap handler starts the Battle_Exec coroutine, which
 * reports each step to the map scene through the stored event callback. Destroy disables every
 * button so nothing can be tapped while the map fades.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using obvitro.consts;

/// <summary>
/// エリアマップ（エリア内のポイント）
/// 次のポイントを押すと戦闘準備ダイアログから戦闘へ進む。
/// </summary>
public class AreaMap : MonoBehaviour
{
	private const string eTAG = "AreaMap";

	public UIPanel panel;
	public UILabel nameLabel;				//!< エリア名
	public GameObject pointRoot;			//!< ポイントの配置先
	public UIButtonTween prefPointButton;
	public UIButtonTween backButton;		//!< 日本地図へ戻る

	private int m_nNextPoint;				//!< 次に戦うポイント
	private bool m_bDebugView;
	private scn_Map.OnEvent m_OnEvent;
	private List<UIButtonTween> m_PointButtons = new List<UIButtonTween>();

	public void Init(int p_nMapNo, int p_nAreaNo, MapTable.AreaData p_AreaData, NEvent.eType p_EventType, scn_Map.OnEvent p_OnEvent, bool p_bDebugView)
	{
		m_OnEvent = p_OnEvent;
		m_bDebugView = p_bDebugView;
		nameLabel.text = p_AreaData.DispName;

		// Points load lazily, so the list must exist before it is indexed below.
		if (p_AreaData.pointList == null)
		{
			p_AreaData.PointLoad();
		}

		// 戦闘から戻ったときは、勝ったポイントの次
		GameInfo a_Info = GameInfo.instance;
		m_nNextPoint = 0;
		// Only when an area is in progress with current points is the enabled point the Next of
		// the current point. For example, if currentPointNo is 2 and point 2 has Next 3, only
		// Point3 stays tappable; otherwise point 0 is the one.
		if (a_Info.inBattle && a_Info.currentPoints != null && a_Info.currentPoints.Count > 0)
		{
			m_nNextPoint = p_AreaData.pointList[a_Info.currentPointNo].Next;
		}

		for (int i = 0; i < p_AreaData.pointList.Count; i++)
		{
			MapTable.PointData a_Point = p_AreaData.pointList[i];
			UIButtonTween a_Button = GameObject.Instantiate<UIButtonTween>(prefPointButton);
			a_Button.name = "Point" + i;
			GameUtils.AttachChild(pointRoot, a_Button.gameObject, new Vector3(a_Point.toInt(ePOINT.X), a_Point.toInt(ePOINT.Y), 0f));
			a_Button.buttonLabelTextSet(a_Point.Name);
			// The point's index goes into the button, and the handler reads it back as intValue.
			a_Button.onClickEventSet(this, "onPointButtonDidPush", "point", i);
			// Debug view leaves every point tappable.
			if (i != m_nNextPoint && !m_bDebugView)
			{
				a_Button.forceDisable();
			}
			m_PointButtons.Add(a_Button);
		}
		backButton.onClickEventSet(this, "onBackButtonDidPush", "back");

		SoundHelper.eNo a_Bgm = (p_EventType == NEvent.eType.hell) ? SoundHelper.eNo.bgm_event_hell : SoundHelper.eNo.bgm_parallelworld;
		// The BGM is only cross-faded when it changes, so returning to the same area keeps the
		// music running.
		if (SoundHelper.instance.cuurentBgmNo != a_Bgm)
		{
			SoundHelper.instance.BgmPlay_CrossFade(a_Bgm);
		}
	}

	/// <summary>
	/// 閉じる前（フェード中に触れないように）
	/// </summary>
	public void Destroy()
	{
		// Stops a Battle_Exec still waiting on a dialog, so it cannot go on to start a battle
		// after the map closes.
		StopAllCoroutines();
		foreach (UIButtonTween a_Button in m_PointButtons)
		{
			a_Button.forceDisable();
		}
		backButton.forceDisable();
	}

	void onPointButtonDidPush(UIButtonTween p_Sender)
	{
		TADebug.Log(eTAG, "onPointButtonDidPush " + p_Sender.intValue);
		StartCoroutine(Battle_Exec(p_Sender.intValue));
	}

	void onBackButtonDidPush(UIButtonTween p_Sender)
	{
		// 途中のエリアから出るときは、エリアをやめて日本地図から
		if (GameInfo.instance.inBattle)
		{
			// The area is ended with false and the scene changes to MAP.
			GameInfo.instance.AreaEnd(false);
			m_OnEvent(scn_Map.eEvent.SceneChange, (int)defSystem.Scene.MAP, null);
			return;
		}
		m_OnEvent(scn_Map.eEvent.AreaClose, 0, null);
	}

	// 助っ人選択 → 戦闘準備 → 開始シナリオ → 戦闘
	IEnumerator Battle_Exec(int p_nPointNo)
	{
		// One wait flag is shared by both dialog waits; the dialogs' close callbacks clear it.
		bool a_bWait = true;
		bool a_bBattle = false;
		if (GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.BattleHelper))
		{
			// 選ばずに閉じたら助っ人なし
			DialogBattleHelper a_Helper = DialogBattleHelper.Create(null, (Dialog dialog, string btag) => {
				if (btag != Dialog.eOK)
				{
					GameInfo.instance.helper = null;
				}
				dialog.Close(true, (Dialog dialog_) => { a_bWait = false; });
			});
			a_Helper.Open();
			while (a_bWait)
			{
				yield return 0;
			}
			// Reset for the confirm dialog; without it, the second wait loop would end at once.
			a_bWait = true;
		}
		DialogBattleConfirm a_Dialog = DialogBattleConfirm.Create(null, (Dialog dialog, string btag) => {
			dialog.Close(true, (Dialog dialog_) => {
				// Set only after the close animation, so the decision is read after the dialog is
				// gone.
				a_bBattle = (btag == Dialog.eYes);
				a_bWait = false;
			});
		});
		a_Dialog.Open();
		while (a_bWait)
		{
			yield return 0;
		}
		if (!a_bBattle)
		{
			yield break;
		}

		m_OnEvent(scn_Map.eEvent.BattleApply, p_nPointNo, null);
		// The scene may return no coroutine, which means there is no start script, and the battle
		// then starts at once.
		Coroutine a_Script = m_OnEvent(scn_Map.eEvent.StartScript_Co, 0, null) as Coroutine;
		if (a_Script != null)
		{
			yield return a_Script;
		}
		m_OnEvent(scn_Map.eEvent.BattleStart, p_nPointNo, null);
	}
}
