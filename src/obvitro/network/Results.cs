/*
 * Holds the outcome of a network request: a status code, an error message and results keyed by
 * action name. Each Result class derives from ResultBase, which stores its action name, and
 * carries the fields of one kind of response. Callers pick a result by key with Get, or by exact
 * type with Get<T>. Several classes add lookups over their lists. ResultElectionResultGet decodes
 * its embedded JSON on a worker thread, and ResultShopGet merges store SKU prices into its shop
 * entries.
 */
using System.Collections.Generic;

namespace obvitro.network
{
	/// <summary>
	/// リクエストの結果
	/// </summary>
	public class Results
	{
		/// <summary>
		/// Filled by the error constructor; the parameterless constructor leaves it at 0.
		/// </summary>
		public int resCode;
		public string errorMessage;
		
		/// <summary>
		/// Keyed by action name, each value being the ResultBase subclass for that action.
		/// </summary>
		public Dictionary<string, ResultBase> results;

		/// <summary>
		/// エラーオブジェクトを生成
		/// </summary>
		public static Results ErrorObject (int p_nStatusCode, string p_ErrorMessage)
		{
			// Builds through the two-argument constructor, which sets only the code and the
			// message; results is created only by the parameterless constructor.
			Results results = new Results (p_nStatusCode, p_ErrorMessage);
			return results;
		}

		public Results (int p_nStatusCode, string p_ErrorMessage)
		{
			resCode = p_nStatusCode;
			errorMessage = p_ErrorMessage;
		}

		public Results(){
			results = new Dictionary<string, ResultBase>();
		}

		public ResultBase Get(string p_Action){
			// Dictionary indexing throws KeyNotFoundException when no result was stored under
			// p_Action.
			return results[p_Action];
		}

		/// <summary>
		/// Matches the exact runtime type, so a subclass of T does not match. It returns the first
		/// match in dictionary enumeration order, or null when none matches.
		/// </summary>
		public T Get<T>() where T: ResultBase
		{
			System.Type type = typeof(T);
			foreach(ResultBase res in results.Values){
				if(res.GetType() == type){
					return (T)res;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// @brief	プロパティ.
	/// </summary>
	public class ResultBase
	{
		/// <summary>
		/// Set by every subclass constructor through base(p_Action).
		/// </summary>
		public string	actionName	= string.Empty;

		public ResultBase(string p_ActionName){
			actionName = p_ActionName;
		}
	}
	
	/// <summary>
	/// 共通情報.
	/// </summary>
	public class ResultCommon : ResultBase
	{
		public string	version_appli;	///< アプリケーションのバージョン.
		public string	version_api;	///< ＡＰＩのバージョン.
		public int		version_data;	///< データのバージョン.
		public string	last_login_date;  ///< 最後にログインした時間

		public int		login_bonus;  ///< ログインボーナスで受け取れるダイヤの数

		public ResultCommon(string p_Action) : base(p_Action){}
	}

	/// <summary>
	/// @brief	プロパティ.
	/// </summary>
	public class ResultTime : ResultBase
	{
		public long		time;		///< サーバー時刻.
		public ResultTime(string p_Action) : base(p_Action){}
	}


	/// <summary>
	/// ユーザーログイン
	/// 前回ログイン日と現在の時間を返す
	/// </summary>
	public class ResultUserLogin : ResultBase
	{
		public string last_login_date;	//!< 最終ログインした日時
		public long		now;			//!< サーバーの時間
		public int		diff;			//!< 何日離れているか

		public ResultUserLogin(string p_Action) : base(p_Action){}
	}

	/// <summary>
	/// ログインボーナスの確認のための情報
	/// 前回ログイン日とボーナスを返す
	/// </summary>
	public class ResultLoginBonusCheck : ResultBase
	{
		public string last_login_date;	//!< 最終ログインした日時
		public int login_bonus;  ///< ログインボーナスで受け取れるダイヤの数
		
		public ResultLoginBonusCheck(string p_Action) : base(p_Action){}
	}
	

	/// <summary>
	/// ログインボーナスを受け取った後の情報
	/// </summary>
	public class ResultLoginBonusApply : ResultBase
	{
		public ResultLoginBonusApply(string p_Action) : base(p_Action){}
	}

	/// <summary>
	/// @brief	ユーザーが存在するかを調べる.
	/// </summary>
	public class ResultUserExist : ResultBase
	{
		public ResultUserExist(string p_Action) : base(p_Action){}
	}


	/// <summary>
	/// @brief	ユーザーを登録する.
	/// </summary>
	public class ResultUserRegist : ResultBase
	{
		public ResultUserRegist(string p_Action) : base(p_Action)
		{
			// Each registration result starts with a fresh NMyInfo from NMyInfo.Create.
			myInfo = NMyInfo.Create();
		}
		
		public long		user_id;
		public string	uuid;
		public string	token;
		public string	nickname;
		public long		regist_date;
		public NMyInfo	myInfo;		//!< 自分情報　せいぜい初期化情報のルックス情報しか入ってないので無視
	}


	/// <summary>
	/// @brief	引き継ぎのために必要な情報を受ける.
	/// </summary>
	public class ResultUserTransferIn : ResultBase
	{
		public ResultUserTransferIn(string p_Action) : base(p_Action){}
		
		public long		user_id;
		public string	uuid;
		public string	token;
		public string	nickname;
		public string	export_data;
		public long		regist_date;
	}
	
	/// <summary>
	/// @brief	引き継ぎ情報を出力する.
	/// </summary>
	public class ResultUserTransferOut : ResultBase
	{
		public ResultUserTransferOut(string p_Action) : base(p_Action){}

		public string	transfer_code;		//!< 転送コード
	}

	/// <summary>
	/// @brief	ユーザ情報を返す.
	/// </summary>
	public class ResultUserInfo : ResultBase
	{
		public ResultUserInfo(string p_Action) : base(p_Action){}
		
		public long	user_id;		//!< ユーザID.
		public string	nickname;	//!< ユーザ名.
		public int		level;	///< レベル.
		public int		exp;	///< 経験値.
		public int		icon_id;		//!< アイコンのID.
		public int		dia_pay;	///< ダイヤ有償.
		public int		dia_free;	///< ダイヤ無償.
		public int		coin_num;	///< コイン.
		public int		gacha_n_num;	///< N券.
		public int		gacha_r_num;	///< R券.
		public int		gacha_s_num;	///< S券.
		public int		vote_n_num;	///< お祭りの投票券.
		public int		dogaga_n_num;	///< お祭りの道楽回数上限.
		public int[]	testNum;	///< テスト用.
	}



	
	/// <summary>
	/// @brief	ユーザー情報を変更する.
	/// </summary>
	public class ResultUserModify : ResultBase
	{
		public ResultUserModify(string p_Action) : base(p_Action){}
		public string	nickname;
		public int		icon_id;
	}



	/// <summary>
	/// @brief	猫対戦相手取得するクライアント.
	/// </summary>
	public class ResultHelperGet : ResultBase
	{
		public ResultHelperGet(string p_Action) : base(p_Action){}
		public List<NCat> cats;
	}

	/// <summary>
	/// @brief	投票.
	/// </summary>
	public class ResultElectionGet : ResultBase
	{
		public ResultElectionGet(string p_Action) : base(p_Action){}
		public List<NElection> elections;

		/// <summary>
		/// Linear search returning the first election whose uid matches, or null when none does.
		/// </summary>
		public NElection ElectionGet(long p_ElectionUID){
			foreach( NElection election in elections ){
				if( election.uid == p_ElectionUID ){
					return election;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// @brief	投票結果のランキングクライアント.
	/// </summary>
	public class ResultElectionResultVoteGet : ResultBase
	{
		public ResultElectionResultVoteGet(string p_Action) : base(p_Action){}
		public List<NElectionVote> my_vote_ranking;		///< 投票後ランキング.
	}

	/// <summary>
	/// @brief	猫登場受諾が終了後が呼ばれるクライアント.
	/// </summary>
	public class ResultElectionResultVoteAccept : ResultBase
	{
		public ResultElectionResultVoteAccept(string p_Action) : base(p_Action){}
		public long		vote_uid;		///< 投票情報.
	}

	/// <summary>
	/// @brief	投票結果を取得するクライアント.
	/// </summary>
	public class ResultElectionResultGet : ResultBase
	{
		public ResultElectionResultGet(string p_Action) : base(p_Action){}
		public int		election_uid;		///< 投票ID.
		public string	result;				///< 結果のデータ.

		/// <summary>
		/// Stored so that DecodeThread, which takes no arguments, can reach the callback.
		/// </summary>
		System.Action<NElectionResult> m_Callback;

		/// <summary>
		/// Aysncで取得する
		/// </summary>
		/// <param name="p_Callback">パースを終えた後にコールするコールバック</param>
		public void electionResult_Async(System.Action<NElectionResult> p_Callback){
			// Each call starts a new thread; the callback then runs on that thread, not on the
			// caller's.
			m_Callback = p_Callback;

			System.Threading.Thread thread = new System.Threading.Thread (DecodeThread);
			thread.Start ();
		}

		void DecodeThread(){
			NElectionResult electionResult = new NElectionResult ();
			// Turns escaped quotes back into plain ones, so {\"a\":1} becomes {"a":1} before
			// parsing.
			string response = result.Replace ("\\\"", "\"");
			JSONObject jsonObj = JSONObject.Create (response, -2, false, false);

			// Fills electionResult's fields from the parsed JSON before it is passed to the
			// callback.
			TASerializer.Decode (electionResult, jsonObj);

			m_Callback (electionResult);
		}
	}

	/// <summary>
	/// @brief	投票一覧を取得するクライアント.
	/// </summary>
	public class ResultElectionVoteGet : ResultBase
	{
		public ResultElectionVoteGet(string p_Action) : base(p_Action){}
		public int						totalVoteNum;	///< 投票の総数.
		public List<NElectionVote>		votes;			///< 投票情報.
	}

	/// <summary>
	/// @brief	投票情報をセットするクライアント.
	/// </summary>
	public class ResultElectionVoteSet : ResultBase
	{
		public ResultElectionVoteSet(string p_Action) : base(p_Action){}
		public NElectionVote				vote;	///< 投票情報.
	}

	/// <summary>
	/// 猫の投票時の授受履歴
	/// </summary>
	public class ResultElectionCatHistoryGet : ResultBase
	{
		public ResultElectionCatHistoryGet(string p_Action) : base(p_Action){}
		public List<NElectionCatHistory> histories;
	}


	/// <summary>
	/// @brief	猫を追加をするクライアント.
	/// </summary>
	public class ResultMyCatAdd : ResultBase
	{
		public ResultMyCatAdd(string p_Action) : base(p_Action){}
		public long uid;
	}

	/// <summary>
	/// @brief	猫を売却したクライアント.
	/// </summary>
	public class ResultMyCatSell : ResultBase
	{
		public ResultMyCatSell(string p_Action) : base(p_Action){}
		public long uid;	///< 猫ID.
		public int coin_pay;		///< コイン 有償.
		public int coin_free;		///< コイン 無償.
	}

	/// <summary>
	/// @brief	アイテムを追加をするクライアント.
	/// </summary>
	public class ResultMyItemAdd : ResultBase
	{
		public ResultMyItemAdd(string p_Action) : base(p_Action){}
		public long		uid;
		public int		num;
	}

	/// <summary>
	/// @brief	アイテムを売却したクライアント.
	/// </summary>
	public class ResultMyItemSell : ResultBase
	{
		public ResultMyItemSell(string p_Action) : base(p_Action){}
		public long	uid;	///< アイテムID.
		public int	num;	///< 数量.
		public int	coin_pay;	///< コイン 有償.
		public int	coin_free;	///< コイン 無償.
	}
	

	
	/// <summary>
	/// @brief	ガシャ情報 カタログのクライアント.
	/// </summary>
	public class ResultGachaGet : ResultBase
	{
		public ResultGachaGet(string p_Action) : base(p_Action){}

		/// <summary>
		/// @brief	ガシャ.
		/// </summary>
		public class Gacha
		{
			public int			uid;		///< データのID
			public int			enabled;		///< 状態.
			public int			disp_order;		///< 表示順.
			public string		name;		///< 名前.
			public string		label;		///< キャプション
			public string		image;		///< 表示用の画像
			public int		image_num;		///< 猫の画像番号
			public string		effect;		///< エフェクト
			public string		caption;		///< 説明文
			public int		table;		///< テーブル
			public int		times;		///< 連コンボ
			public int		coin;		///< 価格(コイン)
			public int		dia;		///< 価格(ダイヤ)
			public string		ticket_type;		///< チケットの種類
			public int		ticket_num;		///< チケット使用数
			public int		bonus;		///< ボーナスフラグ
			public long		bonus_date_s;		///< ボーナス開始時刻
			public long		bonus_date_e;		///< ボーナス終了時刻
			public long		date_s;		///< 開始時刻
			public long		date_e;		///< 終了時刻
			
			public int		wd0;	///< 日の出現システム
			public int		wd1;	///< 日の出現システム
			public int		wd2;	///< 日の出現システム
			public int		wd3;	///< 日の出現システム
			public int		wd4;	///< 日の出現システム
			public int		wd5;	///< 日の出現システム
			public int		wd6;	///< 日の出現システム
		};

		public List<Gacha> gachas;
	}
	
	/// <summary>
	/// @brief	ショップ情報 カタログのクライアント.
	/// </summary>
	public class ResultShopGet : ResultBase
	{
		public ResultShopGet(string p_Action) : base(p_Action){}

		/// <summary>
		/// @brief	ショップ.
		/// </summary>
		public class Shop
		{
			public int			uid;		///< ショップのID.
			public int			enabled;		///< 状態.
			public string		name;		///< 名前.
			public string		product_name;		///< 名前.
			public string		product_sub_name;		///< 名前.
			public int		num;		///< ダイヤの数.
			public string		price_label;		///< 価格のラベル.
			public string		product_id;		///< プロダクトID.
			public int		need_dia;		///< 価格.

			// 拡張分.
			public int		sale;		///< 割引額
			public string		sale_message;		///< 割引のメッセージ.

			/// <summary>
			/// リソースデータ.
			/// </summary>
			public float price;		///< 価格.
			public string currency;		///< 通貨.
		};
		
		public List<Shop>	shops;

		/// <summary>
		/// ショップの情報リストをアイテムIDのリストに変換して返す
		/// </summary>
		/// <returns>アイテムIDの配列</returns>
		public string[] productIdList_Get(){
			// Keeps the order of shops and skips entries whose enabled is 0; any nonzero value
			// counts as enabled.
			List<string>	productIdList = new List<string> ();
			foreach (ResultShopGet.Shop shop in this.shops) {
				if (shop.enabled != 0) {
					productIdList.Add (shop.product_id);
				}
			}

			return productIdList.ToArray ();
		}

		/// <summary>
		/// ストア情報と同じアイテムIDをもつショップ情報を更新する
		/// </summary>
		/// <param name="p_StoreInfo">ストア情報のリスト</param>
		public void UpdateByStoreInfo(List<Prime31.GoogleSkuInfo> p_StoreInfo){
			// A null list is logged and leaves every shop unchanged.
			if (p_StoreInfo == null) {
				TADebug.LogError ("ResultShopGet", "StoreInfo is null");
				return;
			}

			// For each store SKU, only the first shop with the same product_id is updated; shops
			// absent from the store list keep their server values.
			foreach (Prime31.GoogleSkuInfo googleSkuInfo in p_StoreInfo) {
				foreach (ResultShopGet.Shop shop in shops) {
					if (shop.product_id == googleSkuInfo.productId) {
						shop.price_label = googleSkuInfo.price;
						// Store prices come in micro-units: 1200000000 becomes 1200.
						shop.price = googleSkuInfo.priceAmountMicros / 1000000f;
						shop.currency = googleSkuInfo.priceCurrencyCode;
						break;
					}
				}
			}



		}

	}

	/// <summary>
	/// 全実績情報
	/// </summary>
	public class ResultAchievementGet : ResultBase
	{
		public ResultAchievementGet(string p_Action) : base(p_Action){}
		
		public List<NAchievement> achievements;		///< 実績情報.

		/// <summary>
		/// Linear search returning the first achievement with a matching uid, or null.
		/// </summary>
		public NAchievement AchievementGet(long p_AchievementUID){
			foreach( NAchievement achievement in achievements ){
				if( achievement.uid == p_AchievementUID ){
					return achievement;
				}
			}
			return null;
		}
	}
	

	/// <summary>
	/// ユーザの実績達成情報
	/// </summary>
	public class ResultAchievementUserGet : ResultBase
	{
		public ResultAchievementUserGet(string p_Action) : base(p_Action){}

		public List<NAchievementUser> user_achievements;		///< ユーザの実績情報.
		
		/// <summary>
		/// Matches on achievement_uid, not on the record's own fields, and returns null when
		/// nothing matches.
		/// </summary>
		public NAchievementUser AchievementUserGet(long p_AchievementUID){
			foreach(NAchievementUser achievementUser in user_achievements){
				if( achievementUser.achievement_uid == p_AchievementUID ){
					return achievementUser;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns true only when a record for the achievement exists and its clear_date is
		/// nonzero; a missing record gives false.
		/// </summary>
		public bool DependCheck(long p_AchievementUID){
			foreach(NAchievementUser achievementUser in user_achievements){
				if( achievementUser.achievement_uid == p_AchievementUID ){
					return (achievementUser.clear_date == 0)? false:true;
				}
			}
			return false;
		}
	}


	/// <summary>
	/// 実績を達成したことを報告
	/// </summary>
	public class ResultAchievementUserCleared : ResultBase
	{
		public ResultAchievementUserCleared(string p_Action) : base(p_Action){}

		public long uid;
		public int achievement_uid;	///< 実績ＩＤ.
		public long clear_date;	///< 達成日.
		public string title;	///< 実績タイトル.
	}

	/// <summary>
	/// クリアした実績の報酬を受け取る
	/// </summary>
	public class ResultAchievementUserGot : ResultBase
	{
		public ResultAchievementUserGot(string p_Action) : base(p_Action){}

		public long uid;
		public long got_date;	///< 報酬受取日.
	}
	
	/// <summary>
	/// ニュース取得後の情報
	/// </summary>
	public class ResultNewsGet : ResultBase
	{
		public ResultNewsGet(string p_Action) : base(p_Action){}

		public List<NNews> news;
		
		/// <summary>
		/// ニュース情報のリストから最大の更新時間を返す
		/// </summary>
		public long LastModifyDate(){
			// Starts from 0, so an empty list, or one with no positive dates, returns 0.
			long lastModifyDate = 0;
			foreach(NNews newsItem in news){
				if(newsItem.modify_date > lastModifyDate){
					lastModifyDate = newsItem.modify_date;
				}
			}
			return lastModifyDate;
		}
	}
	
	/// <summary>
	/// @brief	プロパティ.
	/// </summary>
	public class ResultNewsUserRead : ResultBase
	{
		public ResultNewsUserRead(string p_Action) : base(p_Action){}
		public long uid;
	}
}
