/*
 * Registration dialog that reads a nickname and an invite code from two inputs. Its first button
 * is enabled only while the nickname length is within the allowed range. Start hooks this length
 * check to the nickname input's change event and hides the invite field.
 */
using UnityEngine;

public class DialogUserRegist : Dialog
{
    public GameObject nicknameRoot;
    public GameObject inviteRoot;
    public UIInput nicknameInput;
    public UIInput inviteInput;

    public string nickname
    {
        get { return nicknameInput.value; }
    }
    public string invitecode
    {
        get { return inviteInput.value; }
    }

    static string eTAG = "DialogUserRegist";

    //check
    void onNicknameChanged(UIInput p_Sender)
    {
        // Checks the length of the input's displayed label text, with both limits inclusive.
        string a_StrField = p_Sender.label.text;
        TADebug.Log(eTAG, "onNicknameChanged " + a_StrField+ ", " + a_StrField.Length);
        if ((a_StrField.Length >= def.c_UserNameLengthMin) && (a_StrField.Length <= def.c_UserNameLengthMax))
            buttons[0].forceEnable();
        else
            buttons[0].forceDisable();
    }

    public static DialogUserRegist Create(Transform parent, onDialogButtonDidPush del)
    {
        DialogUserRegist newDialog = ResourceManager.PrefabLoadAndInstantiate<DialogUserRegist>("Title/DialogUserRegist");
        newDialog.AttachParent(parent);
        newDialog.gameObject.SetActive(false);

        newDialog.Init(del);
        return newDialog;
    }

    public void Init(onDialogButtonDidPush p_Del)
    {
        m_Del = p_Del;
    }

    // Use this for initialization
    void Start()
    {
        // The handler is bound by method name, with its single parameter set to the nickname
        // input. It is then run once so the button starts in the right state before any typing.
        EventDelegate a_ED = new EventDelegate(this, "onNicknameChanged");
        EventDelegate.Parameter a_P = a_ED.parameters[0];
        a_P.obj = nicknameInput;
        nicknameInput.onChange.Add(a_ED);
        onNicknameChanged(nicknameInput);

        inviteRoot.SetActive(false);
        // With the invite row hidden, the nickname row is moved to a fixed position.
        nicknameRoot.transform.localPosition = new Vector3(0, -190, 0);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
