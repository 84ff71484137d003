/// <summary>
/// Builds, at creation, one map from routine label to an ordered list of AIData rows. The map is
/// filled from the "ai_data" sheet and then from the "ai_debug_data" sheet. Create runs Init, which
/// passes the one shared dictionary by ref to Load once per sheet. Load walks the rows in order and
/// opens a new group at each row whose column 1 holds a label; unlabelled rows join the open group.
/// AIData reads each column by fixed index and maps text cells to enum values through enumIndexGet.
/// </summary>
public class AITable : BasicTable {
  public System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<AITable.AIData>> aiTable;
  public AITable() {}
  private static string eTAG = "AITable";
  public static AITable Create() {
    AITable table = new AITable();
    table.Init();
    return table;
  }
  private void Init() {
    aiTable = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<AITable.AIData>>();
    // Order matters: ai_data is read first, so when ai_debug_data repeats one of its labels it is
    // the debug group that gets renamed.
    Load("ai_data", ref aiTable);
    Load("ai_debug_data", ref aiTable);
  }
  private void Load(string p_FileName, ref System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<AITable.AIData>> p_AITable) {
    JSONObject json = ResourceManager.JSONLoad("texts/" + p_FileName, def.c_EnableTextAssetFromAssetBundle);
    if (json != null) {
      string label = null;
      System.Collections.Generic.List<AITable.AIData> list = null;
      // A group is stored only when the next labelled row appears, or after the loop for the last
      // one. For rows A (label "X"), B (empty), C (label "Y") and D (empty) this gives X→[A,B] and
      // Y→[C,D].
      for (int count = json.Count, i = 0; i < count; i++) {
        JSONObject row = json[i];
        if (!string.IsNullOrEmpty(row[1].str)) {
          if (list != null) {
            if (p_AITable.ContainsKey(label)) {
              TADebug.LogError(eTAG, "AITable LabelError " + label);
              // A repeated label is logged and the group is stored under that label with its hash
              // code's digits appended, so both groups are kept. Dictionary.Add throws if the
              // altered key is also present already.
              label += label.GetHashCode().ToString();
            }
            p_AITable.Add(label, list);
            list = null;
          }
          label = row[1].str;
          list = new System.Collections.Generic.List<AITable.AIData>();
        }
        // Each unlabelled row is appended to the group opened by the latest labelled row, so the
        // sheet's first row must carry a label.
        AITable.AIData aiData = new AITable.AIData(row);
        list.Add(aiData);
      }
      // Stores the last open group with the same duplicate handling as in the loop; an empty sheet
      // leaves list null and adds nothing.
      if (list != null) {
        if (p_AITable.ContainsKey(label)) {
          TADebug.LogError(eTAG, "AITable LabelError " + label);
          label += label.GetHashCode().ToString();
        }
        p_AITable.Add(label, list);
      }
    } else {
      TADebug.LogError(eTAG, "ai_data Error");
      // If the sheet fails to load, an empty routine under "BAI_000" is added when that label is
      // not present yet, so lookups of that label still find an entry.
      if (!p_AITable.ContainsKey("BAI_000")) {
        p_AITable.Add("BAI_000", new System.Collections.Generic.List<AITable.AIData>());
      }
    }
  }
  private void Start() {}
  private void Update() {}
  /// <summary>
  /// Nothing is cached: every property reads its column of data on each call, so a getter returns
  /// whatever value the row holds at that moment.
  /// </summary>
  public class AIData : BasicTable {
    public AIData(JSONObject p_JSON) {
      data = p_JSON;
    }
    public int ID {
      get { return toInt(0); }
    }
    public string Label {
      get { return toString(1); }
    }
    public string MemoA {
      get { return toString(2); }
    }
    /// <summary>
    /// Text not found in eAIType_table.table yields index 0, so the enum's first value doubles as
    /// the default.
    /// </summary>
    public obvitro.consts.eAIType AIType {
      get { return (obvitro.consts.eAIType)enumIndexGet(obvitro.consts.eAIType_table.table, 3); }
    }
    public string MemoB {
      get { return toString(4); }
    }
    public string Dummy0 {
      get { return toString(5); }
    }
    public obvitro.consts.eAICat Cat0 {
      get { return (obvitro.consts.eAICat)enumIndexGet(obvitro.consts.eAICat_table.table, 6); }
    }
    public obvitro.consts.eAICond Cond0 {
      get { return (obvitro.consts.eAICond)enumIndexGet(obvitro.consts.eAICond_table.table, 7); }
    }
    public int Val0 {
      get { return toInt(8); }
    }
    public obvitro.consts.eAICat Cat1 {
      get { return (obvitro.consts.eAICat)enumIndexGet(obvitro.consts.eAICat_table.table, 9); }
    }
    public obvitro.consts.eAICond Cond1 {
      get { return (obvitro.consts.eAICond)enumIndexGet(obvitro.consts.eAICond_table.table, 10); }
    }
    public int Val1 {
      get { return toInt(11); }
    }
    public obvitro.consts.eAICat Cat2 {
      get { return (obvitro.consts.eAICat)enumIndexGet(obvitro.consts.eAICat_table.table, 12); }
    }
    public obvitro.consts.eAICond Cond2 {
      get { return (obvitro.consts.eAICond)enumIndexGet(obvitro.consts.eAICond_table.table, 13); }
    }
    public int Val2 {
      get { return toInt(14); }
    }
    public string Dummy1 {
      get { return toString(15); }
    }
    public string Rate {
      get { return toString(16); }
    }
    public obvitro.consts.eAIAct Action {
      get { return (obvitro.consts.eAIAct)enumIndexGet(obvitro.consts.eAIAct_table.table, 17); }
    }
    public string AParam {
      get { return toString(18); }
    }
    public string Target {
      get { return toString(19); }
    }
    public string TFilter {
      get { return toString(20); }
    }
    public string Dummy2 {
      get { return toString(21); }
    }
    /// <summary>
    /// Columns 22 to 26 all use the eAIWork lookup list and fall back to index 0 the same way as
    /// AIType.
    /// </summary>
    public obvitro.consts.eAIWork WC {
      get { return (obvitro.consts.eAIWork)enumIndexGet(obvitro.consts.eAIWork_table.table, 22); }
    }
    public obvitro.consts.eAIWork W0 {
      get { return (obvitro.consts.eAIWork)enumIndexGet(obvitro.consts.eAIWork_table.table, 23); }
    }
    public obvitro.consts.eAIWork W1 {
      get { return (obvitro.consts.eAIWork)enumIndexGet(obvitro.consts.eAIWork_table.table, 24); }
    }
    public obvitro.consts.eAIWork W2 {
      get { return (obvitro.consts.eAIWork)enumIndexGet(obvitro.consts.eAIWork_table.table, 25); }
    }
    public obvitro.consts.eAIWork W3 {
      get { return (obvitro.consts.eAIWork)enumIndexGet(obvitro.consts.eAIWork_table.table, 26); }
    }
  }
}
