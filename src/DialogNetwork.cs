/*
 * Shows a buttonless in-progress dialog with a progress bar and a count label; it is kept across
 * scene loads, and input is disabled once it starts.
 */
using UnityEngine;

public class DialogNetwork : Dialog
{
    private static string eTAG = "DialogNetwork";

    public delegate void onProgressUpdate(Dialog sender);

    public GameObject progressRoot;
    public UISprite progressSp;
    public UILabel progressLabel;

    private bool m_bProgress;
    private int m_nProgressWidth;
    public bool isDontCloseAtSceneChange = false;


    public static DialogNetwork Create(Transform parent, Dialog.onDialogButtonDidPush del)
    {
        DialogNetwork dialog = ResourceManager.PrefabLoadAndInstantiate<DialogNetwork>("Dialog/DialogNetwork");
        dialog.DontCloseOnLoad();
        dialog.AttachParent(parent);
        dialog.gameObject.SetActive(false);
        dialog.m_Del = del;
        dialog.Init();
        return dialog;
    }

    private void Init()
    {
        base.Init();

        string p_Title = null;
        string p_Message = "通信中";
        Init(p_Title, p_Message, Dialog.eType.NoButton, false, null);

        m_bProgress = false;
        // The sprite's width at init counts as full progress, and later widths are fractions of
        // it.
        m_nProgressWidth = progressSp.width;
        UpdateProgressCount(0, 0);
        UpdateProgress(0);
    }

    public void UpdateProgressCount(int p_nCount, int p_nTotalCount)
    {
        // A total of 0 hides the progress area and clears its label; otherwise the label shows,
        // for example, 3/10. Both paths reset the bar to empty.
        if(p_nTotalCount == 0)
        {
            progressSp.width = 0;
            progressLabel.text = string.Empty;
            progressRoot.SetActive(false);
        }
        else
        {
            if (!progressRoot.activeSelf) progressRoot.SetActive(true);
            string str = string.Format("{0}/{1}", p_nCount, p_nTotalCount);
            progressLabel.text = str;
        }

        UpdateProgress(0.0f);
    }

    public void UpdateProgress(float p_fProgress)
    {
        // Example: a full width of 400 with progress 0.25 gives 100; values above 1 are capped at
        // 400.
        int width = (int)(m_nProgressWidth * p_fProgress);
        if (p_fProgress > 0.0f && width < 1) width = 0;
        if (width > m_nProgressWidth) width = m_nProgressWidth;
        progressSp.width = width;
    }

    void Start()
    {
        TADebug.Log(eTAG, "Start()");

        m_bInputDisable = true;
    }

}
