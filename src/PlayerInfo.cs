using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using obvitro.network;

/// <summary>
/// プレイヤー情報のアクセスと、データの正規化　永続化を担うクラス
/// </summary>
[Serializable]
public class PlayerInfo
{

	/// <summary>
	/// バトル時の挙動チェンジに関するタイプ
	/// </summary>
	public enum eMessageSpeed
	{
		/// <summary>
		/// とても遅い
		/// </summary>
		VERYSLOW,
		
		/// <summary>
		/// 遅い
		/// </summary>
		SLOW,
		
		/// <summary>
		/// 普通
		/// </summary>
		NORMAL,
		/// <summary>
		/// 速い
		/// </summary>
		FAST,
		
		/// <summary>
		/// とても速い
		/// </summary>
		VERYFAST,
		
		/// <summary>
		/// 最大
		/// </summary>
		MAX
	};
	
	/// <summary>
	/// Each member's integer value is its slot in m_Pref, so new keys go just before Max;
	/// reordering or removing one shifts every saved value.
	/// </summary>
	public enum eKey
	{
		NickName,
		Registered,
		VersionAppli,
		Uuid,
		OS,
		Token,
		UserID,
		
		Config_Sound,
		Config_BgmMute,
		Config_SeMute,
		Config_BgmVolume,
		Config_SeVolume,
		Config_Push,
		Server,
		
		_Tutorial,	// 互換性のためとっとく
		
		// 支払関連
		Purchase_isPurchasing,				// 支払い中なら現在の支払いの trans_id
		Purchase_Payload,
		Purchase_ProductID,
		Purchase_TransactionID,
		RiyoukiyakuConfirmDate,
		
		RegistUnixTime,
		
		_TutorialStep,
		
		BattleMessageType,
		
		// Healthcheck用
		_ElectionResultCheckDate,
		_NewsLatestDate,
		
		_WelcomeBonus,
		_LastLoginDate,
		
		VersionData,
		
		PalaceSortIndex,
		SoulFilterIndex,
		CatListDrawSortIndex,	//!< キャットの一覧で使ってるソートインデックス
		ItemListDrawFilterIndex,
		BattleAutoType,		// オートバトルのタイプ

		Max
	}
	
	
	public enum eBattleAuto
	{
		MANUAL = 0,		// マニュアル・・・左右入れ替え不可
		FULL,			// フル・・・左右入れ替え可能
		SEMI01,			// セミオート１
		SEMI02,			// セミオート２
		
		MAX		
	}

	/// <summary>
	/// 保存された設定情報
	/// </summary>
	public string[] m_Pref;
	
	[NonSerialized]
	public Dictionary<eKey, string> m_AvailableVersion;
	
	[NonSerialized]
	public Dictionary<eKey, int> m_AvailableVersionSize;
	
	/// <summary>
	/// セーブ要求があったかどうかのフラグ
	/// </summary>
	[NonSerialized]
	private static bool s_bNeedSave;
	
	/// <summary>
	/// プレイヤー情報インスタンス
	/// </summary>
	[NonSerialized]
	private static PlayerInfo s_Instance;
	

	// 各データ位置
	private static string eTAG = "PlayerInfo";
		
	/// <summary>
	/// 永続化データへのキャッシュインスタンスのクリア
	/// </summary>
	public static void ColdInit()
	{
		s_bNeedSave = false;
		s_Instance = null;
	}
	
	/// <summary>
	/// プレイヤー情報インスタンスアクセスする
	/// </summary>
	/// <returns>
	/// プレイヤー情報インスタンス
	/// </returns>
	public static PlayerInfo instance
	{
		get {
			if (s_Instance == null) {
				Load();
			}
			return s_Instance;		
		}
	}
	
	/// <summary>
	/// 永続化データへのキャッシュインスタンスの生成
	/// </summary>
	/// <returns></returns>
	public static PlayerInfo Create()
	{
		if (s_Instance == null) {
			Load();
		}
		return s_Instance;		
	}
	
	/// <summary>
	/// キャッシュインスタンスの破棄
	/// </summary>
	public static void Destroy ()
	{
		if (s_Instance != null) {
			s_Instance = null;
		}
	}
	
	/// <summary>
	/// 指定したprefostionに保存されたfloatのデータの取得
	/// </summary>
	/// <param name="p_Key">prefostion</param>
	/// <returns>float</returns>
	public float getFloat(eKey p_Key)
	{
		// An empty or missing slot reads as 0; an unparsable string also yields 0 through
		// TryParse.
		if (string.IsNullOrEmpty(m_Pref[((int)p_Key)])) {
			return 0.0f;
		}
		
		float ret = 0.0f;
		float.TryParse(m_Pref[((int)p_Key)], out ret);
		return ret;
	}
	
	/// <summary>
	/// 指定したprefostionにfloatのデータを設定する
	/// </summary>
	/// <param name="p_Key">prefostion</param>
	/// <param name="p_Value">save data</param>
	public void setFloat(eKey p_Key, float p_Value)
	{
		m_Pref[((int)p_Key)] = p_Value.ToString();
	}
	
	/// <summary>
	/// 指定したprefostionに保存されたboolのデータを読み込む
	/// </summary>
	/// <param name="p_Key">prefostion</param>
	/// <returns>値</returns>
	public bool getBool(eKey p_Key)
	{
		int index = (int)p_Key;
		if (string.IsNullOrEmpty(m_Pref[index])) {
			return false;
		}
		
		bool ret = false;
		bool.TryParse(m_Pref[index], out ret);
		return ret;
	}
	
	/// <summary>
	/// 指定したprefostionにboolのデータを保存する
	/// </summary>
	/// <param name="p_Key">prefostion</param>
	/// <param name="p_Value">保存する値</param>
	public void setBool(eKey p_Key, bool p_Value)
	{
		m_Pref[((int)p_Key)] = p_Value.ToString();
	}
	
	/// <summary>
	/// 指定したprefostionに保存されたintのデータを読み込む
	/// </summary>
	/// <param name="p_Key">prefostion</param>
	/// <returns>読み込んだ値</returns>
	public int getInt(eKey p_Key)
	{
		if (string.IsNullOrEmpty(m_Pref[((int)p_Key)])) {
			return 0;
		}
		
		// Unlike getFloat and getBool, a non-numeric stored string throws here.
		return int.Parse(m_Pref[((int)p_Key)]);
	}
	
	/// <summary>
	/// 指定したprefostionにintのデータを保存する
	/// </summary>
	/// <param name="p_Key">prefostion</param>
	/// <param name="p_Value">保存する値</param>
	public void setInt(eKey p_Key, int p_Value)
	{
		m_Pref[((int)p_Key)] = p_Value.ToString();
	}
	
	/// <summary>
	/// 指定したprefostionに保存されたlongのデータを読み込む
	/// </summary>
	/// <param name="p_Key">prefostion</param>
	/// <returns>読み込んだ値</returns>
	public long getLong(eKey p_Key)
	{
		if (string.IsNullOrEmpty(m_Pref[((int)p_Key)])) {
			return 0;
		}
		
		// Like getInt, a non-numeric stored string throws here.
		return long.Parse(m_Pref[((int)p_Key)]);
	}
	
	/// <summary>
	/// 指定したprefostionにlongのデータを保存する
	/// </summary>
	/// <param name="p_Key">prefostion</param>
	/// <param name="p_Value">保存する値</param>
	public void setLong(eKey p_Key, long p_Value)
	{
		m_Pref[((int)p_Key)] = p_Value.ToString();
	}
	
	/// <summary>
	/// 指定したprefostionに保存されたstringのデータを読み込む
	/// </summary>
	/// <param name="p_Key">prefostion</param>
	/// <returns>読み込んだ値</returns>
	public string getStr(eKey p_Key)
	{
		return m_Pref[((int)p_Key)];
	}
	
	/// <summary>
	/// 指定したprefostionにstringのデータを保存する
	/// </summary>
	/// <param name="p_Key">prefostion</param>
	/// <param name="p_Value">保存する値</param>
	public void setStr(eKey p_Key, string p_Value)
	{
		m_Pref[((int)p_Key)] = p_Value;
	}
	
	/// <summary>
	/// Resets networking first, then writes fresh defaults to PlayerPrefs at once and reloads so
	/// the cache matches what was stored.
	/// </summary>
	public static void Clear()
	{
        TANetworkManager.Clear();
        TANetworkManager.Create();

		s_Instance = new PlayerInfo();
		s_Instance.DefaultSet();
		Save(true);
        Load();
	}
	
	public void ClearForDebug()
	{
		setBool (eKey.Purchase_isPurchasing, false);
		setStr (eKey.Purchase_Payload, string.Empty);
		setStr (eKey.Purchase_ProductID, string.Empty);
		setStr (eKey.Purchase_TransactionID, string.Empty);
	}
	
	/// <summary>
	/// Writes to PlayerPrefs only when a save was requested; Save(false) merely marks the data
	/// dirty.
	/// </summary>
	private static void SaveFlash()
	{ 
		if(s_Instance != null && s_bNeedSave) {
			string sSerialData = EasySerializer.SerializeObjectToString( s_Instance );
			
			PlayerPrefs.SetString("PlayerInfo", sSerialData );
			PlayerPrefs.Save();
			s_bNeedSave = false;
		}
	}

	/// <summary>
	/// 記録
	/// </summary>
	/// <param name="p_bFlush">永続化するか</param>
	public static void Save(bool p_bFlush = false)
	{
		s_bNeedSave = true;
		if (p_bFlush) {
			SaveFlash();
		}	
	}
	
	/// <summary>
	/// 読み込み
	/// </summary>
	public static void Load()
	{	
		string RawData = PlayerPrefs.GetString("PlayerInfo");
		// An empty string means nothing is saved yet; the else branch builds and flushes defaults.
		if( RawData != null && RawData.Length > 0 ) {
			s_Instance = (PlayerInfo)EasySerializer.DeserializeObjectFromString( RawData );

			// 足り無いやつがいたら補正
			string sVersionAppli = s_Instance.getStr(eKey.VersionAppli);
			
			// Data saved before newer keys existed has a shorter array; it is widened to eKey.Max
			// so later indexing stays in range, leaving new slots null.
			if(s_Instance.m_Pref.Length < (int)eKey.Max) {
				string[] preTmp = s_Instance.m_Pref;
				s_Instance.m_Pref = new string[(int)eKey.Max];

				for(int i = 0; i < preTmp.Length; i++) {
					s_Instance.m_Pref[i] = preTmp[i];
				}
			}
		}
		else {
			s_Instance = new PlayerInfo();
			s_Instance.DefaultSet();
			Save(true);
		}
		
        // The stored app version is always overwritten with the running build's version on every
        // load.
        s_Instance.setStr(eKey.VersionAppli, def.c_VersionAppli);

		// ここでバージョンチェック用の領域確保しとく
		s_Instance.m_AvailableVersion = new Dictionary<eKey, string>();
		s_Instance.m_AvailableVersionSize = new Dictionary<eKey, int>();
		
		// データバージョンで初期化する
		s_Instance.m_AvailableVersion[eKey.VersionAppli] = s_Instance.getStr(eKey.VersionAppli);
		
		TANetworkManager.Create();
	}
	
	/// <summary>
	/// 初期値の設定
	/// </summary>
	private void DefaultSet()
	{
		// Every slot starts as an empty string rather than null, so the getters return their zero
		// defaults.
		m_Pref = new string[(int)eKey.Max];
		for(int i = 0; i < (int)eKey.Max; i++) {
			m_Pref[i] = string.Empty;
		}

		setStr(eKey.VersionAppli, def.c_VersionAppli);

		setStr(eKey.VersionData, "0");
		
		setInt(eKey.Server, def.c_DefaultServer);

		// サウンドのデフォルトはON
		sound = true;
		
		BgmVolumeSet(1.0f);
		SeVolumeSet(1.0f);
		
		// バトルのメッセージスピードをデフォルトで設定しておく
		BattleMessageTypeSet(eMessageSpeed.SLOW);
		
		// バトルのデモデフォルト　マニュアル
		BattleAutoTypeSet(eBattleAuto.MANUAL);

		// 初期値を読み込む
		string sTextData = ResourceManager.TextLoad(def.c_PlayerInfoFile, false, false);
		JSONObject jsonRoot = new JSONObject(sTextData);
		for (int i = 0; i < jsonRoot.keys.Count; i++)
		{
			string key = jsonRoot.keys[i]; 
			// A key name that is not an eKey or a value that fails to parse only logs and skips
			// that entry; keys not listed in the switch are ignored.
			try {
				eKey enumKey = GameUtils.EnumGet<eKey>(key);
				string sValue = jsonRoot[key].str;
				switch(enumKey) {
				case eKey.Config_BgmMute: {
					// In the defaults file, mute and push flags are stored as 1 or 0, not as true
					// or false.
					bool bMute = (int.Parse(sValue) == 1);
					setBool(eKey.Config_BgmMute, bMute);
					break;
				}
				case eKey.Config_SeMute: {
					bool bMute = (int.Parse(sValue) == 1);
					setBool(eKey.Config_SeMute, bMute);
					break;
				}
				case eKey.Config_BgmVolume: {
					float fVolume = float.Parse(sValue);
					BgmVolumeSet(fVolume);
					break;
				}
				case eKey.Config_SeVolume: {
					float fVolume = float.Parse(sValue);
					SeVolumeSet(fVolume);
					break;
				}
				case eKey.Config_Push: {
					bool bEnable = (int.Parse(sValue) == 1);
					PushSet(bEnable);
					break;
				}
					
				case eKey.BattleMessageType: {
					int index = int.Parse(sValue);
					BattleMessageTypeSet((eMessageSpeed)index);
					break;
				}

				case eKey.BattleAutoType: {
					int index = int.Parse(sValue);
					BattleAutoTypeSet((eBattleAuto)index);
					break;
				}

				default:
					break;
				}
			}
			catch {
				TADebug.LogError(eTAG, "Default data Error " + key);
			}
		}
        // Set again after the file loop so the running build's version is the one kept.
        setStr(eKey.VersionAppli, def.c_VersionAppli);
	}
	
	////////////////////////////////////////////////////////////////////////////
	// 
	// ユーザー情報取得
	// 	データの取得
	//	how to set：setInt, setString, setBoolean, setFloat...

	/// <summary>
	/// ユーザのID
	/// </summary>
	/// <returns>ユーザのID</returns>
	public long userID	{
		get { return getLong (eKey.UserID); }
	}

	////////////////////////////////////////////////////////////////////////////
	// 設定

	/// <summary>
	/// プッシュ通知の送信許可
	/// </summary>
	/// <value>送信を許可するか</value>
	public bool push {
		get { return getBool(eKey.Config_Push); }
		set { setBool(eKey.Config_Push, value); }
	}
	
	/// <summary>
	/// サウンド設定
	/// </summary>
	/// <value>音を鳴らすか</value>
	public bool sound {
		get { return getBool(eKey.Config_Sound); }
		// Turning sound off mutes both BGM and SE; volumes are left unchanged.
		set{
			setBool(eKey.Config_Sound, value);
			setBool(eKey.Config_BgmMute, !value);
			setBool(eKey.Config_SeMute, !value);
		}
	}
	

	////////////////////////////////////////////////////////////////////////////
	// ユーザー登録

	/// <summary>
	/// 登録した時間を返す
	/// </summary>
	/// <value>
	/// 登録した時間
	/// </value>
	public long registUnixTime
	{
		get {
			long unixTime = getLong(eKey.RegistUnixTime);
			return unixTime;
		}
	}

	
	
	////////////////////////////////////////////////////////////////////////////
	// バージョンチェック

	/// <summary>
	/// アプリケーションのバージョンチェック
	/// </summary>
	/// <returns>最新を利用しているか</returns>
	/// <param name="a_JSON">GameApi response JSON</param>
	public bool VersionCheck(JSONObject a_JSON)
	{
		// The server's app version is held only in memory; the saved value is then reset to the
		// build's own version for comparison.
		if(a_JSON.HasField("version_appli")) {
			string sVersion = a_JSON["version_appli"].str;
			
			m_AvailableVersion[eKey.VersionAppli] = sVersion;
		}
		
        setStr(eKey.VersionAppli, def.c_VersionAppli);

		return hasNewVersion(eKey.VersionAppli);		
	}
	
	/// <summary>
	/// データバージョンチェック
	/// </summary>
	/// <returns>最新を利用しているか</returns>
	/// <param name="a_JSON">GameApi response JSON</param>
	public bool DataVersionCheck(JSONObject a_JSON)
	{
		if(a_JSON.HasField("version_data")) {
			string sVersion = a_JSON["version_data"].str;
			m_AvailableVersion[eKey.VersionData] = sVersion;
		}
		
		// This compares the app version key, not VersionData, so the result reflects only the app
		// version.
		return hasNewVersion(eKey.VersionAppli);		
	}
	
	/// <summary>
	/// 新しいバージョンがあるか判定
	/// </summary>
	/// <param name="p_VersionKey">バージョンキー</param>
	/// <returns><c>true</c> if has new version; otherwise, <c>false</c>.</returns>
	/// <param name="p_bEnableMinerVersion">プレイヤー情報が古くてもチェックありとみなすか</param>
	/// <param name="p_bEnableLocalVersion">ローカルが新しいのはチェック有りとみなすか</param>
	public bool hasNewVersion(eKey p_VersionKey, bool p_bEnableMinerVersion = false, bool p_bEnableLocalVersion = false)
	{
		// バージョンが入ってこないことへの対応
		try {
			if(!m_AvailableVersion.ContainsKey(p_VersionKey)){
				return false;
			}
			
			if(string.IsNullOrEmpty(m_AvailableVersion[p_VersionKey])) {
				return false;
			}
	
			string sCurrentVersion = m_AvailableVersion[p_VersionKey];
			string sSaveVersion = getStr(p_VersionKey);
			// With no saved version the server's is adopted and no update is reported.
			if(string.IsNullOrEmpty(sSaveVersion)) {
				// 今回利用しているプレイヤー情報にバージョン記録が無いなら、新版の判定は無しとしておく
				setStr(p_VersionKey, sCurrentVersion);
				Save (false);
				
				return false;
			}
			
			// 途中でインクリメントが変わると、比較が狂うので、サーバー側の情報の方が長い＝新しい とみなす
			if(sCurrentVersion.Length > sSaveVersion.Length) {
				return true;
			}
			
			bool ret = (sCurrentVersion.CompareTo(sSaveVersion) > 0);
			return ret;
		}catch (Exception) {
			// 例外起きたら念の為
			return true;
		}
		
	}
	
	/*----------------------------------------------------------------*/
	// Appli
	
	/// <summary>
	/// アプリケーションバージョンアップの反映
	/// </summary>
	/// <returns>The up.</returns>
	public IEnumerator VersionUp_Appli_Exec()
	{
		// 個別処理終了
		yield return 0;
	}
	
	
	
	/*----------------------------------------------------------------*/
	// Data

	/// <summary>
	/// データファイルのバージョンアップ処理
	/// </summary>
	public IEnumerator VersionUp_Data_Exec(eKey p_VersionKey)
	{
		// 個別処理終了
		yield return 0;
	}
	
	/// <summary>
	/// ユーザー情報が保存されているかどうか
	/// 通常はサーバー管理ページのユーザー検索で、登録されていないユーザー
	/// </summary>
	public bool isRegistered()
	{
		bool ret = getBool(eKey.Registered);
		return ret;
	}
	
	
	/// <summary>
	/// ユーザー情報登録
	/// </summary>
	/// <param name="p_NickName">ニックネーム</param>
	/// <param name="p_UserID">ユーザーID</param>
	/// <param name="p_UUID">UUID</param>
	/// <param name="p_Token">認証用トークン</param>
	/// <param name="p_RegistUnixTime">登録した時間</param>
	public void UserRegist(string p_NickName, long p_UserID, string p_UUID, string p_Token, long p_RegistUnixTime)
	{
		// 各情報をローカル保存
		setStr (eKey.NickName, p_NickName);
		setLong (eKey.UserID, p_UserID);
		setStr (eKey.Uuid, p_UUID);
		setStr (eKey.Token, p_Token);
		setLong (eKey.RegistUnixTime, p_RegistUnixTime);
	}
	
	
	/// <summary>
	/// 登録したユーザー情報を抹消する
	/// </summary>
	public void UserUnregist()
	{
        // Removes the saved blob so Load rebuilds defaults and flushes them.
        PlayerPrefs.SetString("PlayerInfo", null);
        PlayerPrefs.Save();
        Load();

        // Load's default branch leaves the dirty flag set through Save, so it is cleared here.
        s_bNeedSave = false; // Load内ではfalseにならない
	}
	
	/// <summary>
	/// ユーザー情報が保存されているかどうか
	/// 保存だけはできているが認証は取れていないときはfalseを使う
	/// </summary>
	/// <param name="p_bIsRegistered"></param>
	public void RegisteredSet(bool p_bIsRegistered)
	{
		setBool (eKey.Registered, p_bIsRegistered);
	}
	
	
	
	/// <summary>
	/// 利用規約に同意済みか判定
	/// </summary>
	/// <returns>同意済みなら<c>true</c>、それ以外なら<c>false</c></returns>
	public bool isRiyoukiyakuConfirmed()
	{
		long unixTime = getLong(eKey.RiyoukiyakuConfirmDate);
		// Confirmation is recorded as the unix time of agreement; 0 means not agreed.
		if (unixTime == 0)
			return false;
		return true;
	}

	/// <summary>
	/// 利用規約同意情報を消す
	/// </summary>
	public void RiyoukiyakuReset()
	{
		setLong(eKey.RiyoukiyakuConfirmDate, 0);
		Save(false);	
	}
	
	/// <summary>
	/// 利用規約同意を設定する
	/// </summary>
	public void RiyoukiyakuConfirmed()
	{
		DateTime dt = DateTime.Now;
		long unixTime = GameUtils.UnixTime(dt);
		setLong(eKey.RiyoukiyakuConfirmDate, unixTime);
		Save(false);
	}
	////////////////////////////////////////////////////////////////////////////
	// コンフィグ情報
	
	/// <summary>
	///　バトルメッセージのスピードを得る
	/// </summary>
	/// <returns></returns>
	public eMessageSpeed BattleMessageTypeGet()
	{
		eMessageSpeed ret = (eMessageSpeed)getInt(eKey.BattleMessageType);
		return ret;
	}
	
	/// <summary>
	/// バトルのメッセージスピードを設定する
	/// </summary>
	/// <param name="p_Type">設定値</param>
	public void BattleMessageTypeSet(eMessageSpeed p_Type)
	{
		setInt(eKey.BattleMessageType, (int)p_Type);
	}
	
	/// <summary>
	/// バトルメッセージスピードを設定するオプションが
	/// 指定の設定値と一致するか
	/// 
	/// eMesageSpeed.SLOW	OFF
	/// else				ON
	/// </summary>
	/// <param name="p_Type">eMessageSpeed</param>
	/// <returns>一致すればtrue それ以外false</returns>
	public bool BattleMessageTypeCheck(eMessageSpeed p_Type)
	{
		if (BattleMessageTypeGet() == p_Type)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// バトルメッセージの「見せる秒数」に乗算する倍率を返す
	/// </summary>
	/// <returns></returns>
	public float BattleMessageGet()
	{
		int index = (int)BattleMessageTypeGet();
		// The index is the stored enum value, so the table needs an entry for each eMessageSpeed
		// used; an out-of-range stored value throws.
		float ret = def.c_BattleMessageSpeed[index];
		return ret;
	}

	/// <summary>
	/// 現在の状態はスキップ有り
	/// </summary>
	/// <value><c>true</c> if messaeg; otherwise, <c>false</c>.</value>
	public bool IsMessage	{
		get {
			eMessageSpeed ms = BattleMessageTypeGet();
			if (ms == eMessageSpeed.VERYSLOW || ms == eMessageSpeed.SLOW)
				return true;
			return false;
		}
	}

	/// <summary>
	/// メッセージスピードオプションを反映した秒数を返す
	/// </summary>
	/// <returns>The wait seconds.</returns>
	/// <param name="p_fWait">Wait.</param>
	public float MessageWaitSeconds(float p_fWait)
	{
		float ret = BattleMessageGet();
		// The multiplier divides the wait; with a rate of 2.0 a 3 second wait becomes 1.5 seconds,
		// and a rate of 0 gives infinity.
		return p_fWait / ret;
	}
	
	
	/// <summary>
	/// BGMの音量を取得する
	/// </summary>
	/// <returns>float</returns>
	public float BgmVolumeGet()
	{
		float ret = getFloat(eKey.Config_BgmVolume);
		return ret;
	}
	
	/// <summary>
	/// BGMの音量を決定する
	/// </summary>
	/// <param name="volume"></param>
	public void BgmVolumeSet(float p_fVolume)
	{
		setFloat(eKey.Config_BgmVolume, p_fVolume);
	}
	
	/// <summary>
	/// BGMのミュート設定を取得する
	/// </summary>
	/// <returns>bool</returns>
	public bool BgmMuteGet()
	{
		bool ret = getBool(eKey.Config_BgmMute);
		return ret;
	}
	
	/// <summary>
	/// BGMのミュート設定をする
	/// </summary>
	/// <param name="volume"></param>
	public void BgmMuteSet(bool p_bMute)
	{
		setBool(eKey.Config_BgmMute, p_bMute);
		// Muting sets the volume to 0 and unmuting to 1, discarding any earlier volume.
		BgmVolumeSet((p_bMute) ? 0 : 1);
	}
	
	/// <summary>
	/// SEの音量を取得する
	/// </summary>
	/// <returns>float</returns>
	public float SeVolumeGet()
	{
		float ret = getFloat(eKey.Config_SeVolume);
		return ret;
	}
	
	/// <summary>
	/// SEの音量を決定する
	/// </summary>
	/// <param name="volume"></param>
	public void SeVolumeSet(float p_fVolume)
	{
		setFloat(eKey.Config_SeVolume, p_fVolume);
	}
	
	/// <summary>
	/// SEのミュート設定を取得する
	/// </summary>
	/// <returns>bool</returns>
	public bool SeMuteGet()
	{
		bool ret = getBool(eKey.Config_SeMute);
		return ret;
	}
	
	/// <summary>
	/// SEのミュート設定をする
	/// </summary>
	/// <param name="volume"></param>
	public void SeMuteSet(bool p_bMute)
	{
		setBool(eKey.Config_SeMute, p_bMute);
		SeVolumeSet((p_bMute) ? 0 : 1);
	}

	/// <summary>
	/// プッシュ通知の設定の取得
	/// </summary>
	/// <returns>
	/// bool
	/// </returns>
	public bool PushGet ()
	{
		bool ret = getBool(eKey.Config_Push);
		return ret;
	}

	/// <summary>
	/// プッシュ通知設定の保存
	/// </summary>
	/// <param name="p_bEnable">送るか</param>
	public void PushSet (bool p_bEnable)
	{
		setBool (eKey.Config_Push, p_bEnable);
	}
	
	// 支払い情報操作

	/// <summary>
	/// 支払い中かどうかの 設定
	/// </summary>
	/// <param name="p_bIsPurchasing">支払い中かどうか</param>
	public void isPurchasing_Set(bool p_bIsPurchasing)
	{
		setBool(eKey.Purchase_isPurchasing, p_bIsPurchasing);
	}
		
	/// <summary>
	/// 支払い中かどうかの 取得
	/// </summary>
	/// <returns>支払い中かどうか</returns>
	public bool isPurchasing_Get()
	{
		bool ret = getBool(eKey.Purchase_isPurchasing);
		return ret;
	}
	
	/// <summary>
	/// 課金時 復活の呪文の  設定
	/// </summary>
	/// <param name="p_Purchase_payload">Purchase_payload</param>
	public void PurchasePayload_Set(string p_Purchase_payload)
	{
		setStr(eKey.Purchase_Payload, p_Purchase_payload);
	}
	

	/// <summary>
	/// 課金時 復活の呪文の 取得
	/// </summary>
	/// <returns>Purchase_payload</returns>
	public string PurchasePayload_Get()
	{
		string ret = getStr(eKey.Purchase_Payload);
		return ret;

	}
	


	/// <summary>
	/// 課金時の商品ID（HashString付き）の  設定
	/// </summary>
	/// <param name="p_Platform_item_cd">androidと仕様を合わせるならPlatform_item_cd</param>
	public void PurchaseItemCode_Set(string p_Platform_item_cd)
	{
		setStr(eKey.Purchase_ProductID, p_Platform_item_cd);
	}
	
	/// <summary>
	/// 課金時の商品ID（Hash付き）の 取得
	/// </summary>
	/// <returns>Platform_item_cd</returns>
	public string PurchaseItemCode_Get()
	{
		string ret = getStr(eKey.Purchase_ProductID);
		return ret;
	}	
	
	/// <summary>
	///　課金時の 注文ID の 設定
	/// </summary>
	/// <param name="p_TransactionID">注文ID</param>
	public void PurchaseTransaction_Set(string p_TransactionID)
	{
		setStr(eKey.Purchase_TransactionID, p_TransactionID);
	}
	
	/// <summary>
	/// 課金時の 注文ID の 取得
	/// </summary>
	/// <returns>注文ID</returns>
	public string PurchaseTransaction_Get()
	{
		string ret = getStr(eKey.Purchase_TransactionID);
		return ret;
	}
	
	/// <summary>
	/// 課金ロック出来てる時とかに明けてやる為のオプション 
	/// </summary>
	public void Purchase_Clear()
	{
		setBool (eKey.Purchase_isPurchasing, false);
		// Cleared to null, not string.Empty as ClearForDebug does; getStr then returns null.
		setStr (eKey.Purchase_ProductID, null);
		setStr (eKey.Purchase_Payload, null);
		setStr (eKey.Purchase_TransactionID, null);
	}

	/// <summary>
	/// オートバトルの設定値を設定する
	/// </summary>
	/// <param name="p_Type"></param>
	public void BattleAutoTypeSet(eBattleAuto p_Type)
	{
		setInt(eKey.BattleAutoType, (int)p_Type);
	}

	/// <summary>
	/// オートバトルの現在設定値を取得する
	/// </summary>
	/// <returns></returns>
	public eBattleAuto BattleAutoTypeGet()
	{
		eBattleAuto ret = (eBattleAuto)getInt(eKey.BattleAutoType);
		return ret;
	}
}
