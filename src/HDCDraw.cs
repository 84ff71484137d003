/*
 * Shows a pay-rank icon and, when a name label is assigned, its localized name; Set picks the
 * sprite by rank index and the text key "HDC_" plus rank+1, so rank 0 reads "HDC_1".
 */
using UnityEngine;

#pragma warning disable 219

public class HDCDraw : MonoBehaviour
{
    public UISprite icon;
    public UILabel nameLabel;

    private static string eTAG = "HDCDraw";

    void Awake()
    {
        m_nLastHDCRank = -1;
    }

    public void Set(int p_nHDCRank)
    {
        icon.spriteName = def.c_PayRankSpName[p_nHDCRank];
        if (nameLabel != null)
        {
            nameLabel.text = Localization.Get("HDC_"+(p_nHDCRank+1));
        }
        m_nLastHDCRank = p_nHDCRank;
    }


    private int m_nLastHDCRank;

	void Start ()
    {
	}

	void Update ()
    {
	}
}
