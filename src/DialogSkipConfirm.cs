/*
 * Shows a confirmation for skipping a scenario, with a check box whose state callers read through
 * skipAllChecked. Init fills the three messages and clears the box. Each check box press flips the
 * flag and shows or hides the box's check mark to match.
 */
using UnityEngine;

public class DialogSkipConfirm : Dialog
{
	public UILabel message0;
	public UILabel message1;
    public UILabel message2;
    public UIButtonTween checkBox;
    bool m_bChecked;

    public bool skipAllChecked
    {
        get
        {
            return m_bChecked;
        }
    }

    public static DialogSkipConfirm Create(string p_ScenarioTitle, Transform parent, onDialogButtonDidPush del)
    {
        DialogSkipConfirm newDialog = ResourceManager.PrefabLoadAndInstantiate<DialogSkipConfirm>("Menu/DialogSkipConfirm");
        newDialog.AttachParent(parent);
        newDialog.gameObject.SetActive(false);
        newDialog.Init(p_ScenarioTitle, del);
        return newDialog;
    }

    void Init(string p_ScenarioTitle, onDialogButtonDidPush p_Del)
    {
        m_Del = p_Del;

        string title = null;
        // A title is inserted into the dialog_skip_confirm0 format; a null title falls back to the
        // plain dialog_skip_confirm text.
        if (p_ScenarioTitle != null)
            title = string.Format(Localization.Get("dialog_skip_confirm0"), p_ScenarioTitle);
        else
            title = Localization.Get("dialog_skip_confirm");

        message0.text = title;
        message1.text = Localization.Get("dialog_skip_confirm1");
        message2.text = Localization.Get("dialog_skip_confirm2");

        m_bChecked = false;
        checkBox.buttonLabelSpColorSet(Color.black);
        SkipCheckBoxUpdate();
    }

    void SkipCheckBoxUpdate()
    {
        // The check mark is the child named "LabelSp". If the prefab has no such child, the flag
        // still toggles but nothing visible changes.
        UISprite check = GameUtils.FindComponentByObjectName<UISprite>(checkBox.gameObject, "LabelSp");
        if (check != null)
            check.gameObject.SetActive(m_bChecked);
    }

    public void onSkipButtonDidPush(UIButtonTween p_Sender)
    {
        m_bChecked = !m_bChecked;
        SkipCheckBoxUpdate();
    }
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
