/// <summary>
/// Serializable data holder for one event: its kind as the eType enum, title and condition text,
/// level cap, end time, help page details and reward fields; it has no behavior.
/// </summary>
[System.Serializable]
public class NEvent {

	public enum eType {
		Null,
		coin,
		soul,
		heal,
		lp_heal,
		ichi_naru,
		hell,
		raid,
		dogaga,
	}

	public int		event_no;		//イベント番号
	public eType	event_type;		//イベント種別
	public string	event_param;	//イベントパラメータ
	public string	title;			//タイトル
	public string	condition0;		//開催条件
	public int		cap_level;		//レベル上限
	public long		end_date;		//終了日時
	public string	help_url;		//ヘルプのURL
	public int		help_page_num;	//ヘルプのページ数
	public string	reward_item_name_0;	//報酬
	public int		reward_item_num_0;
	public int		reward_item_num_1;
	public int		reward_item_num_3;
}
