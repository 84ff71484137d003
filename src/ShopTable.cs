/*
 * Keeps shop products in three groups (dia, coin and special), each indexed both by an int key and
 * by Name. Create fills the dia and coin groups from the dia and coin arrays of texts/shop_data,
 * keyed by array position, and leaves the special tables null. UpdateTable replaces all six tables
 * with entries built from a ResultShopGet, sorted by Name prefix and keyed by uid. Data stores
 * every row as a JSONObject with named keys, so rows from the file and rows built from server data
 * are read through the same getters.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using obvitro.network;

public class ShopTable : BasicTable
{
	public Dictionary<string, Data> diaTableByName;
	public Dictionary<int, Data> diaTable;

	public Dictionary<string, Data> coinTableByName;
	public Dictionary<int, Data> coinTable;	
	
	public Dictionary<string, Data> specialTableByName;
	public Dictionary<int, Data> specialTable;	

	private static string eTAG = "ShopTable";
	
	public static ShopTable Create()
	{
		ShopTable ret = new ShopTable();
		ret.Init("shop_data");
		return ret;
	}
	
	protected void Init(string p_File)
	{
		JSONObject jsonRoot = ResourceManager.JSONLoad("texts/" + p_File, def.c_EnableTextAssetFromAssetBundle);
		// If the file does not load, every table stays null, not empty.
		if( jsonRoot != null ) {
			// The ref parameters let the inner Init assign new dictionaries straight into these
			// fields.
			Init(jsonRoot["dia"], ref diaTable, ref diaTableByName);
			Init(jsonRoot["coin"], ref coinTable, ref coinTableByName);
		}
		else {
			TADebug.LogError(eTAG, "ShopTable File Error " + p_File);
		}
	}
	
	private void Init(JSONObject p_JSON, ref Dictionary<int, Data> p_Table, ref Dictionary<string, Data> p_TableByName)
	{
		p_Table = new Dictionary<int, Data>();
		p_TableByName = new Dictionary<string, Data>();

		if (p_JSON != null) {
			for (int i = 0, max = p_JSON.Count; i < max; i++)
			{
				Data t = new Data(p_JSON[i]);
				// On a duplicate Name, the position entry is already added before the by-name Add
				// throws, so that row is reachable only by index; the exception is logged and the
				// loop goes on.
				try {
					p_Table.Add( i, t );
					p_TableByName.Add( t.Name, t );
				}
				catch (System.Exception ex) {
					TADebug.Log(eTAG, ex.ToString());
				}
			}
		}
		else {
			TADebug.LogError(eTAG, "ShopTable Error ");
		}
	}

	/// <summary>
	/// Unlike Create, this always leaves six non-null tables; a null p_Data gives six empty ones.
	/// </summary>
	public void UpdateTable(ResultShopGet p_Data)
	{
		// テーブルを初期化
		diaTableByName = new Dictionary<string, Data>();
		diaTable = new Dictionary<int, Data>();

		coinTableByName = new Dictionary<string, Data>();
		coinTable = new Dictionary<int, Data>();

		specialTableByName = new Dictionary<string, Data>();
		specialTable = new Dictionary<int, Data>();

		if (p_Data != null) {
			foreach(ResultShopGet.Shop shop in p_Data.shops) {
				// The Data constructor runs outside the try, so an exception while building a row
				// is not caught here.
				Data t = new Data(shop);
				try {
					
					// Prefixes are tested in order dia, coin, sp; a name matching none of them is
					// dropped without a log.
					if(t.Name.StartsWith("dia")) {
						// A duplicate uid throws before the by-name Add, so that row goes into
						// neither table of its group.
						diaTable.Add( t.uid, t );
						diaTableByName.Add( t.Name, t );						
					}
					else if(t.Name.StartsWith("coin")) {
						coinTable.Add( t.uid, t );
						coinTableByName.Add( t.Name, t );						
					}
					else if(t.Name.StartsWith("sp")) {
						specialTable.Add( t.uid, t );
						specialTableByName.Add( t.Name, t );						
					}
				}
				catch (System.Exception ex) {
					TADebug.Log(eTAG, ex.ToString());
				}
			}
		}
	}
	
	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}
	
	public class Data : BasicTable
	{
		/// <summary>
		/// Rows from shop_data are read through the same keys, so the file must use uid, name,
		/// productName and so on as field names.
		/// </summary>
		public Data(JSONObject p_JSON)
		{ data = p_JSON; }
		
		/// <summary>
		/// サーバーから受け取ったデータを合成するのにも使う
		/// </summary>
		/// <param name="p_Shop"></param>
		public Data(ResultShopGet.Shop p_Shop)
		{
			data = new JSONObject();
			data["uid"] = JSONObject.Create (p_Shop.uid);
			data["enabled"] = JSONObject.Create (p_Shop.enabled);
			data["name"] = JSONObject.CreateStringObject (p_Shop.name);
			data["productName"] = JSONObject.CreateStringObject (p_Shop.product_name);
			data["productSubName"] = JSONObject.CreateStringObject (p_Shop.product_sub_name);
			data["num"] = JSONObject.Create (p_Shop.num);
			// Each pair of backslashes in the label becomes a single one; for example, x\\y is
			// stored as x\y.
			data["priceLabel"] = JSONObject.CreateStringObject (p_Shop.price_label.Replace("\\\\", "\\"));
			data["productId"] = JSONObject.CreateStringObject (p_Shop.product_id);
			data["needDia"] = JSONObject.Create (p_Shop.need_dia);
			data["sale"] = JSONObject.Create (p_Shop.sale);
			data["saleMessage"] = JSONObject.CreateStringObject (p_Shop.sale_message);
			data["price"] = JSONObject.Create (p_Shop.price);
			data["currency"] = JSONObject.CreateStringObject (p_Shop.currency);
		}

		public int uid
		{ get { return data["uid"].i; } }

		public string Name
		{ get { return data["name"].str; } }
		
		public string productName
		{ get { return data["productName"].str; } }
		
		public string productSubName
		{ get { return data["productSubName"].str; } }
		
		public int num
		{ get { return data["num"].i; } }

		public string priceLabel
		{ get { return data["priceLabel"].str; } }

		public string productId
		{ get { return data["productId"].str; } }

		public int needDia
		{ get { return data["needDia"].i; } }

		public int sale
		{ get { return data["sale"].i; } }

		public string saleMessage
		{ get { return data["saleMessage"].str; } }

		public float price
		{ get { return data["price"].f; } }

		public string currency
		{ get { return data["currency"].str; } }
	}
}
