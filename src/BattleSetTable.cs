/*
 * Loads battle-set rows from a JSON resource into a dictionary keyed by each row's Label, and
 * wraps each row in a BattleSet that reads its values by fixed column index. A BattleSet holds up
 * to three monster slots and four item drop slots, and runs drop lotteries. ItemCalc picks at most
 * one item, using the row's own rates or, where a rate is zero, rates looked up in the shared
 * EtcTable. KakeraCalc and KakeraCalcDecided pick a cat ID from the current map's CSV rate table.
 * The kakera lotteries read GameInfo.instance (event type, area, point, battle-set name), so that
 * state must be set before they are called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using obvitro.consts;

public class BattleSetTable : BasicTable
{
    static string eTAG = "BattleSetTable";
    
	/// <summary>
	/// Filled by Init and keyed by BattleSet.Label, so lookups need the row's label, not its ID or
	/// Name.
	/// </summary>
	public Dictionary<string, BattleSet> battleSetList;
	
	/// <summary>
	/// Wraps one JSON row array. Every property reads a fixed column through the BasicTable
	/// helpers, so these indices must match the data file's column layout.
	/// </summary>
	public class BattleSet : BasicTable
    {
		public BattleSet(JSONObject p_JSON){
			data = p_JSON;	
		} 

		public int ID	{get { return toInt(0); }}
		public string Label {get { return toString(1); }}

		public string Name {get { return toString(5); }}
		public string DispName {get { return toString(6); }}
		public string Area {get { return toString(7); }}
		public string Layout {get { return toString(8); }}
		public int BossIndex {get { return toInt(9); }}
				
		/// <summary>
		/// Monster slots take three consecutive columns each, starting at 10; MonsterGet computes
		/// the same indices arithmetically.
		/// </summary>
		string MonsterLevel0 {get { return toString(10); }}
		string Monster0 {get { return toString(11); }}
		string MonsterAI0 {get { return toString(12); }}

		string MonsterLevel1 {get { return toString(13); }}
		string Monster1 {get { return toString(14); }}
		string MonsterAI1 {get { return toString(15); }}

		string MonsterLevel2 {get { return toString(16); }}
		string Monster2 {get { return toString(17); }}
		string MonsterAI2 {get { return toString(18); }}

		string Dummy0 {get { return toString(2); }}

		/// <summary>
		/// Item slots take two columns each, name then rate, starting at 26; ItemCalc walks them by
		/// index rather than through these properties.
		/// </summary>
		string Item0 {get { return toString(26); }}
		int Rate0 {get { return toInt(27); }}
		string Item1 {get { return toString(28); }}
		int Rate1 {get { return toInt(29); }}
		string Item2 {get { return toString(30); }}
		int Rate2 {get { return toInt(31); }}
		string Item3 {get { return toString(32); }}
		int Rate3 {get { return toInt(33); }}
		
		public int dbgCanGetExp;
		
		/// <summary>
		/// Reads monster slot p_nIndex: level at 10+3n, name at 11+3n, AI at 12+3n. For example,
		/// index 2 reads columns 16, 17 and 18.
		/// </summary>
		public bool MonsterGet(int p_nIndex, out int p_MonsterLevel, out string p_Monster, out string p_MonsterAI){
			
			p_MonsterLevel = toInt(10 + p_nIndex * 3);
			p_Monster = toString(11 + p_nIndex * 3);
			p_MonsterAI = toString(12 + p_nIndex * 3);
			// All three outputs are filled even when the slot is empty; only the return value
			// tells the caller whether a monster is present.
			return !string.IsNullOrEmpty(p_Monster);
		}
		
		/// <summary>
		/// Returns the name of one dropped item, or null for no drop. Item slots are weighted by
		/// their rates, and the first empty slot adds a no-drop weight, so the roll can fall past
		/// every item.
		/// </summary>
		public string ItemCalc(int p_nRateUp, string p_nPointDropType, string p_PointDropTypeSub)
        {
            string retStr = null;
            float rate = 0;

            List<float> lotteryRate = new List<float>();

            // Divides the no-drop weight below; larger values shrink the chance of getting
            // nothing.
            var itemDropLevelRevice = GameInfo.instance.itemDropLevelRevice;

            string dropKey;

            // The key suffix is the drop type alone, or type and sub-type joined by an underscore;
            // for example, type "A" with sub-type "B" gives "A_B".
            if (!string.IsNullOrEmpty(p_PointDropTypeSub))
            {
                dropKey = string.Format("{0}_{1}", p_nPointDropType, p_PointDropTypeSub);
            }
            else
            {
                dropKey = string.Format("{0}", p_nPointDropType);
            }

            int lotteryCont = 0;

            bool bFlg = false;

            // Slots are read in order and the loop stops at the first empty slot, so lotteryRate
            // holds only the slots before that gap, in slot order.
            for ( int i = 0; i < 4; i++){
				

				// Slot i reads its rate from column 27+2i and its item name from column 26+2i;
				// slot 3 uses columns 33 and 32.
				float _dropRate = toFloat(27 + i * 2);
				string _dropID = toString(26 + i * 2);

                if (!string.IsNullOrEmpty(_dropID))
                { 
				    // 実装率が０の場合は設定からドロップ率を取得 ---------
				    if (_dropRate == 0.0f)
                    {
                        ItemTable.Data _dropItem = def.instance.itemTable.tableByName[_dropID];

                        string _key = null;
                        int _rareIndex = -1;

                        // A zero rate in the row means the rate comes from EtcTable row
                        // prefix+dropKey, at value column Rair-1. For example, a weapon with Rair
                        // 3 and dropKey "X" reads row "EQU_DROP_X", value index 2, which is data
                        // column 4.
                        switch (_dropItem.Type)
                        {
                            case eITEMTYPE.WEAPON:
                            case eITEMTYPE.ARMER:
                            case eITEMTYPE.ACCS:
                                _key = "EQU_DROP_" + dropKey;
                                _rareIndex = _dropItem.Rair - 1;
                                break;

                            case eITEMTYPE.ATOM_LV:
                            case eITEMTYPE.ATOM_EVO:
                                _key = "SOZAI_DROP_" + dropKey;
                                _rareIndex = _dropItem.Rair - 1;
                                break;

                            case eITEMTYPE.CONSUME:
                            case eITEMTYPE.MENU_CONSUME:
                                if (_dropItem.Effect_type == eEFFECT.COIN)
                                { // コイン
                                    _key = "BOX_DROP_" + dropKey;
                                    _rareIndex = _dropItem.Rair - 1;
                                }
                                else
                                {
                                    _key = "ITEM_DROP_" + dropKey;
                                    _rareIndex = _dropItem.Rair - 1;
                                }
                                break;

                            case eITEMTYPE.VOTE:
                                _key = "VOTE_DROP_" + dropKey;
                                _rareIndex = 0;
                                break;

                            default:
                                break;
                        }
                        // Item types with no case fall back to the ITEM_DROP_ row at value index
                        // 0, after logging.
                        if (_key == null)
                        {
                            TADebug.LogError(eTAG, "ItemCalc Error " + _dropID);
                            _key = "ITEM_DROP_" + dropKey;
                            _rareIndex = 0;
                        }
                        // A Rair below 1 would give a negative index, so it is logged and replaced
                        // by 0.
                        if (_rareIndex < 0)
                        {
                            TADebug.LogError(eTAG, "ItemCalc Rair Error " + _dropID);
                            _rareIndex = 0;
                        }

                        // ドロップレートテーブル呼び出し
                        _dropRate = def.instance.etcTable.table[_key].Float(_rareIndex);
                    }

                    // Counts the item entries; the draw below maps entry ii back to slot ii, which
                    // holds because no gap can come before a counted slot.
                    lotteryCont++;
					lotteryRate.Add(_dropRate);
					rate += _dropRate;
                }
                else
                {
                    // No-drop weight: what is left of 100 after the item rates, never negative,
                    // then reduced by the rate-up percentage and divided by 1+itemDropLevelRevice,
                    // truncated to an integer and clamped to 0..100.
                    _dropRate = 100 - rate;
                    if (_dropRate < 0)
                    {
                        _dropRate = 0;
                    }
                    // Worked example: items sum to 20, p_nRateUp 50 and revice 0 give 80*50/100 =
                    // 40, so total rate is 60. A roll below 20 picks an item and a roll above it
                    // gives null.
                    _dropRate = _dropRate * (100 - p_nRateUp) / 100;
                    _dropRate = (int)(_dropRate / (1 + itemDropLevelRevice));
                    if (_dropRate < 0)
                    {
                        _dropRate = 0;
                    }
                    if (_dropRate > 100)
                    {
                        _dropRate = 100;
                    }
                    bFlg = true;
                    rate += _dropRate;
                }

				// Only the no-drop branch sets the flag, so later slot columns are ignored once an
				// empty slot is found. With all four slots filled, no no-drop weight is added.
				if (bFlg) {
					break;
				}
			}


			// The roll covers item rates plus the no-drop weight. Rates are subtracted in slot
			// order until the roll reaches zero or below.
			float _LotteryIndex = UnityEngine.Random.Range(0, rate);
            for (int ii = 0; ii < lotteryCont; ii++) {
				float _rate = lotteryRate[ii];

				_LotteryIndex -= _rate;
				if (_LotteryIndex <= 0) {
					// Re-reads the item name from the slot column matching the winning entry.
					retStr = toString(26 + ii * 2);
					break;
				}
			}

			
            return retStr;
		}

        /// <summary>
        /// カケラドロップ抽選
        /// </summary>
        /// <param name="p_DropType"></param>
        /// <param name="p_DropTypeSub"></param>
        /// <param name="p_nCatID"></param>
        /// <param name="p_nKakeraRate"></param>
        /// <returns></returns>
        public bool KakeraCalc( string p_DropType, string p_DropTypeSub, out int p_nCatID, out int p_nKakeraRate )
        {
			// Outputs start at 0, so every false return leaves both at 0.
			p_nCatID = 0;
			p_nKakeraRate = 0;
            
            // An empty drop type skips both lotteries and returns false.
            if (!string.IsNullOrEmpty(p_DropType)) {

                // ドロップアイテム抽選レート調整
                var dropLevelRevice = GameInfo.instance.dropLevelRevice;

                string dropKey;

                if (!string.IsNullOrEmpty(p_DropTypeSub))
                {
                    // Selects the EtcTable rate row; for example, type "A" without a sub-type
                    // reads row "SOUL_DROP_A".
                    dropKey = string.Format("SOUL_DROP_{0}_{1}", p_DropType, p_DropTypeSub);
                }
                else
                {
                    dropKey = string.Format("SOUL_DROP_{0}", p_DropType);
                }

                // ドロップテーブル呼び出し
				EtcTable.Data _dropRateTable = def.instance.etcTable.table[dropKey];

                List<float> lotteryRate = new List<float>();

                float rate = 0;

				// Num counts the value columns, and the loop also stops at an empty SOUL_DROP
				// name.
				for (int i = 0, num = _dropRateTable.Num; i < num; i++) {

					// The SOUL_DROP row supplies names only to bound the loop; the rates come from
					// the selected row at the same index.
					string _dropValueKey = def.instance.etcTable.table["SOUL_DROP"].Str(i);

					if (string.IsNullOrEmpty(_dropValueKey)) {
						break;
					}

					float _rate = _dropRateTable.Float(i);

                    // Each rate is scaled by dropLevelRevice before it is added, and lotteryRate
                    // stores running totals, not single rates.
                    _rate *= dropLevelRevice;

					rate += _rate;

					lotteryRate.Add(rate);
				}

				// 抽選
				if (rate == 0) {
					// With no usable rates, the second lottery is never reached.
					return false;
				}

				// The roll is always in 0..100, not 0..total, so any cumulative shortfall below
				// 100 is a chance of no hit. For example, rates 10 and 20 with revice 1 give
				// totals 10 and 30: a roll of 25 hits index 1 and a roll of 50 returns false.
				float _LotteryIndex = UnityEngine.Random.Range(0.0f, 100.0f);
				int hitIndex = -1;
				for (int ii = 0; ii < lotteryRate.Count; ii++) {
					if (_LotteryIndex <= lotteryRate[ii]) {
						hitIndex = ii;
						break;
					}
				}

				if (hitIndex == -1) {
					return false;
				}

				// The integer at the winning index is returned through p_nKakeraRate if the cat
				// lottery also succeeds.
				int _oKakeraRate = def.instance.etcTable.table["SOUL_DROP_VALUE"].Int(hitIndex);

				// カケラドロップ抽選
				List<int> _oItemList = new List<int>() ;
				List<float> _oRateList = new List<float>();
                

                // 抽選テーブル
                CSVObject tmpdropRate = DropRateSet();

				// The area number picks the area whose Senario selects the rate column, which
				// EventSoulDrop may replace.
				int troopNo = GameInfo.instance.currentAreaNo;
                
				int lineCont = tmpdropRate.LineCountGet();

                float floatDropRate = 0.0f;

                int targetSoulScenario = GameInfo.instance.currentMapData.areaList[troopNo].Senario;

                // ここで固定にしているため魂のイベント時にガチャチケットドロップの設定は不可能　修正は魂イベントメインチャプターを予め固定で
                targetSoulScenario = EventSoulDrop(targetSoulScenario);


				// Each CSV line gives a cat name in column 0 and rates in later columns; this
				// scenario's rate is at column 1+scenario.
				for (int ii = 0; ii < lineCont; ii++) {
                    List<string> tmpItemName = tmpdropRate.LineDataGet(ii);

                    // 魂の欠片の場合レートテーブルが自由枠 設定を入力していればドロップとする
                    string tmpStr = tmpItemName[1 + targetSoulScenario];

                    float rateValue;
                    // Text that fails to parse leaves 0, so that line is skipped like an unset
                    // rate.
                    float.TryParse(tmpStr, out rateValue);

                    // Only positive rates take part; cat IDs and running totals are added in step,
                    // so index ii of both lists matches.
                    if (rateValue > 0.0f)
                    {

                        floatDropRate += rateValue;

                        int lineCatID = GameInfo.instance.myInfo.CatNameToID(tmpItemName[0]);

                        _oItemList.Add(lineCatID);

						_oRateList.Add(floatDropRate);
					}
				}

				// A fresh 0..100 roll, independent of the first; a roll above the final running
				// total returns false.
				_LotteryIndex = UnityEngine.Random.Range(0.0f, 100.0f);

                for (int ii = 0; ii < _oRateList.Count; ii++) {

					if (_LotteryIndex <= _oRateList[ii]) {
						p_nCatID = _oItemList[ii];
						p_nKakeraRate = _oKakeraRate;
						return true;
					}
				}
				return false;
			}
            return false;
		}

        /// <summary>
        /// 強制抽選
        /// </summary>
        /// <param name="p_nCatID"></param>
        /// <returns></returns>
        public bool KakeraCalcDecided(
            out int p_nCatID)
        {
            // Runs only the cat lottery of KakeraCalc, with no drop-type check or first lottery,
            // and gives no rate output.
            p_nCatID = 0;

            List<int> _oItemList = new List<int>();
            List<float> _oRateList = new List<float>();

            // Lines, columns and running totals are built exactly as in KakeraCalc, so the two
            // methods must keep the same CSV layout.
            CSVObject tmpdropRate = DropRateSet();

            int troopNo = GameInfo.instance.currentAreaNo;

            int lineCont = tmpdropRate.LineCountGet();

            float floatDropRate = 0.0f;

            int targetSoulScenario = GameInfo.instance.currentMapData.areaList[troopNo].Senario;

            // ここで固定にしているため魂のイベント時にガチャチケットドロップの設定は不可能　修正は魂イベントメインチャプターを予め固定で
            targetSoulScenario = EventSoulDrop(targetSoulScenario);


            for (int ii = 0; ii < lineCont; ii++)
            {
                List<string> tmpItemName = tmpdropRate.LineDataGet(ii);

                // 魂の欠片の場合レートテーブルが自由枠 設定を入力していればドロップとする
                string tmpStr = tmpItemName[1 + targetSoulScenario];

                float rateValue;
                float.TryParse(tmpStr, out rateValue);

                if (rateValue > 0.0f)
                {

                    floatDropRate += rateValue;

                    int lineCatID = GameInfo.instance.myInfo.CatNameToID(tmpItemName[0]);

                    _oItemList.Add(lineCatID);

                    _oRateList.Add(floatDropRate);
                }
            }

            // Failure is possible here too when the line rates sum to less than 100.
            float _LotteryIndex = UnityEngine.Random.Range(0.0f, 100.0f);

            for (int ii = 0; ii < _oRateList.Count; ii++)
            {

                if (_LotteryIndex <= _oRateList[ii])
                {
                    p_nCatID = _oItemList[ii];
                    return true;
                }
            }
            return false;

        }

        /// <summary>
        /// マップの欠片ドロップ設定を吸い出す。 マップ上にテーブルがない場合イベント欠片用のテーブルから。
        /// </summary>
        /// <returns></returns>
        CSVObject DropRateSet( )
        {
            // The soul and ichi_naru events read the map's event rate table; every other event
            // type reads the normal one.
            if(
                GameInfo.instance.currentEventType == NEvent.eType.soul
                || GameInfo.instance.currentEventType == NEvent.eType.ichi_naru
                )
            {
                return GameInfo.instance.currentMapData.EventkakeraDropRate;
            }

            return GameInfo.instance.currentMapData.kakeraDropRate;
        }

        /// <summary>
        /// Returns the scenario number used as a CSV column offset; for event types other than soul
        /// and ichi_naru, the input comes back unchanged.
        /// </summary>
        int EventSoulDrop( int p_nScenarioNo )
        {

            if ( GameInfo.instance.currentEventType == NEvent.eType.soul )
            {
                var dat = GameInfo.instance.EventInfoGet( GameInfo.instance.currentEventDataNo );

                // For the soul event, the scenario becomes the event's maximum arrival, whatever
                // the area's Senario was.
                p_nScenarioNo = dat.nEventMaxArrival;

                // ループイベント 到達シナリオ7範囲で次のバトルセットに何かしらの数字が割り振られていた場合
                if (dat.nEventNowArrival == 7)
                {
                    string nBattleSetNo = GameInfo.instance.currentBattleSetName;
                    // The suffix after the first underscore of the battle-set name is parsed as an
                    // integer; a name with no underscore keeps 0.
                    var work = nBattleSetNo.Split('_');
                    int nBattleSetNoNum = 0;
                    
                    if (work.Length > 1)
                    {
                        nBattleSetNoNum = int.Parse(work[1]);
                    }
                    if (nBattleSetNoNum > 0 && nBattleSetNoNum < 7)
                    {
                        // For a suffix 1..6: (suffix-1)*5+1+nLoopNum. For example, name "x_3" with
                        // nLoopNum 2 gives 2*5+1+2 = 13.
                        p_nScenarioNo = ((nBattleSetNoNum - 1) * 5) + 1 + dat.nLoopNum;
                    }
                }

            }
            else if(GameInfo.instance.currentEventType == NEvent.eType.ichi_naru)
            {
                // For ichi_naru, the scenario comes from the current point's EventItem(1), read as
                // an integer and defaulting to 0 when empty.
                var nowMapPoint = GameInfo.instance.currentMapData.areaList[GameInfo.instance.currentAreaNo].pointList[GameInfo.instance.currentPointNo];

                int eventNo = 0;

                if (!string.IsNullOrEmpty(nowMapPoint.EventItem(1)))
                {
                    eventNo = int.Parse(nowMapPoint.EventItem(1));
                }

                p_nScenarioNo = 36 + eventNo;
            }

            return p_nScenarioNo;
        }

	}
		
    /// <summary>
    /// Builds and loads a table in one call; a null or empty name falls back to the default
    /// resource.
    /// </summary>
    public static BattleSetTable Create(string p_FileName = null)
    {
        BattleSetTable table = new BattleSetTable();
        table.Init(p_FileName);
        return table;
    }

    private void Init( string p_FileName)
    {
        battleSetList = new Dictionary<string, BattleSet>();

        if( string.IsNullOrEmpty( p_FileName ) ){
            p_FileName = "texts/bset_data";
        }

        // Returns null when the resource cannot be loaded; that is logged below and leaves the
        // dictionary empty.
        JSONObject _Data = ResourceManager.JSONLoad(p_FileName, def.c_EnableTextAssetFromAssetBundle );

        if( _Data != null ){
	        for (int i = _Data.Count, cnt = 0; cnt < i; cnt++)
	        {
	            BattleSet dat = new BattleSet(_Data[cnt]);
	            // Dictionary.Add throws on a repeated Label, so a duplicate stops the load and
	            // leaves the rows after it unread.
	            battleSetList.Add(dat.Label, dat);
	        }
        } else {
		    TADebug.LogError( eTAG, "BattleSet Error");
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
