/// <summary>
/// Loads the "blayout_data" sheet into a dictionary of LayoutData keyed by each row's label.
/// LayoutData reads an Auto flag from column 2 and four X/Y/Z integer triples from columns 3 to 14.
/// The triples can be read one property at a time or by slot through posGet.
/// </summary>
public class BattleLayoutTable : BasicTable {
  public System.Collections.Generic.Dictionary<string, BattleLayoutTable.LayoutData> battleLayoutList;
  public BattleLayoutTable() {}
  private static string eTAG = "BattleLayoutTable";
  public static BattleLayoutTable Create() {
    BattleLayoutTable table = new BattleLayoutTable();
    table.Init();
    return table;
  }
  private void Init() {
    string fileName = "blayout_data";
    battleLayoutList = new System.Collections.Generic.Dictionary<string, BattleLayoutTable.LayoutData>();
    JSONObject json = ResourceManager.JSONLoad("texts/" + fileName, def.c_EnableTextAssetFromAssetBundle);
    if (json != null) {
      for (int count = json.Count, i = 0; i < count; i++) {
        BattleLayoutTable.LayoutData row = new BattleLayoutTable.LayoutData(json[i]);
        // Dictionary.Add throws on a repeated label and stops the load at that row.
        battleLayoutList.Add(row.Label, row);
      }
    } else {
      TADebug.LogError(eTAG, "BattleLayoutTable Error");
    }
  }
  private void Start() {}
  private void Update() {}
  public class LayoutData : BasicTable {
    public LayoutData(JSONObject p_JSON) {
      data = p_JSON;
    }
    public int ID {
      get { return toInt(0); }
    }
    public string Label {
      get { return toString(1); }
    }
    public bool Auto {
      get { return toBool(2); }
    }
    public int X0 {
      get { return toInt(3); }
    }
    public int Y0 {
      get { return toInt(4); }
    }
    public int Z0 {
      get { return toInt(5); }
    }
    public int X1 {
      get { return toInt(6); }
    }
    public int Y1 {
      get { return toInt(7); }
    }
    public int Z1 {
      get { return toInt(8); }
    }
    public int X2 {
      get { return toInt(9); }
    }
    public int Y2 {
      get { return toInt(10); }
    }
    public int Z2 {
      get { return toInt(11); }
    }
    public int X3 {
      get { return toInt(12); }
    }
    public int Y3 {
      get { return toInt(13); }
    }
    public int Z3 {
      get { return toInt(14); }
    }
    /// <summary>
    /// Slot n reads columns 3n+3 to 3n+5, so slot 2 gives columns 9, 10 and 11, the same cells as
    /// X2, Y2 and Z2. Only slots above 0 return true; slot 0 still fills the out values but returns
    /// false.
    /// </summary>
    public bool posGet(int p_nIndex, out int p_nX, out int p_nY, out int p_nZ) {
      p_nX = toInt(3 + (p_nIndex * 3));
      p_nY = toInt(4 + (p_nIndex * 3));
      p_nZ = toInt(5 + (p_nIndex * 3));
      return p_nIndex > 0;
    }
  }
}
