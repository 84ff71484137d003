/// <summary>
/// Base for typed views over one JSON row held in data. Getters read a cell by column number and
/// coerce it to a number, a bool, a string or an index into a list of names; setters write a cell
/// back. Number cells are used as they are, text cells are parsed, and unparsable text gives zero
/// or false.
/// </summary>
public class BasicTable {
  public JSONObject data;
  public BasicTable() {}
  /// <summary>
  /// Text not found in p_Table falls back to 0 rather than -1, so callers cannot tell it apart from
  /// a real first entry.
  /// </summary>
  public int enumIndexGet(System.Collections.Generic.List<string> p_Table, int p_nKeyNo) {
    string value = toString(p_nKeyNo);
    int index = p_Table.IndexOf(value);
    if (index < 0) {
      index = 0;
    }
    return index;
  }
  /// <summary>
  /// Checks run in order: real booleans, then numbers (nonzero is true), then text, where empty,
  /// "0", "false" and "False" are false and any other text, such as "no", is true.
  /// </summary>
  public bool toBool(int p_KeyNo) {
    bool result = false;
    if (data[p_KeyNo].IsBool) {
      result = data[p_KeyNo].b;
    } else if (data[p_KeyNo].IsNumber) {
      result = (!(data[p_KeyNo].i == 0));
    } else if (string.IsNullOrEmpty(data[p_KeyNo].str)) {
      result = false;
    } else if (data[p_KeyNo].str == "0") {
      result = false;
    } else if (data[p_KeyNo].str == "false") {
      result = false;
    } else if (data[p_KeyNo].str == "False") {
      result = false;
    } else {
      result = true;
    }
    return result;
  }
  public int toInt(int p_KeyNo) {
    int result = 0;
    if (data[p_KeyNo].IsNumber) {
      result = data[p_KeyNo].i;
    } else {
      // TryParse leaves result at 0 when the text does not parse, so bad text reads as zero.
      int.TryParse(data[p_KeyNo].str, out result);
    }
    return result;
  }
  public long toLong(int p_KeyNo) {
    long result = 0L;
    if (data[p_KeyNo].IsNumber) {
      result = data[p_KeyNo].L;
    } else {
      long.TryParse(data[p_KeyNo].str, out result);
    }
    return result;
  }
  public float toFloat(int p_KeyNo) {
    float result = 0f;
    if (data[p_KeyNo].IsNumber) {
      result = data[p_KeyNo].f;
    } else {
      float.TryParse(data[p_KeyNo].str, out result);
    }
    return result;
  }
  public double toDouble(int p_KeyNo) {
    double result = 0d;
    if (data[p_KeyNo].IsNumber) {
      result = data[p_KeyNo].d;
    } else {
      double.TryParse(data[p_KeyNo].str, out result);
    }
    return result;
  }
  public string toString(int p_KeyNo) {
    // Only this getter checks the column count; a column past the row's end, or a cell that is not
    // a string, yields an empty string.
    if (data.Count > p_KeyNo && data[p_KeyNo].IsString) {
      return data[p_KeyNo].str;
    }
    return string.Empty;
  }
  public void setInt(int p_KeyNo, int p_Value) {
    // The numeric setters all store a double-valued JSON number, which the getters read back
    // through their IsNumber branch.
    data[p_KeyNo] = new JSONObject((double)p_Value);
  }
  public void setLong(int p_KeyNo, long p_Value) {
    data[p_KeyNo] = new JSONObject((double)p_Value);
  }
  public void setFloat(int p_KeyNo, float p_Value) {
    data[p_KeyNo] = new JSONObject((double)p_Value);
  }
  public void setDouble(int p_KeyNo, double p_Value) {
    data[p_KeyNo] = new JSONObject(p_Value);
  }
  public void setBool(int p_KeyNo, bool p_Value) {
    data[p_KeyNo] = new JSONObject(p_Value);
  }
  public void setString(int p_KeyNo, string p_Value) {
    // Unlike the other setters, this changes the str of the existing cell in place, so the column
    // must already exist.
    data[p_KeyNo].str = p_Value;
  }
  public void enumIndexSet(System.Collections.Generic.List<string> p_Table, int p_nKeyNo, int p_nIndex) {
    string value = p_Table[p_nIndex];
    setString(p_nKeyNo, value);
  }
  public void enumIndexSet(System.Collections.Generic.List<string> p_Table, int p_nKeyNo, string p_Value) {
    // A value not in p_Table is ignored and the cell is left unchanged.
    if (p_Table.Contains(p_Value)) {
      setString(p_nKeyNo, p_Value);
    }
  }
}
