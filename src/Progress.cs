/*
 * Shows progress as a count label, a percent label and a bar sprite whose width is scaled from the
 * width it had at Start; a count of zero hides the whole display instead.
 */
using UnityEngine;

public class Progress : MonoBehaviour
{
    public GameObject progressRoot;
    public UISprite bar;
    public UILabel numLabel;
    public UILabel progressLabel;

    private int m_nWidth;

    // Use this for initialization
    void Start()
    {
        // Stored once so every later update scales from the full width, not from a width already
        // shrunk by an earlier call.
        m_nWidth = bar.width;

        // 進捗状態を初期化
        UpdateProgress(0, 0, 0);

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void UpdateProgress(int p_nNum, int p_nTotalNum, float p_BarProgress)
    {
        if ( p_nNum == 0 ) {
            progressRoot.SetActive(false);
        } else {
            if (!progressRoot.activeSelf) {
                progressRoot.SetActive(true);
            }

            // 数値
            numLabel.text = string.Format("{0}/{1}", p_nNum, p_nTotalNum);

            // %
            progressLabel.text = string.Format("{0:0}%", p_BarProgress * 100.0f);

            // バー
            float nProgress = p_BarProgress;
            // With a stored width of 200, progress 0.25 gives 50; 0.001 truncates to 0 and is
            // raised to 1 below; 1.2 gives 240, which is capped to 200.
            int nBarProgressWidth = (int)(nProgress * m_nWidth);
            if (nProgress > 0 && nBarProgressWidth == 0) { // 極端に小さいとバーが0にされてしまうので１～に下げる。
                nBarProgressWidth = 1;
            }
            if (nBarProgressWidth > m_nWidth) {
                nBarProgressWidth = m_nWidth;
            }
            bar.width = nBarProgressWidth;
        }
    }
}
