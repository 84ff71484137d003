using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 表示クラス
/// </summary>
public class TimeDraw : MonoBehaviour
{
	/// <summary>
	/// 表示フォーマットタイプ
	/// </summary>
	public enum	eFormat
	{
		mmss,		// [m]:[ss]
		HHmm,		// [HH]:[mm]
		HHmmss,		// [HH]:[mm]:[ss]
		YYYYMMdd,	// [YYYY]年[MM]月[dd]日
		YYYYMMdd_HHmm,	// [YYYY]年[MM]月[dd]日 [HH]:[mm]
		mm_ss,
		Scaled,		// スケール調整表示
	}
	
	// 表示タイプ
	public enum	eType
	{
		Static = 0,	// 静的
		Pasttime,	// 経過時間
		Cowndown,	// 減算(カウントダウン)
	}
	
	// タグの名前
	static private string	eTAG = "TimeDraw";

	public	UILabel	uiLabel;

	// フォント
	private	UIFont	m_uiFont;

	[SerializeField]
	private	eFormat	m_Format	= eFormat.HHmm;
	public	eFormat	format
	{
		get { return m_Format; }
		set { m_Format = value; }
	}
	[SerializeField]
	private	eType	m_Type		= eType.Pasttime;
	public	eType	type
	{
		get { return m_Type; }
		set { m_Type = value; }
	}

	// 設定
	private	System.DateTime	m_DateTime;
	private	double	m_RemainMilliTime;
	public	double	remainMilliTime
	{
		get { return m_RemainMilliTime; }
	}

	// ワンショット
	private	bool	m_bExpired;

	// 最後の文字列を覚えておいて、表示が変わらないなら上書きしない
	private	string	m_TimeStrLast;

	// 日時の補正
	private int	m_nIntervalOffset;

	// 満了処理
	private	System.Action	m_ExpireDelegate;
	public	System.Action	expireDelegate
	{
		get { return m_ExpireDelegate; }
		set { m_ExpireDelegate = value; }
	}

	// 初期化済
	private	bool	m_bInitialized;

	// 生成
	public	static TimeDraw	Create( Transform p_Parent, Vector3 p_Pos,
										UIFont p_uiFont,
										eFormat p_Format,  eType p_Type, System.DateTime p_InitDateTime,
										int p_nIntervalOffset = 0, NGUIText.Alignment p_Align = NGUIText.Alignment.Right )
	{
		TimeDraw	tInst = null;

		tInst = new GameObject( "TimeDraw" ){ transform = {parent = p_Parent, localPosition = p_Pos, localScale = Vector3.one}}.AddComponent<TimeDraw>();
		tInst.Init( p_uiFont, p_Format, p_Type, p_InitDateTime, p_nIntervalOffset, p_Align );

		return tInst;
	}

	void	Init( UIFont p_uiFont, eFormat p_Format, eType p_Type, System.DateTime p_InitDateTime, int p_nIntervalOffset, NGUIText.Alignment p_Align = NGUIText.Alignment.Right )
	{
		m_uiFont	= p_uiFont;

		m_Format			= p_Format;
		m_Type				= p_Type;
		m_nIntervalOffset	= p_nIntervalOffset;

		// 表示用ラベルを子オブジェクトとして表示し、フォント情報をセットします
		uiLabel				= NGUITools.AddWidget<UILabel>( gameObject, int.MaxValue );
		uiLabel.bitmapFont	= p_uiFont;
		uiLabel.alignment	= p_Align;
		
		Init( p_InitDateTime );
	}

	public	void	Init( System.DateTime p_InitDateTime )
	{
		m_TimeStrLast		= null;

		m_DateTime	= p_InitDateTime;
		TimeSet( m_DateTime );

		// The remaining time is computed once here; only Countdown refreshes it each frame in
		// Update.
		m_RemainMilliTime	= GameUtils.RemainTimeCalc( m_DateTime );

		m_bInitialized	= true;

		m_bExpired		= false;
	}

	// レイヤーセット
	public	void	LayerSet( string p_LayerName )
	{
		gameObject.layer	= LayerMask.NameToLayer( p_LayerName );
	}

	/// <summary>
	/// 日時のセット
	/// </summary>
	/// <param name="p_DateTime"></param>
	public	void	TimeSet( System.DateTime p_DateTime )
	{
		// Keeps m_DateTime in step when callers pass a new target directly.
		if( m_DateTime != p_DateTime )
		{
			m_DateTime		= p_DateTime;
		}

		// 文字列
		string	tTimeLabel = null;
		
		// 今を現在時刻として、復号化する
		System.DateTime	tTimeCur = System.DateTime.Now;
		
		System.TimeSpan	tTickDiff;
		long			tTickRest;
		if( m_Type == eType.Pasttime )
		{
			tTickDiff	= tTimeCur.Subtract( p_DateTime );
			tTickRest	= tTimeCur.Ticks - p_DateTime.Ticks;
		}
		else
		{
			tTickDiff	= p_DateTime.Subtract( tTimeCur );
			tTickRest	= p_DateTime.Ticks - tTimeCur.Ticks;
		}
		
		// 0秒以下か？
		bool	tUnderZero	= tTickRest <= 0 ? true : false;

		long	tRestSecs	= tTickRest/TimeSpan.TicksPerSecond;
		int		tRestMins	= (int)( tRestSecs/60 );
		int		tRestHour	= (int)( tRestSecs/60/60 );
		// Minutes and seconds wrap within their unit while hours are not wrapped; e.g. 3725
		// seconds gives 1 hour, 2 minutes, 5 seconds.
		int		tViewSecs	= (int)tRestSecs%60;
		int		tViewMins	= tRestMins%60;

		if( m_Type == eType.Cowndown )
		{
			// 0秒以下で項目を０に抑制
			if( tUnderZero )
			{
				tRestSecs	= 0;
				tRestMins	= 0;
				tRestHour	= 0;
				tViewSecs	= 0;
				tViewMins	= 0;
			}

			// 減算式は不満了
			if( !tUnderZero )	{m_bExpired	= false;}
		}

		switch( m_Format )
		{
		case eFormat.mmss:
			if( tRestSecs > 0 )
			{
				int	iTemp	= tRestMins;
				// Values are capped at 999 so long durations keep a bounded label width.
				if( iTemp > 999 )		{iTemp = 999;}
				tTimeLabel	= string.Format("{0}:{1:00}", iTemp, tViewSecs);
			}
			else
			{
				tTimeLabel	= "0:00";
			}
			break;
			
		case eFormat.HHmm:
			if( tRestSecs > 0 )//61秒などがあるため
			{
				int iTemp	= tRestHour;
				if( iTemp > 999 )			{iTemp = 999;}
				tTimeLabel	= string.Format("{0}:{1:00}", iTemp, tViewMins);
			}
			else
			{
				tTimeLabel	= "0:00";
			}
			break;
			
		case eFormat.HHmmss:
			if( tRestSecs > 0 )
			{
				int iTemp	= tRestHour;
				if( iTemp > 999 )			{iTemp = 999;}

				// The hour field is dropped under one hour, giving 5:07 instead of 0:05:07.
				if( iTemp > 0 )
					tTimeLabel	= string.Format("{0}:{1:00}:{2:00}", iTemp, tViewMins, tViewSecs);
				else
					tTimeLabel	= string.Format("{0}:{1:00}", tViewMins, tViewSecs);
			}
			else
			{
				tTimeLabel	= "0:00";
			}
			break;
			
		case eFormat.mm_ss:
			// Reuses the hour-minute localized pattern with minutes and seconds as its two
			// arguments.
			string	strMMSS	= Localization.Get( "timedraw_ato_hhmm" );
			tTimeLabel	= string.Format( strMMSS, tViewMins, tViewSecs );
			break;
			
		case eFormat.Scaled:
			if( !tUnderZero )
			{
				int	nMinsTemp	= tRestMins;
				// 86340 seconds is 23 hours 59 minutes; from there the day count is shown,
				// rounding minutes up, e.g. 86340 seconds is 1439 minutes, (1439+1)/1440 = 1 day.
				if( tRestSecs >= 86340 )
				{
					// 1〜99日後
					int	nDaysTemp	= ((nMinsTemp+1)/1440);
					if( nDaysTemp > 99 )		{nDaysTemp = 99;}

					string	strDays	= Localization.Get( "timedraw_ato_days" );
					tTimeLabel	= string.Format( strDays, nDaysTemp );
				}
				else if( tRestSecs >= 3600 )
				{
					// 1時間以上
					int	nHoursTemp	= tRestHour;
					// Minutes are rounded up by one so the label never shows less time than
					// actually remains, e.g. 1 hour 0 minutes 30 seconds shows 1 hour 1 minute.
					int	nMinsTemp2	= tViewMins+1;

					string	strHHMM	= Localization.Get( "timedraw_ato_hhmm" );
					tTimeLabel	= string.Format( strHHMM, nHoursTemp, nMinsTemp2 );
				}
				else if( tRestSecs >= 60 )
				{
					// 1分以上
					int	nMinsTemp2	= tViewMins+1;
					
					string	strMM	= Localization.Get( "timedraw_ato_mm" );
					tTimeLabel	= string.Format( strMM, nMinsTemp2 );
				}
				else
				{
					// 59秒〜1秒
					int	nSecsTemp	= tViewSecs+1;
					
					string	strSS	= Localization.Get( "timedraw_ato_ss" );
					tTimeLabel	= string.Format( strSS, nSecsTemp );
				}
			}
			else
			{
				// 0秒
				const int	nTempSecs	= 0;
				
				string	strSS	= Localization.Get( "timedraw_ato_ss" );
				tTimeLabel	= string.Format( strSS, nTempSecs );
			}
			
			break;
		}

		// 前回の文字列と等しいなら更新しない
		if( m_TimeStrLast != null && tTimeLabel.Equals( m_TimeStrLast ) )	{return;}

		// ラベルテキスト登録
		m_TimeStrLast		= tTimeLabel;
		uiLabel.text		= tTimeLabel;
	}
	
	/// <summary>
	/// 深度セット
	/// </summary>
	/// <param name="p_nDepth"></param>
	public	void	DepthSet( int p_nDepth )
	{
		uiLabel.depth		= p_nDepth;
	}

	/// <summary>
	/// 色セット
	/// </summary>
	/// <param name="p_Color"></param>
	public	void	ColorSet( Color p_Color )
	{
		uiLabel.color		= p_Color;
	}
	
	void Awake()
	{
		// 未初期化状態
		m_bInitialized	= false;
	}
	
	void Start()
	{
	}
	
	void Update()
	{
		// Instances added without Create or Init stay idle, since the label and target time are
		// not yet set.
		if( m_bInitialized == false )	{return;}
		
		if( m_Type == TimeDraw.eType.Static )
		{
			// 静的なら何もしない
			return;
		}
		
		if( m_bExpired == false )
		{
			if( m_Type == TimeDraw.eType.Cowndown )
			{
				// 減算
				m_RemainMilliTime = GameUtils.RemainTimeCalc( m_DateTime );
				if( m_RemainMilliTime < 0 )
				{
					m_RemainMilliTime	= 0;
					m_bExpired			= true;	// ワンショットデリゲート
					if( m_ExpireDelegate != null )	{m_ExpireDelegate();}
				}
			}

			TimeSet( m_DateTime );
		}
	}
}
namespace obvitro.consts {
	public class eAI {
		public const int ID = 0;	//番号	DB	IDX
		public const int LABEL = 1;	//ラベル	DB	LABEL
		public const int MEMO_A = 2;	//	DB	MEMO
		public const int AITYPE = 3;	//AIタイプ	プログラム	TAB
		public const int MEMO_B = 4;	//	DB	MEMO
		public const int DUMMY_0 = 5;	//	プログラム	
		public const int CAT_0 = 6;	//判定	プログラム	CAT
		public const int COND_0 = 7;	//条件0	プログラム	COND
		public const int VAL_0 = 8;	//引数0	プログラム	INT
		public const int CAT_1 = 9;	//	プログラム	CAT
		public const int COND_1 = 10;	//条件1	プログラム	COND
		public const int VAL_1 = 11;	//引数1	プログラム	INT
		public const int CAT_2 = 12;	//	プログラム	CAT
		public const int COND_2 = 13;	//条件2	プログラム	COND
		public const int VAL_2 = 14;	//引数2	プログラム	INT
		public const int DUMMY_1 = 15;	//	プログラム	
		public const int RATE = 16;	//率％	プログラム	INT
		public const int ACTION = 17;	//予定行動	program	ACT
		public const int APARAM = 18;	//行動パラメータ	プログラム	INT
		public const int TARGET = 19;	//対象	プログラム	TARGET
		public const int TFILTER = 20;	//対象フィルタ	プログラム	FILTER
		public const int DUMMY_2 = 21;	//	プログラム	
		public const int WC = 22;	//作業セット	プログラム	WORK
		public const int W0 = 23;	//作業０	プログラム	
		public const int W1 = 24;	//作業１	プログラム	
		public const int W2 = 25;	//作業２	プログラム	
		public const int W3 = 26;	//作業３	プログラム	
		public const int MAX = 27;
	}

	public class eAIType_table
	{
		public static List<string> table = new List<string>()
		{
"ソロ",  //0
"アタッカー",  //1
"ヒーラー",  //2
"サポーター",  //3
"ボス",  //4
"キャット",  //5
		};
	}

	public class eAICat_table
	{
		public static List<string> table = new List<string>()
		{
string.Empty,  //0
"自分",  //1
"全プレイヤー",  //2
"全モンスター",  //3
"アタッカー",  //4
"ヒーラー",  //5
"サポーター",  //6
"ボス",  //7
"キャット",  //8
		};
	}

	public class eAICond_table
	{
		public static List<string> table = new List<string>()
		{
"条件なし",  //0
"判定／ＨＰ割合(以下）",  //1
"判定／ＨＰ割合(以上）",  //2
"確認／ターンカウント以下",  //3
"確認／ターンカウント",  //4
"確認／ターンカウント以上",  //5
"確認／ワークフラグＡ",  //6
"確認／ワークフラグＢ",  //7
"確認／ワークフラグＣ",  //8
"確認／ワークフラグＤ",  //9
"確認／異常：毒",  //10
"確認／異常：眠り",  //11
"確認／異常：石化",  //12
"確認／異常：リール封印",  //13
"確認／異常：種類問わず",  //14
"確認／強化：攻撃アップ",  //15
"確認／強化：防御アップ",  //16
"確認／強化：回避アップ",  //17
"確認／強化：完全ガード",  //18
"確認／強化：挑発",  //19
"確認／強化：力溜め",  //20
"確認／強化：種類問わず",  //21
"判定／強化数合計(以上）",  //22
		};
	}

	public class eAIAct_table
	{
		public static List<string> table = new List<string>()
		{
"待機",  //0
"攻撃",  //1
"クリティカル",  //2
"防御",  //3
"スキル[P]",  //4
"逃亡",  //5
"完全防御",  //6
"メインスキル",  //7
"コイン[REEL]",  //8
"体力回復[REEL]",  //9
"攻撃補正[REEL]",  //10
"EXPUP[REEL]",  //11
"特殊[REEL]",  //12
"攻撃力ＵＰ",  //13
		};
	}

	public class eAIWork_table
	{
		public static List<string> table = new List<string>()
		{
string.Empty,  //0
"INIT",  //1
"ADD",  //2
"DEC",  //3
"ON",  //4
"OFF",  //5
"FLIP",  //6
		};
	}

	public class eAITARGET_table
	{
		public static List<string> table = new List<string>()
		{
string.Empty,  //0
"プレイヤー",  //1
"自分",  //2
"カテゴリ０[T]",  //3
"全プレイヤー",  //4
"全モンスター",  //5
		};
	}

	public class eAIFILTER_table
	{
		public static List<string> table = new List<string>()
		{
string.Empty,  //0
"最小ＨＰ",  //1
"最大ＨＰ",  //2
"ランダム",  //3
		};
	}

	public class ePOINTTYPE_table
	{
		public static List<string> table = new List<string>()
		{
"通常",  //0
"ボス",  //1
"キャット",  //2
		};
	}

	public class eCHECK_map_table
	{
		public static List<string> table = new List<string>()
		{
string.Empty,  //0
"●",  //1
		};
	}

	public class ePOINTICONTYPE_table
	{
		public static List<string> table = new List<string>()
		{
"ノーマル",  //0
"分岐",  //1
"コイン多め",  //2
"EXP多め",  //3
"強化素材多め",  //4
"通常ゴール",  //5
"キャットゴール",  //6
"ボスゴール",  //7
"脇道",  //8
"ソウル多め",  //9
"レアアイテム多め",  //10
"予備４ゴール",  //11
"予備５ゴール",  //12
"予備６ゴール",  //13
"予備７ゴール",  //14
		};
	}

	public class eBGTYPE_table
	{
		public static List<string> table = new List<string>()
		{
"草原",  //0
"砂漠",  //1
"森",  //2
"山",  //3
"雪山",  //4
"海",  //5
"異世界",  //6
"ダンジョン",  //7
"予備１",  //8
"予備２",  //9
		};
	}

}

namespace obvitro.consts {
	public class eDROP_TYPE_table
	{
		public static List<string> table = new List<string>()
		{
"通常",  //0
"通常・コインA",  //1
"通常・レアA",  //2
"脇道",  //3
"脇道・コインB",  //4
"脇道・ソウルA",  //5
"脇道・素材A",  //6
"脇道・高確率Ａ",  //7
"ボス",  //8
"ボス・コインC",  //9
"ボス・ソウルB",  //10
		};
	}

	public class eUSERANGE_table
	{
		public static List<string> table = new List<string>()
		{
"なし",  //0
"全員",  //1
"プレイヤー",  //2
"キャット",  //3
"モンスター",  //4
		};
	}

	public class eTARGET_table
	{
		public static List<string> table = new List<string>()
		{
"敵",  //0
"味方",  //1
		};
	}

	public class eRANGE_table
	{
		public static List<string> table = new List<string>()
		{
"全体",  //0
"個別",  //1
		};
	}

	public class eATTR_table
	{
		public static List<string> table = new List<string>()
		{
"なし",  //0
"セクシー",  //1
"ビューティー",  //2
"インテリ",  //3
"クール",  //4
"プリティー",  //5
"アニマル",  //6
"無",  //7
		};
	}

	public class eFILTER_table
	{
		public static List<string> table = new List<string>()
		{
"なし",  //0
"同一種族",  //1
"味方",  //2
"敵",  //3
"異常有り",  //4
"ＨＰ一番低い",  //5
"ＨＰ一番多い",  //6
"一番攻撃強い",  //7
"一番防御強い",  //8
"予備0",  //9
"予備1",  //10
"予備2",  //11
"予備3",  //12
		};
	}

	public class eEFFECT_table
	{
		public static List<string> table = new List<string>()
		{
"なし",  //0
"ＨＰ回復",  //1
"ＨＰ回復（毎ターン）",  //2
"異常回復",  //3
"毒回復",  //4
"睡眠回復",  //5
"石化回復",  //6
"攻撃",  //7
"クリティカル攻撃",  //8
"攻撃力ＵＰ",  //9
"防御力ＵＰ",  //10
"攻撃反射",  //11
"コインドロップ",  //12
"コインＵＰ",  //13
"ＥＸＰＵＰ",  //14
"毒",  //15
"眠り",  //16
"睡眠",  //17
"石化",  //18
"逃げる",  //19
"一撃死",  //20
"耐える",  //21
"ＨＰ吸収",  //22
"リール封印",  //23
"猛毒",  //24
"チカラ貯め",  //25
"毒耐性",  //26
"眠り耐性",  //27
"石化耐性",  //28
"即死回避",  //29
"攻撃力DOWN",  //30
"防御力DOWN",  //31
"回復無効",  //32
"バーサーク",  //33
"ドレイン攻撃",  //34
"種族特化攻撃",  //35
"全体攻撃",  //36
"直接攻撃",  //37
"SP回復",  //38
"SPMAX増加",  //39
"COST上限増加",  //40
"リール回転速度低下",  //41
"予備１",  //42
"予備２",  //43
"予備３",  //44
		};
	}

	public class eUNIT_table
	{
		public static List<string> table = new List<string>()
		{
string.Empty,  //0
"%",  //1
"予備0",  //2
"予備1",  //3
		};
	}

	public class eREELCMD_table
	{
		public static List<string> table = new List<string>()
		{
"ハズレ",  //0
"攻撃",  //1
"防御",  //2
"体力回復",  //3
"コイン",  //4
"攻撃補正",  //5
"EXP UP",  //6
"特殊",  //7
"クリティカル",  //8
"コインＢＯＸ",  //9
"ウルトラ防御",  //10
"敵スキル",  //11
"予備1",  //12
"予備2",  //13
"予備3",  //14
		};
	}

	public class eSPCREED_table
	{
		public static List<string> table = new List<string>()
		{
"なし",  //0
"リールスライド",  //1
"リールリアクティブ",  //2
"リールスローリー",  //3
"2640",  //4
"チェンジコインＨ",  //5
"ダブルアタック",  //6
"ランダムＤＥＴＨ",  //7
"チェンジマテリアル",  //8
"クリティカルアタック",  //9
"フリーズ",  //10
"予備0",  //11
"予備1",  //12
"予備2",  //13
"予備3",  //14
		};
	}

	public class eCHECK_table
	{
		public static List<string> table = new List<string>()
		{
string.Empty,  //0
"●",  //1
		};
	}

	public class eITEMTYPE_table
	{
		public static List<string> table = new List<string>()
		{
"指定無し",  //0
"消耗",  //1
"武具",  //2
"防具",  //3
"アクセサリ",  //4
"素材・強化",  //5
"素材・進化",  //6
"ダイヤ",  //7
"コイン",  //8
"マネキチケット",  //9
"マネキレアチケット",  //10
"マネキ劇レアチケット",  //11
"投票券",  //12
"ドッグアーガの鍵",  //13
"MENU消耗品",  //14
		};
	}

	public class eAREATYPE_table
	{
		public static List<string> table = new List<string>()
		{
"通常",  //0
"ボス",  //1
"キャット",  //2
		};
	}

	public class eGROWTYPE_table
	{
		public static List<string> table = new List<string>()
		{
"ノーマル",  //0
"早熟",  //1
"晩熟",  //2
		};
	}

	public class eFXRANGE_table
	{
		public static List<string> table = new List<string>()
		{
"敵全体",  //0
"敵単体　　全体時は各敵にかける",  //1
"キャット同伴全体",  //2
"キャット同伴人数に応じて",  //3
"画面全体",  //4
		};
	}

	public class eITEMSTTYPE_table
	{
		public static List<string> table = new List<string>()
		{
string.Empty,  //0
"効果値",  //1
"ターン",  //2
		};
	}

	public class eDIFFICALTY_table
	{
		public static List<string> table = new List<string>()
		{
"ノーマル",  //0
"難しい",  //1
"激難しい",  //2
"ノーマル（一般）",  //3
		};
	}

}

namespace obvitro.consts {
	public class eAI_DEBUG {
		public const int ID = 0;	//番号	DB	IDX
		public const int LABEL = 1;	//ラベル	DB	LABEL
		public const int MEMO_A = 2;	//	DB	MEMO
		public const int AITYPE = 3;	//AIタイプ	プログラム	TAB
		public const int MEMO_B = 4;	//	DB	MEMO
		public const int DUMMY_0 = 5;	//	プログラム	
		public const int CAT_0 = 6;	//判定	プログラム	CAT
		public const int COND_0 = 7;	//条件0	プログラム	COND
		public const int VAL_0 = 8;	//引数0	プログラム	INT
		public const int CAT_1 = 9;	//	プログラム	CAT
		public const int COND_1 = 10;	//条件1	プログラム	COND
		public const int VAL_1 = 11;	//引数1	プログラム	INT
		public const int CAT_2 = 12;	//	プログラム	CAT
		public const int COND_2 = 13;	//条件2	プログラム	COND
		public const int VAL_2 = 14;	//引数2	プログラム	INT
		public const int DUMMY_1 = 15;	//	プログラム	
		public const int RATE = 16;	//率％	プログラム	INT
		public const int ACTION = 17;	//予定行動	program	ACT
		public const int APARAM = 18;	//行動パラメータ	プログラム	INT
		public const int TARGET = 19;	//対象	プログラム	TARGET
		public const int TFILTER = 20;	//対象フィルタ	プログラム	FILTER
		public const int DUMMY_2 = 21;	//	プログラム	
		public const int WC = 22;	//作業セット	プログラム	WORK
		public const int W0 = 23;	//作業０	プログラム	
		public const int W1 = 24;	//作業１	プログラム	
		public const int W2 = 25;	//作業２	プログラム	
		public const int W3 = 26;	//作業３	プログラム	
		public const int MAX = 27;
	}

	public class eAREA {
		public const int ID = 0;	//ID	DB	IDX
		public const int LABEL = 1;	//LABEL	DB	LABEL
		public const int NAME = 2;	//表示名	DB	DISPNAME
		public const int DISPNAME = 3;	//地域名	DB	地域名
		public const int SENARIO = 4;	//シナリオ	DB	SENARIO
		public const int OPEN_ORDER = 5;	//ソート順	DB	INT
		public const int NO_REPEAT = 6;	//リピート　不可	DB	NOREPEAT
		public const int FEATURE = 7;	//地域特性	DB	FEATURE
		public const int BG = 8;	//BG	DB	BG
		public const int ETC = 9;	//予備	DB	INT
		public const int DUMMY_0 = 10;	//	プログラム	
		public const int BX = 11;	//ID	DB	INT
		public const int BY = 12;	//出現方向	DB	INT
		public const int DUMMY_1 = 13;	//	プログラム	
		public const int START = 14;	//開始位置	DB	START
		public const int DISABLED = 15;	//封鎖座標1	DB	XY
		public const int EVENT = 16;	//イベント	DB	EVENT
		public const int OPEN_PRICE = 17;	//解放	DB	COIN
		public const int OPEN_LEVEL = 18;	//	DB	LEVEL
		public const int OPEN_DEPEND0 = 19;	//	DB	ID
		public const int OPEN_DEPEND1 = 20;	//	DB	ID
		public const int OPEN_DEPEND2 = 21;	//	DB	ID
		public const int OPEN_DEPEND3 = 22;	//	DB	ID
		public const int DUMMY_2 = 23;	//	プログラム	
		public const int DUMMY_3 = 24;	//	プログラム	
		public const int MAX = 25;
	}

	public class eATTRMAT {
		public const int ID = 0;	//番号	DB	IDX
		public const int LABEL = 1;	//ラベル(使わない)	DB	LABEL
		public const int NULL = 2;	//NULL	プログラム	INT
		public const int SEXY = 3;	//SEXY	DB	INT
		public const int BEAUTY = 4;	//BEAUTY	DB	INT
		public const int INTELLI = 5;	//INTELLI	DB	INT
		public const int COOL = 6;	//COOL	DB	INT
		public const int PRETTY = 7;	//PRETTY	DB	INT
		public const int ANIMAL = 8;	//ANIMAL	DB	INT
		public const int NONE = 9;	//NONE	DB	INT
		public const int MAX = 10;
	}

	public class eBLAYOUT {
		public const int ID = 0;	//ID	DB	IDX
		public const int LABEL = 1;	//LABEL	DB	LABEL
		public const int AUTO = 2;	//スポーン余白	DB	
		public const int X0 = 3;	//座標X0	DB	INT
		public const int Y0 = 4;	//座標Y0	DB	INT
		public const int Z0 = 5;	//ｙ要素0	DB	INT
		public const int X1 = 6;	//座標X1	DB	INT
		public const int Y1 = 7;	//座標Y1	DB	INT
		public const int Z1 = 8;	//ｙ要素1	DB	INT
		public const int X2 = 9;	//座標X2	DB	INT
		public const int Y2 = 10;	//座標Y2	DB	INT
		public const int Z2 = 11;	//ｙ要素2	DB	INT
		public const int X3 = 12;	//座標X3	DB	INT
		public const int Y3 = 13;	//座標Y3	DB	INT
		public const int Z3 = 14;	//ｙ要素3	DB	INT
		public const int MAX = 15;
	}

	public class eBONUS {
		public const int ID = 0;	//番号	DB	IDX
		public const int TYPE = 1;	//種類	プログラム	TYPE
		public const int MESSAGE = 2;	//メッセージ	プログラム	STR
		public const int NAME = 3;	//名前	プログラム	STR
		public const int RANK = 4;	//ランク	プログラム	INT
		public const int KAKERA = 5;	//	プログラム	
		public const int NUM_LOW = 6;	//数量	プログラム	INT
		public const int NUM_HIGH = 7;	//	プログラム	INT
		public const int RATE = 8;	//確率	プログラム	INT
		public const int HDC = 9;	//ハズレ度	プログラム	INT
		public const int MULTIPLY = 10;	//倍率	プログラム	INT
		public const int MAX = 11;
	}

	public class eBSET {
		public const int ID = 0;	//番号	DB	IDX
		public const int LABEL = 1;	//ラベル	DB	LABEL
		public const int DUMMY_0 = 2;	//フィルタ	DB	FILTER
		public const int DUMMY_1 = 3;	//	プログラム	
		public const int DUMMY_2 = 4;	//テーブル	プログラム	TAB
		public const int NAME = 5;	//表示名称	DB	DISPNAME
		public const int DISPNAME = 6;	//レベル	DB	LEVEL
		public const int AREA = 7;
		public const int LAYOUT = 8;	//配置コード	DB	配置
		public const int BOSS = 9;	//ボス配置	DB	INT
		public const int MONSTER_LEVEL_0 = 10;	//	DB	INT
		public const int MONSTER_0 = 11;	//配置モンスター０	DB	MONSTER
		public const int MONSTER_AI_0 = 12;	//AI	DB	AI
		public const int MONSTER_LEVEL_1 = 13;	//	DB	INT
		public const int MONSTER_1 = 14;	//配置モンスター１	DB	MONSTER
		public const int MONSTER_AI_1 = 15;	//AI	DB	AI
		public const int MONSTER_LEVEL_2 = 16;	//	DB	INT
		public const int MONSTER_2 = 17;	//配置モンスター２	DB	MONSTER
		public const int MONSTER_AI_2 = 18;	//AI	DB	AI
		public const int MONSTER_3 = 19;	//配置モンスター３	DB	MONSTER
		public const int MONSTER_AI_3 = 20;	//AI	DB	AI
		public const int MONSTER_4 = 21;	//配置モンスター４	DB	MONSTER
		public const int MONSTER_AI_4 = 22;	//AI	DB	AI
		public const int MONSTER_5 = 23;	//配置モンスター５	DB	MONSTER
		public const int MONSTER_AI_5 = 24;	//AI	DB	AI
		public const int DUMMY_3 = 25;	//	プログラム	
		public const int ITEM_0 = 26;	//アイテム０	DB	LOOT
		public const int RATE_0 = 27;	//確率	DB	INT
		public const int ITEM_1 = 28;	//アイテム１	DB	LOOT
		public const int RATE_1 = 29;	//確率	DB	INT
		public const int ITEM_2 = 30;	//アイテム２	DB	LOOT
		public const int RATE_2 = 31;	//確率	DB	INT
		public const int ITEM_3 = 32;	//アイテム３	DB	LOOT
		public const int RATE_3 = 33;	//確率	DB	INT
		public const int MAX = 34;
	}

}
