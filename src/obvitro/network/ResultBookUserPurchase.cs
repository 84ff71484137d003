/*
 * Wraps one purchase record with the same six fields as ResultBookUserGet.Data, which copies from
 * it field by field.
 */
namespace obvitro.network
{
	/**
	 * ユーザーが持ってる購入した電子書籍情報で返却する結果
	 */
	public class ResultBookUserPurchase : ResultBase
	{
		// ユーザーが持ってる購入した電子書籍情報
		public Data purchase;
		// 購入した情報より
		public class Data
		{
			public long uid;
			public int user_uid;
			public int book_uid;
			public int purchase_type;
			public long purchase_date;
			public long expire_date;
		}

		public ResultBookUserPurchase (string p_Action) : base (p_Action)
		{

		}
	}
}
