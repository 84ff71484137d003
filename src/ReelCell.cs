/*
 * Represents one picture on a reel strip. Create instantiates the cell prefab under the reel's
 * pivot on the parent's layer, offsets it vertically by its index, and attaches this component
 * holding the reel data and texture, which Start hands to the UITexture at a fixed size.
 */
using UnityEngine;

public class ReelCell : MonoBehaviour
{
    /// <summary>
    /// Vertical spacing between cells; Reel.Rotate_Apply uses it to turn angles into pivot offsets.
    /// </summary>
    public static int c_ReelCellHeight = 70;
    public static int c_ReelCellSizeW = 90;
    public static int c_ReelCellSizeH = 60;

    private int m_nIndex;
    private ReelTable.Data m_ReelData;
    private MeshRenderer m_Renderer;
    private Texture2D m_Texture;

    public ReelTable.Data reelData { get { return m_ReelData; } }

    static public ReelCell Create(int p_nIndex, int p_nTotalIndexNum,
        GameObject p_Prefab, ReelTable.Data p_ReelData, Texture2D p_Texture, Transform p_Parent)
    {
        GameObject gameObj = GameObject.Instantiate(p_Prefab);
		gameObj.layer = p_Parent.gameObject.layer;
        GameUtils.AttachChild(p_Parent.gameObject, gameObj, new Vector3(0, 0, 0));

        // Negative indices put the trailing copies below cell 0, e.g. index -2 at y = -140.
        float y = p_nIndex * c_ReelCellHeight;
        gameObj.transform.localPosition = new Vector3(0f, y, 0f);

        ReelCell reelCell = gameObj.AddComponent<ReelCell>();
        reelCell.Init(p_nIndex, p_ReelData, p_Texture);

        return reelCell;
    }

    private void Init(int p_nIndex, ReelTable.Data p_ReelData, Texture2D p_Texture)
    {
        m_nIndex = p_nIndex;
        m_ReelData = p_ReelData;
        m_Renderer = GetComponent<MeshRenderer>();
        m_Texture = p_Texture;
    }

    public void Set(ReelTable.Data p_ReelData, Texture2D p_Texture)
    {
        m_ReelData = p_ReelData;
        m_Renderer = GetComponent<MeshRenderer>();
        m_Texture = p_Texture;
        UITexture uiTexture = GetComponent<UITexture>();
        // Applies the texture at once, because Start has already run for an existing cell.
        uiTexture.mainTexture = m_Texture;
    }

    // Use this for initialization
    void Start()
    {
        UITexture uiTexture = GetComponent<UITexture>();
        uiTexture.mainTexture = m_Texture;
        uiTexture.width = c_ReelCellSizeW;
        uiTexture.height = c_ReelCellSizeH;
        uiTexture.Invalidate(false);
    }

    public bool ReelCmdCheck(obvitro.consts.eREELCMD p_Cmd)
    {
        if (reelData.Reel == p_Cmd)
        {
            return true;
        }
        return false;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
