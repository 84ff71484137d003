/*
 * Holds the payload and product ID returned when a book purchase starts.
 */
namespace obvitro.network
{
	/**
	電子書籍購入開始で返却される結果
	*/
	public class ResultPurchaseStart : ResultBase
	{
		//トランザクション整理用文字列
		public string payload;
		//商品ID
		public string product_id;

		public ResultPurchaseStart(string p_Action) : base(p_Action)
		{

		}
	}
}
