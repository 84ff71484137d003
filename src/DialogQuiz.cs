/*
 * Shows the current gacha quiz question with its answers in random order and walks the player
 * through the day's questions. Init loads the quiz table and builds the first question, and each
 * answer button carries the index of its answer. onItemDidSelect treats index 0 as correct: it
 * advances GameInfo and rebuilds the dialog until GachaQuiz_Next reports the end. A wrong answer,
 * or the last right one, shows a message, and once that closes m_Del gets the correct count as its
 * string tag.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ガチャのクイズ（今日の問題を順に出す）
/// 終わったら正解数をタグで返す。閉じるボタンは close で、続きはまた遊べる。
/// </summary>
public class DialogQuiz : Dialog
{
	public static string eTAG = "DialogQuiz";

	public DialogQuizItem prefQuizItem;

	private QuizTable m_QuizTable;

	public static DialogQuiz Create(Transform parent, onDialogButtonDidPush del)
	{
		DialogQuiz newDialog = ResourceManager.PrefabLoadAndInstantiate<DialogQuiz>("Menu/DialogQuiz");
		newDialog.AttachParent(parent);
		newDialog.gameObject.SetActive(false);

		newDialog.Init(del);
		return newDialog;
	}

	public void Init(onDialogButtonDidPush p_Del)
	{
		Init();
		del = p_Del;
		m_QuizTable = QuizTable.Create();
		Quiz_Make();
	}

	// 今の問題を作る（解答群の 0 番が正解）
	void Quiz_Make()
	{
		// The question comes from GameInfo's quiz progress, so the dialog always shows whatever
		// question that progress points at.
		QuizTable.Data a_Data = m_QuizTable.tableList[GameInfo.instance.GachaQuiz_QNo()];
		List<int> a_List = new List<int>();
		// Answers are read from slot 0 up to the first empty one, at most six. For example, slots
		// 0-3 filled and slot 4 empty give [0,1,2,3]; the shuffle may turn that into [2,0,3,1],
		// which puts the correct answer on button Answer1.
		for (int i = 0; i < 6 && !string.IsNullOrEmpty(a_Data.AGet(i)); i++)
		{
			a_List.Add(i);
		}
		GameUtils.RandomSort(a_List);

		Container_Clear();
		for (int i = 0; i < a_List.Count; i++)
		{
			int a_nIndex = a_List[i];
			DialogQuizItem a_Item = GameObject.Instantiate<DialogQuizItem>(prefQuizItem);
			a_Item.name = "Answer" + i;
			a_Item.Init(def.Keyword_Conv(a_Data.AGet(a_nIndex)));
			a_Item.button.onClickEventSet(this, "onItemDidSelect", "A", a_nIndex);
			Container_Add(a_Item.gameObject);
		}
		Container_Reposition();
		messageLabel.text = def.Keyword_Conv(a_Data.Q);
	}

	void onItemDidSelect(UIButtonTween p_Sender)
	{
		TADebug.Log(eTAG, "onItemDidSelect " + p_Sender.intValue);
		if (m_bInputDisable)
		{
			return;
		}
		if (p_Sender.intValue == 0)
		{
			SoundHelper.instance.SePlay(SoundHelper.eNo.se_ui_ok);
			// 正解なら次の問題。全部終わったら結果
			if (!GameInfo.instance.GachaQuiz_Next())
			{
				Quiz_Make();
				return;
			}
		}
		else
		{
			SoundHelper.instance.SePlay(SoundHelper.eNo.se_ui_cancel);
		}

		InputDisable(true);
		// Reaching this line after a right answer means every question was answered, while a wrong
		// answer ends the quiz early with the failed message.
		string a_Msg = Localization.Get(p_Sender.intValue == 0 ? "dialog_quiz_complete" : "dialog_quiz_failed");
		DialogHelper.InstantMessage(a_Msg, (Dialog dialog, string btag) => {
			dialog.Close(true, (Dialog dialog_) => {
				m_Del(this, GameInfo.instance.GachaQuiz_CorrentNum().ToString());
			});
		});
	}
}
