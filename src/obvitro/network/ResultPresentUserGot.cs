/*
 * Reports which present entry was received, by uid, and when, as a long value.
 */
namespace obvitro.network
{
	/**
	 * ユーザーが制限時間アイテムを受け取った際のチェックで返却される結果
	 */
	public class ResultPresentUserGot : ResultBase
	{
		// プレゼントしている制限時間アイテム一覧のuid
		public long uid;
		// 受け取ったときの日付
		public long got_date;

		public ResultPresentUserGot(string p_Action) : base(p_Action)
		{

		}
	}
}
