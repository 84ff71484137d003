/*
 * Loads one numbered gacha rate table from a JSON resource and draws rows from it by weight. Each
 * row has four rate columns, and the rate-up level picks which column is used. Lotto draws rows at
 * random. LottoDecided turns its last draws into fixed cats from a given ID list and draws the
 * others at random.
 */
using UnityEngine;
using System.Collections.Generic;
using obvitro.consts;

public class GachaRateTable : BasicTable
{
    static string eTAG = "GachaRateTable";

	public class Data: BasicTable{
		public Data(JSONObject p_JSON){
			data = p_JSON;	
		} 
		
		public int ID {get { return toInt(0); }}
		public def.ePresentType TYPE {get { return GameUtils.EnumGet<def.ePresentType>( toString(1) ); }}
		public int ITEM_ID {get { return toInt(2); }}
		public string ITEM_NAME {get { return toString(3); }}
		public string ITEM_DISP_NAME {get { return toString(4); }}
		public int ITEM_RANK {get { return toInt(5); }}
		public string ITEM_TYPE {get { return toString(6); }}
		public int ITEM_RAIR {get { return toInt(7); }}
		public int NUM {get { return toInt(8); }}
		float RATE0 {get { return toFloat(9); }}
		float RATE1 {get { return toFloat(10); }}
		float RATE2 {get { return toFloat(11); }}
		float RATE3 {get { return toFloat(12); }}
		
		/// <summary>
		/// p_nRateUp selects column 9+p_nRateUp, 0..3 mapping to RATE0..RATE3, and the stored
		/// fraction is scaled by 100; for example, 0.05 becomes 5.
		/// </summary>
		public float Rate(int p_nRateUp){
			float _Rate = toFloat(9 + p_nRateUp);
			_Rate *= 100;
			return _Rate;
		}
	}

	public List<Data> tableList;

    public static GachaRateTable Create(int p_nTableNo)
    {
        GachaRateTable t = new GachaRateTable();
        // The table number is padded to two digits; 3 gives "gacha_03_data".
        string file = string.Format("gacha_{0:D2}_data", p_nTableNo);
        t.Init(file);
        return t;
    }

    private void Init(string p_File)
    {
        tableList = new List<Data>();

        JSONObject _Data = ResourceManager.JSONLoad("gacha/" + p_File, def.c_EnableTextAssetFromAssetBundle );
        if (_Data != null) { 
			
	        for (int i = _Data.Count, cnt = 0; cnt < i; cnt++)
	        {
	            Data dat = new Data(_Data[cnt]);
                try
                {
		            tableList.Add(dat);
                }catch(System.Exception e)
                {
                    TADebug.Log(eTAG, e.ToString());
                }
				
	        }
		} else {
			TADebug.LogError( eTAG, "GachaRateTable Error " + p_File );
		}
    }

	public List<Data> Lotto(int p_nNum, int p_RateUp){
		List<Data> list = new List<Data>();
		List<float> rateList = new List<float>();
		float _AllRate = 0;

        // 抽選テーブルのレートをリストに登録する
		foreach( Data dat in tableList ){
			float _Rate = dat.Rate(p_RateUp);
			rateList.Add(_Rate);
			_AllRate += _Rate;
		}

        // リストの総数から乱数値を設定したテーブルのレート分のリストを作る
		
		for( int i = 0; i < p_nNum; i++ ){

			// Random.value is in 0..1, so the roll spans the summed rate. Running totals over
			// positive-rate rows pick the first row whose total reaches the roll, and each draw
			// adds at most one row.
			float _Lotto = UnityEngine.Random.value * _AllRate;
			float _RateCont = 0;
			for( int j = 0; j < rateList.Count; j++ ){
				// 独自テーブルは外す
				if( rateList[j] > 0 ){
                    _RateCont += rateList[j];      //  テーブルに設定のあるレート値をストックしていき
				    if( _Lotto <= _RateCont){      //  抽選した値以下になったらインデックスを保存する
					    list.Add( tableList[j] );
					    break;
				    }
				}
			}
		}
		return list;
	}

	// 宝箱からの決め打ち抽選のため
	public List<Data> LottoDecided(int p_nNum, int p_RateUp, List<int> p_CatIdList)
    {
		List<Data> list = new List<Data>();
		List<float> rateList = new List<float>();
		float _AllRate = 0;

        // 抽選テーブルのレートをリストに登録する
		foreach( Data dat in tableList ){
			float _Rate = dat.Rate(p_RateUp);
			rateList.Add(_Rate);
			_AllRate += _Rate;
		}

		
		// 決め打ちネコがある場合対象の抽選
		int catNum = 0;
		if(p_CatIdList != null){
			catNum = p_CatIdList.Count;
		}

		int catCont = 0;

		for( int i = 0; i < p_nNum; i++ ){


			// 数の少ないほうからターゲットのネコを排出・すでにいる場合他のものを排出
			if (i >= (p_nNum-catNum)){
				bool bFlg = false;
				for( int j = 0; j < rateList.Count; j++ ){
					if ( tableList[j].ITEM_ID == p_CatIdList[catCont]){
						list.Add(tableList[j]);
						catCont++;
						bFlg = true;
						break;
					}
				}
				// Stops once the list holds p_nNum rows.
				if (list.Count >= p_nNum){
					break;
				}

				// If the ID is not found, this draw falls through to a random pick and catCont
				// does not advance, so the next draw looks for the same ID again.
				if (bFlg){
					continue;
				}
			}

			float _Lotto = UnityEngine.Random.value * _AllRate;
			float _RateCont = 0;

			for( int j = 0; j < rateList.Count; j++ ){
				// 独自テーブルは外す
				if( rateList[j] > 0 ){
                    _RateCont += rateList[j];      //  テーブルに設定のあるレート値をストックしていき
				    if( _Lotto <= _RateCont){      //  抽選した値以下になったらインデックスを保存する
					    list.Add( tableList[j] );
					    break;
				    }
				}
			}
		}
		return list;
	}
}
