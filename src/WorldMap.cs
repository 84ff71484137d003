/*
 * Builds area buttons on a map from MapTable and the player's progress, moves newly opened areas
 * forward, and zooms the map onto a chosen area. Init creates one button per visible area, updates
 * and saves each area's open state, then reports WorldMapInitialized through the scn_Map callback.
 * A button click reports Focus and then AreaOpen through the same callback. Focus and UnFocus
 * tween mapRoot's scale and position.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 日本地図（マップのエリア一覧）
/// エリアボタンを押すとフォーカスしてエリアを開く。
/// </summary>
public class WorldMap : MonoBehaviour
{
	private const string eTAG = "WorldMap";
	private const float c_FocusTime = 0.3f;

	public static float c_MapScale = 1.5f;				//!< 選択時の拡大率
	public static float c_MapScaleAfterSelect = 3.0f;	//!< エリアに入る時の拡大率

	public GameObject mapRoot;				//!< 拡大・移動する地図
	public AreaButton prefAreaButton;

	private MapTable m_MapData;
	private scn_Map.OnEvent m_OnEvent;
	private List<AreaButton> m_AreaButtons = new List<AreaButton>();

	public void Init(int p_nMapNo, MapTable p_MapData, NEvent p_CurrentEvent, scn_Map.OnEvent p_OnEvent)
	{
		m_MapData = p_MapData;
		m_OnEvent = p_OnEvent;
		NMyInfo a_MyInfo = GameInfo.instance.myInfo;

		for (int i = 0; i < p_MapData.areaList.Count; i++)
		{
			MapTable.AreaData a_Area = p_MapData.areaList[i];
			MapTable.eAREASTAT a_Stat = a_MyInfo.AreaOpenInfo_Get(p_nMapNo, i);
			// イベントエリアはイベント開催中だけ
			if (a_Area.isDisabled || a_Stat == MapTable.eAREASTAT.SECRET || (a_Area.Event && p_CurrentEvent == null))
			{
				continue;
			}

			AreaButton a_Button = GameObject.Instantiate<AreaButton>(prefAreaButton);
			a_Button.name = "Area" + i;
			// Placed at the area's BX, BY inside mapRoot; the click handler reads the area index
			// back from intValue.
			GameUtils.AttachChild(mapRoot, a_Button.gameObject, new Vector3(a_Area.BX, a_Area.BY, 0f));
			a_Button.button.onClickEventSet(this, "onAreaButtonDidPush", "area", i);
			m_AreaButtons.Add(a_Button);

			// 新しく開いたエリアと、レベル待ちのエリアは、レベルが足りていれば開く
			if (a_Stat == MapTable.eAREASTAT.NEW_OPEN || a_Stat == MapTable.eAREASTAT.AVAILABLE)
			{
				// An area stays AVAILABLE while its required level is above the player's level,
				// and a level of 0 means no requirement. Example: with Level 5, a player at level
				// 3 gives AVAILABLE and a player at level 5 gives OPENED.
				MapTable.eAREASTAT a_Next = (a_Area.Level != 0 && a_MyInfo.level < a_Area.Level) ? MapTable.eAREASTAT.AVAILABLE : MapTable.eAREASTAT.OPENED;
				a_MyInfo.AreaOpenInfo_Set(p_nMapNo, i, a_Next);
				if (a_Next == MapTable.eAREASTAT.OPENED)
				{
					// 雲が晴れる演出
					a_Button.Init(i, MapTable.eAREASTAT.NEW_OPEN);
					a_Button.newIconSet();
					a_Button.cloudClaerAnim_Start();
					continue;
				}
				a_Stat = a_Next;
			}
			a_Button.Init(i, a_Stat);
		}
		// Saved once after the loop, so all the state changes above are written together.
		GameInfo.Save();

		m_OnEvent(scn_Map.eEvent.WorldMapInitialized, 0, null);
	}

	void onAreaButtonDidPush(UIButtonTween p_Sender)
	{
		int a_nAreaNo = p_Sender.intValue;
		TADebug.Log(eTAG, "onAreaButtonDidPush " + a_nAreaNo);

		m_OnEvent(scn_Map.eEvent.Focus, a_nAreaNo, null);
		m_OnEvent(scn_Map.eEvent.AreaOpen, a_nAreaNo, m_MapData.areaList[a_nAreaNo]);
	}

	/// <summary>
	/// エリアを中心に拡大
	/// </summary>
	public void Focus(int p_nAreaNo, float p_fScale)
	{
		MapTable.AreaData a_Area = m_MapData.areaList[p_nAreaNo];
		foreach (AreaButton a_Button in m_AreaButtons)
		{
			if (a_Button.m_nID == p_nAreaNo)
			{
				a_Button.select();
			}
			else
			{
				a_Button.unselect();
			}
		}
		TweenScale.Begin(mapRoot, c_FocusTime, new Vector3(p_fScale, p_fScale, 1f));
		// Moving by the negated, scaled area position brings the area to mapRoot's origin.
		// Example: BX 100 and BY -40 at scale 1.5 give the position (-150, 60).
		TweenPosition.Begin(mapRoot, c_FocusTime, new Vector3(-a_Area.BX * p_fScale, -a_Area.BY * p_fScale, 0f));
	}

	/// <summary>
	/// 全体表示に戻す
	/// </summary>
	public void UnFocus()
	{
		foreach (AreaButton a_Button in m_AreaButtons)
		{
			a_Button.unselect();
		}
		TweenScale.Begin(mapRoot, c_FocusTime, Vector3.one);
		TweenPosition.Begin(mapRoot, c_FocusTime, Vector3.zero);
	}
}
