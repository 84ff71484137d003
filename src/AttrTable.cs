/// <summary>
/// Loads the "attrmat_data" sheet into a matrix of integers between attributes, kept both by row
/// label and in row order, and answers lookups on it. Attr_Get picks the row by the first
/// attribute's ordinal and the column by the second's. CollectAttrAffinity sorts every attribute in
/// c_AttrList into four buckets by that value.
/// </summary>
public class AttrTable : BasicTable {
  public System.Collections.Generic.Dictionary<string, AttrTable.Data> tableByLabel;
  public System.Collections.Generic.List<AttrTable.Data> tableList;
  /// <summary>
  /// Descending bounds: bucket j takes values at or above entry j that fail every earlier entry,
  /// and the last bucket also takes anything below 70.
  /// </summary>
  private int[] c_AffinityThreshold = new int[]{130, 110, 100, 70};
  public AttrTable() {}
  public static obvitro.consts.eATTR[] c_AttrList = new obvitro.consts.eATTR[]{obvitro.consts.eATTR.SEXY, obvitro.consts.eATTR.BEAUTY, obvitro.consts.eATTR.INTELI, obvitro.consts.eATTR.COOL, obvitro.consts.eATTR.PRETY, obvitro.consts.eATTR.ANIMAL, obvitro.consts.eATTR.MU};
  private static string eTAG = "AttrTable";
  public static AttrTable CreateTable() {
    AttrTable table = new AttrTable();
    table.Init();
    return table;
  }
  private void Init() {
    tableByLabel = new System.Collections.Generic.Dictionary<string, AttrTable.Data>();
    tableList = new System.Collections.Generic.List<AttrTable.Data>();
    string fileName = string.Format("attrmat_data", new object[0]);
    JSONObject json = ResourceManager.JSONLoad("texts/" + fileName, def.c_EnableTextAssetFromAssetBundle);
    if (json != null) {
      for (int count = json.Count, i = 0; i < count; i++) {
        AttrTable.Data row = new AttrTable.Data(json[i]);
        // Dictionary.Add throws on a repeated label, so labels in the sheet must be unique.
        tableByLabel.Add(row.Label, row);
        tableList.Add(row);
      }
    } else {
      TADebug.LogError(eTAG, "AttrTable Error " + fileName);
    }
  }
  public int Attr_Get(obvitro.consts.eATTR p_MyAttr, obvitro.consts.eATTR p_TargetAttr) {
    // Rows are addressed by position, so the sheet's row order must match eATTR ordinals, and an
    // ordinal past the last row throws.
    AttrTable.Data row = tableList[(int)p_MyAttr];
    int value = 0;
    value = row.Value(p_TargetAttr);
    return value;
  }
  public System.Collections.Generic.List<System.Collections.Generic.List<obvitro.consts.eATTR>> CollectAttrAffinity(obvitro.consts.eATTR p_Attr) {
    System.Collections.Generic.List<System.Collections.Generic.List<obvitro.consts.eATTR>> result = new System.Collections.Generic.List<System.Collections.Generic.List<obvitro.consts.eATTR>>();
    for (int i = 0; i < c_AffinityThreshold.Length; i++) {
      result.Add(new System.Collections.Generic.List<obvitro.consts.eATTR>());
    }
    for (int i = 0; i < c_AttrList.Length; i++) {
      obvitro.consts.eATTR attr = c_AttrList[i];
      int value = def.instance.attrTable.Attr_Get(p_Attr, attr);
      // Example: a value of 115 fails 130, passes 110 and goes to bucket 1; a value of 50 passes
      // none and stays in bucket 3.
      int rank = c_AffinityThreshold.Length - 1;
      for (int j = 0; j < c_AffinityThreshold.Length; j++) {
        if (value >= c_AffinityThreshold[j]) {
          rank = j;
          break;
        }
      }
      result[rank].Add(attr);
    }
    return result;
  }
  private void Start() {}
  private void Update() {}
  public class Data : BasicTable {
    public Data(JSONObject p_JSON) {
      data = p_JSON;
    }
    public int ID {
      get { return toInt(0); }
    }
    public string Label {
      get { return toString(1); }
    }
    public int Value(obvitro.consts.eATTR p_Attr) {
      // Attribute columns start after ID and Label, so ordinal 3 reads column 5.
      return toInt(2 + (int)p_Attr);
    }
  }
}
