/*
 * Drives one slot reel. Create instantiates the reel, and Init builds ReelCell children stacked
 * along the pivot, adding copies at both ends so stop indices past the last cell still land on a
 * real cell. The reel angle m_fRX is advanced by Update according to the Rolling, Stopping and
 * Stopped states, and Rotate_Apply turns it into a vertical pivot offset. Rolling_StopForPlayer
 * picks the nearest cell and may slip further through SlipSet. Rolling_StopForEnemy waits until a
 * caller-chosen cell comes near. Both store their target through StopPosition_Set. Pointer
 * handlers report taps and, when enableManual is set, let the reel be dragged and snapped by hand.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using obvitro.consts;

/// <summary>
/// リールのオブジェクト
/// </summary>
public class Reel : StateMachine, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerExitHandler
{
    /// <summary>
    /// Init appends copies of the first three names after the strip. It uses this value as the loop
    /// bound for the copies of the last names too, and that loop (i = -1, -2) makes two.
    /// </summary>
    private const int c_nOverrapNum = 3;
    private const float c_fReelScale = 0.7f; // リールの本体から盤面が見やすいように縮小

    /// <summary>
    /// Parent of every cell and of the reel base. Rotate_Apply moves its local y to scroll the
    /// strip, and its local y scale enters the strip height.
    /// </summary>
    public Transform pivot;                 // リールの中心
    public UISprite frameFrontSprite;       // リールの前枠
    public UISprite frameBackSprite;        // リールの後枠
    public UISprite frameDarkenSprite;      // リールの暗転表示
    public BoxCollider collider;            // リールのコライダー

    [HideInInspector]public System.Action<int> onReelTouched;     // リールがタッチされた
    [HideInInspector]public System.Action<int> onReelDragStart;   // リールのドラッグを開始した
    [HideInInspector]public System.Action<int> onReelDragEnd;     // リールのドラッグを終了した
    [HideInInspector]public bool enableManual;                    // 手動でリールを止めることを有効にする

    private int m_nReelID;          // 何個目のリールか
    private bool m_bPointerDown;    // ポインターが下に下がっているか
    private bool m_bPointerMoved;   // ポインターが移動しているか
    /// <summary>
    /// The bDisableState setter also toggles the darken sprite, while Init resets this field to
    /// false without touching the sprite.
    /// </summary>
    [SerializeField] private bool m_bDisableState = false;  // リールを無効化・暗転表示するか
    private bool m_bReelChange;     // リール編集中
    /// <summary>
    /// True only while SlipSet is running its extra slip movement.
    /// </summary>
    private bool m_bSlipping;

    private GameObject m_ReelBase;     // リールの背景

    /// <summary>
    /// Holds m_nCellNum strip cells, then three copies of the first cells, then two copies of the
    /// last cells; it is null for a reel created without data.
    /// </summary>
    private List<ReelCell> m_CellList;  // リールのセルリスト
    private int m_nCellNum;            // リールのセル数
    /// <summary>
    /// Count of m_CellList, m_nCellNum + 5 after Init; stop indices are reduced modulo this value.
    /// </summary>
    private int m_nCellNum_All;        // リールセル全部の数
    /// <summary>
    /// Index into m_CellList, so values from m_nCellNum upward select the appended copies. With 10
    /// cells, index 10 is the copy of cell 0, reached when a stop rounds up to 360 degrees.
    /// </summary>
    private int m_nStopIndex;           // リールが止まったインデックス
    /// <summary>
    /// Rotate_Add keeps this in [0, 360), but drags and LerpAngle can leave it outside;
    /// Rotate_Apply normalizes it before use.
    /// </summary>
    private float m_fRX;                // リール回転量(角度)
    /// <summary>
    /// Degrees per second, multiplied by deltaTime. SlipSet zeroes it, then halves it, then
    /// restores it.
    /// </summary>
    private float m_fRXVS;              // リールの回転速度
    private float m_fStopRX;            // リールが止まる角度
    /// <summary>
    /// Equals 360 / m_nCellNum; an angle of k * m_fCellR puts cell k at the pivot origin.
    /// </summary>
    private float m_fCellR;             // リールのセル一個あたりの角度
    private int m_nCellTypeNum;         // リールに含まれるセルタイプ数

    public bool bForcedStop;

	private static string eTAG = "Reel";
	public bool m_bSeal;
	public bool isRolling{ get { return m_State == eState.Rolling || m_State == eState.Stopping; } }
	public bool isStopped{ get { return m_State == eState.Stopped; } }
	/// <summary>
	/// Holds only for a reel initialized without reel data.
	/// </summary>
	public bool isEmptyReel{ get { return m_nCellNum == 0 && m_nCellTypeNum == 0 && m_CellList == null; } }


	public bool bPointerMoved
	{
		get{ return m_bPointerMoved; }
		set{ m_bPointerMoved = value; }
	}

    public bool bDisableState
    {
        get { return m_bDisableState; }
        set
        {
            m_bDisableState = value;
            Darken(m_bDisableState);
        }
    }

	public bool isReelChange
	{
		get { return m_bReelChange; }
		set { m_bReelChange = value; }
	}

	public bool isSlipping
	{
		get{ return m_bSlipping; }
	}

    /// <summary>
    /// Indices outside 0..m_nCellNum_All-1 fall back to the first cell instead of throwing; returns
    /// null when there is no cell list.
    /// </summary>
    public ReelCell ReelCell_Get(int p_nIndex)
    {
        if (m_CellList == null) { return null; }
        if (p_nIndex < 0 || p_nIndex >= nCellNum_All)
        {
            return m_CellList[0];
        }
        return m_CellList[p_nIndex];
    }

    public ReelCell StopCell
    {
        get
        {
            if (m_CellList == null) { return null; }
            return m_CellList[m_nStopIndex];
        }
    }

    /// <summary>
    /// Parses the stop cell's Attack_Rev text. Unparsable, zero or negative text yields 0, and the
    /// two properties below work the same way.
    /// </summary>
    public int AtkRev_StopCell
    {
        get
        {
            if (StopCell == null) { return 0; }
            int nValue = 0;
            int.TryParse(StopCell.reelData.Attack_Rev, out nValue);
            if (nValue <= 0) { return 0; }
            return nValue;
        }
    }

    public int GuardRev_StopCell
    {
        get
        {
            if (StopCell == null) { return 0; }
            int nValue = 0;
            int.TryParse(StopCell.reelData.Guard_Rev, out nValue);
            if (nValue <= 0) { return 0; }
            return nValue;
        }
    }

    public int ReelValue_StopCell
    {
        get
        {
            if (StopCell == null) { return 0; }
            int nValue = 0;
            int.TryParse(StopCell.reelData.ReelValue, out nValue);
            if (nValue <= 0) { return 0; }
            return nValue;
        }
    }

    /// <summary>
    /// Includes the copies, so the list has m_nCellNum_All names, with repeats.
    /// </summary>
    public List<string> ReelCellName_GetList()
    {
        List<string> result = new List<string>();
        foreach (ReelCell cell in m_CellList)
        {
            result.Add(cell.reelData.Name);
        }
        return result;
    }

    public int nCellNum { get { return m_nCellNum; } }

    public int nCellNum_All { get { return m_nCellNum_All; } }

    // リールが止まったインデックス
    public int nStopIndex
    {
        get { return m_nStopIndex; }
        set { m_nStopIndex = value; }
    }

    // リール回転量(角度)
    public float fRX
    {
        get { return m_fRX; }
        set { m_fRX = value; }
    }

    public float fRXVS
    {
        get { return m_fRXVS; }
        set { m_fRXVS = value; }
    }

    public float stopRX
    {
        get { return m_fStopRX; }
        set { m_fStopRX = value; }

    }

    public float cellR { get { return m_fCellR; } }

    // リールセルに含まれるセルタイプ数
    public int nCellTypeNum { get { return m_nCellTypeNum; } }

    /// <summary>
    /// リールインスタンスを生成
    /// </summary>
    /// <returns></returns>
    static public Reel Create(GameObject p_Pref, int p_nID, ReelTable p_ReelTable, ReelSetTable.Data p_ReelData, Dictionary<string, Texture2D> p_TextureList, GameObject p_PrefBase, GameObject p_PrefCell, Transform p_Parent, Vector3 p_Pos, Vector3 p_Scale)
    {
        GameObject gameObj = (GameObject)GameObject.Instantiate(p_Pref);
        // The ID is zero-padded to two digits; for example, ID 3 gives Reel_03.
        gameObj.name = string.Format("Reel_{0:00}", p_nID);
        Reel reel = gameObj.GetComponent<Reel>();
        GameUtils.AttachChild(p_Parent.gameObject, gameObj, p_Pos);
        reel.gameObject.transform.localRotation = Quaternion.identity;
        // The scale goes on the pivot, so Rotate_Apply's strip height includes it.
        reel.pivot.localScale = p_Scale;

        reel.Init(p_nID, p_ReelTable, p_ReelData, p_TextureList, p_PrefBase, p_PrefCell);

        return reel;
    }

    /// <summary>
    /// Counts distinct eREELCMD values over the first m_nCellNum cells only. Init calls it before
    /// the copies are added.
    /// </summary>
    private void CheckCellTypeNum()
    {
        List<eREELCMD> ColorList = new List<eREELCMD>();
        for (int i = 0; i < m_nCellNum; i++)
        {
            eREELCMD type = m_CellList[i].reelData.Reel;

            if (ColorList.Count != 0)
            {
                if (ColorList.Contains(type) == false)
                {
                    ColorList.Add(type);
                }
            }
            else
            {
                ColorList.Add(type);
            }
        }
        m_nCellTypeNum = ColorList.Count;
    }

    /// <summary>
    /// リールのセルリストから指定リール名のinde
    /// </summary>
    /// <param name="p_ReelName"></param>
    /// <returns></returns>
    public List<int> CellIndex_GetList(string p_ReelName)
    {
        // Scans only the first m_nCellNum cells, so matches among the copies are not returned.
        List<int> result = new List<int>();

        for(int i=0; i<m_nCellNum; i++)
        {
            string sReelName = m_CellList[i].reelData.Name;
            if (p_ReelName == sReelName)
            {
                result.Add(i);
			}
		}
        return result;
    }

    /// <summary>
    /// With p_bContains true, returns cells whose command is in the list; with false, returns those
    /// whose command is not.
    /// </summary>
    public List<int> CellIndex_GetList(List<eREELCMD> p_TargetCmdList, bool p_bContains)
    {
        List<int> result = new List<int>();

        for (int i = 0; i < m_nCellNum; i++)
        {
            eREELCMD Cmd = m_CellList[i].reelData.Reel;

            if (p_TargetCmdList.Contains(Cmd) == p_bContains)
            {
                result.Add(i);
            }
        }
        return result;
    }


    /// <summary>
    /// リール初期処理
    /// </summary>
    /// <param name="p_nID"></param>
    /// <param name="p_ReelTable"></param>
    /// <param name="p_ReelData"></param>
    /// <param name="p_Texture"></param>
    void Init(int p_nID, ReelTable p_ReelTable, ReelSetTable.Data p_ReelData, Dictionary<string, Texture2D> p_TextureList, GameObject p_PrefBase, GameObject p_PrefCell)
    {
        // Cells are created in list order: strip, leading copies, trailing copies. ReelCell.Create
        // places each at y = index * 70, so the copies sit just above and below the strip.
        m_nReelID = p_nID;
        m_ReelBase = GameObject.Instantiate(p_PrefBase);
		m_ReelBase.layer = gameObject.layer;
        m_bDisableState = false;
        m_bReelChange = false;
        GameUtils.AttachChild(pivot.gameObject, m_ReelBase, Vector3.zero);
		m_ReelBase.transform.localScale = Vector3.one;

        if (p_ReelData != null)
        {
            // p_ReelDataのセル名リストの長さが足りない場合はハズレで埋める
            List<string> ReelNameList = p_ReelData.ReelNameList();
            // With fewer than three names, the leading-copy loop below would index past the list,
            // so the whole list is replaced by def.c_PictureNumPerReel filler names.
            if (ReelNameList.Count < c_nOverrapNum)
            {
                TADebug.LogError(eTAG, "PictureCountError " + p_ReelData.ID + "/" + p_ReelData.Name);
                ReelNameList = new List<string>();
                for (int i = 0; i < def.c_PictureNumPerReel; i++)
                {
                    ReelNameList.Add("ハズレ");
                }
            }
            m_nCellNum = ReelNameList.Count;
            m_CellList = new List<ReelCell>();
            int cell_index= 0;
            foreach (string name in ReelNameList)
            {
                if(p_ReelTable.tableByName.ContainsKey(name)==false)
                {
                    TADebug.LogError(eTAG, "Reel Name Error " + name);
                }
                ReelTable.Data reel_data = p_ReelTable.tableByName[name];
                Texture2D tex = p_TextureList[name];
                ReelCell cell = ReelCell.Create(cell_index, m_nCellNum, p_PrefCell, reel_data, tex, pivot);
                m_CellList.Add(cell);
                cell_index++;
            }
            CheckCellTypeNum();

            // OverrapNum=3 : 押したリールに滑りを発生させないように最初の3個とか最後の3個も生成する。
            for (int i = 0; i < c_nOverrapNum; i++)
            {
                string name = ReelNameList[i];
                ReelTable.Data reel_data = p_ReelTable.tableByName[name];
                Texture2D tex = p_TextureList[name];
                ReelCell cell = ReelCell.Create(cell_index, m_nCellNum, p_PrefCell, reel_data, tex, pivot);
                m_CellList.Add(cell);
                cell_index++;
            }
            // OverrapNum=3 : 最初のセルを並び終えた隙間に並べる
            // OverrapNum=3 :セルの配置は　先頭セルを表示して、、0　-1　-2　　先頭セルを非表示
            for (int i = -1; i > -(c_nOverrapNum); i--)
            {
                // The loop runs for i = -1 and -2. With 10 names it copies name 9 to position -1
                // and name 8 to position -2, making m_nCellNum_All 15.
                string name = ReelNameList[m_nCellNum + i];
                ReelTable.Data reel_data = p_ReelTable.tableByName[name];
                Texture2D tex = p_TextureList[name];
                // Positioned by i rather than by cell_index, so these cells sit below cell 0 while
                // being stored at the end of the list.
                ReelCell cell = ReelCell.Create(i, m_nCellNum, p_PrefCell, reel_data, tex, pivot);
                m_CellList.Add(cell);
                cell_index++;
            }
            m_nCellNum_All = cell_index;
        }
        else
        {
            m_nCellNum = 0;
            m_CellList = null;
            m_nCellTypeNum = 0;
            Darken(true);
        }
        
        m_fRX = 0f;
        // The speed is 360 degrees times def.c_ReelRPS, applied per second of deltaTime.
        m_fRXVS = 360f * def.c_ReelRPS;

        m_fCellR = 360f / m_nCellNum;

        StateInit();
    }

    //リールを高速で回転させる
    public void Rolling_Start()
    {
        StateSet(eState.Rolling, true);
    }

    //回転するリールを最終地点で停止
    public void Rolling_StopForPlayer(Action<ReelCell> p_Callback, Action<Action<int>> p_Control)
    {
        // The coroutine runs up to its first yield at once, so the stop target is stored before
        // the state switches to Stopping.
        StartCoroutine(Rotate_CalcStop(false, p_Control, p_Callback));
		StateSet(eState.Stopping, false);
    }

    // 敵の制御用の停止処理。
    public void Rolling_StopForEnemy(int p_nStopIndex, Action<ReelCell> p_Callback)
    {
        // Here the caller chooses the target index, and the state changes only once the reel has
        // come near it.
        StartCoroutine(Rolling_Stop_Exec(p_nStopIndex, p_Callback));
    }

    // 角度分(差分)を、-180から180の範囲に補正して返す
    public float GetAngle(float p_fRX1, float p_fRX2)
    {
        // Only one wrap is applied. For example, p_fRX1 = 350 and p_fRX2 = 10 give -340, corrected
        // to 20.
        float fDiffRX = p_fRX2 - p_fRX1;
        if (fDiffRX < -180f)
        {
            fDiffRX += 360f;
        }
        if (fDiffRX > 180f)
        {
            fDiffRX -= 360f;
        }
        return fDiffRX;
    }

    private IEnumerator Rolling_Stop_Exec(int p_nStopIndex, Action<ReelCell> p_Callback)
    {
        // 停止予定の位置を計算
        float fStopRX = p_nStopIndex * m_fCellR;

        // リールの現在の角度が停止予定の位置に近づくまで待つ
        while (true)
        {
            // Waits until the reel is within the distance it turns in 0.1 s, e.g. 36 degrees at
            // 360 degrees per second. The Stopping state then covers only that short way.
            float fDiffRX = GetAngle(fStopRX, m_fRX);
			fDiffRX = Mathf.Abs(fDiffRX);
            if (fDiffRX <= m_fRXVS * 0.1f)
            {
                break;
            }
            yield return 0;
        }

        // 停止予定の位置で止まるように設定する
        m_fStopRX = fStopRX;
        m_nStopIndex = p_nStopIndex;
		StateSet(eState.Stopping, false);
        if (p_Callback != null)
        {
            // The callback fires as Stopping begins, before the reel comes to rest.
            p_Callback(m_CellList[p_nStopIndex]);
        }
    }

    public IEnumerator ReelStopAnim()
    {
        // 停止するまで待つ
        while (isStopped != true)
        {
            yield return 0;
        }
        string FxName = "リールストップ";
        Transform parent = StopCell.transform;
        // The effect is looked up by name in def's fxTable and parented to the stop cell.
        FxDraw.Create(def.instance.fxTable.table[FxName],
            parent, Vector3.zero, 24);

        iTween.PunchScale(StopCell.gameObject, iTween.Hash("x", 1.3f,
            "y", 1.3f, "time", 0.6f, "easetype", iTween.EaseType.linear));
    }

    void Start()
	{
    }

    // Update is called once per frame
    void Update()
	{
        // The base state machine updates before the per-state movement below.
        StateUpdate();

        switch(m_State)
        {
            case eState.Stopped:
                {
                    if (isEmptyReel) { break; }     // 空リールはセルがない
                    // While stopped, the target angle is re-derived each frame from the stop index
                    // taken modulo the full cell count. The pivot is not moved here, because
                    // Rotate_Apply is skipped in this state.
                    int nStopIndex = m_nStopIndex % m_nCellNum_All;
                    float fRX = nStopIndex * m_fCellR;
                    StopPosition_Set(fRX, nStopIndex);
                }
                break;

            case eState.Rolling:
                // Returning also skips Rotate_Apply, so a forced stop freezes the reel where it
                // is.
                if (bForcedStop) { return; }
                Rotate_Add(m_fRXVS * deltaTime);
                break;

            case eState.Stopping:
                if (m_nSw == 0)
                {
                    bool bIsStop = false;
                    // Rotate_Add keeps m_fRX below 360, so with m_fRX at 270 or more and a target
                    // under 90, this branch only keeps rolling; after the wrap the else branch
                    // stops it. With m_fRX at 300 and a target of 36, the reel rolls past 0 to 36
                    // instead of stopping at once.
                    if (m_fRX >= 270 && m_fStopRX < 90)
                    {
                        if (m_fRX >= (m_fStopRX + 360))
                        {
                            bIsStop = true;
                        }
                    }
                    else
                    {
                        if (m_fRX >= m_fStopRX)
                        {
                            bIsStop = true;
                        }
                    }
                    if (bIsStop)
                    {
                        // Snaps straight to m_fStopRX and plays the bounce before the state
                        // becomes Stopped.
                        Rotate_ApplyStop(false);
                        StateSet(eState.Stopped, false);
                    }
                    else
                    {
                        Rotate_Add(m_fRXVS * deltaTime);
                    }
				}
                break;
        }

        if (m_State != eState.Stopped)
        {
            Rotate_Apply();
        }
	}

	void Rotate_Set(float p_fRot)
	{
		m_fRX = p_fRot;
	}

	/// <summary>
	/// Wraps into [0, 360), e.g. 370 becomes 10 and -5 becomes 355, then sets values below 0.0001
	/// to exactly 0.
	/// </summary>
	void Rotate_Add(float p_fAdd)
	{
		m_fRX += p_fAdd;

		while (true)
		{
			if (m_fRX >= 360f)
			{
				m_fRX -= 360f;
                continue;
			}
			if (m_fRX < 0f)
			{
				m_fRX += 360f;
                continue;
            }
            if(Mathf.Abs(m_fRX) < 0.0001f)
            {
                m_fRX = 0f;
            }

            break;
        }
	}

    //　回転を滑らかに停止する
	public void Rotate_ApplyStop(bool p_bSmooth)
	{
        // Reads m_fStopRX when called, so the stop position has to be stored first; OnEndDrag runs
        // Rotate_CalcStop just before this.
        StartCoroutine(Rotate_Smooth(m_fStopRX,p_bSmooth));
	}

    IEnumerator Rotate_Smooth(float p_ToRX, bool p_bSmooth)
    {
        if (p_bSmooth)
        {
            float diff = p_ToRX - m_fRX;

            // Gaps under 3 degrees are snapped. Larger ones are interpolated over 0.1 s with
            // LerpAngle, which takes the shorter way round, e.g. from 350 to 10 through 0.
            if (Mathf.Abs(diff) >= 3f)
            {
                float fromRX = m_fRX;
                float fDuration = 0.1f;

                float fTime = fDuration;

                do
                {
                    fTime -= Time.deltaTime;
                    float t = (fDuration - fTime) / fDuration;
                    if (t > 1f)
                    {
                        t = 1f;
                    }
                    m_fRX = Mathf.LerpAngle(fromRX, p_ToRX, t);
                    Rotate_Apply();
                    yield return 0;
                }
                while (fTime > 0f);
            }
            else
            {
                Rotate_Set(m_fStopRX);
                Rotate_Apply();
            }
        }
        else
        {
            Rotate_Set(m_fStopRX);
            Rotate_Apply();
        }
        
        // A small vertical punch on the pivot gives every stop a bounce, smooth or not.
        iTween.PunchPosition(pivot.gameObject, iTween.Hash("y", 0.01f, "time", 0.2f));
    }

    // 最終停止位置をリールの中心に適用します、これは他の手動呼び出しが実際の画像をリールに揃えるのに必要です。
    public void Rotate_Apply()
    {
        // Maps the angle linearly onto the strip height. With 10 cells of 70 at scale 1 the strip
        // is 700 high, so 36 degrees moves the pivot to y = -70 and brings cell 1, at y = 70, to
        // the origin.
        float fCellHeight = ReelCell.c_ReelCellHeight;
        float fReelHeight = fCellHeight * m_nCellNum * pivot.localScale.y;
        // The double modulo brings negative angles from drags into [0, 360), e.g. -30 gives 330.
        float realRX = ((m_fRX % 360f) + 360f) % 360;
        float fTargetY = -((fReelHeight * realRX) / 360f);

        Vector3 locPos = pivot.localPosition;
        locPos.y = fTargetY;
        pivot.localPosition = locPos;
    }

    // リールを止める位置を計算する
    private IEnumerator Rotate_CalcStop(bool p_bManual, Action<Action<int>> p_Control, Action<ReelCell> p_Callback)
    {
        // Rounds to the nearest cell. With 10 cells of 36 degrees, an angle of 50 gives (50 + 18)
        // / 36 = 1.88, so index 1 at 36 degrees; near 360 it can give index m_nCellNum, the first
        // leading copy.
        int nIndex = (int)((m_fRX + m_fCellR * 0.5f) / m_fCellR);
        float fRX0 = nIndex * m_fCellR;

        int nSlip = 0;

        if (p_bManual)
        {
            // 手動で止める処理
            float fDiff = (m_fRX - fRX0) / m_fCellR;

            TADebug.Log(eTAG, "Diff["+m_nReelID+ "] = " + fDiff);

            //画面見てると分かりにくいが、ここで手動止めか否かの分岐が入る
            SoundHelper.instance.SePlay(SoundHelper.eNo.se_reel_slide);

            if (fDiff >= 0.25f)
            {
                nIndex++;
                nIndex = nIndex % m_nCellNum;
                fRX0 = nIndex * m_fCellR;
            }
            else if (fDiff <= -0.25f)
            {
                nIndex--;
                nIndex += m_nCellNum;
                nIndex = nIndex % m_nCellNum;
                fRX0 = nIndex * m_fCellR;
            }
        }
        else
        {
            // 自動で止める処理
            float fDiff = (m_fRX - fRX0) / (m_fCellR * 0.5f);
            if (p_Control != null)
            {
                // m_nStopIndex holds the rounded index while p_Control runs. The value the control
                // passes back becomes the slip count, and the offset is cleared so no extra
                // advance follows.
                m_nStopIndex = nIndex;
                p_Control((int nSlipCount) => { nSlip = nSlipCount; });
                nIndex = nIndex % m_nCellNum;
                fRX0 = nIndex * m_fCellR;
                fDiff = 0;
            }
            if (fDiff >= 0.1f)
            {
                nIndex++;
                nIndex = nIndex % m_nCellNum;
                fRX0 = nIndex * m_fCellR;
            }
        }

        // 止め位置の情報を設定
        StopPosition_Set(fRX0, nIndex);
        bool bWait = true;

        // 手動だと　bWaitFlgはfalseになるので、スリップ２個目からの処理になる。
        if (nSlip > 0)
        {
            StartCoroutine(SlipSet(nSlip,() => { bWait = false; }));
            while (bWait)
            {
                yield return 0;
            }
        }
        else
        {
            while(isStopped != true)
            {
                yield return 0;
            }
        }

        // スリップしている場合の止めた位置情報を作る
        m_nStopIndex = nIndex + nSlip;
        m_nStopIndex %= m_nCellNum_All;

        yield return 0;

        // リールを止めた情報を投げかける（自動で設定した場合のみ）
        if (p_Callback != null && p_bManual == false)
        {
            //リール止めSE等の即時性が求められるものの呼出しがココに来る
            // m_nStopIndex はスリップ後の値のが望まれる為、yield return 0されている
            p_Callback(StopCell);
        }
    }

    //リールを止める位置を保存する
    public void StopPosition_Set(float p_fRX, int p_nStopIndex)
    {
        m_fStopRX = p_fRX;//m_fRX =リールの回転量（角度）（リールが止まる位置）

        // a % b  余算の計算In Cにて出力／小数第３位まで表示 リール角度は360f
        m_fStopRX = (int)(m_fStopRX * 1000) % (360 * 1000) / 1000f;
        m_nStopIndex = p_nStopIndex;

        // When the target is the last cell and the reel is already past it, the current angle is
        // set straight to the target.
        if(m_fStopRX < m_fRX && m_nStopIndex == m_nCellNum - 1)
        {
            m_fRX = m_fStopRX;
        }
    }

    // スリップ系演出の設定
    // 回転停止位置の設定
    public IEnumerator SlipSet(int p_nSlip, Action p_CallBack)
    {
        // Waits for the first stop, then goes back to Stopping with speed 0, sets a target the
        // slip count further on, pauses 0.1 s and rolls there at half speed.
        m_bSlipping = true;

        // 停止中まで待つ
        while (isStopped != true) { yield return 0; }

        // 停止状態にする
        StateSet(eState.Stopping, false);

        // 停止位置が決定した後に、スリップ演出を行う。
        float fRXVS_Buf = m_fRXVS;
        // Zero speed holds the reel at the first stop during the pause, even though the state is
        // Stopping.
        m_fRXVS = 0f;

        // スリップLevelが１は、２列目を見せる為に２列から　//スリップLevelが２以上は、セル予備増やして対応
        int nIndex = (m_nStopIndex + p_nSlip) % m_nCellNum_All;
        float fRX = nIndex * m_fCellR;
        StopPosition_Set(fRX, nIndex);

        // 少し待ってから、回転させる
        yield return new WaitForSeconds(0.1f);

        m_fRXVS = 360f * def.c_ReelRPS * 0.5f; // スリップだけ２回にする

        while (!isStopped)
        {
            yield return 0;
        }

        m_bSlipping = false;
        // The speed is restored only after the slip stop, and the callback lets Rotate_CalcStop
        // continue.
        m_fRXVS = fRXVS_Buf;

        p_CallBack();
    }

    #region EventSystem

    /// <summary>
    /// クリック(タッチ)
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerClick(PointerEventData eventData)
    {
    }

    /// <summary>
    /// ポインタが下がった
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerDown(PointerEventData eventData)
    {
        // A press starts a possible tap; starting a drag or leaving the reel cancels it.
        m_bPointerDown = true;
        m_bPointerMoved = false;
    }

    /// <summary>
    /// ポインタが上がった
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerUp(PointerEventData eventData)
    {
        // Fires onReelTouched only for a press released without a drag in between; this works even
        // when enableManual is off.
        if (m_bPointerDown && !m_bPointerMoved)
        {
            if (onReelTouched != null)
            {
                onReelTouched(m_nReelID);
            }
        }
        m_bPointerDown = false;
    }

    /// <summary>
    /// ドラック開始
    /// </summary>
    /// <param name="eventData"></param>
    public void OnBeginDrag(PointerEventData eventData)
    {
        // Without manual mode no drag is recorded, so OnDrag and OnEndDrag do nothing and the
        // release still counts as a tap.
        if (enableManual == false) { return; }
        m_bPointerMoved = true;
        m_bPointerDown = false;
        if (onReelDragStart != null)
        {
            onReelDragStart(m_nReelID);
        }
    }

    /// <summary>
    /// ドラック中
    /// </summary>
    public void OnDrag(Vector2 p_Sender) { }
    public void OnDrag(PointerEventData eventData)
    {
        if (m_bPointerMoved)
        {
            TADebug.Log(eTAG, "OnReelMove[" + m_nReelID + "] " + eventData.delta.ToString());
            // Vertical movement is scaled to a 640-wide reference, and a quarter of it is
            // subtracted from the angle. For example, 40 pixels on a 1280-wide screen is 20 units,
            // lowering the angle by 5 degrees.
            float pos = eventData.delta.y * 640f / Screen.width;
            m_fRX -= pos * 0.25f;
            Rotate_Apply();
        }
    }

    /// <summary>
    /// ドラック終了
    /// </summary>
    /// <param name="eventData"></param>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (m_bPointerMoved)
        {
            m_bPointerMoved = false;
            // Rotate_CalcStop stores the snap target before its first yield, so Rotate_ApplyStop
            // on the next line can glide to it.
            StartCoroutine(Rotate_CalcStop(true, null, null));
            Rotate_ApplyStop(true);
            if (onReelDragEnd != null)
            {
                onReelDragEnd(m_nReelID);
            }
            TADebug.Log(eTAG, "EndDrag:" + m_nStopIndex);
        }
    }

    /// <summary>
    /// ポインタが外に出た
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerExit(PointerEventData eventData)
    {
        // Leaving the reel cancels a pending tap and ends an active drag as if it were released.
        m_bPointerDown = false;
        if (m_bPointerMoved)
        {
            OnEndDrag(eventData);
        }
    }

    #endregion

    /// <summary>
    /// 暗転表示する / しないを切り替える
    /// </summary>
    /// <param name="p_bIsDarken"></param>
    public void Darken(bool p_bIsDarken)
    {
        // Only the darken sprite is toggled; input handling is unaffected.
        frameDarkenSprite.enabled = p_bIsDarken;
    }

    // リールの状態
    public class eState
    {
        public const int Stopped = 0;
        public const int Rolling = 1;
        public const int Stopping = 2;
    }
}
