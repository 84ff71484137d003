/*
 * Holds the payload and transaction ID returned when a book purchase completes.
 */
namespace obvitro.network
{
	/**
	 * 電子書籍購入完了で返却される結果
	 */
	public class ResultPurchaseEnd : ResultBase
	{
		//トランザクション整理用文字列
		public string payload;
		//トランザクションコード
		public string transaction_id;

		public ResultPurchaseEnd(string p_Action) : base(p_Action)
		{

		}
	}
}
