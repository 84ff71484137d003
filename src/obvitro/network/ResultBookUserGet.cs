/*
 * Holds the owned-book records; Data.Create copies a single purchase result into the same shape so
 * it can join that list.
 */
using System.Collections.Generic;

namespace obvitro.network
{
	/**
	 * ユーザーが持ってる電子書籍一覧情報で返却する結果
	 */
	public class ResultBookUserGet : ResultBase
	{
		// ユーザーが持ってる電子書籍一覧
		public List<Data> purchases;

		/**
		 * ユーザーが持ってる電子書籍より
		 */
		public class Data
		{
			public long uid;
			public int user_uid;
			public int book_uid;
			public int purchase_type;
			public long purchase_date;
			public long expire_date;


			public static Data Create (ResultBookUserPurchase p_P)
			{
				// Copies all six fields from p_P.purchase; a null p_P or a null purchase throws
				// NullReferenceException.
				return new Data () {
					uid = p_P.purchase.uid,
					user_uid = p_P.purchase.user_uid,
					book_uid = p_P.purchase.book_uid,
					purchase_type = p_P.purchase.purchase_type,
					purchase_date = p_P.purchase.purchase_date,
					expire_date = p_P.purchase.expire_date,
				};
			}
		}

		public ResultBookUserGet (string p_Action) : base (p_Action)
		{

		}
	}
}
