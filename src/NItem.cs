using UnityEngine;

[System.Serializable]
public class NItem : NBase  {
	public long	date;			//取得日時
	public int	itemID;		//アイテムのID
	public int  num;		//アイテムの嵩
	public int	mixLevel;	//合成Lv.
}
