/*
 * Level selection dialog that numbers its level labels in steps of ten and exposes five difficulty
 * name constants as strings.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class DialogSoulDifficult : Dialog
{
    public UILabel[] LevelLabels;

    public static string eTAG = "DialogSoulDifficult";

    public static DialogSoulDifficult Create(
    Transform parent,
    onDialogButtonDidPush del)
    {
        DialogSoulDifficult newDialog = ResourceManager.PrefabLoadAndInstantiate<DialogSoulDifficult>("Menu/DialogSoulDifficult");
        newDialog.AttachParent(parent);
        newDialog.gameObject.SetActive(false);

        newDialog.Init(del);
        return newDialog;
    }

    public const string eVeryEasy = "veryeasy";
    public const string eEasy = "easy";
    public const string eNormal = "normal";
    public const string eHard = "hard";
    public const string eVeryHard = "veryhard";

    public void Init(onDialogButtonDidPush p_Del)
    {
        del = p_Del;

        if (LevelLabels != null && LevelLabels.Length > 0)
        {
            for (int i = 0; i < LevelLabels.Length; i++)
            {
                // Each label is numbered by its position times ten, so the first label shows 10
                // and the fifth shows 50.
                LevelLabels[i].text = string.Format(Localization.Get("event_soul_level"), (i + 1) * 10);
            }
        }
    }

    void OnDestroy()
    {
    }

    /// <summary>
    /// The Start coroutine only waits frame by frame until the base dialog reports it has opened,
    /// then ends.
    /// </summary>
    IEnumerator Start()
    {
        while (m_bOpened == false)
        {
            yield return null;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
