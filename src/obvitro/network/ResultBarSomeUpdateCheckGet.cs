/*
 * Holds three int flags, one each for presents, achievements and elections, returned by the
 * new-items check.
 */
namespace obvitro.network
{
	/**
	 * 下部ボタンの新着情報チェックで返却される結果
	 */
	public class ResultBarSomeUpdateCheckGet : ResultBase
	{
		// プレゼントの新着有無
		public int is_update_present;
		// 実績報酬の新着有無
		public int is_update_achievement;
		// 選挙の新着有無
		public int is_update_election;

		public ResultBarSomeUpdateCheckGet(string p_Action) : base(p_Action)
		{

		}
	}
}
