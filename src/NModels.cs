/*
 * Serializable plain data holders for server data: news, presents, achievements with their
 * per-user progress, and the election feature with votes, per-cat results, each cat's supporter
 * ranking and a cat's past rankings. Classes deriving from NBase carry a server uid, while the
 * result and history records do not. Times are stored as long values and several yes/no values as
 * ints, so callers compare them with numbers rather than bools. Links between models, such as an
 * achievement's prerequisites or a vote's election, are stored as uid values rather than object
 * references.
 */
using System.Collections.Generic;

// お知らせ
[System.Serializable]
public class NNews : NBase {
	public string	title;
	public string	message;
	public long		start_date;
	public long		end_date;
	public long		modify_date;	//更新日時
	public int		is_direct;		//直接メッセージを表示する
}

// プレゼント
[System.Serializable]
public class NPresent : NBase {
	public string	title;
	public string	item_type;		//種類
	public string	item_name;		//名前
	public int		item_num;		//数
}

// 実績
[System.Serializable]
public class NAchievement : NBase {
	public string	title;
	public string	cond;			//達成条件
	public string	item_type;		//報酬の種類
	public string	item_name;		//報酬の名前
	public int		item_num;		//報酬の数
	public long		depend_uid0;	//前提となる実績
	public long		depend_uid1;
	public string	unlock_cmd;		//受け取り時のコマンド
}

// ユーザーの実績
[System.Serializable]
public class NAchievementUser : NBase {
	public long		achievement_uid;
	public long		clear_date;		//達成日時
	public long		got_date;		//受け取り日時
}

// 総選挙
[System.Serializable]
public class NElection : NBase {
	public string	title;
	public string	times;			//開催回
	public string	desc;
	public long		start_date;
	public long		end_date;
	public long		current_time;	//サーバー時刻
	public int		has_result;		//結果発表済み
	public int		vote_cat_num;	//投票できる猫の数
}

// 投票
[System.Serializable]
public class NElectionVote : NBase {
	public long		election_uid;
	public int		cat_id;
	public int		cat_rank;
	public long		cat_uid;
	public int		vote_num;
	public int		palace_index;
}

// 総選挙の結果
[System.Serializable]
public class NElectionResult {
	public string	title;
	public string	times;
	public List<NElectionResultCat>	cat_results;
}

[System.Serializable]
public class NElectionResultCat {
	public int		cat_id;
	public int		ranking;
	public int		vote_num;
	public List<NElectionResultOshimen>	oshimen;	//推しメン
}

[System.Serializable]
public class NElectionResultOshimen {
	public int		oshimen_ranking;
	public string	nickname;
	public int		vote_num;
}

// 猫の総選挙履歴
[System.Serializable]
public class NElectionCatHistory {
	public string	title;
	public int		ranking;
}
