/*
 * Describes a book list result; each Book derives its charged price, page-file ID and unlimited
 * status from its raw server fields.
 */
using System.Collections.Generic;


namespace obvitro.network
{
	/**
	 * 電子書籍一覧情報で返却する結果
	 */
	public class ResultBookGet : ResultBase
		{

			// 電子書籍一覧
			public List<Book> books;


			/**
			 * 本情報
			 */
			public class Book
			{	
				public int uid;
				public int enabled;
				public string name;
				public string title;
				public int price;
				public int price_backnumber;
				public int price_1day;
				public string content_url;
				public string free_pages;
				public int page_num;
				public int start_page;
				public bool is_backnumber;


				public int PriceGet ()
				{
					// Back-number entries charge price_backnumber and all others charge price,
					// e.g. price 300, price_backnumber 100 and is_backnumber true give 100.
					return is_backnumber ? this.price_backnumber : this.price;
				}

				// ページファイル名の本ID（ヘルプは uid 0 で content_url だけが違う）
				public string bid {
					get { return this.content_url; }
				}

				public bool isUnlimited {
					// Any name starting with lowercase f counts; a null name throws.
					get { return this.name.StartsWith ("f"); }
				}
			}
			

			public ResultBookGet (string p_Action) : base (p_Action)
			{

			}
		}
}
