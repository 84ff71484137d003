/*
 * Runs a scripted scene as a coroutine. Create builds the manager, Execute or ExecuteScriptText
 * supplies a TAScriptData command list, and Execute_Exe walks that list by index, dispatching each
 * command to handlers for layers, talk windows, sound, fades, dialogs, variables and branches.
 * Shared state is a 16-entry LayerInfo array, the current and highlighted layer, the variable
 * dictionary and the list of talk windows on screen. The *Param_Get helpers read command
 * parameters, giving the command's unnamed default parameter priority when asked. A skip request
 * ends normal execution, replays only selected host commands, and reports -1 to the finish
 * callback; Dispose tears everything down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NameValueMap = System.Collections.Generic.Dictionary<string, string>;
using NameColorMap = System.Collections.Generic.Dictionary<string, UnityEngine.Color>;
using System.Xml.Serialization;
using System.Linq;
using UnityEngine;

public partial class TAScriptManager : MonoBehaviour {
  public OnScriptFinishCallback onScriptFinishCallback;　// スクリプト終了コールバック
  public OnScriptCommandCallback onScriptCommandCallback; // スクリプトコマンドコールバック
  private int m_nRPtr;  // 実行中のスクリプトデータ位置
  /// <summary>
  /// A value set while a command is waiting is overwritten when that command completes, because
  /// Execute_Exe assigns its own next index at the end of every step.
  /// </summary>
  public int rPtr { get { return m_nRPtr; } set { m_nRPtr = value; } }

  public static OnConditionCheck onConditionCheck; // 条件分岐
  private static string eTAG = "TAScriptManager";
  // レイヤ情報
  private TAScriptData.eLayer m_ActiveLayer;

  public Font font;
  public UIFont bmFont;
  public Fade fade;
  [HideInInspector]
  public GameObject anchorCenterUI;
  [HideInInspector]
  public GameObject anchorCenter;
  [HideInInspector]
  public GameObject anchorTop;
  [HideInInspector]
  public GameObject anchorBottom;

  private bool m_bInitialized;
  /// <summary>
  /// Script variables by name. Each value is a boxed int, float or string, and the type set by
  /// varDef decides how varSet, varAdd and the eq/not conditions parse values.
  /// </summary>
  private Dictionary<string, object> m_VarDic;
  /// <summary>
  /// Button tag from the last dialog, "none" while one is open; the dialogYes and dialogNo
  /// conditions compare it with "yes" and "no".
  /// </summary>
  private string m_nDialogResult;
  private UIButtonMessage m_ButtonMessage;
  private GameObject m_FukidashiPref;
  private SoundHelper2 m_SoundHelper2;
  private AssetBundle commonBundle;
  private AssetBundle myBundle;
  private int m_nCaretType;
  /// <summary>
  /// Non-null turns on tutorial skip mode, under which text windows receive the skip button.
  /// </summary>
  private string m_TutoSkipID;
  private string[] m_TutoSkipWith;
  private int m_nTutoSkipNextScene;
  private bool m_bTutoSkipTitleDraw;
  public Action<TAScriptManager> onTalkWindowSkipped;
  private bool m_bForceQuit;
  private TAScriptData m_Script;
  private TAScriptData.eLayer m_CurrentLayer;
  /// <summary>
  /// 16 entries indexed by (int)eLayer, recreated by Layer_Init at the start of every run.
  /// </summary>
  private LayerInfo[] m_LayerInfo;
  private LayerInfo m_CurrentLayerInfo;
  /// <summary>
  /// Set by TutoSkip; checked after every command and inside the text command's wait.
  /// </summary>
  private bool m_bSkip;
  /// <summary>
  /// m_nIFCount is the current If nesting depth; m_nIFCountCurrent is the depth recorded at the
  /// last If or Endif, which FindEndif matches against.
  /// </summary>
  private int m_nIFCount;
  private int m_nIFCountCurrent;
  private string m_ScriptText;
  /// <summary>
  /// One-shot speed override: movespeed sets these, and Image_Move consumes and clears them on the
  /// next move.
  /// </summary>
  private Vector3 m_MovePos;
  private float m_MoveTime;
  private bool m_MoveSpeedChange;
  /// <summary>
  /// Speaker shown on the next text windows; the fuki command replaces it, with an empty string
  /// when no name is given.
  /// </summary>
  private string m_SpeechCharaName = string.Empty;
  private int m_nFukiDepthOffset;
  private List<TalkWindow> m_TalkWindows;
  /// <summary>
  /// Most talk windows kept on screen; adding one beyond this count destroys the oldest.
  /// </summary>
  private int m_nWindowMax;

  public string tutoSkipID { get { return m_TutoSkipID; } }
  public string[] tutoSkipWith { get { return m_TutoSkipWith; } }
  public int tutoSkipNextScene { get { return m_nTutoSkipNextScene; } }
  public bool tutoSkipTitleDraw { get { return m_bTutoSkipTitleDraw; } }

  /// <summary>
  /// Base depth given to every talk window.
  /// </summary>
  private static int c_nTalkWinDepth = 16;
  /// <summary>
  /// Rows a talk window can record before Line_Feed refuses more.
  /// </summary>
  private static int c_MaxLineNum = 12;
  /// <summary>
  /// Characters that may hang one position past the right edge instead of starting the next row.
  /// </summary>
  private static string c_KinsokuChar = "。、，ー～！？.,!?";
  /// <summary>
  /// Indexed by (int)ePos in LayerPosGet; entry 4 is also the default layer position in Layer_Init.
  /// </summary>
  private static Vector3[] c_LayerPosTable = { 
      new Vector3(0, 0, 0),      // 0 : 中央
      new Vector3(-730, 0, 0),     // 1 : 左100にレイヤ基準位置
      new Vector3(-160, 0, 0),     // 2 : 左100にレイヤ基準位置
      new Vector3(-70, 120, 0),     // 3 : 左100にレイヤ基準位置
      new Vector3(0, 0, 0),     // 4 : ルート基準位置（中央）
      new Vector3(70, 120, 0),     // 5 : 右100にレイヤ基準位置
      new Vector3(160, 0, 0),     // 6 : 右100にレイヤ基準位置
      new Vector3(730, 0, 0),     // 9 : 右100にレイヤ基準位置
    };

  /// <summary>
  /// Indexed by (int)eFukiPos in FukiPosGet; entry 1 (y 720) is the default balloon position in
  /// Layer_Init. Only y differs between entries.
  /// </summary>
  private static Vector3[] c_FukiPosTable = {
      new Vector3(0, 468, 0),    // 0 : 左端下部
      new Vector3(0, 720, 0),    // 1 : 右端下部
      new Vector3(0, 468, 0),    // 0 : 左端下部
      new Vector3(0, 800, 0),    // 1 : 右端下部
      new Vector3(0, 100, 0),    // 1 : 右端下部
      new Vector3(0, 600, 0),    // 1 : 右端下部
      new Vector3(0, 300, 0),    // 1 : 右端下部
    };

  public Dictionary<string, GameObject> m_RectureObj = new Dictionary<string, GameObject>();

  /// <summary>
  /// Label to sound name, filled by soundClip and read by se and bgm.
  /// </summary>
  public NameValueMap m_LabelParams = new NameValueMap();
  /// <summary>
  /// Image label to prefab name and to texture name, filled by imagename and read by image.
  /// </summary>
  public NameValueMap m_ImageNameParams = new NameValueMap();
  public NameValueMap m_TextureNameParams = new NameValueMap();
  /// <summary>
  /// Speaker name to name-tag colour, set by nametagcolor and read by text.
  /// </summary>
  public NameColorMap m_NameTagColorParams = new NameColorMap();

  /// <summary>
  /// Indexed by the caret command's type; a talk window shows the chosen entry once its text is
  /// complete.
  /// </summary>
  private static string[] c_CaretName = { "`▼", "`F" };
  /// <summary>
  /// Pixel sizes addressed by index; talk windows start at index 3, and "(&lt;" and "(&gt;" step
  /// through this list.
  /// </summary>
  private static int[] c_FontSize = new int[]{ 16, 20, 22, 24, 32, 48 };
  private static Color c_DefaultFontColor = Color.black;
  private static float c_FrameWidth = 4f;


  // TAScriptManager生成
  public static TAScriptManager Create(Font p_Font, UIFont p_BMFont) {
    // Builds a new GameObject holding the manager and sets its fonts. The anchors and fade used by
    // commands are not set here, so the caller has to assign them before running a script.
    TADebug.TimeStart();
    TADebug.Log(eTAG, "TAScriptManager Create " + TADebug.TimeRap());

    GameObject a_Go = new GameObject("TAScriptManager");
    TAScriptManager a_ScriptVM = a_Go.AddComponent<TAScriptManager>();
    a_ScriptVM.Init(p_Font, p_BMFont, null);

    return a_ScriptVM;
  }

  /// <summary>
  /// Same as the other overload, with the bundle passed on to Init.
  /// </summary>
  public static TAScriptManager Create(Font p_Font, UIFont p_BMFont, AssetBundle p_ScriptAssetBundle) {
    TADebug.TimeStart();
    TADebug.Log(eTAG, "TAScriptManager Create " + TADebug.TimeRap());

    GameObject a_Go = new GameObject("TAScriptManager");
    TAScriptManager a_ScriptVM = a_Go.AddComponent<TAScriptManager>();
    a_ScriptVM.Init(p_Font, p_BMFont, p_ScriptAssetBundle);

    return a_ScriptVM;
  }

  // TAScriptManager削除
  public static void Dispose(TAScriptManager p_Manager) {
    // Releases everything the instance holds, then destroys its GameObject.
    p_Manager.Dispose();
    Destroy(p_Manager.gameObject);
  }

  /// <summary>
  /// Unhooks the animator event even when Dispose was never called.
  /// </summary>
  public void OnDestroy() {
    TADebug.Log(eTAG, "OnDestroy");
    AnimEventUnbind();
  }

  /// <summary>
  /// Stops every coroutine on the manager (the script, fades, cross-fades, dialogs and window
  /// scrolls), destroys layer images and talk windows, frees the script data and sound helper, and
  /// resets the global button mask and touch lock. A second call finds the script and sound helper
  /// already null.
  /// </summary>
  public void Dispose() {
    // Unity's overloaded null check is true once the object has been destroyed, and in that case
    // nothing is released.
    if (gameObject == null) {
      return;
    }

    StopAllCoroutines();
    Layer_Reset();
    TalkWindow_Destroy();
    AnimEventUnbind();

    if (m_Script != null) {
      TAScriptData.Dispose(m_Script);
      m_Script = null;
    }

    if (m_SoundHelper2 != null) {
      SoundHelper2.Dispose(m_SoundHelper2);
      m_SoundHelper2 = null;
    }

    UIButtonTween.MaskTarget_Clear();
    UIButtonTween.disableAll = false;
    TouchDisable.isDisable = false;
  }

  /// <summary>
  /// Resets per-instance options only; the script is loaded later by Execute or ExecuteScriptText.
  /// </summary>
  private void Init(Font p_Font, UIFont p_BMFont, AssetBundle p_ScriptAssetBundle) {
    font = p_Font;
    bmFont = p_BMFont;
    commonBundle = null;
    myBundle = null;
    m_ButtonMessage = gameObject.AddComponent<UIButtonMessage>();
    m_TutoSkipID = null;
    m_bInitialized = false;
    onTalkWindowSkipped = null;
  }

  /// <summary>
  /// Each call adds onAnimScriptEvent to the static event once more; each AnimEventUnbind call
  /// removes one subscription.
  /// </summary>
  private void AnimEventBind() {
    TAAnimatorEvent.onScriptEventCallback += onAnimScriptEvent;
  }

  private void AnimEventUnbind() {
    TAAnimatorEvent.onScriptEventCallback -= onAnimScriptEvent;
  }

  private void Start() {
    m_bInitialized = true;
  }

  private void Update() {
  }

  /// <summary>
  /// True when the named parameter is missing or empty; the fuki command uses this to keep dir at
  /// -1.
  /// </summary>
  public bool isEmptyParam(TAScriptData.Command p_Command, string p_Name) {
    string param = p_Command.ParamString(p_Name, string.Empty);
    bool res = string.IsNullOrEmpty(param);

    return res;
  }

  /// <summary>
  /// Every *Param_Get helper uses this order: if p_bEnableDefaultParam is set and the command has
  /// an unnamed default parameter, that value wins when it parses; otherwise the named parameter is
  /// used if present; otherwise the fallback. Here the default parameter accepts "on", "off" or
  /// anything bool.Parse accepts, so "off" gives false while "yes" fails and falls through to the
  /// named parameter.
  /// </summary>
  public bool BoolParam_Get(TAScriptData.Command p_Command, string p_Name, bool p_nDefaultValue, bool p_bEnableDefaultParam = false) {
    bool a_nValue = p_nDefaultValue;
    bool a_Done = false;
    if (p_bEnableDefaultParam && !string.IsNullOrEmpty(p_Command.m_DefaultParam)) {
      var a_Work = p_Command.m_DefaultParam;
      try {
        if (a_Work == "on") {
          a_nValue = true;
          a_Done = true;
        }
        else if (a_Work == "off") {
          a_nValue = false;
          a_Done = true;
        }
        else {
          a_nValue = bool.Parse(a_Work);
          a_Done = true;
        }
      }
      catch {
      }
    }

    if (!a_Done && p_Command.ParamExist(p_Name)) {
      a_nValue = p_Command.ParamBool(p_Name, p_nDefaultValue);
    }
    return a_nValue;
  }

  /// <summary>
  /// A default parameter that is not an integer, such as "abc", is ignored, and the named parameter
  /// is tried instead.
  /// </summary>
  public int IntParam_Get(TAScriptData.Command p_Command, string p_Name, int p_nDefaultValue, bool p_bEnableDefaultParam = false) {
    int a_nValue = p_nDefaultValue;
    bool a_Done = false;
    if (p_bEnableDefaultParam && !string.IsNullOrEmpty(p_Command.m_DefaultParam)) {
      var a_Work = p_Command.m_DefaultParam;
      try {
        a_nValue = System.Int32.Parse(a_Work);
        a_Done = true;
      }
      catch {
      }
    }

    if (!a_Done && p_Command.ParamExist(p_Name)) {
      a_nValue = p_Command.ParamInt(p_Name, p_nDefaultValue);
    }

    return a_nValue;
  }

  /// <summary>
  /// The default parameter is parsed with the invariant culture, so "1.5" is read the same on every
  /// device locale; the named parameter goes through ParamFloat.
  /// </summary>
  public float FloatParam_Get(TAScriptData.Command p_Command, string p_Name, float p_nDefaultValue, bool p_bEnableDefaultParam = false) {
    float a_nValue = p_nDefaultValue;

    bool a_Done = false;
    if (p_bEnableDefaultParam && !string.IsNullOrEmpty(p_Command.m_DefaultParam)) {
      var a_Work = p_Command.m_DefaultParam;
      try {
        a_nValue = float.Parse(a_Work, System.Globalization.CultureInfo.InvariantCulture);
        a_Done = true;
      }
      catch {
      }
    }

    if (!a_Done && p_Command.ParamExist(p_Name)) {
      a_nValue = p_Command.ParamFloat(p_Name, p_nDefaultValue);
    }

    return a_nValue;
  }

  /// <summary>
  /// The default parameter is taken verbatim whenever it is non-empty.
  /// </summary>
  public string StringParam_Get(TAScriptData.Command p_Command, string p_Name, string p_DefaultValue, bool p_bEnableDefaultParam = false) {
    string a_nValue = p_DefaultValue;

    bool a_Done = false;
    if (p_bEnableDefaultParam && !string.IsNullOrEmpty(p_Command.m_DefaultParam)) {
      var a_Work = p_Command.m_DefaultParam;
      try {
        a_nValue = a_Work;
        a_Done = true;
      }
      catch {
      }
    }

    if (!a_Done && p_Command.ParamExist(p_Name)) {
      a_nValue = p_Command.ParamString(p_Name, p_DefaultValue);
    }

    return a_nValue;
  }

  /// <summary>
  /// Only the exact text "off" hides; every other value, including "0" or "false", means visible.
  /// The named parameter read is always "visible".
  /// </summary>
  private bool VisibleParam_Get(TAScriptData.Command p_Command, bool p_bDefaultValue, bool p_bEnableDefaultParam = false) {
    bool a_bVisible = p_bDefaultValue;
    bool a_Done = false;
    if (p_bEnableDefaultParam && !string.IsNullOrEmpty(p_Command.m_DefaultParam)) {
      string a_Work = p_Command.m_DefaultParam;
      try {
        if (a_Work == "off") {
          a_bVisible = false;
        }
        else {
          a_bVisible = true;
        }
        a_Done = true;
      }
      catch {
      }
    }

    if (!a_Done && p_Command.ParamExist("visible")) {
      string a_DefParam = p_Command.ParamString("visible", "on");
      if (a_DefParam == "off") {
        a_bVisible = false;
      }
      else {
        a_bVisible = true;
      }
    }

    return a_bVisible;
  }

  /// <summary>
  /// Accepts a single number, giving (v, v, 1), or a bracketed list "[x,y,z]"; e.g. "2" gives (2,
  /// 2, 1) and "[0.5,2]" gives (0.5, 2, 1). The named parameter read is always "scale". TryParse
  /// writes 0 on failure, so an unreadable component becomes 0 rather than 1.
  /// </summary>
  private Vector3 ScaleParam_Get(TAScriptData.Command p_Command, string p_Name, Vector3 p_DefaultValue, bool p_bEnableDefaultParam = false) {
    Vector3 a_v = p_DefaultValue;
    string scaleStr = null;

    if (p_bEnableDefaultParam && !string.IsNullOrEmpty(p_Command.m_DefaultParam)) {
      scaleStr = p_Command.m_DefaultParam;
    }

    if (scaleStr == null && p_Command.ParamExist("scale")) {
      scaleStr = p_Command.ParamString("scale", "1");
    }

    if (scaleStr != null) {
      if (scaleStr.IndexOf('[') != -1) {
        int l = scaleStr.IndexOf('[');
        int r = scaleStr.IndexOf(']');
        if (l != -1 && r != -1 && l < r) {
          scaleStr = scaleStr.Substring(l + 1, r - l - 1);
          string[] params_ = scaleStr.Split(',');
          if (params_.Length >= 1) {
            float x = 1, y = 1, z = 1;
            float.TryParse(params_[0], out x);
            if (params_.Length >= 2) {
              float.TryParse(params_[1], out y);
            }
            if (params_.Length >= 3) {
              float.TryParse(params_[2], out z);
            }
            a_v.Set(x, y, z);
          }
          else {
            TADebug.LogError(eTAG, "ScaleParam_Get Error " + scaleStr);
          }
        }
        else {
          TADebug.LogError(eTAG, "ScaleParam_Get Error " + scaleStr);
        }
      }
      else {
        float a_fVal;
        // A bare value that fails to parse gives (0, 0, 1).
        float.TryParse(scaleStr, out a_fVal);
        a_v.Set(a_fVal, a_fVal, 1);
      }
    }

    return a_v;
  }

  /// <summary>
  /// Same format as ScaleParam_Get, but a single number is a z rotation in degrees, e.g. "45" gives
  /// (0, 0, 45), and bracketed components that are absent stay at 1. The named parameter read is
  /// always "rot".
  /// </summary>
  private Vector3 RotationParam_Get(TAScriptData.Command p_Command, string p_Name, Vector3 p_DefaultValue, bool p_bEnableDefaultParam = false) {
    Vector3 a_v = p_DefaultValue;
    string rotStr = null;

    if (p_bEnableDefaultParam && !string.IsNullOrEmpty(p_Command.m_DefaultParam)) {
      rotStr = p_Command.m_DefaultParam;
    }

    if (rotStr == null && p_Command.ParamExist("rot")) {
      rotStr = p_Command.ParamString("rot", "0");
    }

    if (rotStr != null) {
      if (rotStr.IndexOf('[') != -1) {
        int l = rotStr.IndexOf('[');
        int r = rotStr.IndexOf(']');
        if (l != -1 && r != -1 && l < r) {
          rotStr = rotStr.Substring(l + 1, r - l - 1);
          string[] params_ = rotStr.Split(',');
          if (params_.Length >= 1) {
            float x = 1, y = 1, z = 1;
            float.TryParse(params_[0], out x);
            if (params_.Length >= 2) {
              float.TryParse(params_[1], out y);
            }
            if (params_.Length >= 3) {
              float.TryParse(params_[2], out z);
            }
            a_v.Set(x, y, z);
          }
          else {
            TADebug.LogError(eTAG, "RotationParam_Get Error " + rotStr);
          }
        }
        else {
          TADebug.LogError(eTAG, "RotationParam_Get Error " + rotStr);
        }
      }
      else {
        float a_fVal;
        float.TryParse(rotStr, out a_fVal);
        a_v.Set(0, 0, a_fVal);
      }
    }

    return a_v;
  }

  /// <summary>
  /// A value naming an ePos entry is looked up in c_LayerPosTable; anything else is read by
  /// LayerPosGet(string) as literal coordinates, e.g. "&lt;100,-50&gt;" gives (100, -50, 0). Text
  /// that is neither throws from float.Parse inside the catch block.
  /// </summary>
  private Vector3 PositionParam_Get(TAScriptData.Command p_Command, string p_Name, Vector3 p_DefaultValue, bool p_bEnableDefaultParam = false) {
    Vector3 a_v = p_DefaultValue;
    bool a_Done = false;
    if (p_bEnableDefaultParam && !string.IsNullOrEmpty(p_Command.m_DefaultParam)) {
      string a_sWork = p_Command.m_DefaultParam;
      try {
        TAScriptData.ePos a_Pos = GameUtils.EnumGet<TAScriptData.ePos>(a_sWork);
        a_v = LayerPosGet(a_Pos);
        a_Done = true;
      }
      catch {
        a_v = LayerPosGet(a_sWork);
        a_Done = true;
      }
    }

    if (!a_Done && p_Command.ParamExist(p_Name)) {
      string a_sWork = p_Command.ParamString(p_Name, "left");
      try {
        TAScriptData.ePos a_Pos = GameUtils.EnumGet<TAScriptData.ePos>(a_sWork);
        a_v = LayerPosGet(a_Pos);
      }
      catch {
        a_v = LayerPosGet(a_sWork);
      }
    }
    return a_v;
  }

  /// <summary>
  /// Text starting with "&lt;" is literal coordinates. Otherwise an eFukiPos name selects
  /// c_FukiPosTable, except that the member with value 0 and any unknown name are both read as
  /// coordinates instead.
  /// </summary>
  private Vector3 FukiPositionParam_Get(TAScriptData.Command p_Command, string p_Name, Vector3 p_DefaultValue, bool p_bEnableDefaultParam = false) {
    Vector3 a_v = p_DefaultValue;
    bool a_Done = false;
    if (p_bEnableDefaultParam && !string.IsNullOrEmpty(p_Command.m_DefaultParam)) {
      string a_sWork = p_Command.m_DefaultParam;
      if (a_sWork.StartsWith("<")) {
        a_v = LayerPosGet(a_sWork);
      }
      else {
        try {
          TAScriptData.eFukiPos a_Pos = GameUtils.EnumGet<TAScriptData.eFukiPos>(a_sWork);
          if ((int)a_Pos != 0) {
            a_v = FukiPosGet(a_Pos);
          }
          else {
            a_v = LayerPosGet(a_sWork);
          }
          a_Done = true;
        }
        catch {
          a_v = LayerPosGet(a_sWork);
          a_Done = true;
        }
      }
    }

    if (!a_Done && p_Command.ParamExist(p_Name)) {
      string a_sWork = p_Command.ParamString(p_Name, "normal");
      if (a_sWork.StartsWith("<")) {
        a_v = LayerPosGet(a_sWork);
      }
      else {
        try {
          TAScriptData.eFukiPos a_Pos = GameUtils.EnumGet<TAScriptData.eFukiPos>(a_sWork);
          if ((int)a_Pos != 0) {
            a_v = FukiPosGet(a_Pos);
          }
          else {
            a_v = LayerPosGet(a_sWork);
          }
        }
        catch {
          a_v = LayerPosGet(a_sWork);
        }
      }
    }
    return a_v;
  }

  /// <summary>
  /// The default-parameter form goes to Parse_Color unchanged; the named form may also carry a
  /// leading '#', which is removed.
  /// </summary>
  private Color ColorParam_Get(TAScriptData.Command p_Command, string p_Name, Color p_DefaultValue, bool p_bEnableDefaultParam = false) {
    Color a_Color = p_DefaultValue;
    bool a_Done = false;
    if (p_bEnableDefaultParam && !string.IsNullOrEmpty(p_Command.m_DefaultParam)) {
      string a_sWork = p_Command.m_DefaultParam;
      a_Color = Parse_Color(a_sWork);
      a_Done = true;
    }

    if (!a_Done && p_Command.ParamExist(p_Name)) {
      string a_sColor = p_Command.ParamString(p_Name, "#ffffffff");
      if (a_sColor[0] == '#') {
        a_Color = Parse_Color(a_sColor.Substring(1));
      }
      else {
        a_Color = Parse_Color(a_sColor);
      }
    }
    return a_Color;
  }

  /// <summary>
  /// The enum readers below share one pattern: the default parameter is tried as an enum name, then
  /// as its integer value; the named parameter is tried by name only. A failure is logged and
  /// leaves the fallback value.
  /// </summary>
  private TalkWindow.eFukiMode FukiModeParam_Get(TAScriptData.Command p_Command, string p_Name, TalkWindow.eFukiMode p_DefaultFukiMode, bool p_bEnableDefaultParam = false) {
    TalkWindow.eFukiMode a_Mode = p_DefaultFukiMode;
    bool a_Done = false;
    if (p_bEnableDefaultParam && !string.IsNullOrEmpty(p_Command.m_DefaultParam)) {
      try {
        a_Mode = GameUtils.EnumGet<TalkWindow.eFukiMode>(p_Command.m_DefaultParam);
        a_Done = true;
      }
      catch {
        try {
          a_Mode = (TalkWindow.eFukiMode)(int.Parse(p_Command.m_DefaultParam));
          a_Done = true;
        }
        catch {
          TADebug.LogError(eTAG, "Pose Error " + p_Command.m_DefaultParam);
        }
      }
    }

    if (!a_Done && p_Command.ParamExist(p_Name)) {
      string a_i = p_Command.ParamString(p_Name);

      try {
        if (a_i != null) {
          a_Mode = GameUtils.EnumGet<TalkWindow.eFukiMode>(a_i);
        }
      }
      catch {
        TADebug.LogError(eTAG, "Action Error " + a_i);
      }
    }

    return a_Mode;
  }

  private TAScriptData.eAction ActionParam_Get(TAScriptData.Command p_Command, string p_Name, TAScriptData.eAction p_DefaultAction, bool p_bEnableDefaultParam = false) {
    TAScriptData.eAction a_Action = p_DefaultAction;
    bool a_Done = false;
    if (p_bEnableDefaultParam && !string.IsNullOrEmpty(p_Command.m_DefaultParam)) {
      try {
        a_Action = GameUtils.EnumGet<TAScriptData.eAction>(p_Command.m_DefaultParam);
        a_Done = true;
      }
      catch {
        try {
          a_Action = (TAScriptData.eAction)(int.Parse(p_Command.m_DefaultParam));
          a_Done = true;
        }
        catch {
          TADebug.LogError(eTAG, "Pose Error " + p_Command.m_DefaultParam);
        }
      }
    }

    if (!a_Done && p_Command.ParamExist(p_Name)) {
      string a_i = p_Command.ParamString(p_Name);

      try {
        if (a_i != null) {
          a_Action = GameUtils.EnumGet<TAScriptData.eAction>(a_i);
        }
      }
      catch {
        TADebug.LogError(eTAG, "Action Error " + a_i);
      }
    }

    return a_Action;
  }

  private TAScriptData.ePose PoseParam_Get(TAScriptData.Command p_Command, string p_Name, TAScriptData.ePose p_DefaultPose, bool p_bEnableDefaultParam = false) {
    TAScriptData.ePose a_Pose = p_DefaultPose;
    bool a_Done = false;
    if (p_bEnableDefaultParam && !string.IsNullOrEmpty(p_Command.m_DefaultParam)) {
      try {
        a_Pose = GameUtils.EnumGet<TAScriptData.ePose>(p_Command.m_DefaultParam);
        a_Done = true;
      }
      catch {
        try {
          a_Pose = (TAScriptData.ePose)(int.Parse(p_Command.m_DefaultParam));
          a_Done = true;
        }
        catch {
          TADebug.LogError(eTAG, "Pose Error " + p_Command.m_DefaultParam);
        }
      }
    }

    if (!a_Done && p_Command.ParamExist(p_Name)) {
      string a_i = p_Command.ParamString(p_Name);

      try {
        if (a_i != null) {
          a_Pose = GameUtils.EnumGet<TAScriptData.ePose>(a_i);
        }
      }
      catch {
        TADebug.LogError(eTAG, "Pose Error " + a_i);
      }
    }

    return a_Pose;
  }

  private TAScriptData.eMode ModeParam_Get(TAScriptData.Command p_Command, string p_Name, TAScriptData.eMode p_DefaultMode, bool p_bEnableDefaultParam = false) {
    TAScriptData.eMode a_Mode = p_DefaultMode;
    bool a_Done = false;
    if (p_bEnableDefaultParam && !string.IsNullOrEmpty(p_Command.m_DefaultParam)) {
      try {
        a_Mode = GameUtils.EnumGet<TAScriptData.eMode>(p_Command.m_DefaultParam);
        a_Done = true;
      }
      catch {
        try {
          a_Mode = (TAScriptData.eMode)(int.Parse(p_Command.m_DefaultParam));
          a_Done = true;
        }
        catch {
          TADebug.LogError(eTAG, "Mode Error " + p_Command.m_DefaultParam);
        }
      }
    }

    if (!a_Done && p_Command.ParamExist(p_Name)) {
      string a_i = p_Command.ParamString(p_Name);

      try {
        if (a_i != null) {
          a_Mode = GameUtils.EnumGet<TAScriptData.eMode>(a_i);
        }
      }
      catch {
        TADebug.LogError(eTAG, "Mode Error " + a_i);
      }
    }

    return a_Mode;
  }

  private TAScriptData.eScaling ScalingParam_Get(TAScriptData.Command p_Command, string p_Name, TAScriptData.eScaling p_DefaultScaling, bool p_bEnableDefaultParam = false) {
    TAScriptData.eScaling a_Scale = p_DefaultScaling;
    bool a_Done = false;
    if (p_bEnableDefaultParam && !string.IsNullOrEmpty(p_Command.m_DefaultParam)) {
      try {
        a_Scale = GameUtils.EnumGet<TAScriptData.eScaling>(p_Command.m_DefaultParam);
        a_Done = true;
      }
      catch {
        try {
          a_Scale = (TAScriptData.eScaling)(int.Parse(p_Command.m_DefaultParam));
          a_Done = true;
        }
        catch {
          TADebug.LogError(eTAG, "Feel Error " + p_Command.m_DefaultParam);
        }
      }
    }

    if (!a_Done && p_Command.ParamExist(p_Name)) {
      string a_i = p_Command.ParamString(p_Name);

      try {
        if (a_i != null) {
          a_Scale = GameUtils.EnumGet<TAScriptData.eScaling>(a_i);
        }
      }
      catch {
        TADebug.LogError(eTAG, "Feel Error " + a_i);
      }
    }

    return a_Scale;
  }

  private TAScriptData.eLayer LayerParam_Get(TAScriptData.Command p_Command, string p_Name, TAScriptData.eLayer p_DefaultLayer, bool p_bEnableDefaultParam = false) {
    TAScriptData.eLayer a_Layer = p_DefaultLayer;
    bool a_Done = false;
    if (p_bEnableDefaultParam && !string.IsNullOrEmpty(p_Command.m_DefaultParam)) {
      try {
        a_Layer = GameUtils.EnumGet<TAScriptData.eLayer>(p_Command.m_DefaultParam);
        a_Done = true;
      }
      catch {
        try {
          a_Layer = (TAScriptData.eLayer)(int.Parse(p_Command.m_DefaultParam));
          a_Done = true;
        }
        catch {
          TADebug.LogError(eTAG, "Layer Error " + p_Command.m_DefaultParam);
        }
      }
    }

    if (!a_Done && p_Command.ParamExist(p_Name)) {
      string a_i = p_Command.ParamString(p_Name);

      try {
        if (a_i != null) {
          a_Layer = GameUtils.EnumGet<TAScriptData.eLayer>(a_i);
        }
      }
      catch {
        TADebug.LogError(eTAG, "Layer Error " + a_i);
      }
    }

    return a_Layer;
  }

  /// <summary>
  /// Overload chosen by the fallback's type; this one reads image alignment for the image command.
  /// </summary>
  private TAScriptData.eImageAlign AlignParam_Get(TAScriptData.Command p_Command, string p_Name, TAScriptData.eImageAlign p_DefaultAlign, bool p_bEnableDefaultParam = false) {
    TAScriptData.eImageAlign a_Align = p_DefaultAlign;
    bool a_Done = false;
    if (p_bEnableDefaultParam && !string.IsNullOrEmpty(p_Command.m_DefaultParam)) {
      try {
        a_Align = GameUtils.EnumGet<TAScriptData.eImageAlign>(p_Command.m_DefaultParam);
        a_Done = true;
      }
      catch {
        try {
          a_Align = (TAScriptData.eImageAlign)(int.Parse(p_Command.m_DefaultParam));
          a_Done = true;
        }
        catch {
          TADebug.LogError(eTAG, "Align Error " + p_Command.m_DefaultParam);
        }
      }
    }

    if (!a_Done && p_Command.ParamExist(p_Name)) {
      string a_i = p_Command.ParamString(p_Name);

      try {
        if (a_i != null) {
          a_Align = GameUtils.EnumGet<TAScriptData.eImageAlign>(a_i);
        }
      }
      catch {
        TADebug.LogError(eTAG, "Layer Error " + a_i);
      }
    }

    return a_Align;
  }

  private TalkWindow.eTextMode TextModeParam_Get(TAScriptData.Command p_Command, string p_Name, TalkWindow.eTextMode p_DefaultTextMode, bool p_bEnableDefaultParam = false) {
    TalkWindow.eTextMode a_TextMode = p_DefaultTextMode;
    bool a_Done = false;
    if (p_bEnableDefaultParam && !string.IsNullOrEmpty(p_Command.m_DefaultParam)) {
      try {
        a_TextMode = GameUtils.EnumGet<TalkWindow.eTextMode>(p_Command.m_DefaultParam);
        a_Done = true;
      }
      catch {
        try {
          a_TextMode = (TalkWindow.eTextMode)(int.Parse(p_Command.m_DefaultParam));
          a_Done = true;
        }
        catch {
          TADebug.LogError(eTAG, "TextMode Error " + p_Command.m_DefaultParam);
        }
      }
    }

    if (!a_Done && p_Command.ParamExist(p_Name)) {
      string a_i = p_Command.ParamString(p_Name);

      try {
        if (a_i != null) {
          a_TextMode = GameUtils.EnumGet<TalkWindow.eTextMode>(a_i);
        }
      }
      catch {
        TADebug.LogError(eTAG, "Layer Error " + a_i);
      }
    }

    return a_TextMode;
  }

  /// <summary>
  /// Unlike the other enum readers, this one tries the default parameter whenever
  /// p_bEnableDefaultParam is set, even when it is empty, and accepts names only.
  /// </summary>
  private TalkWindow.eTextAlign AlignParam_Get(TAScriptData.Command p_Command, string p_Name, TalkWindow.eTextAlign p_DefaultAlign, bool p_bEnableDefaultParam = false) {
    TalkWindow.eTextAlign a_Align = p_DefaultAlign;
    bool a_Done = false;
    if (p_bEnableDefaultParam) {
      try {
        a_Align = GameUtils.EnumGet<TalkWindow.eTextAlign>(p_Command.m_DefaultParam);
        a_Done = true;
      }
      catch {
      }
    }

    if (!a_Done && p_Command.ParamExist(p_Name)) {
      string a_i = p_Command.ParamString(p_Name);

      try {
        if (!string.IsNullOrEmpty(a_i)) {
          a_Align = GameUtils.EnumGet<TalkWindow.eTextAlign>(a_i);
        }
      }
      catch {
        TADebug.LogError(eTAG, "Align Error ");
      }
    }

    return a_Align;
  }


  /// <summary>
  /// Nine colour words map to Unity's named colours; any other text is read as hex. Six digits give
  /// RGB with alpha 255, and longer text takes alpha from the top byte; e.g. "ff8000" gives (1,
  /// 0.5, 0, 1) and "40ff0000" gives red at alpha 64/255 ≈ 0.25. Unparseable text is logged and
  /// gives white.
  /// </summary>
  public static Color Parse_Color(string p_ColorStr) {
    Color a_Color = Color.white;

    if (p_ColorStr == "black") {
      a_Color = Color.black;
    }
    else if (p_ColorStr == "blue") {
      a_Color = Color.blue;
    }
    else if (p_ColorStr == "red") {
      a_Color = Color.red;
    }
    else if (p_ColorStr == "magenta") {
      a_Color = Color.magenta;
    }
    else if (p_ColorStr == "green") {
      a_Color = Color.green;
    }
    else if (p_ColorStr == "cyan") {
      a_Color = Color.cyan;
    }
    else if (p_ColorStr == "yellow") {
      a_Color = Color.yellow;
    }
    else if (p_ColorStr == "white") {
      a_Color = Color.white;
    }
    else if (p_ColorStr == "gray") {
      a_Color = Color.gray;
    }
    else {
      try {
        int a_nCol = System.Convert.ToInt32(p_ColorStr, 16);
        int a = 255;
        int r = (a_nCol >> 16) & 0xff;
        int g = (a_nCol >> 8) & 0xff;
        int b = (a_nCol) & 0xff;
        // The length of the text, not the value, decides whether alpha is present, so "00ff0000"
        // has alpha 0.
        if (p_ColorStr.Length > 6) {
          a = (a_nCol >> 24) & 0xff;
        }

        a_Color = new Color(r / 255.0f, g / 255.0f, b / 255.0f, a / 255.0f);
      }
      catch {
        TADebug.LogError(eTAG, "Color Error " + p_ColorStr);
      }
    }

    return a_Color;
  }

  /// <summary>
  /// The enum value has to be below the table's 8 entries.
  /// </summary>
  private Vector3 LayerPosGet(TAScriptData.ePos p_Pos) {
    Vector3 a_Pos = c_LayerPosTable[(int)p_Pos];
    return a_Pos;
  }
  /// <summary>
  /// The enum value has to be below the table's 7 entries.
  /// </summary>
  private Vector3 FukiPosGet(TAScriptData.eFukiPos p_Pos) {
    Vector3 a_Pos = c_FukiPosTable[(int)p_Pos];
    return a_Pos;
  }

  /// <summary>
  /// Removes angle brackets and splits on commas, so "&lt;10,20&gt;" gives (10, 20, 0); components
  /// use float.Parse with the current culture and throw on bad text.
  /// </summary>
  private Vector3 LayerPosGet(string p_Pos) {
    p_Pos = p_Pos.Trim();
    p_Pos = p_Pos.Replace("<", string.Empty);
    p_Pos = p_Pos.Replace(">", string.Empty);
    string[] a_sWork = p_Pos.Split(',');

    Vector3 a_Pos = Vector3.zero;

    if (a_sWork.Length >= 1) {
      a_Pos.x = float.Parse(a_sWork[0]);
    }
    if (a_sWork.Length >= 2) {
      a_Pos.y = float.Parse(a_sWork[1]);
    }
    if (a_sWork.Length >= 3) {
      a_Pos.z = float.Parse(a_sWork[2]);
    }

    return a_Pos;
  }



  // スクリプト実行
  public void Execute(string p_ScriptFileName) {
    // Started by name so that ForceQuit can stop it by the same name.
    StartCoroutine("Execute_Exe", p_ScriptFileName);
  }

  /// <summary>
  /// Parses the text immediately; the empty file name then makes Execute_Exe keep this script
  /// instead of loading one.
  /// </summary>
  public void ExecuteScriptText(string p_ScriptText) {
    m_ScriptText = p_ScriptText;
    m_Script = TAScriptData.CreateFromString(m_ScriptText, null); 
    StartCoroutine("Execute_Exe", string.Empty);
  }


  /// <summary>
  /// Loads the balloon prefab and, when a file name is given, the script; resets the pointer,
  /// variables, layers and windows; then runs commands until end, the last command, ForceQuit or a
  /// skip. Each command finishes, including any wait it performs, before the pointer moves to
  /// a_nNextPtr, which is the following command unless jump or branch commands change it.
  /// </summary>
  private IEnumerator Execute_Exe(string p_ScriptFileName) {
    m_FukidashiPref = ResourceManager.PrefabLoad("TAScript/A_fuki", false);

    if (!string.IsNullOrEmpty(p_ScriptFileName)) {
      m_Script = TAScriptData.Create(p_ScriptFileName, commonBundle);
    }
    m_SoundHelper2 = SoundHelper2.Create(new string[] { }, false, commonBundle);

    // 実行位置に戻す
    m_nRPtr = 0;
    m_nIFCount = 0;
    m_VarDic = new Dictionary<string, object>();
    // The current layer starts at bg, while the highlighted character layer starts at c1.
    m_CurrentLayer = TAScriptData.eLayer.bg;
    m_ActiveLayer = TAScriptData.eLayer.c1;
    m_nFukiDepthOffset = 0;

    AnimEventBind();
    m_bSkip = false;
    Layer_Init();
    m_CurrentLayerInfo = m_LayerInfo[(int)m_CurrentLayer];
    TalkWindow_Init();
    m_bForceQuit = false;

    // コマンド能そこを実行
    bool a_bRun = true;
    // m_bForceQuit is tested only between commands; ForceQuit also stops this coroutine outright.
    while (a_bRun && m_nRPtr < m_Script.command.Count && m_bForceQuit == false) {
      int a_nNextPtr = m_nRPtr + 1;
      TAScriptData.Command a_Cmd = m_Script.command[m_nRPtr];

      if (def.c_bDbgScriptTrace) {
        Debug.Log("[[[ Script " + a_Cmd.m_Cmd + " [" + a_Cmd.m_ScriptLineNo + "] at " + TADebug.TimeRap());
      }

      switch (a_Cmd.m_Cmd) {
      // コメント
      case TAScriptData.eCmd.none:
      break;

      // スクリプト終了
      case TAScriptData.eCmd.end:
        a_bRun = false;
      break;

      // クリア
      case TAScriptData.eCmd.clear:
        // Removes every window and layer image but keeps variables, registered names and sounds.
        TalkWindow_Destroy();
        TalkWindow_Init();
        Layer_Reset();
        break;

      // ウエイト
      case TAScriptData.eCmd.wait:
      {
        // Seconds come from the unnamed parameter or "time", defaulting to 1.
        float a_fTime = FloatParam_Get(a_Cmd, "time", 1.0f, true);
        yield return new WaitForSeconds(a_fTime);
      }
        break;

      case TAScriptData.eCmd.bundle:
        break;

      case TAScriptData.eCmd.bundleDispose:
        if (myBundle != null) {
          AssetBundleManager.Unload(myBundle, true);
          myBundle = null;
        }
        break;

      case TAScriptData.eCmd.soundClip:
      {
        // Registers a label for a sound name, where the first registration of a label wins, and
        // loads the clip into the sound helper; se and bgm later look the sound up by label.
        var a_sName = StringParam_Get(a_Cmd, "name", null, true);
        var a_sLabel = a_Cmd.ParamString("label");
        if (a_sLabel != null && !m_LabelParams.ContainsKey(a_sLabel)) {
          m_LabelParams.Add(a_sLabel, a_sName);
        }
        if (a_sName != null) {
          m_SoundHelper2.Clip_Add(a_sName, null);
        }
      }
      break;

      case TAScriptData.eCmd.soundClipDispose:
      {
        var a_sName = StringParam_Get(a_Cmd, "name", null, true);
        m_SoundHelper2.Clip_Dispose(a_sName);
      }
      break;


      // 文章
      case TAScriptData.eCmd.text:
      {
        // Makes the command's layer current and highlighted, picks the name-tag colour of the
        // current speaker, and opens a talk window. It then waits until the window calls back or a
        // skip is requested. Only fukiMode 0 has a prefab, so any other mode shows nothing and
        // moves on at once.
        bool a_bDrawing = true;
        TAScriptData.eLayer a_nLayer = LayerParam_Get(a_Cmd, "layer", m_CurrentLayer);
        TalkWindow.eTextAlign a_TextAlign = AlignParam_Get(a_Cmd, "align", m_CurrentLayerInfo.textAlign);
        TalkWindow.eTextMode a_TextMode = TextModeParam_Get(a_Cmd, "mode", TalkWindow.eTextMode.mode1);
        Color a_TextColor = ColorParam_Get(a_Cmd, "color", Color.black, true);
        Layer_Change(a_nLayer);
        Layer_ActiveSet(m_CurrentLayer);
        Color a_NameTagColor = Color.white;
        if (m_NameTagColorParams.ContainsKey(m_SpeechCharaName)) {
          a_NameTagColor = m_NameTagColorParams[m_SpeechCharaName];
        }

        GameObject a_prefab = null;

        if (m_CurrentLayerInfo.fukiMode == 0) {
          a_prefab = m_FukidashiPref;
        }

        if (a_prefab != null) {
          // The skip button is offered only while tutorial skip mode is on.
          bool a_SkipEnabled = m_TutoSkipID != null;

          TalkWindow_Add(
            a_prefab, 
            m_CurrentLayerInfo.fukiType,
            m_CurrentLayerInfo.fukiDir,
            m_CurrentLayerInfo.fukiColor,
            m_nCaretType,
            m_SpeechCharaName,
            m_CurrentLayerInfo.fukiPos,
            (TAScriptData.CommandText)a_Cmd,
            a_TextMode,
            a_TextAlign,
            a_NameTagColor,
            a_TextColor,
            m_nFukiDepthOffset,
            () => {
              a_bDrawing = false;
            },
            a_SkipEnabled
          );

          // On skip the loop ends without waiting for the window's callback; the window remains
          // until the skip handling destroys it.
          while (a_bDrawing) {
            if (m_bSkip) {
              a_bDrawing = false;
              break;
            }
            else {
              yield return 0;
            }
          }
        }
      }
      break;

      case TAScriptData.eCmd.textClear:
      {
        // Scrolls every window out, waits for its half-time callback, then destroys all windows
        // and starts an empty list with the limit back at 3.
        bool a_bScrollOut = true;
        TalkWindow_ScrollOut(() => {
          a_bScrollOut = false;
        });

        while (a_bScrollOut) {
          yield return 0;
        }

        TalkWindow_Init();
      }
      break;

      // ひげ位置、プリセットできる
      case TAScriptData.eCmd.caret:
        {
          m_nCaretType = (int)IntParam_Get(a_Cmd, "type", 0, true);
        }
        break;

      // レイヤ変更
      case TAScriptData.eCmd.layer:
      {
        // Makes the layer current, then applies each property with the layer's stored value as
        // fallback, so omitted parameters keep their present state. pos sets the position, and px
        // and py then override single axes.
        TAScriptData.eLayer a_Layer   = LayerParam_Get(a_Cmd, "layer", m_CurrentLayer, true);
        Layer_Change(a_Layer);

        if (a_Layer == TAScriptData.eLayer.item) {
          SoundHelper.instance.SePlay(SoundHelper.eNo.se_ui_select);
        }

        Vector3 a_Pos        = PositionParam_Get(a_Cmd, "pos", m_CurrentLayerInfo.pos);
        a_Pos.x = FloatParam_Get(a_Cmd, "px", a_Pos.x);
        a_Pos.y = FloatParam_Get(a_Cmd, "py", a_Pos.y);
        Layer_PosSet(a_Layer, a_Pos);

        Vector3 a_Scale      = ScaleParam_Get(a_Cmd, "scale", m_CurrentLayerInfo.scale);
        Layer_ScaleSet(a_Layer, a_Scale);

        Vector3 a_Rot        = RotationParam_Get(a_Cmd, "rot", m_CurrentLayerInfo.rot);
        Layer_RotSet(a_Layer, a_Rot);

        // With move on, the image eases over 0.2 s to mx and my on each axis that differs from the
        // position just stored; the stored position is not changed by this move.
        bool a_bMove = BoolParam_Get(a_Cmd, "move", false, true);
        if (a_bMove) {
          Vector3 a_MPos = Vector3.zero;
          a_MPos.x = FloatParam_Get(a_Cmd, "mx", 0.0f);
          a_MPos.y = FloatParam_Get(a_Cmd, "my", 0.0f);
          GameObject a_Go = m_CurrentLayerInfo.image;
          if (a_MPos.x != m_CurrentLayerInfo.pos.x) {
            iTween.MoveTo(a_Go, iTween.Hash(
              "x", a_MPos.x,
              "islocal", true,
              "easetype", iTween.EaseType.easeOutQuad,
              "time", 0.2f
            ));
          }
          if (a_MPos.y != m_CurrentLayerInfo.pos.y) {
            iTween.MoveTo(a_Go, iTween.Hash(
              "y", a_MPos.y,
              "islocal", true,
              "easetype", iTween.EaseType.easeOutQuad,
              "time", 0.2f
            ));
          }
        }

        // Visibility, priority, alpha and active follow the same fallback rule; active takes
        // effect only when this layer is not already the highlighted one.
        bool a_bVisible = VisibleParam_Get(a_Cmd, m_CurrentLayerInfo.visible);
        Layer_VisibleSet(a_Layer, a_bVisible);

        int a_nDepth = IntParam_Get(a_Cmd, "prio", m_CurrentLayerInfo.depth);
        Layer_DepthSet(a_Layer, a_nDepth);

        float a_fAlpha = FloatParam_Get(a_Cmd, "alpha", m_CurrentLayerInfo.alpha);
        Layer_AlphaSet(a_Layer, a_fAlpha);

        bool a_bActive = BoolParam_Get(a_Cmd, "active", m_CurrentLayerInfo.active, true);
        Layer_ActiveSet(a_Layer, a_bActive);
      }
      break;

      // フォント選択
      case TAScriptData.eCmd.font:
        break;

      // 画像指定（生成）
      case TAScriptData.eCmd.image:
      {
        // Resolves the src label through the imagename maps, destroys any old image on the target
        // layer, and instantiates the prefab under the anchor chosen by align. If the prefab does
        // not load, it builds a bare root with one UITexture and waits for an asynchronous image
        // load. Then it records texture depths and applies pivot, scale, rotation, priority and
        // alpha.
        string a_Prefab = a_Cmd.ParamString("src");
        string a_Path = StringParam_Get(a_Cmd, "path", string.Empty, true);
        string a_PrefabName = string.Empty;
        string a_TextureName = string.Empty;
        // The texture name is looked up by the original label before a_Prefab is replaced by the
        // mapped prefab name.
        if (m_TextureNameParams.ContainsKey(a_Prefab)) {
          a_TextureName = m_TextureNameParams[a_Prefab];
        }
        if (m_ImageNameParams.ContainsKey(a_Prefab)) {
          a_PrefabName = m_ImageNameParams[a_Prefab];
          a_Prefab = a_PrefabName;
        }
        TAScriptData.eLayer a_nLayer = LayerParam_Get(a_Cmd, "layer", m_CurrentLayer, true);
        // Priority and alpha fall back to the current layer's values, which can belong to a
        // different layer than the target.
        int a_nDepth = IntParam_Get(a_Cmd, "prio", m_CurrentLayerInfo.depth);
        float a_fAlpha = FloatParam_Get(a_Cmd, "alpha", m_CurrentLayerInfo.alpha);

        LayerInfo a_LayerInfo = m_LayerInfo[(int)a_nLayer];
        if (a_LayerInfo.image != null) {
          Destroy(a_LayerInfo.image);
          a_LayerInfo.image = null;
        }

        TADebug.Log(eTAG, "a_Prefab = " + a_Prefab);
        TADebug.Log(eTAG, "a_TextureName = " + a_TextureName);
        TADebug.Log(eTAG, "a_Path = " + a_Path);

        Vector3 a_Scale = ScaleParam_Get(a_Cmd, "scale", m_CurrentLayerInfo.scale);
        Vector3 a_Rot = RotationParam_Get(a_Cmd, "rot", m_CurrentLayerInfo.rot);
        string a_EaseStr = StringParam_Get(a_Cmd, "easetype", string.Empty);
        TAScriptData.eImageAlign a_ImageAlign = AlignParam_Get(a_Cmd, "align", TAScriptData.eImageAlign.center);
        Transform a_AnchorP = null;
        string a_PivotStr;
        switch (a_ImageAlign) {
        case TAScriptData.eImageAlign.center:
          a_PivotStr = "center";
          a_AnchorP = anchorCenter.transform;
          break;
        case TAScriptData.eImageAlign.top:
          a_PivotStr = "top";
          a_AnchorP = anchorTop.transform;
          break;
        case TAScriptData.eImageAlign.bottom:
          a_PivotStr = "bottom";
          a_AnchorP = anchorBottom.transform;
          break;
        default:
          a_PivotStr = "center";
          a_AnchorP = anchorCenter.transform;
          break;
        }

        // An explicit pivot overrides the one implied by align; unknown names become Center.
        a_PivotStr = StringParam_Get(a_Cmd, "pivot", a_PivotStr);
        UIWidget.Pivot a_Pivot;
        switch (a_PivotStr) {
          case "top" :
            a_Pivot = UIWidget.Pivot.Top;
            break;
          case "bottom" :
            a_Pivot = UIWidget.Pivot.Bottom;
            break;
          case "center" :
            a_Pivot = UIWidget.Pivot.Center;
            break;
          default :
            a_Pivot = UIWidget.Pivot.Center;
            break;
        }

        a_LayerInfo.pivot = a_Pivot;
        a_LayerInfo.name = a_Prefab;
        // Placed at the current layer's stored position under the chosen anchor.
        a_LayerInfo.image = ResourceManager.PrefabLoadAndInstantiate(a_Prefab, m_CurrentLayerInfo.pos, a_AnchorP);

        if (a_LayerInfo.image != null) {
          a_LayerInfo.image.GetComponentInChildren<UITexture>().mainTexture = ResourceManager.TextureLoad(a_TextureName, true); 
          a_LayerInfo.image.SetActive(a_LayerInfo.visible);
        }
        else {
          GameObject a_Root = new GameObject(a_Prefab);
          GameUtils.AttachChild(a_AnchorP.gameObject, a_Root);
          GameObject a_Go = new GameObject("Tex");
          GameUtils.AttachChild(a_Root, a_Go);
          UITexture a_UITex = a_Go.AddComponent<UITexture>();
          // The script waits here until the load callback has set the layer's image.
          bool a_bLoading = true;
          HotdogResourceManager.Image_LoadAsync(a_Prefab, (tex) => {
            a_UITex.mainTexture = ResourceManager.TextureLoad(a_Prefab, true);
            a_UITex.MakePixelPerfect();
            a_LayerInfo.image = a_Root;
            a_LayerInfo.image.SetActive(a_LayerInfo.visible);
            a_bLoading = false;
            return;
          });

          while (a_bLoading) {
            yield return 0;
          }
        }

        // Captured after loading, so texDepth keeps each texture's own depth; Layer_DepthSet then
        // adds the priority to it, e.g. a texture at depth 3 with prio 5 becomes 8.
        a_LayerInfo.textures = a_LayerInfo.image.GetComponentsInChildren<UITexture>();

        if (a_LayerInfo.textures != null) {
          a_LayerInfo.texDepth = new int[a_LayerInfo.textures.Length];
          for (int i = 0; i < a_LayerInfo.textures.Length; ++i) {
            a_LayerInfo.texDepth[i] = a_LayerInfo.textures[i].depth;
            Vector3 a_Pos = a_LayerInfo.textures[i].transform.localPosition;
            // The position is saved and restored around the pivot change, so each texture keeps
            // its local position.
            a_LayerInfo.textures[i].pivot = a_Pivot;
            a_LayerInfo.textures[i].transform.localPosition = a_Pos;
          }
        }

        if (!string.IsNullOrEmpty(a_EaseStr)) {
          a_LayerInfo.image.transform.localScale = Vector3.zero;
          // easetype has to name an iTween.EaseType; the image then grows from zero to the target
          // scale over 0.5 s.
          iTween.EaseType a_EaseType = GameUtils.EnumGet<iTween.EaseType>(a_EaseStr);

          iTween.ScaleTo(a_LayerInfo.image.gameObject, iTween.Hash(
            "scale", a_Scale,
            "islocal", true,
            "time", 0.5f,
            "easetype", a_EaseType
          ));

        }
        else {
          a_LayerInfo.image.transform.localScale = a_Scale;
        }
        a_LayerInfo.scale = a_Scale;
        a_LayerInfo.image.transform.localRotation = Quaternion.Euler(a_Rot);
        Layer_DepthSet(a_nLayer, a_nDepth);
        Layer_AlphaSet(a_nLayer, a_fAlpha);
      }
      break;

      // 画像指定（表示名）
      case TAScriptData.eCmd.imagename:
        {
          // Maps a label to a prefab name and/or a texture name; Dictionary.Add throws
          // ArgumentException when the same label is registered twice.
          var a_PrefabName = StringParam_Get(a_Cmd, "name", null, true);
          var a_Label = a_Cmd.ParamString("label");
          var a_TextureName = a_Cmd.ParamString("texture");
          if (!string.IsNullOrEmpty(a_PrefabName)) {
            m_ImageNameParams.Add(a_Label, a_PrefabName);
          }
          if (!string.IsNullOrEmpty(a_TextureName)) {
            m_TextureNameParams.Add(a_Label, a_TextureName);
          }
        }
        break;

      // name tag color
      case TAScriptData.eCmd.nametagcolor:
      {
        // Replaces any earlier colour for the same speaker by removing it before adding.
        Color a_Color = ColorParam_Get(a_Cmd, "nametagcolor", Color.black, true);
        String a_SpeakerName = a_Cmd.ParamString("name");
        if (m_NameTagColorParams.ContainsKey(a_SpeakerName)) {
          m_NameTagColorParams.Remove(a_SpeakerName);
        }
        m_NameTagColorParams.Add(a_SpeakerName, a_Color);
      }
        break;

      // 画像消去
      case TAScriptData.eCmd.imageDispose:
      {
        // With an easetype the image shrinks to zero over 0.5 s, and iTween then calls
        // onEaseEndAndDestroyLayer on this object with the layer; without one it is destroyed at
        // once. The stored scale returns to one in both cases.
        TAScriptData.eLayer a_nLayer = LayerParam_Get(a_Cmd, "layer", m_CurrentLayer, true);
        string a_EaseTypeStr = StringParam_Get(a_Cmd, "easetype", string.Empty);

        if (m_LayerInfo[(int)a_nLayer].image != null) {
          if (!string.IsNullOrEmpty(a_EaseTypeStr)) {
            iTween.EaseType a_EaseType = GameUtils.EnumGet<iTween.EaseType>(a_EaseTypeStr);
            iTween.ScaleTo(m_LayerInfo[(int)a_nLayer].image.gameObject, iTween.Hash(
              "scale", Vector3.zero,
              "islocal", true,
              "time", 0.5f,
              "easetype", a_EaseType,
              "oncompletetarget", gameObject,
              "oncomplete", "onEaseEndAndDestroyLayer",
              "oncompleteparams", a_nLayer
            ));
          }
          else {
            onEaseEndAndDestroyLayer(a_nLayer);
          }
        }
        m_LayerInfo[(int)a_nLayer].scale = Vector3.one;
      }
      break;

      // アクション実行
      case TAScriptData.eCmd.action:
      {
        TAScriptData.eLayer a_nLayer = LayerParam_Get(a_Cmd, "layer", m_CurrentLayer, true);
        LayerInfo a_LayerInfo = m_LayerInfo[(int)a_nLayer];
        TAScriptData.eAction a_Action = ActionParam_Get(a_Cmd, "type", TAScriptData.eAction.no, true);
        ActionExe(a_nLayer, a_Action);
      }
      break;

      // ポーズ変更
      case TAScriptData.eCmd.pose:
        {
          // Makes the layer current; in normal mode it reads the pose type and formats a trigger
          // name from it, e.g. pose 0 gives "pose01".
          TAScriptData.eLayer a_nLayer = LayerParam_Get(a_Cmd, "layer", m_CurrentLayer, true);
          LayerInfo a_LayerInfo = m_LayerInfo[(int)a_nLayer];

          Layer_Change(a_nLayer);

          int a_nMode = (int)ModeParam_Get(a_Cmd, "mode", TAScriptData.eMode.normal, true);
          int a_nPose = 0;
          if (a_nMode == 0) {
            a_nPose = (int)PoseParam_Get(a_Cmd, "type", TAScriptData.ePose.no, true);
          }
          string a_Trigger1 = string.Format("pose{0:00}", a_nPose + 1);
        }
        break;

      // 目のアニメ
      case TAScriptData.eCmd.eye:
      break;

      // 口のアニメ
      case TAScriptData.eCmd.mouse:
        break;

      // 手前に持ってくる
      case TAScriptData.eCmd.front:
        break;

      // トランジション
      case TAScriptData.eCmd.trans:
        break;

      case TAScriptData.eCmd.movespeed:
        // Stores a target and duration for the next move command only.
        m_MoveSpeedChange = true;
        m_MovePos = PositionParam_Get(a_Cmd, "pos", m_CurrentLayerInfo.pos, true);
        m_MoveTime = FloatParam_Get(a_Cmd, "time", 0);
        break;


      // 移動
      case TAScriptData.eCmd.move:
      {
        // The fallback position comes from the current layer, while the image moved is the one on
        // the layer named by "layer", which defaults to the current layer.
        Vector3 a_ToPos = PositionParam_Get(a_Cmd, "pos", m_CurrentLayerInfo.pos, true);
        TAScriptData.eLayer a_nLayer = LayerParam_Get(a_Cmd, "layer", m_CurrentLayer);
        Image_Move(a_nLayer, a_ToPos);
      }
      break;

      // スケール(thanksダイエット連動)
      case TAScriptData.eCmd.scaling:
      {
        // Needs an image with "pivot_null" and "null" children. With no type, "null" moves to
        // minus the pivot's y at scale 1; with hiki, it moves to y 0 at scale 0.7.
        TAScriptData.eScaling a_nType = ScalingParam_Get(a_Cmd, "type", TAScriptData.eScaling.no, true);
        TAScriptData.eLayer a_nLayer = LayerParam_Get(a_Cmd, "layer", m_CurrentLayer);
        LayerInfo a_LayerInfo = m_LayerInfo[(int)a_nLayer];
        
        GameObject a_go = a_LayerInfo.image;

        float a_fPivotY = a_go.transform.FindChild("pivot_null").transform.localPosition.y;
        Transform a_cam = a_go.transform.FindChild("null");

        if ( a_nType == 0 ) {
          //属性なしなら通常
          a_cam.localPosition = new Vector3( a_cam.localPosition.x, -a_fPivotY , a_cam.localPosition.z );
          a_cam.localScale = new Vector3( 1f, 1f, 1f ) ;
        }
        else if ( a_nType == TAScriptData.eScaling.hiki ) {
          //引きの表示
          a_cam.localPosition = new Vector3( a_cam.localPosition.x, 0f, a_cam.localPosition.z );
          a_cam.localScale = new Vector3( 0.7f, 0.7f, 0.7f ) ;
        }
      }
      break;

      // プライオリティ変更
      case TAScriptData.eCmd.prio:
        break;

      // クロスフェード
      case TAScriptData.eCmd.xfade:
      {
        // Runs in the background; the script continues at once while the cross-fade plays.
        TAScriptData.eLayer a_nToFront = LayerParam_Get(a_Cmd, "front", TAScriptData.eLayer.bg2);
        TAScriptData.eLayer a_nToBack = LayerParam_Get(a_Cmd, "back", TAScriptData.eLayer.bg);
        float a_fTime = FloatParam_Get(a_Cmd, "time", 1.0f);
  
        XFade_Start(a_nToFront, a_nToBack, a_fTime);
      }
      break;

      // フェードイン
      case TAScriptData.eCmd.fadein:
      {
        // Without a layer the full-screen fade runs; with a layer, that layer's image tints toward
        // the colour. The delay holds the script, the fade itself does not, and a prio below 0
        // leaves the fade depth as it is.
        TAScriptData.eLayer a_nLayer = LayerParam_Get(a_Cmd, "layer", TAScriptData.eLayer.nothing);
        Color a_Color = ColorParam_Get(a_Cmd, "col", new Color(1, 1, 1, 1), true);
        float a_fTime = FloatParam_Get(a_Cmd, "time", 1.0f);
        float a_fDelay = FloatParam_Get(a_Cmd, "delay", 0.0f);
        int a_nPrio = IntParam_Get(a_Cmd, "prio", -1);

        if (a_fDelay > 0) {
          yield return new WaitForSeconds(a_fDelay);
        }

        if (a_nLayer == TAScriptData.eLayer.nothing) {
          fade.FadeIn(a_Color, a_fTime);
        }
        else {
          Fade_Start(a_nLayer, a_Color, a_fTime);
        }

        if (a_nPrio >= 0) {
          fade.DepthSet(a_nPrio);
        }
      }
      break;

      // フェードアウト
      case TAScriptData.eCmd.fadeout:
      {
        TAScriptData.eLayer a_nLayer = LayerParam_Get(a_Cmd, "layer", TAScriptData.eLayer.nothing);
        // Defaults to transparent black, unlike fadein's opaque white.
        Color a_Color = ColorParam_Get(a_Cmd, "col", new Color(0, 0, 0, 0), true);
        float a_fTime = FloatParam_Get(a_Cmd, "time", 1.0f);
        float a_fDelay = FloatParam_Get(a_Cmd, "delay", 0.0f);
        int a_nPrio = IntParam_Get(a_Cmd, "prio", -1);

        if (a_fDelay > 0) {
          yield return new WaitForSeconds(a_fDelay);
        }

        if (a_nLayer == TAScriptData.eLayer.nothing) {
          fade.FadeOut(a_Color, a_fTime, true);
        }
        else {
          Fade_Start(a_nLayer, a_Color, a_fTime);
        }

        if (a_nPrio >= 0) {
          fade.DepthSet(a_nPrio);
        }
      }
      break;

      // フェードリセット
      case TAScriptData.eCmd.fadeReset:
        fade.Clear();
        break;

      // エフェクト表示
      case TAScriptData.eCmd.effect:
      {
        string a_sFile = StringParam_Get(a_Cmd, "file", null, true);
        FxDraw.Create(a_sFile, anchorCenter.transform, Vector3.zero, 24);
      }
      break;

      case TAScriptData.eCmd.ewait:
        break;

      case TAScriptData.eCmd.twait:
        // Waits for any press still held to be released, then for a new press.
        TADebug.Log(eTAG, "TAScriptData.eCmd.twait " + TouchPad.GetMouseButton(0) + ", @" + Time.unscaledTime);
        while (TouchPad.GetMouseButton(0)) {
          yield return 0;
        }
        TADebug.Log(eTAG, "TAScriptData.eCmd.twait(B) " + TouchPad.GetMouseButtonDown(0) + ", @" + Time.unscaledTime);

        while (!TouchPad.GetMouseButtonDown(0)) {
          yield return 0;
        }
        TADebug.Log(eTAG, "TAScriptData.eCmd.twait End , @" + Time.unscaledTime);
        break;

      case TAScriptData.eCmd.upwait:
        // Waits for a release, including the release of a press that began before this command.
        while (!TouchPad.GetMouseButtonUp(0)) {
          yield return 0;
        }
        break;

      // SE
      case TAScriptData.eCmd.se:
      {
        // Plays only names registered by soundClip; an unknown label does nothing, and a missing
        // name makes ContainsKey throw ArgumentNullException.
        string a_Name = StringParam_Get(a_Cmd, "name", null, true);
        string a_SoundName = null;
        if (m_LabelParams.ContainsKey(a_Name)) {
          a_SoundName = m_LabelParams[a_Name];
          Se_Start(a_SoundName);
        }
      }
      break;

      // BGM
      case TAScriptData.eCmd.bgm:
      {
        // BGMを再生
        int a_Tempo = IntParam_Get(a_Cmd, "tempo", 120);
        // Tempo 120 means normal pitch; see Bgm_Tempo.
        string a_Name = StringParam_Get(a_Cmd, "name", null, true);
        string a_SoundName = null;
        if (m_LabelParams.ContainsKey(a_Name)) {
          a_SoundName = m_LabelParams[a_Name];
          Bgm_Start(a_SoundName, a_Tempo);
        }
      }
      break;

      case TAScriptData.eCmd.bgmStop:
      {
        // BGMを停止
        float a_FadeTime = FloatParam_Get(a_Cmd, "time", 0, true);
        Bgm_Stop(a_FadeTime);
      }
      break;

      // テンポ変更
      case TAScriptData.eCmd.bgmTempo:
      {
        int a_Tempo = IntParam_Get(a_Cmd, "tempo", 120, true);
        Bgm_Tempo(a_Tempo);
      }
      break;

      // 音量変更
      case TAScriptData.eCmd.bgmVolume:
      {
        float a_Vol = FloatParam_Get(a_Cmd, "vol", 1.0f, true);
        Bgm_Volume(a_Vol);
      }
      break;

      // ふきだしの色やモードを変える
      case TAScriptData.eCmd.fuki:
      {
        // Updates one layer's balloon settings together with the manager-wide speaker name, depth
        // offset and window limit. dir stays -1 (no pointer, height from text) unless given, and
        // name falls back to empty, so a fuki without a name clears the speaker.
        int a_fukiTypeWork = IntParam_Get(a_Cmd, "type", m_CurrentLayerInfo.fukiType, true);
        TAScriptData.eLayer a_nLayer = LayerParam_Get(a_Cmd, "layer", m_CurrentLayer);
        Layer_Change(a_nLayer);

        string a_FukiName = StringParam_Get(a_Cmd, "name", string.Empty);
        Color a_Color = ColorParam_Get(a_Cmd, "color", m_CurrentLayerInfo.fukiColor);
        int a_FukiMode = IntParam_Get(a_Cmd, "mode", m_CurrentLayerInfo.fukiMode);
        int a_FukiDir = -1;

        if (!isEmptyParam(a_Cmd, "dir")) {
          a_FukiDir = IntParam_Get(a_Cmd, "dir", m_CurrentLayerInfo.fukiDir);
        }
        int a_nFukiDepthOffset = IntParam_Get(a_Cmd, "depthOffset", m_nFukiDepthOffset);
        m_nFukiDepthOffset = a_nFukiDepthOffset;
        int a_nWindowMaxTmp = IntParam_Get(a_Cmd, "windowMax", TalkWindow_WindowMaxGet());
        TalkWindow_WindowMaxSet(a_nWindowMaxTmp);
        Vector3 a_FukiPos = FukiPositionParam_Get(a_Cmd, "pos", m_CurrentLayerInfo.fukiPos, true);

        m_LayerInfo[(int)a_nLayer].fukiType = a_fukiTypeWork;
        m_LayerInfo[(int)a_nLayer].fukiColor = a_Color;
        m_LayerInfo[(int)a_nLayer].fukiPos = a_FukiPos;
        m_LayerInfo[(int)a_nLayer].fukiMode = a_FukiMode;
        m_LayerInfo[(int)a_nLayer].fukiDir = a_FukiDir;
        m_SpeechCharaName = a_FukiName;
      }
      break;

      // 選択肢指定
      case TAScriptData.eCmd.sel:
        break;

      // スクリプト実行
      case TAScriptData.eCmd.btn:
        break;

      // ジャンプテーブル用ラベル
      case TAScriptData.eCmd.label:
        break;

      // ラベルにジャンプ
      case TAScriptData.eCmd.jump:
      {
        // Labels may be written with a leading '@'; an unknown label is logged and execution
        // continues with the following command.
        string a_Label = StringParam_Get(a_Cmd, "label", null, true);
        if (a_Label[0] == '@') {
          a_Label = a_Label.Substring(1);
        }

        if (m_Script.jumpTable.ContainsKey(a_Label)) {
          a_nNextPtr = m_Script.jumpTable[a_Label];
        }
        else {
          TADebug.LogError(eTAG, "Jump label error at " + m_nRPtr + ". " + a_Label);
        }
      }
      break;

      // 条件分岐
      case TAScriptData.eCmd.If:
      {
        // Each If raises the nesting depth. A false condition jumps to the matching Else, Elif or
        // Endif found by FindNextIf, and that command runs next: an Else lets its body run and an
        // Elif tests its own condition.
        bool a_bCondition = ConditionCheck(a_Cmd);
        m_nIFCount++;
        m_nIFCountCurrent = m_nIFCount;
        if (!a_bCondition) {
          a_nNextPtr = FindNextIf(m_nRPtr);
        }
      }
      break;

      case TAScriptData.eCmd.Else:
      {
        if (m_nIFCount <= 0) {
          TADebug.LogError(eTAG, "Else nest Error."+ m_nRPtr);
        }
      }
      break;

      case TAScriptData.eCmd.Elif:
      {
        if (m_nIFCount <= 0) {
          TADebug.LogError(eTAG, "Elif nest Error."+ m_nRPtr);
        }

        bool a_Cond = ConditionCheck(a_Cmd);

        if (!a_Cond) {
          a_nNextPtr = FindNextIf(m_nRPtr);
        }
      }
      break;

      case TAScriptData.eCmd.Endif:
        if (m_nIFCount <= 0) {
          TADebug.LogError(eTAG, "Endif nest Error."+ m_nRPtr);
        }
        m_nIFCount--;
        m_nIFCountCurrent = m_nIFCount;
        break;

      // Ifをとばす
      case TAScriptData.eCmd.JumpEndif:
        // Jumps forward to the Endif that closes the depth recorded in m_nIFCountCurrent.
        a_nNextPtr = FindEndif(m_nRPtr);
        break;

      case TAScriptData.eCmd.varDef:
      {
        // Declares or overwrites a variable whose type ("integer", "float" or "string") fixes how
        // later commands parse its value; an unknown type defines nothing.
        string a_nPresetName = StringParam_Get(a_Cmd, "name", null, true);
        string a_nValueType = StringParam_Get(a_Cmd, "type", null);
        object a_nDefValue = null;
        if (a_nValueType == "integer") {
          a_nDefValue = IntParam_Get(a_Cmd, "value", 0);
        }
        else if (a_nValueType == "float") {
          a_nDefValue = FloatParam_Get(a_Cmd, "value", 0);
        }
        else if (a_nValueType == "string") {
          a_nDefValue = StringParam_Get(a_Cmd, "value", string.Empty);
        }

        if (!string.IsNullOrEmpty(a_nPresetName) && a_nDefValue != null) {
          if (m_VarDic.ContainsKey(a_nPresetName)) {
            m_VarDic[a_nPresetName] = a_nDefValue;
          }
          else {
            m_VarDic.Add(a_nPresetName, a_nDefValue);
          }
        }
      }
      break;

      case TAScriptData.eCmd.varSet:
      {
        string a_nPresetName = StringParam_Get(a_Cmd, "name", null, true);
        object a_nDefValue = null;
        if (string.IsNullOrEmpty(a_nPresetName)) {
          TADebug.LogError(eTAG, "varSet var error ");
          break;
        }
        // Indexing an undefined name throws KeyNotFoundException. The new value is parsed as the
        // existing type, so a string variable stays a string.
        object a_nPresetValue = m_VarDic[a_nPresetName];
        if (a_nPresetValue is int) {
          a_nDefValue = IntParam_Get(a_Cmd, "value", 0);
        }
        else if (a_nPresetValue is float) {
          a_nDefValue = FloatParam_Get(a_Cmd, "value", 0);
        }
        else if (a_nPresetValue is string) {
          a_nDefValue = StringParam_Get(a_Cmd, "value", string.Empty);
        }

        if (a_nDefValue == null) {
          TADebug.LogError(eTAG, "varSet value error");
          break;
        }

        m_VarDic[a_nPresetName] = a_nDefValue;
      }
      break;

      case TAScriptData.eCmd.varAdd:
      {
        // Adds for int and float and appends for strings; e.g. int 3 with value 2 becomes 5, and
        // "ab" with "c" becomes "abc". The name is read only from the named parameter here.
        string a_nPresetName = StringParam_Get(a_Cmd, "name", null);
        object a_nDefValue = null;
        if (string.IsNullOrEmpty(a_nPresetName)) {
          TADebug.LogError(eTAG, "varAdd var error ");
          break;
        }
        object a_nPresetValue = m_VarDic[a_nPresetName];
        if (a_nPresetValue is int) {
          int a_Work = IntParam_Get(a_Cmd, "value", 0);
          a_nDefValue = (int)a_nPresetValue + a_Work;
        }
        else if (a_nPresetValue is float) {
          float a_Work = FloatParam_Get(a_Cmd, "value", 0);
          a_nDefValue = (float)a_nPresetValue + a_Work;
        }
        else if (a_nPresetValue is string) {
          string a_Work = StringParam_Get(a_Cmd, "value", string.Empty);
          a_nDefValue = (string)a_nPresetValue + a_Work;
        }

        if (a_nDefValue == null) {
          TADebug.LogError(eTAG, "varAdd value error");
          break;
        }

        m_VarDic[a_nPresetName] = a_nDefValue;
      }
      break;

      // 会話ウィンドウ表示
      case TAScriptData.eCmd.dialog:
        {
          // Without name and path, a yes/no dialog shows message with button0 and button1.
          // Otherwise the prefab at path + name opens, with its "window" child placed at px and
          // py. The script waits until the dialog has closed, and the pressed button's tag feeds
          // the dialogYes and dialogNo conditions.
          TADebug.Log(eTAG, "TAScriptData.eCmd.dialog >>> ");
          string a_sMessage  = StringParam_Get(a_Cmd, "message", string.Empty, true);
          string a_sName  = StringParam_Get(a_Cmd, "name", null, true);
          string a_sPath = StringParam_Get(a_Cmd, "path", null, true);
          string a_sButton0 = StringParam_Get(a_Cmd, "button0", "いいえ");
          string a_sButton1 = StringParam_Get(a_Cmd, "button1", "はい");
          float a_fX = FloatParam_Get(a_Cmd, "px", 0, true);
          float a_fY = FloatParam_Get(a_Cmd, "py", 0, true);
          int a_nPositive = IntParam_Get(a_Cmd, "positive", 1);
          bool a_UseLife = BoolParam_Get(a_Cmd, "uselife", false);

          Vector3 a_Pos = new Vector3(a_fX, a_fY, 0);

          bool a_bDialogRun = true;
          while (a_bDialogRun) {
            if (string.IsNullOrEmpty(a_sName) && string.IsNullOrEmpty(a_sPath)) {
              yield return DialogYesNo_Open(a_sMessage, a_sButton0, a_sButton1);
            }
            else {
              yield return Dialog_Open(a_sName, a_sPath, a_Pos);
            }
            a_bDialogRun = false;
          }

          TADebug.Log(eTAG, "TAScriptData.eCmd.dialog <<< ");

        }
        break;

      // スクリプトから呼ばれるコマンド
      case TAScriptData.eCmd.cmd:
        // Hands the command to the host and waits until the host calls back; without a host
        // callback the command is passed over.
        if (onScriptCommandCallback != null) {
          bool a_bCmdRun = true;
          string a_sCmd  = StringParam_Get(a_Cmd, "cmd", string.Empty, true);
          string a_sParam  = StringParam_Get(a_Cmd, "param", null);

          onScriptCommandCallback(a_Cmd, a_sCmd, a_sParam,
          delegate(int res) {
            a_bCmdRun = false;
          });

          while (a_bCmdRun) {
            yield return 0;
          }
        }
      break;
      }

      m_nRPtr = a_nNextPtr;

      // A skip request ends the normal loop after the current command completes.
      if (m_bSkip) {
        break;
      }
    }

    // 0 reports a normal finish and -1 a skip.
    int a_nRes = 0;
    // スキップ中は、実行できないコマンドがあるのでここで処理
    if (m_bSkip) {
      a_nRes = -1;

      // Walks the remaining commands in order, ignoring branches and jumps, and forwards only cmd
      // commands whose name is in the list below, waiting for each host callback.
      while (m_nRPtr < m_Script.command.Count) {
        int a_nNextPtr = m_nRPtr + 1;
        TAScriptData.Command a_Cmd = m_Script.command[m_nRPtr];

        if (def.c_bDbgScriptTrace) {
          Debug.Log("[[[ ScriptSkip " + a_Cmd.m_Cmd + " [" + a_Cmd.m_ScriptLineNo + "] at " + TADebug.TimeRap());
        }
        TAScriptData.eCmd a_Command = a_Cmd.m_Cmd;
        switch (a_Command) {
        case TAScriptData.eCmd.cmd:
          
          if (onScriptCommandCallback != null) {
            string a_sCmd  = StringParam_Get(a_Cmd, "cmd", string.Empty, true);
            string a_sParam  = StringParam_Get(a_Cmd, "param", null);

            var isEffective = new List<string> {
              "item_get",
              "partyTmpCatAdd",
              "tuto_end",
              "feauture",
              "cat_lp_set",
              "cat_get",
              "statePause"
            };

            if (isEffective.IndexOf(a_sCmd) != -1) {
              bool a_bCmdRun = true;

              onScriptCommandCallback(a_Cmd, a_sCmd, a_sParam,
                                      delegate(int res) {
                                          a_bCmdRun = false;
                                      });

              while (a_bCmdRun) {
                yield return 0;
              }
            }
          }
          break;
        }

        m_nRPtr = a_nNextPtr;
      }

      // Windows are removed once the skipped commands have been walked.
      TalkWindow_Destroy();
    }

    if (onScriptFinishCallback != null) {
      onScriptFinishCallback(a_nRes);
    }
  }

  // 条件判定
  private bool ConditionCheck(TAScriptData.Command p_Command) {
    // Reads the "_exp_" parameter: success, true, false, dialogYes and dialogNo are decided
    // directly. Any other text falls back to the default parameter, which has to be eq or not,
    // with name and value; the value is parsed as the variable's stored type, so int 3 with "eq"
    // and value 3 is true. Undefined variables, missing names and other operators give false.
    bool a_bResult = false;
    string a_sExp = p_Command.m_Params["_exp_"].Trim();
    if (string.IsNullOrEmpty(a_sExp)) {
      return false;
    }

    a_bResult = false;
    if (a_sExp == "success") {
      a_bResult = true;
    }
    else if (a_sExp == "dialogYes") {
      a_bResult = m_nDialogResult == "yes";
    }
    else if (a_sExp == "dialogNo") {
      a_bResult = m_nDialogResult == "no";
    }
    else if (a_sExp == "true") {
      a_bResult = true;
    }
    else if (a_sExp == "false") {
      a_bResult = false;
    }
    else {
      a_sExp = p_Command.m_DefaultParam;
      if (a_sExp == "eq" || a_sExp == "not") {
        string a_sName = StringParam_Get(p_Command, "name", null);
        if (string.IsNullOrEmpty(a_sName)) {
          TADebug.LogError(eTAG, "CoditionCheck Error " + a_sExp);
          return false;
        }
        if (!m_VarDic.ContainsKey(a_sName)) {
          TADebug.LogError(eTAG, "CoditionCheck Error Not Defined " + a_sName);
          return false;
        }

        object a_VarValue = m_VarDic[a_sName];
        object a_Value = null;
        if (a_VarValue is int) {
          a_Value = IntParam_Get(p_Command, "value", 0);
          if (a_sExp == "eq") {
            a_bResult = (int)a_Value == (int)a_VarValue;
          }
          else if (a_sExp == "not") {
            a_bResult = (int)a_Value != (int)a_VarValue;
          }
        }
        else if (a_VarValue is float) {
          a_Value = FloatParam_Get(p_Command, "value", 0f);
          if (a_sExp == "eq") {
            a_bResult = (float)a_Value == (float)a_VarValue;
          }
          else if (a_sExp == "not") {
            a_bResult = (float)a_Value != (float)a_VarValue;
          }
        }
        else if (a_VarValue is string) {
          a_Value = StringParam_Get(p_Command, "value", null);
          if (a_sExp == "eq") {
            a_bResult = (string)a_Value == (string)a_VarValue;
          }
          else if (a_sExp == "not") {
            a_bResult = (string)a_Value != (string)a_VarValue;
          }
        }

        // A string comparison with no value counts as failure.
        if (a_Value == null) {
          TADebug.LogError(eTAG, "CoditionCheck Error value ");
          return false;
        }
      }
    }

    return a_bResult;
  }

  /// <summary>
  /// Entry point for the host: adds to int and float variables and appends the number's text to
  /// strings, e.g. "x" plus 5 gives "x5". An undefined name throws KeyNotFoundException.
  /// </summary>
  public void Command_VarAdd(string p_VarName, int p_nValue) {
    object a_NewValue = null;
    object a_VarValue = m_VarDic[p_VarName];
    if (a_VarValue is int) {
      a_NewValue = (int)a_VarValue + p_nValue;
    }
    else if (a_VarValue is float) {
      a_NewValue = (float)a_VarValue + p_nValue;
    }
    else if (a_VarValue is string) {
      a_NewValue = (string)a_VarValue + p_nValue;
    }
    m_VarDic[p_VarName] = a_NewValue;
  }

  /// <summary>
  /// Called by iTween's oncomplete by method name, with the layer as parameter; the name and
  /// signature have to match the imageDispose hash.
  /// </summary>
  private void onEaseEndAndDestroyLayer(TAScriptData.eLayer p_Layer) {
    Destroy(m_LayerInfo[(int)p_Layer].image);
    m_LayerInfo[(int)p_Layer].image = null;
  }

  /// <summary>
  /// Scans forward for the Else, Elif or Endif at the depth held on entry, using m_nIFCount to
  /// track nested If/Endif pairs. E.g. for If A If B Endif Else, the inner If raises the depth and
  /// its Endif lowers it again, so the Else matches. Returns that index, or logs and returns the
  /// next index when nothing matches.
  /// </summary>
  private int FindNextIf(int p_nCurrentPtr) {
    int a_nFound = 0;
    int a_nPtr = p_nCurrentPtr + 1;
    int a_nIFCount = m_nIFCount;
    for (; a_nPtr < m_Script.command.Count && a_nFound == 0; ++a_nPtr) {
      TAScriptData.Command a_Cmd = m_Script.command[a_nPtr];
      switch (a_Cmd.m_Cmd) {
      case TAScriptData.eCmd.If:
        m_nIFCount++;
        break;
      case TAScriptData.eCmd.Else:
      case TAScriptData.eCmd.Elif:
        if (m_nIFCount == a_nIFCount) {
          a_nFound = a_nPtr;
        }
        break;
      case TAScriptData.eCmd.Endif:
        if (m_nIFCount == a_nIFCount) {
          a_nFound = a_nPtr;
        }
        else {
          m_nIFCount--;
        }
        break;
      }
    }

    if (a_nFound == 0) {
      TADebug.LogError(eTAG, "FindNextIf Error " + p_nCurrentPtr);
      a_nFound = p_nCurrentPtr + 1;
    }
    return a_nFound;
  }

  /// <summary>
  /// Like FindNextIf, but Else and Elif are passed over and the Endif has to match
  /// m_nIFCountCurrent, the depth recorded at the last If or Endif.
  /// </summary>
  private int FindEndif(int p_nCurrentPtr) {
    int a_nFound = 0;
    for (int a_nPtr = p_nCurrentPtr + 1; a_nPtr < m_Script.command.Count && a_nFound == 0; ++a_nPtr) {
      TAScriptData.Command a_Cmd = m_Script.command[a_nPtr];
      switch (a_Cmd.m_Cmd) {
      case TAScriptData.eCmd.If:
        m_nIFCount++;
        break;
      case TAScriptData.eCmd.Else:
      case TAScriptData.eCmd.Elif:
        break;
      case TAScriptData.eCmd.Endif:
        if (m_nIFCount == m_nIFCountCurrent) {
          a_nFound = a_nPtr;
        }
        else {
          m_nIFCount--;
        }
        break;
      }
    }

    if (a_nFound == 0) {
      TADebug.LogError(eTAG, "FindEndif Error from " + p_nCurrentPtr);
      a_nFound = p_nCurrentPtr + 1;
    }
    return a_nFound;
  }

  // ダイアログ表示
  private Coroutine Dialog_Open(string p_sName, string p_sPath, Vector3 p_Pos) {
    // Execute_Exe yields the returned Coroutine, so the script waits until Dialog_Exec ends.
    return StartCoroutine(Dialog_Exec(p_sName, p_sPath, p_Pos));
  }

  /// <summary>
  /// The handler stores the pressed button's tag and closes the dialog; the loop ends only when the
  /// close has finished.
  /// </summary>
  private IEnumerator Dialog_Exec(string p_sName, string p_sPath, Vector3 p_Pos) {
    bool a_bRun = true;
    m_nDialogResult = "none";
    string a_sPath = p_sPath + p_sName;
    Dialog a_Dialog = DialogHelper.CreateCustom(a_sPath, null, (Dialog dialog, string buttonTag) => {
      m_nDialogResult = buttonTag;
      dialog.Close(true, (Dialog dialog_) => {
        a_bRun = false;
      });
    });
    a_Dialog.Open();
    a_Dialog.transform.FindChild("window").localPosition = p_Pos;
    while (a_bRun) {
      yield return 0;
    }
  }

  /// <summary>
  /// Resolves to the other Dialog_Exec because the third argument is a string, not a Vector3.
  /// </summary>
  private Coroutine DialogYesNo_Open(string p_Message, string p_ButtonText0, string p_ButtonText1) {
    return StartCoroutine(Dialog_Exec(p_Message, p_ButtonText0, p_ButtonText1));
  }

  /// <summary>
  /// Uses the fixed "Dialog/DialogYesNo" prefab, sets the message and both button labels, and waits
  /// until the dialog closes.
  /// </summary>
  private IEnumerator Dialog_Exec(string p_Message, string p_ButtonText0, string p_ButtonText1) {
    TADebug.Log(eTAG, "Dialog_Exec >>> ");
    bool a_bRun = true;
    m_nDialogResult = "none";
    Dialog a_Dialog = DialogHelper.CreateCustom("Dialog/DialogYesNo", null, (Dialog dialog, string buttonTag) => {
      m_nDialogResult = buttonTag;
      dialog.Close(true, (Dialog dialog_) => {
        a_bRun = false;
      });
    });
    a_Dialog.MessageSet(p_Message);
    a_Dialog.ButtonLabelSet(0, p_ButtonText0, Dialog.eColor.Blue);
    a_Dialog.ButtonLabelSet(1, p_ButtonText1, Dialog.eColor.Blue);
    a_Dialog.Open();
    while (a_bRun) {
      yield return 0;
    }
    TADebug.Log(eTAG, "Dialog_Exec <<< ");
  }


  // レイヤ初期化
  private void Layer_Init(TAScriptData.eLayer p_Layer) {
    // Restores one layer's defaults: position c_LayerPosTable[4], unit scale, no rotation, visible
    // and active, balloon type 1 facing 0, depth 1 + index, full alpha, left text, balloon
    // position c_FukiPosTable[1], white balloon and mode 0. An existing image is not destroyed
    // here.
    int a_nIndex = (int)p_Layer;
    m_LayerInfo[a_nIndex].pos = c_LayerPosTable[4];
    m_LayerInfo[a_nIndex].scale = Vector3.one;
    m_LayerInfo[a_nIndex].rot = Vector3.zero;
    m_LayerInfo[a_nIndex].image = null;
    m_LayerInfo[a_nIndex].textures = null;
    m_LayerInfo[a_nIndex].visible = true;
    m_LayerInfo[a_nIndex].active = true;
    m_LayerInfo[a_nIndex].fukiType = 1;
    m_LayerInfo[a_nIndex].fukiDir = 0;
    m_LayerInfo[a_nIndex].depth = (1+a_nIndex);
    m_LayerInfo[a_nIndex].alpha = 1.0f;
    m_LayerInfo[a_nIndex].textAlign = TalkWindow.eTextAlign.left;
    m_LayerInfo[a_nIndex].fukiPos = c_FukiPosTable[1];
    m_LayerInfo[a_nIndex].fukiColor = Color.white;
    m_LayerInfo[a_nIndex].fukiMode = 0;
  }

  /// <summary>
  /// Allocates 16 new entries; the count has to cover every eLayer value used as an index.
  /// </summary>
  private void Layer_Init() {
    m_LayerInfo = new LayerInfo[16];
    for (int i = 0; i < 16; ++i) {
      m_LayerInfo[i] = new LayerInfo();
      Layer_Init((TAScriptData.eLayer)i);
    }
  }

  // レイヤ関連
  private void Layer_Reset() {
    // Destroys every layer image and resets only those layers; layers without an image keep their
    // settings.
    if (m_LayerInfo == null) {
      Layer_Init();
      return;
    }

    for (int i = 0; i < 16; ++i) {
      if (m_LayerInfo[i].image != null) {
        Destroy(m_LayerInfo[i].image);
        m_LayerInfo[i].image = null;
        Layer_Init((TAScriptData.eLayer)i);
      }
    }
  }

  // 現在のレイヤを切り替え
  private void Layer_Change(TAScriptData.eLayer p_Layer) {
    // Handlers that act on "the current layer" read m_CurrentLayerInfo, so this has to run before
    // them.
    m_CurrentLayer = p_Layer;
    m_CurrentLayerInfo = m_LayerInfo[(int)m_CurrentLayer];
  }

  /// <summary>
  /// For c1 to c4 or all, the chosen layer's textures turn white and active, and the other
  /// character layers turn dark gray (0.4) and inactive. Any other layer changes no textures but
  /// still becomes the active layer.
  /// </summary>
  private void Layer_ActiveSet(TAScriptData.eLayer p_Layer) {
    if (p_Layer == m_ActiveLayer) {
      return;
    }
    if (p_Layer >= TAScriptData.eLayer.c1 && p_Layer <= TAScriptData.eLayer.c4 || p_Layer == TAScriptData.eLayer.all) {
      for (int i = (int)TAScriptData.eLayer.c1; i <= (int)TAScriptData.eLayer.c4; ++i) {
        if (m_LayerInfo[i].textures != null) {
          foreach (UITexture a_TX in m_LayerInfo[i].textures) {
            if ((i == (int)p_Layer || p_Layer == TAScriptData.eLayer.all) && p_Layer != TAScriptData.eLayer.nothing) {
              a_TX.color = Color.white;
              m_LayerInfo[i].active = true;
            }
            else {
              a_TX.color = new Color(0.4f, 0.4f, 0.4f);
              m_LayerInfo[i].active = false;
            }
          }
        }
      }
    }
    m_ActiveLayer = p_Layer;
  }

  /// <summary>
  /// Same as the other overload, except that the chosen layer's active flag takes p_bActive instead
  /// of true.
  /// </summary>
  private void Layer_ActiveSet(TAScriptData.eLayer p_Layer, bool p_bActive) {
    if (p_Layer == m_ActiveLayer) {
      return;
    }

    if (p_Layer >= TAScriptData.eLayer.c1 && p_Layer <= TAScriptData.eLayer.c4 || p_Layer == TAScriptData.eLayer.all) {
      for (int i = (int)TAScriptData.eLayer.c1; i <= (int)TAScriptData.eLayer.c4; ++i) {
        if (m_LayerInfo[i].textures != null) {
          foreach (UITexture a_TX in m_LayerInfo[i].textures) {
            if ((i == (int)p_Layer || p_Layer == TAScriptData.eLayer.all) && p_Layer != TAScriptData.eLayer.nothing) {
              a_TX.color = Color.white;
              m_LayerInfo[i].active = p_bActive;
            }
            else {
              a_TX.color = new Color(0.4f, 0.4f, 0.4f);   //GRAY
              m_LayerInfo[i].active = false;
            }
          }
        }
      }
    }
    m_ActiveLayer = p_Layer;
  }
  // レイヤのアルファ変更
  private void Layer_AlphaSet(TAScriptData.eLayer p_Layer, float p_fAlpha) {
    // The value is stored even when no image exists yet.
    LayerInfo a_LayerInfo = m_LayerInfo[(int)p_Layer];
    if (a_LayerInfo == null) {
      return;
    }
    a_LayerInfo.alpha = p_fAlpha;
    if (a_LayerInfo.image != null && a_LayerInfo.textures != null) {
      for (int i = 0; i < a_LayerInfo.textures.Length; ++i) {
        UITexture a_TX = a_LayerInfo.textures[i];
        a_TX.alpha = p_fAlpha;
      }
    }
  }

  // レイヤの優先プライオリティ
  private void Layer_DepthSet(TAScriptData.eLayer p_Layer, int p_nPrio) {
    // Each texture gets its original depth plus the priority, so repeated calls do not accumulate;
    // e.g. textures at 0 and 2 with prio 10 become 10 and 12.
    LayerInfo a_LayerInfo = m_LayerInfo[(int)p_Layer];
    if (a_LayerInfo == null) {
      return;
    }
    a_LayerInfo.depth = p_nPrio;
    if (a_LayerInfo.image != null && a_LayerInfo.textures != null) {
      for (int i = 0; i < a_LayerInfo.textures.Length; ++i) {
        UITexture a_TX = a_LayerInfo.textures[i];
        a_TX.depth = (a_LayerInfo.texDepth[i] + p_nPrio);
      }
    }
  }

  // レイヤの表示可否
  private void Layer_VisibleSet(TAScriptData.eLayer p_Layer, bool p_bVisible) {
    LayerInfo a_LayerInfo = m_LayerInfo[(int)p_Layer];
    if (a_LayerInfo == null) {
      return;
    }
    a_LayerInfo.visible = p_bVisible;
    if (a_LayerInfo.image != null) {
      a_LayerInfo.image.gameObject.SetActive(p_bVisible);
    }
  }

  // レイヤの位置関連
  private void Layer_PosSet(TAScriptData.eLayer p_Layer, Vector3 p_Pos) {
    LayerInfo a_LayerInfo = m_LayerInfo[(int)p_Layer];
    if (a_LayerInfo == null) {
      return;
    }
    m_LayerInfo[(int)p_Layer].pos = p_Pos;
    if (a_LayerInfo.image != null) {
      a_LayerInfo.image.gameObject.transform.localPosition = p_Pos;
    }
  }

  // レイヤのスケール関連
  private void Layer_ScaleSet(TAScriptData.eLayer p_Layer, Vector3 p_Scale) {
    LayerInfo a_LayerInfo = m_LayerInfo[(int)p_Layer];
    if (a_LayerInfo == null) {
      return;
    }
    m_LayerInfo[(int)p_Layer].scale = p_Scale;
    if (a_LayerInfo.image != null) {
      a_LayerInfo.image.gameObject.transform.localScale = p_Scale;
    }
  }

  // レイヤの回転関連
  private void Layer_RotSet(TAScriptData.eLayer p_Layer, Vector3 p_RotDeg) {
    LayerInfo a_LayerInfo = m_LayerInfo[(int)p_Layer];
    if (a_LayerInfo == null) {
      return;
    }
    m_LayerInfo[(int)p_Layer].rot = p_RotDeg;
    if (a_LayerInfo.image != null) {
      a_LayerInfo.image.gameObject.transform.localRotation = Quaternion.Euler(p_RotDeg);
    }
  }

  // アクション実行
  private void ActionExe(TAScriptData.eLayer p_Layer, TAScriptData.eAction p_Action) {
    // Plays a canned animation on the layer image with iTween calls chained by delays. jump goes
    // to y 120 and back to y 0, 0.2 s each, in absolute coordinates; ban scales the object tagged
    // "gameRootBottom" to 1.2 and back; yokoyure shakes sideways with amplitudes 20, 15, 10 and 5
    // every 0.04 s; doyo alternates x ±40 and y ±30, then returns at 0.75 s.
    GameObject a_Go = m_LayerInfo[(int)p_Layer].image;
    switch (p_Action) {
    case TAScriptData.eAction.no:
      break;

    case TAScriptData.eAction.jump:
      Vector3 a_BasePos = m_LayerInfo[(int)p_Layer].pos;
      iTween.MoveTo(a_Go, iTween.Hash(
        "y", 120f,
        "islocal", true,
        "easetype", iTween.EaseType.easeOutQuad,
        "time", 0.2f
      ));
      iTween.MoveTo(a_Go, iTween.Hash(
        "y", 0f,
        "islocal", true,
        "easetype", iTween.EaseType.easeInQuad,
        "time", 0.2f,
        "delay", 0.2f
      ));
      break;

    case TAScriptData.eAction.slidein:
      break;

    case TAScriptData.eAction.ban:
      GameObject a_bottomTag = GameObject.FindGameObjectWithTag("gameRootBottom");
      iTween.ScaleTo(a_bottomTag, iTween.Hash(
        "scale", new Vector3(1.2f, 1.2f, 1.2f),
        "islocal", true,
        "easetype", iTween.EaseType.easeOutQuad,
        "time", 0.12f
      ));
      iTween.ScaleTo(a_bottomTag, iTween.Hash(
        "scale", new Vector3(1.0f, 1.0f, 1.0f),
        "islocal", true,
        "easetype", iTween.EaseType.easeInQuad,
        "time", 0.12f,
        "delay", 0.3f
      ));

      break;

    case TAScriptData.eAction.yokoyure:
      // Offsets are taken from the position at the moment the action starts.
      float baseX = a_Go.transform.localPosition.x;

      iTween.MoveTo(a_Go, iTween.Hash(
        "x", baseX - 20,
        "islocal", true,
        "easetype", iTween.EaseType.linear,
        "time", 0.04f
      ));

      iTween.MoveTo(a_Go, iTween.Hash(
        "x", baseX + 20,
        "islocal", true,
        "easetype", iTween.EaseType.linear,
        "time", 0.04f,
        "delay", 0.04f
      ));

      iTween.MoveTo(a_Go, iTween.Hash(
        "x", baseX - 15,
        "islocal", true,
        "easetype", iTween.EaseType.linear,
        "time", 0.04f,
        "delay", 0.08f
      ));

      iTween.MoveTo(a_Go, iTween.Hash(
        "x", baseX + 15,
        "islocal", true,
        "easetype", iTween.EaseType.linear,
        "time", 0.04f,
        "delay", 0.12f
      ));

      iTween.MoveTo(a_Go, iTween.Hash(
        "x", baseX - 10,
        "islocal", true,
        "easetype", iTween.EaseType.linear,
        "time", 0.04f,
        "delay", 0.16f
      ));

      iTween.MoveTo(a_Go, iTween.Hash(
        "x", baseX + 10,
        "islocal", true,
        "easetype", iTween.EaseType.linear,
        "time", 0.04f,
        "delay", 0.20f
      ));

      iTween.MoveTo(a_Go, iTween.Hash(
        "x", baseX - 5,
        "islocal", true,
        "easetype", iTween.EaseType.linear,
        "time", 0.04f,
        "delay", 0.24f
      ));

      iTween.MoveTo(a_Go, iTween.Hash(
        "x", baseX + 5,
        "islocal", true,
        "easetype", iTween.EaseType.linear,
        "time", 0.04f,
        "delay", 0.28f
      ));

      iTween.MoveTo(a_Go, iTween.Hash(
        "x", baseX,
        "islocal", true,
        "easetype", iTween.EaseType.linear,
        "time", 0.04f,
        "delay", 0.32f
      ));

      break;

    case TAScriptData.eAction.doyo:
      float baseX0 = a_Go.transform.localPosition.x;
      float baseY0 = a_Go.transform.localPosition.y;

      iTween.MoveTo(a_Go, iTween.Hash(
        "x", baseX0 - 40,
        "islocal", true,
        "easetype", iTween.EaseType.linear,
        "time", 0.1f,
        "delay", 0.1f
      ));

      iTween.MoveTo(a_Go, iTween.Hash(
        "y", baseY0 - 30,
        "islocal", true,
        "easetype", iTween.EaseType.linear,
        "time", 0.1f,
        "delay", 0.15f
      ));

      iTween.MoveTo(a_Go, iTween.Hash(
        "x", baseX0 + 40,
        "islocal", true,
        "easetype", iTween.EaseType.linear,
        "time", 0.1f,
        "delay", 0.20f
      ));

      iTween.MoveTo(a_Go, iTween.Hash(
        "y", baseY0 + 30,
        "islocal", true,
        "easetype", iTween.EaseType.linear,
        "time", 0.1f,
        "delay", 0.25f
      ));

      iTween.MoveTo(a_Go, iTween.Hash(
        "x", baseX0 - 40,
        "islocal", true,
        "easetype", iTween.EaseType.linear,
        "time", 0.1f,
        "delay", 0.30f
      ));

      iTween.MoveTo(a_Go, iTween.Hash(
        "y", baseY0 - 30,
        "islocal", true,
        "easetype", iTween.EaseType.linear,
        "time", 0.1f,
        "delay", 0.35f
      ));

      iTween.MoveTo(a_Go, iTween.Hash(
        "x", baseX0 + 40,
        "islocal", true,
        "easetype", iTween.EaseType.linear,
        "time", 0.1f,
        "delay", 0.40f
      ));

      iTween.MoveTo(a_Go, iTween.Hash(
        "y", baseY0 + 30,
        "islocal", true,
        "easetype", iTween.EaseType.linear,
        "time", 0.1f,
        "delay", 0.45f
      ));

      iTween.MoveTo(a_Go, iTween.Hash(
        "x", baseX0 - 40,
        "islocal", true,
        "easetype", iTween.EaseType.linear,
        "time", 0.1f,
        "delay", 0.50f
      ));

      iTween.MoveTo(a_Go, iTween.Hash(
        "y", baseY0 - 30,
        "islocal", true,
        "easetype", iTween.EaseType.linear,
        "time", 0.1f,
        "delay", 0.55f
      ));

      iTween.MoveTo(a_Go, iTween.Hash(
        "x", baseX0 + 40,
        "islocal", true,
        "easetype", iTween.EaseType.linear,
        "time", 0.1f,
        "delay", 0.60f
      ));

      iTween.MoveTo(a_Go, iTween.Hash(
         "y", baseY0 + 30,
         "islocal", true,
         "easetype", iTween.EaseType.linear,
         "time", 0.1f,
         "delay", 0.65f
      ));

      iTween.MoveTo(a_Go, iTween.Hash(
        "x", baseX0,
        "y", baseY0,
        "islocal", true,
        "easetype", iTween.EaseType.linear,
        "time", 0.1f,
        "delay", 0.75f
      ));

      break;
    }
  }

  // 画像移動
  private void Image_Move(TAScriptData.eLayer p_Layer, Vector3 p_ToPos) {
    // Eases over 0.25 s, or over the movespeed time once after a movespeed command. The layer's
    // stored position is updated even when no image exists.
    GameObject a_Go = m_LayerInfo[(int)p_Layer].image;
    if (a_Go != null) {
      if (m_MoveSpeedChange) {
        iTween.MoveTo(a_Go, iTween.Hash(
          "position", p_ToPos,
          "islocal", true,
          "easetype", iTween.EaseType.easeOutQuad,
          "time", m_MoveTime
        ));

        m_MovePos = Vector3.zero;
        m_MoveTime = 0;
        m_MoveSpeedChange = false;
      }
      else {
        iTween.MoveTo(a_Go, iTween.Hash(
          "position", p_ToPos,
          "islocal", true,
          "easetype", iTween.EaseType.easeOutQuad,
          "time", 0.25f
        ));
      }
    }
    m_LayerInfo[(int)p_Layer].pos = p_ToPos;
  }

  // 画像スケール
  private void Image_Scale(TAScriptData.eLayer p_Layer, Vector3 p_ToScale)
  {
    // Eases to p_ToScale over 0.25 s, then back to one after a further 0.25 s.
    GameObject a_Go = m_LayerInfo[(int)p_Layer].image;

    iTween.ScaleTo(a_Go, iTween.Hash(
        "scale", p_ToScale,
        "islocal", true,
        "easetype", iTween.EaseType.easeOutQuad,
        "time", 0.25f
      ));

    Vector3 a_ScaleN1 = Vector3.one;
    iTween.ScaleTo(a_Go, iTween.Hash(
        "scale", a_ScaleN1,
        "islocal", true,
        "easetype", iTween.EaseType.easeInQuad,
        "time", 0.25f,
        "delay", 0.25f
      ));
  }

  // クロスフェード開始
  private void XFade_Start(TAScriptData.eLayer p_Front, TAScriptData.eLayer p_Back, float p_Time) {
    // Starts the cross-fade and returns without waiting for it.
    StartCoroutine(XFade_Exec(p_Front, p_Back, p_Time));
  }

  /// <summary>
  /// Fades the front layer's textures in from 0 and the back layer's image out to 0 over p_Time. It
  /// then swaps the two LayerInfo entries, adjusts depth offsets, and destroys the image that has
  /// ended up in the front slot, which is the faded-out one. The back layer has to have an image.
  /// </summary>
  private IEnumerator XFade_Exec(TAScriptData.eLayer p_Front, TAScriptData.eLayer p_Back, float p_Time) {
    if (m_LayerInfo[(int)p_Front].image != null) {
      GameObject a_ToFrontObj = m_LayerInfo[(int)p_Front].image;
      foreach (UITexture a_Tex in m_LayerInfo[(int)p_Front].textures) {
        a_Tex.alpha = 0.0f;
      }
      TweenAlpha a_TAF = TweenAlpha.Begin(a_ToFrontObj, p_Time, 1.0f);
    }

    GameObject a_ToBackObj = m_LayerInfo[(int)p_Back].image.gameObject;
    TweenAlpha a_TAB = TweenAlpha.Begin(a_ToBackObj, p_Time, 0.0f);

    yield return new WaitForSeconds(p_Time);

    int a_nDepthFront = m_LayerInfo[(int)p_Front].depth;
    int a_nDepthBack = m_LayerInfo[(int)p_Back].depth;

    LayerInfo a_Tmp = m_LayerInfo[(int)p_Front];
    m_LayerInfo[(int)p_Front] = m_LayerInfo[(int)p_Back];
    m_LayerInfo[(int)p_Back] = a_Tmp;
    TANGUIUtil.DepthOffset(m_LayerInfo[(int)p_Front].image, -a_nDepthFront);
    TANGUIUtil.DepthOffset(m_LayerInfo[(int)p_Back].image, -a_nDepthBack);
    TANGUIUtil.DepthOffset(m_LayerInfo[(int)p_Front].image, a_nDepthBack);
    TANGUIUtil.DepthOffset(m_LayerInfo[(int)p_Back].image, a_nDepthFront);
    m_LayerInfo[(int)p_Front].depth = a_nDepthBack;
    m_LayerInfo[(int)p_Back].depth = a_nDepthFront;

    m_LayerInfo[(int)p_Front].alpha = 0.0f;
    m_LayerInfo[(int)p_Back].alpha = 1.0f;

    m_LayerInfo[(int)p_Back].depth = 2;

    if (m_LayerInfo[(int)p_Front].image != null) {
      Destroy(m_LayerInfo[(int)p_Front].image);
      m_LayerInfo[(int)p_Front].image = null;
    }
  }

  // 画面フェード
  private void Fade_Start(TAScriptData.eLayer p_Layer, Color p_Color, float p_Time) {
    // Starts the tint and returns without waiting for it.
    StartCoroutine(Fade_Exec(p_Layer, p_Color, p_Time));
  }

  /// <summary>
  /// Tweens the layer image's colour; the wait only ends this coroutine and does not hold the
  /// script.
  /// </summary>
  private IEnumerator Fade_Exec(TAScriptData.eLayer p_Layer, Color p_Color, float p_Time) {
    GameObject a_Obj = m_LayerInfo[(int)p_Layer].image;

    if (a_Obj != null) {
      TweenColor a_tc = TweenColor.Begin(a_Obj, p_Time, p_Color);
      yield return new WaitForSeconds(p_Time);
    }
  }

  // BGM開始
  private void Bgm_Start(string p_FileName, int p_nTempo, float p_fDelay = 0) {
    m_SoundHelper2.BgmPlay(p_FileName, true, p_fDelay);
    Bgm_Tempo(p_nTempo);
  }

  // BGM停止
  private void Bgm_Stop(float p_FadeTime = 0) {
    m_SoundHelper2.BgmStop(p_FadeTime);
  }

  // BGMテンポ変更
  private void Bgm_Tempo(int p_nTempo) {
    // Tempo maps to pitch relative to 120: 120 gives 1.0 and 150 gives 1.25.
    float a_pitch = p_nTempo / 120.0f;

    m_SoundHelper2.BgmPitch(a_pitch);
  }

  // BGM音量
  private void Bgm_Volume(float p_Volume) {
  }

  // SE開始
  void Se_Start(string p_FileName) {
    m_SoundHelper2.SePlay(p_FileName);
  }

  /// <summary>
  /// Requests a skip; Execute_Exe acts on it after the current command or inside a text wait.
  /// </summary>
  public void TutoSkip() {
    m_bSkip = true;
  }

  // チュートリアルスキップモード設定
  public void TutoSkipMode_Enable(string p_SkipID, string[] p_SkipWith, int p_nNextScene, bool p_bSkipTitleDraw) {
    // Only the ID turns skip mode on; the other values are kept for callers through the read-only
    // properties.
    m_TutoSkipID = p_SkipID;
    m_TutoSkipWith = p_SkipWith;
    m_nTutoSkipNextScene = p_nNextScene;
    m_bTutoSkipTitleDraw = p_bSkipTitleDraw;
  }

  // チュートリアルスキップモード解除
  public void TutoSkipMode_Disable() {
    m_TutoSkipID = null;
  }

  // チュートリアルスキップモードは動作中か
  public bool TutoSkipMode_Get() {
    bool a_bRet = (m_TutoSkipID != null);
    return a_bRet;
  }


  /// <summary>
  /// Destroys existing windows and starts an empty list with a limit of 3, replacing any windowMax
  /// set by fuki.
  /// </summary>
  private void TalkWindow_Init() {
    TalkWindow_Destroy();
    m_TalkWindows = new List<TalkWindow>();
    m_nWindowMax = 3;
  }

  /// <summary>
  /// Stops a running scroll-out first, so its pending callback is never called. Windows are removed
  /// from the front and destroyed, and the list is then left null.
  /// </summary>
  public void TalkWindow_Destroy() {
    StopCoroutine("TalkWindow_ScrollOut_Exec");
    if (m_TalkWindows != null) {
      for (int count = m_TalkWindows.Count, i = 0; i < count; ++i) {
        TalkWindow a_TW = m_TalkWindows[0];
        m_TalkWindows.RemoveAt(0);
        Destroy(a_TW.gameObject);
      }
      m_TalkWindows = null;
    }
  }

  private void TalkWindow_WindowMaxSet(int p_nWindowMax) {
    m_nWindowMax = p_nWindowMax;
  }

  private int TalkWindow_WindowMaxGet() {
    return m_nWindowMax;
  }

  /// <summary>
  /// Scrolls the existing windows up and, at the halfway callback, hides their name tags, creates
  /// the new window under anchorBottom, appends it, and destroys the oldest once the count exceeds
  /// the limit; e.g. with limit 3 the fourth window removes the first. The skip delegate is passed
  /// only when p_bSkipEnabled is set.
  /// </summary>
  public void TalkWindow_Add(
    GameObject p_Prefab,
    int p_nFukiType,
    int p_nFukiDir,
    Color p_FukiColor,
    int p_nCaretType,
    string p_CharaName,
    Vector3 p_Pos, 
    TAScriptData.CommandText p_Command,
    TalkWindow.eTextMode p_TextMode,
    TalkWindow.eTextAlign p_TextAlign,
    Color p_NameTagColor,
    Color p_TextColor,
    int p_nDepthOffset,
    Action p_Del,
    bool p_bSkipEnabled = false) {

    TalkWindow_ScrollUp(() => {
      for (int i = 0; i < m_TalkWindows.Count; ++i) {
        TalkWindow a_TW = m_TalkWindows[i];
        a_TW.fukidashi.NameVisible(false);
      }

      GameObject a_Parent = anchorBottom;
      var a_SkipDel = p_bSkipEnabled ? onTalkWindowSkipped : null;
      TalkWindow a_TalkWin = TalkWindow.Create(
        this,
        p_Prefab,
        p_nFukiType,
        p_nFukiDir,
        p_FukiColor,
        p_nCaretType,
        p_CharaName,
        p_Pos,
        a_Parent,
        p_Command.m_Text,
        p_TextMode,
        font,
        bmFont,
        c_nTalkWinDepth,
        p_TextAlign,
        p_NameTagColor,
        p_TextColor,
        p_nDepthOffset,
        p_Del,
        a_SkipDel        
      );
      m_TalkWindows.Add(a_TalkWin);
      int a_Count = m_TalkWindows.Count;
      if (a_Count > m_nWindowMax) {
        TalkWindow a_TW = m_TalkWindows[0];
        m_TalkWindows.RemoveAt(0);
        Destroy(a_TW.gameObject);
      }
    });
  }

  private void TalkWindow_ScrollUp(Action del) {
    // Started by name so that the delegate reaches the coroutine as its parameter.
    StartCoroutine("TalkWindow_ScrollUp_Exec", del);
  }

  /// <summary>
  /// With no windows the callback runs immediately; otherwise every window starts a 0.3 s scroll,
  /// and the callback runs after 0.15 s, before the tweens finish.
  /// </summary>
  private IEnumerator TalkWindow_ScrollUp_Exec(Action del) {
    if (m_TalkWindows == null || m_TalkWindows.Count == 0) {
      del();
      yield break;
    }

    SoundHelper.instance.SePlay(SoundHelper.eNo.se_ui_ok);

    float a_Time = 0.30f;

    foreach (TalkWindow a_Win in m_TalkWindows) {
      a_Win.ScrollUp(a_Time, false);
    }
    yield return new WaitForSeconds(a_Time * 0.5f);

    del();
  }

  private void TalkWindow_ScrollOut(Action del) {
    // Stops any earlier scroll-out, so only the newest callback fires.
    StopCoroutine("TalkWindow_ScrollOut_Exec");
    StartCoroutine("TalkWindow_ScrollOut_Exec", del);
  }

  /// <summary>
  /// Same timing as the scroll-up, but each window takes five shrink steps and fades to zero;
  /// m_TalkWindows has to exist here.
  /// </summary>
  private IEnumerator TalkWindow_ScrollOut_Exec(Action del) {
    if (m_TalkWindows.Count == 0) {
      del();
      yield break;
    }

    float a_Time = 0.30f;
    foreach (TalkWindow a_Win in m_TalkWindows) {
      a_Win.ScrollUp(a_Time, true);
    }
    yield return new WaitForSeconds(a_Time * 0.5f);

    del();

  }

  public enum eScriptEvent {
    SePlay,
    AnimTrigger,
  }

  // アニメーションからTAScriptManagerのメソッドが呼ばれた場合の抜け道
  public void onAnimScriptEvent(TAAnimatorEvent p_AnimEvent, GameObject p_Sender, eScriptEvent p_Event, object p_Param) {
    // Receives TAAnimatorEvent callbacks while bound; for SePlay the parameter is read as a
    // string.
    switch (p_Event) {
    case eScriptEvent.SePlay:
      string a_sWork = (string)(p_Param);
      break;
    }
  }

  /// <summary>
  /// Stops the script coroutine by name, reports 0 to the finish callback, restores normal time
  /// scale and sets the quit flag.
  /// </summary>
  private void ForceQuit() {
    StopCoroutine("Execute_Exe");
    if (onScriptFinishCallback != null) {
      int a_nResult = 0;
      onScriptFinishCallback(a_nResult);
    }
    Time.timeScale = 1.0f;
    m_bForceQuit = true;
  }

  public delegate bool OnConditionCheck(string p_TypeName, object p_Param0 = null, object p_Param1 = null);
  /// <summary>
  /// The host has to call p_Callback when it is done; until then the script waits on this command.
  /// </summary>
  public delegate void OnScriptCommandCallback(TAScriptData.Command p_ScriptDataCommand, string p_Command, string p_Param, Action<int> p_Callback);
  /// <summary>
  /// Receives 0 for a normal end or ForceQuit, and -1 after a skip.
  /// </summary>
  public delegate void OnScriptFinishCallback(int p_nStatus);
}
