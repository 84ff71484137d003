/*
 * Lays out and reveals one block of script text inside a speech-balloon prefab, and holds the
 * per-layer state the manager keeps for each script layer. TalkWindow.Create instantiates the
 * balloon, slides it into place with iTween, attaches a TalkWindow and stores its settings through
 * Init. Unity then calls Start, which measures the balloon's text area one frame later and begins
 * Draw_Exec. Draw_Exec reads the text twice: the first pass builds one hidden UILabel per
 * character and wraps and centers the rows through Line_Feed and Centering, and the second pass
 * reveals the labels with timing and colour. ScrollUp later shrinks, raises and fades a window
 * that is already shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class TAScriptManager : MonoBehaviour {
  /// <summary>
  /// Mutable state of one script layer, held by the manager in an array indexed by layer value;
  /// commands write these fields, and the Layer_* setters copy them onto the instantiated image
  /// when there is one.
  /// </summary>
  public class LayerInfo {
    public Vector3 pos;    // 位置
    public Vector3 scale;  // スケール
    public Vector3 rot;    // 回転
    public GameObject image; // 画像のオブジェクト
    /// <summary>
    /// Every UITexture under image, captured when the image is created; texDepth keeps each
    /// texture's original depth so that a priority change is applied as an offset from it rather
    /// than added to the last result.
    /// </summary>
    public UITexture[] textures;
    public int[] texDepth;
    public bool visible;   // 表示するか
    /// <summary>
    /// TalkWindow.Init multiplies this by 4 and adds the alignment taken from fukiDir, which gives
    /// the balloon variant passed to TypeChange.
    /// </summary>
    public int fukiType;   // ふきだしノウィンドウタイプ
    public int fukiMode;   // ふきだしの種類
    /// <summary>
    /// -1 gives a balloon with no pointer that sizes its height from the text; 1 gives Right, 2
    /// gives Left, and any other value gives Center (see TalkWindow.Init).
    /// </summary>
    public int fukiDir;    // ふきだしの方向
    public Color fukiColor;// ふきだしの色
    public int depth;      // 深度
    public float alpha;    // アルファ
    public TalkWindow.eTextAlign textAlign;
    public bool active;    // アクティブ
    /// <summary>
    /// Passed to TalkWindow.Create, which uses only its y for the starting point and then tweens
    /// the window to the whole vector raised by 50.
    /// </summary>
    public Vector3 fukiPos;// ウィンドウ、ふきだし位置

    public string lastPoseTrigger;
    public string lastFeelTrigger;
    public string name;
    /// <summary>
    /// Set by the image command from its align and pivot parameters and applied to every texture of
    /// the layer.
    /// </summary>
    public UIWidget.Pivot pivot;
  };

  // トークウィンドウの描画クラス
  public class TalkWindow : MonoBehaviour {
    /// <summary>
    /// The numeric values are added to fukiType * 4 in Init to pick the balloon variant, so
    /// reordering these members changes which variant appears.
    /// </summary>
    public enum eWinAlign {
      None = 0,
      Center,
      Right,
      Left,
    }

    public enum eFukiMode {
      normal = 0,
    }

    public enum eTextMode {
      mode0 = 0,
      mode1,
      mode2,
      mode3,
      mode4,
    }

    /// <summary>
    /// Line_Feed uses this to shift each finished row: center moves the row by half the unused
    /// width, right by all of it, and left leaves it in place.
    /// </summary>
    public enum eTextAlign {
      center = 0,
      left,
      right,
    }

    /// <summary>
    /// The child named "null" of the balloon, looked up in Start; ScrollUp darkens every UITexture
    /// under it.
    /// </summary>
    private GameObject m_Null;
    /// <summary>
    /// Per-row records filled by Line_Feed: how many labels a row has, and the indices of its first
    /// and last label. The arrays hold c_MaxLineNum (12) rows.
    /// </summary>
    private int[] m_nTextCount = new int[c_MaxLineNum];
    private int[] m_nStartIndex = new int[c_MaxLineNum];
    private int[] m_nEndIndex = new int[c_MaxLineNum];
    /// <summary>
    /// Corners of the balloon's text area in local space, read in Start after the end-of-frame
    /// wait.
    /// </summary>
    private Vector3 m_TextTopLeft;
    private Vector3 m_TextBottomRight;
    /// <summary>
    /// Parent of the caret and of every character label; the UIWidget added to it in Start is what
    /// ScrollUp fades.
    /// </summary>
    private GameObject m_Root;
    private Font m_Font;
    private UIFont m_BMFont;
    /// <summary>
    /// One label per visible character, in text order. The reveal pass walks this list by index, so
    /// both passes must see exactly the same characters.
    /// </summary>
    private List<UILabel> m_Labels;
    /// <summary>
    /// Set by Update on any tap and cleared at the start of Draw_Exec; while it is set, the
    /// remaining characters appear without a delay.
    /// </summary>
    private bool m_bSkip;
    /// <summary>
    /// Set while a "(l)" attribute or the closing prompt is waiting; Update clears it on the next
    /// tap.
    /// </summary>
    private bool m_bTouchWait;
    private string m_Text;
    /// <summary>
    /// Width and height of the text area. When the window sizes itself, the height is replaced by
    /// the computed window height.
    /// </summary>
    private Vector2 m_Size;
    private UIWidget m_Widget;
    private eWinAlign m_Align;
    private eTextAlign m_TextAlign;
    private eTextMode m_TextMode;
    private int m_nFukiType;
    private Color m_FukiColor;
    private Vector3 m_Pos;
    private Color m_TextColor;
    private int m_nDepth;
    private int m_nFontSizeIndex;

    /// <summary>
    /// Number of rows Line_Feed has recorded; Centering uses it both to find the widest row and to
    /// center the block vertically.
    /// </summary>
    private int m_nRow;
    /// <summary>
    /// Origin of the first character. It is zero during the first layout pass and is replaced by
    /// Centering's offset afterwards.
    /// </summary>
    private Vector3 m_Pos0;
    private Vector2 m_AreaSize;
    /// <summary>
    /// Extra gap after each character (0) and the vertical step per row, which Draw_Exec sets to
    /// -(font size + 4), e.g. -(24 + 4) = -28 at index 3.
    /// </summary>
    private float m_XI;
    private float m_YI;
    private string m_SpeechCharaName;
    private Color m_NameTagColor;
    /// <summary>
    /// Balloon height; 0 means Draw_Exec computes it from the laid-out text.
    /// </summary>
    private int m_nHeight;
    private int m_nCaretType;
    /// <summary>
    /// Vertical offsets of the label root and of the caret. Init picks them according to whether
    /// the balloon has a pointer direction.
    /// </summary>
    private int m_nRootOffsetY;
    private int m_nCaretOffsetY;
    private TAFukidashi m_Fukidashi;
    private Action m_Del;

    public TAFukidashi fukidashi { get { return m_Fukidashi; } }

    /// <summary>
    /// Instantiates the prefab under p_Parent on the parent's layer and places it at x 0 and
    /// p_Pos.y. It then tweens the window over 0.4 s to p_Pos raised by 50; e.g. p_Pos (0, 720)
    /// starts at y 720 and eases to y 770. Drawing starts only when Unity calls Start on the added
    /// component.
    /// </summary>
    public static TalkWindow Create(
      TAScriptManager p_ScriptMan,
      GameObject p_Prefab,
      int p_nFukiType,
      int p_nFukiDir,
      Color p_FukiColor, 
      int p_nCaretType,
      string p_CharaName,
      Vector3 p_Pos,
      GameObject p_Parent,
      String p_Text,
      TalkWindow.eTextMode p_TextMode,
      Font p_Font,
      UIFont p_BMFont,
      int p_nDepth,
      eTextAlign p_TextAlign,
      Color p_NameTagColor,
      Color p_TextColor,
      int p_nDepthOffset,
      Action p_Del,
      Action<TAScriptManager> p_SkipDel = null)
    {
      GameObject a_Go = Instantiate(p_Prefab) as GameObject;
      GameUtils.LayerSet(a_Go, p_Parent.layer);
      GameUtils.AttachChild(p_Parent, a_Go);
      Vector3 a_LocalPos = new Vector3(0, p_Pos.y, 0);
      p_Pos.y += 50;

      a_Go.transform.localPosition = a_LocalPos;
      iTween.MoveTo(a_Go, iTween.Hash(
        "position", p_Pos,
        "islocal", true,
        "easetype", iTween.EaseType.easeOutCirc,
        "time", 0.4f
      ));

      TalkWindow a_TW = a_Go.AddComponent<TalkWindow>();
      a_TW.Init(
        p_ScriptMan,
        p_nFukiType,
        p_nFukiDir,
        p_FukiColor,
        p_nCaretType,
        p_Text,
        p_TextMode,
        p_CharaName,
        p_Font,
        p_BMFont,
        p_nDepth,
        p_TextAlign,
        p_NameTagColor,
        p_TextColor,
        p_nDepthOffset,
        p_Del,
        p_SkipDel
      );
      return a_TW;
    }


    /// <summary>
    /// Stores every setting without touching the balloon's visuals; Start applies them. Keyword
    /// conversion is run on both the text and the speaker name.
    /// </summary>
    private void Init(
      TAScriptManager p_ScriptMan,
      int p_nFukiType,
      int p_nFukiDir,
      Color p_FukiColor,
      int p_nCaretType,
      string p_Text,
      TalkWindow.eTextMode p_TextMode,
      string p_CharaName,
      Font p_Font,
      UIFont p_BMFont,
      int p_nDepth,
      eTextAlign p_TextAlign,
      Color p_NameTagColor,
      Color p_TextColor,
      int p_nDepthOffset,
      Action p_Del,
      Action<TAScriptManager> p_SkipDel = null)
    {
      // The prefab is expected to carry a TAFukidashi; every later step calls into it.
      this.m_Fukidashi = gameObject.GetComponent<TAFukidashi>();
      // A skip button is wired only when a skip delegate is given; its handler hands the manager
      // back to that delegate.
      if (p_SkipDel != null) {
        this.m_Fukidashi.SkipButtonEnable(delegate (UIButtonTween sender) {
          TADebug.Log(eTAG, "Skipped");
          if (p_SkipDel != null) {
            p_SkipDel(p_ScriptMan);
          }
        });
      }

      // A separate child holds all labels, so they can be offset and faded as one unit.
      this.m_Root = new GameObject("root");
      this.m_Root.layer = gameObject.layer;
      GameUtils.AttachChild(gameObject, m_Root);

      // Null text becomes empty, so Conv and the layout loops always receive a string.
      if (p_Text == null) {
        p_Text = string.Empty;
      }

      p_Text = KeywordManager.Conv(p_Text);
      this.m_Text = p_Text;

      m_TextMode = p_TextMode;

      // Every branch below sets left alignment and font-size index 3, which is 24 in c_FontSize.
      if (m_TextMode == eTextMode.mode0) {
        m_TextAlign = eTextAlign.left;
        m_nFontSizeIndex = 3;
      }

      if (m_TextMode == eTextMode.mode1) {
        m_TextAlign = eTextAlign.left;
        m_nFontSizeIndex = 3;
      }
      else {
        m_TextAlign = eTextAlign.left;
        m_nFontSizeIndex = 3;
      }

      m_nRootOffsetY = 0;

      // Direction -1 requests height 0, which Draw_Exec treats as "compute from the text", with
      // root offset 24 and caret offset 20. Every other direction uses a fixed height of 240 with
      // offsets 16 and -36.
      if (p_nFukiDir == -1) {
        m_Align = eWinAlign.None;
        m_nHeight = 0;
        m_nRootOffsetY = 24;
        m_nCaretOffsetY = 20;
      }
      else {
        m_nHeight = 240;
        m_nRootOffsetY = 16;
        m_nCaretOffsetY = -36;
        if (p_nFukiDir == 1) {
          m_Align = eWinAlign.Right;
        }
        else if (p_nFukiDir == 2) {
          m_Align = eWinAlign.Left;
        }
        else {
          m_Align = eWinAlign.Center;
        }
      }

      // Four variants per balloon type, offset by the alignment value; e.g. type 1 with direction
      // 2 (Left = 3) gives 1 * 4 + 3 = 7, and type 1 with direction -1 (None = 0) gives 4.
      m_nFukiType = p_nFukiType * 4 + (int)m_Align;
      m_FukiColor = p_FukiColor;

      m_Font = p_Font;
      m_BMFont = p_BMFont;
      // Base depth for this window; the caret and every label are drawn one above it.
      m_nDepth = p_nDepth + p_nDepthOffset;

      p_CharaName = KeywordManager.Conv(p_CharaName);
      m_SpeechCharaName = p_CharaName;
      m_TextColor = p_TextColor;
      m_NameTagColor = p_NameTagColor;
      m_nCaretType = p_nCaretType;
      m_Del = p_Del;
    }

    /// <summary>
    /// Applies height, variant and colour to the balloon and refreshes the text-area anchors. It
    /// then waits for the end of the frame, measures the text area, gives the label root a widget
    /// of that size and starts drawing. Init has already run, because Create calls it in the same
    /// call that adds the component.
    /// </summary>
    private IEnumerator Start() {
      m_Root.transform.localPosition = new Vector3(0, m_nRootOffsetY, 0);
      m_Fukidashi.HeightSet(m_nHeight);

      int fukiType = m_nFukiType;

      m_Fukidashi.TypeChange(fukiType);
      m_Fukidashi.BgColorSet(m_FukiColor);

      UIWidget a_WD = m_Fukidashi.AreaGet();
      a_WD.ResetAndUpdateAnchors();

      // The corners below are read only after this wait, so they reflect the anchor update
      // requested just above.
      yield return new WaitForEndOfFrame();

      m_Null = transform.FindChild("null").gameObject;
      // NGUI's localCorners hold bottom-left, top-left, top-right and bottom-right in that order;
      // the size is therefore right minus left by top minus bottom.
      m_TextTopLeft = a_WD.localCorners[1];
      m_TextBottomRight = a_WD.localCorners[3];
      m_Size = new Vector2(m_TextBottomRight.x - m_TextTopLeft.x, m_TextTopLeft.y - m_TextBottomRight.y);

      m_Widget = m_Root.AddComponent<UIWidget>();
      m_Widget.width = (int)m_Size.x;
      m_Widget.height = (int)m_Size.y;

      Draw_Start(m_Del);
    }

    // キー&タッチ入力監視
    private void Update() {
      // One tap both ends a pending click wait and sets skip, so the tap that answers a "(l)" wait
      // also makes the following characters appear at once.
      if (m_bTouchWait) {
        if (TouchPad.GetMouseButtonDown(0)) {
          m_bTouchWait = false;
        }
      }

      if (TouchPad.GetMouseButtonDown(0)) {
        m_bSkip = true;
      }
    }
    
    // 文字を表示
    public void Draw_Start(Action p_Del) {
      // Started by method name with a single argument, which Unity passes as Draw_Exec's
      // parameter.
      StartCoroutine("Draw_Exec", p_Del);
    }

    /// <summary>
    /// Two passes over the same text. In pass 0 (a_bReal false) it creates a hidden label for each
    /// character, applies size changes, wraps on width and on "(r)", then sets the automatic height
    /// and centers everything. In pass 1 it reveals the labels in order, applying colour, speed,
    /// click waits and auto-send, and bounces the caret. It then shows the final caret glyph, waits
    /// for release and for a tap unless auto-send was requested, destroys the caret and calls
    /// p_Del.
    /// </summary>
    private IEnumerator Draw_Exec(Action p_Del) {
      TANGUIUtil.DepthOffset(gameObject, m_nDepth);

      // Without a speaker name the name tag is hidden; otherwise the tag shows the name in the
      // given colour.
      if (string.IsNullOrEmpty(m_SpeechCharaName)) {
        m_Fukidashi.NameVisible(false);
      }
      else {
        m_Fukidashi.NameSet(m_SpeechCharaName, m_NameTagColor);
      }

      m_bTouchWait = false;
      m_bSkip = false;

      // Colour stack for nested "(#...)" attributes: each new colour pushes the previous one, and
      // an empty "(#)" pops it back.
      Stack<Color> cs = new Stack<Color>();
      m_Labels = new List<UILabel>();
      Color a_Color = m_TextColor;
      m_AreaSize = m_Size;
      m_XI = 0;
      // The step is negative so that rows go downward; e.g. index 3 gives -(24 + 4) = -28.
      m_YI = -(c_FontSize[m_nFontSizeIndex] + 4);
      // 36 characters per second gives a base delay of 1/36 ≈ 0.028 s per character.
      int a_CharPerSec = 36;
      float a_fSpeed = 1.0f / a_CharPerSec;
      float a_fAddWait = 0;
      int a_nLabelIndex = 0;
      string a_Text = m_Text;
      // The caret starts as a space and receives its real glyph from c_CaretName once all the text
      // is out.
      char a_Ch = ' ';
      int a_CaretFontSize = 1;
      bool a_bLastCharIsKinsoku = false;

      // グリグリ
      UILabel a_Caret = NGUITools.AddChild<UILabel>(m_Root);
      // The caret uses the bitmap font at c_FontSize[1] (20), sits one depth above the window, and
      // pulses its alpha toward 0.7 over 0.3 s.
      a_Caret.bitmapFont = m_BMFont;
      a_Caret.fontSize = c_FontSize[a_CaretFontSize];
      a_Caret.maxLineCount = 1;
      a_Caret.overflowMethod = UILabel.Overflow.ResizeFreely;
      a_Caret.text = a_Ch.ToString();
      a_Caret.color = a_Color;
      a_Caret.width = c_FontSize[a_CaretFontSize];
      a_Caret.height = c_FontSize[a_CaretFontSize];
      a_Caret.transform.localPosition = m_Pos0;
      a_Caret.effectColor = Color.black;
      a_Caret.effectStyle = UILabel.Effect.None;
      a_Caret.alignment = NGUIText.Alignment.Center;
      a_Caret.depth = m_nDepth + 1;
      TweenAlpha.Begin(a_Caret.gameObject, 0.3f, 0.7f);

      bool a_bTextAutoSend = false;

      // b = 0 is the layout pass and b = 1 the reveal pass. Attributes that affect layout act only
      // in pass 0, and attributes that affect timing or colour act only in pass 1.
      for (int b = 0; b < 2; ++b) {
        bool a_bReal = b == 1;
        int a_nLineHead = 0;

        Vector3 a_Pos = m_Pos0;

        // Size changes from "(<" and "(>" are counted per pass, starting again from the base size
        // each time.
        int a_nFontSizeIndex = m_nFontSizeIndex;

        for (int i = 0; i < a_Text.Length; ++i) {
          char ch = a_Text[i];
          // Attributes are written "(x...)": the first character selects the action and the rest
          // is its parameter; e.g. "(#ff0000)" gives code '#' and parameter "ff0000".
          // Parenthesised text never becomes visible characters.
          if (ch == '(') {
            // 属性取得
            int a_nCh = a_Text.IndexOf(')', i);
            // An unclosed "(" ends this pass with an error; labels built before it stay and are
            // still revealed.
            if (a_nCh == -1) {
              TADebug.LogError(eTAG, "Attribute Error at " + i + ",  " + a_Text);
              i = a_Text.Length;
              break;
            }
            string a_Attr = a_Text.Substring(i + 1, a_nCh - i - 1);
            // Moves to the closing parenthesis; the loop's ++i then steps past it.
            i = a_nCh;
            if (a_Attr.Length == 0) {
              continue;
            }

            char a_AC = a_Attr[0];
            string a_Param = a_Attr.Substring(1);

            switch (a_AC) {
            case 'r':
              // 改行
              if (!a_bReal) {
                // Forced break: closes the row from a_nLineHead up to the last label, and the next
                // row starts at the current label count.
                Line_Feed(m_TextAlign, ref a_Pos, a_nLineHead, m_Labels.Count);
                a_nLineHead = m_Labels.Count;
              }
              break;

            case 'p':
              // 改ページ
              break;

            case 'l':
              // クリック待ち
              if (a_bReal) {
                // "(l)" holds the reveal here until Update sees a tap.
                m_bTouchWait = true;
                while (m_bTouchWait) {
                  yield return 0;
                }
              }
              break;

            case '<':
              // Steps up one size, capped at the last entry (48), and moves x by half the growth;
              // e.g. 24 to 32 adds (32 - 24) / 2 = 4.
              if (!a_bReal && a_nFontSizeIndex < c_FontSize.Length - 1) {
                int a_nS0 = c_FontSize[a_nFontSizeIndex];
                a_nFontSizeIndex++;
                int a_nS1 = c_FontSize[a_nFontSizeIndex];
                a_Pos.x += ((a_nS1 - a_nS0) / 2);
              }
              break;

            case '>':
              // Steps down one size, stopping at the first entry; e.g. 24 to 22 adds (22 - 24) / 2
              // = -1.
              if (!a_bReal && a_nFontSizeIndex > 0) {
                int a_nS0 = c_FontSize[a_nFontSizeIndex];
                a_nFontSizeIndex--;
                int a_nS1 = c_FontSize[a_nFontSizeIndex];
                a_Pos.x += ((a_nS1 - a_nS0) / 2);
              }
              break;

            case '#':
              // Colour is handled only in the reveal pass, because each label receives a_Color at
              // the moment it is shown.
              if (a_bReal) {
                if (string.IsNullOrEmpty(a_Param)) {
                  // 色を元に戻す
                  if (cs.Count > 0) {
                    a_Color = cs.Pop();
                  }
                }
                else {
                  // Parse_Color catches bad hex itself, logs it and returns white, so an invalid
                  // colour here still pushes the old colour and switches to white.
                  try {
                    // 色を取得
                    Color a_NewCol = Parse_Color(a_Param);
                    cs.Push(a_Color);
                    a_Color = a_NewCol;
                  }
                  catch {
                    TADebug.LogError(eTAG, "Color Error " + a_Param);
                  }
                }
              }
              break;

            case 'w':
              // ウエイト
              if (a_bReal) {
                // "+" lengthens and "-" shortens the per-character delay by 0.05 s for the rest of
                // the text. A number, parsed in the invariant culture, adds that many seconds to
                // the next revealed character only, because a_fAddWait is cleared after each
                // character.
                if (a_Param == "+") {
                  a_fSpeed += 0.05f;
                }
                else if (a_Param == "-") {
                  a_fSpeed -= 0.05f;
                }
                else {
                  float a_fT = 0;
                  if (float.TryParse(a_Param, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out a_fT)) {
                    a_fAddWait = a_fT;
                  }
                }
              }
              break;

            case 's':
              // "(s)" lets the window finish without the closing tap.
              if (a_bReal) {
                a_bTextAutoSend = true;
              }
              break;
            }
          }
          else {
            if (a_bReal) {
              // The text sound plays for each revealed character, including while skipping.
              SoundHelper.instance.SePlay(SoundHelper.eNo.se_text_display);

              // 文字列を描画
              UILabel a_Label = m_Labels[a_nLabelIndex++];

              a_Label.color = a_Color;
              a_Label.enabled = true;

              Vector2 a_Size = a_Label.localSize;
              Vector4 a_Dim = a_Label.drawingDimensions;
              Vector2 a_PrintSize = a_Label.printedSize;

              // カーソル
              Vector3 a_CaretPos = new Vector3(m_Size.x / 2 - 20, -m_Size.y / 2 + m_nCaretOffsetY, 0);
              // The caret sits 20 in from the right edge and m_nCaretOffsetY from the bottom of
              // the text area; e.g. a 400 x 200 area with offset -36 gives (180, -136).
              a_Caret.transform.localPosition = a_CaretPos;
              // Outside skip, each character starts a looping 0.3 s bounce 4 units down; while
              // skipping, the bounce is started only for a character at the last index of the
              // text.
              if (m_bSkip == false || i == (a_Text.Length - 1)) {
                iTween.MoveTo(a_Caret.gameObject, iTween.Hash(
                  "y", a_CaretPos.y - 4,
                  "islocal", true,
                  "easetype", iTween.EaseType.linear,
                  "looptype", iTween.LoopType.loop,
                  "time", 0.30f
                ));
              }

              if (m_bSkip == false) {
                // 文字時間
                float a_WaitTime = a_fSpeed + a_fAddWait;
                if (ch == '。') {
                  a_WaitTime += 0.30f;
                }
                if (ch == '、') {
                  a_WaitTime += 0.15f;
                }
                // Counts down by frame time and ends early as soon as a tap sets m_bSkip.
                while (a_WaitTime >= 0 && m_bSkip == false) {
                  yield return 0;
                  a_WaitTime -= Time.deltaTime;
                }
              }
              a_fAddWait = 0;
            }
            else {
              // Glyph width scaled to the current size; see FontSize.
              float a_nCharSize = FontSize(ch, a_nFontSizeIndex);
              // 文字列を配置
              if (a_Pos.x >= m_Pos0.x + m_Size.x - c_FontSize[m_nFontSizeIndex]) {
                // Reached once x is at or past the right edge minus one base-size character; e.g.
                // width 400 at size 24 with origin 0 means x >= 376. A kinsoku character may hang
                // past the edge once, and the character after it wraps whether or not it is
                // kinsoku.
                bool a_bKinsoku = isKinsokuChar(ch);                
                // 禁則処理
                if (!a_bKinsoku || a_bLastCharIsKinsoku) {
                  Line_Feed(m_TextAlign, ref a_Pos, a_nLineHead, m_Labels.Count);
                  a_nLineHead = m_Labels.Count;
                  a_bLastCharIsKinsoku = false;
                }
                else {
                  a_bLastCharIsKinsoku = a_bKinsoku;
                }
              }
              else {
                // Below the edge the hang flag is cleared, so only consecutive characters at the
                // edge count as a hang.
                a_bLastCharIsKinsoku = false;
              }

              // Each character gets its own single-line TrueType label at the current size, hidden
              // until the reveal pass.
              UILabel a_Label = NGUITools.AddChild<UILabel>(m_Root);
              a_Label.trueTypeFont = m_Font;
              a_Label.fontSize = c_FontSize[a_nFontSizeIndex];
              a_Label.maxLineCount = 1;
              a_Label.overflowMethod = UILabel.Overflow.ResizeFreely;
              a_Label.text = ch.ToString();
              a_Label.color = a_Color;
              a_Label.width = (int)a_nCharSize;
              a_Label.height = (int)a_nCharSize;
              Vector2 a_PrintSize = a_Label.printedSize;
              // x holds label centers. It advances half a width before and after each label,
              // except that a label at the start of a row (x 0) is placed at 0. E.g. two 24-wide
              // characters: the first sits at 0 and x becomes 12; the second sits at 24 and x
              // becomes 36.
              if (a_Pos.x > 0) {
                a_Pos.x += (a_PrintSize.x / 2);
              }
              a_Label.transform.localPosition = a_Pos;
              a_Label.effectColor = Color.black;
              a_Label.effectStyle = UILabel.Effect.None;
              a_Label.alignment = NGUIText.Alignment.Center;
              a_Label.depth = m_nDepth + 1;
              a_Label.enabled = false;
              m_Labels.Add(a_Label);
              a_Pos.x += (a_PrintSize.x / 2);
              a_Pos.x += m_XI;
            }
          }
        }

        // After layout, a window with height 0 is made |y| + 144 tall, measured before the last
        // row is closed; e.g. text that wraps once leaves y at -28 and gives 28 + 144 = 172.
        if (!a_bReal) {
          if (m_nHeight == 0) {
            m_nHeight = (int)(Mathf.Abs(a_Pos.y) + 144f);
            m_Fukidashi.HeightSet(m_nHeight);
            m_Size.y = m_nHeight;
          }

          // Closes the final row only if it holds characters; text ending in "(r)" has already
          // closed it.
          if (a_Pos.x != m_Pos0.x) {
            Line_Feed(m_TextAlign, ref a_Pos, a_nLineHead, m_Labels.Count);
          }

          Centering();
        }
      }

      // Once every character is shown, the caret takes the glyph for the configured caret type.
      a_Caret.text = c_CaretName[m_nCaretType];

      // Waits until the button is released before arming the closing tap wait.
      while (TouchPad.GetMouseButton(0)) {
        yield return 0;
      }

      m_bTouchWait = !a_bTextAutoSend;
      while (m_bTouchWait) {
        yield return 0;
      }

      Destroy(a_Caret.gameObject);

      // Notifies the owner; the manager's text command stops waiting when this runs.
      p_Del();

      yield return 0;
    }

    /// <summary>
    /// Finds the row with the most labels (the first such row wins a tie), sums its label widths
    /// capped at the area width, and derives one offset that centers that row horizontally and the
    /// block of m_nRow rows vertically. E.g. area 400 x 200, size 24, widest row 300, two rows: x =
    /// -200 + 12 + 50 = -138 and y = 100 - 12 - (200 - 48) / 2 - 2 = 10.
    /// </summary>
    private void Centering() {
      int a_nTextCount = m_nTextCount[0];
      int a_nStartIndex = m_nStartIndex[0];
      if (m_nRow > 0) {
        for (int i = 1; i < m_nRow; ++i) {
          if (a_nTextCount < m_nTextCount[i]) {
            a_nTextCount = m_nTextCount[i];
            a_nStartIndex = m_nStartIndex[i];
          }
        }
      }

      Vector3 a_TotalSize = Vector3.zero;

      float a_fSize = c_FontSize[m_nFontSizeIndex];
      a_TotalSize = new Vector3(a_fSize, a_fSize, 0);
      int a_OFS = -2;

      // 文字列横幅
      float a_fTextWidth = 0.0f;
      for (int i = a_nStartIndex; i < a_nStartIndex + a_nTextCount; ++i) {
        a_fTextWidth += m_Labels[i].width;
      }

      if (a_fTextWidth > m_Size.x) {
        a_fTextWidth = m_Size.x;
      }

      Vector3 a_Pos = Vector3.zero;

      a_Pos.x = -m_Size.x / 2 + a_TotalSize.x / 2 + (m_Size.x - a_fTextWidth) / 2;
      a_Pos.y = m_Size.y / 2  - a_TotalSize.y / 2 - (m_Size.y - (a_TotalSize.y * m_nRow)) / 2 + a_OFS;

      m_Pos0 = a_Pos;

      float a_PosX = a_Pos.x;
      float a_PosY = a_Pos.y;

      int a_nCount = 0;

      // Adds the same offset to each row's labels, using the index ranges Line_Feed recorded.
      for (int line = 0; line < m_nRow; ++line) {
        for (int i = m_nStartIndex[line]; i <= m_nEndIndex[line]; ++i) {
          a_Pos = m_Labels[i].transform.localPosition;
          a_Pos.x += a_PosX;
          a_Pos.y += a_PosY;
          m_Labels[i].transform.localPosition = a_Pos;
        }
        a_nCount = 0;
      }
    }

    private bool isKinsokuChar(char c) {
      bool res = (c_KinsokuChar.IndexOf(c) != -1);
      return res;
    }
    // 改行処理
    private void Line_Feed(eTextAlign p_TextAlign, ref Vector3 a_Pos, int a_nStartIndex, int a_nEndIndex) {
      // Records the row covering labels [a_nStartIndex, a_nEndIndex), shifts them for alignment,
      // then moves a_Pos down one step and back to the origin's x. The row length is x minus the
      // origin; center adds (area width - length) / 2, e.g. width 400 and length 300 move each
      // label 50 right. Past 12 rows it logs and returns without moving a_Pos, so later characters
      // stay on the same line.
      if (m_nRow >= m_nTextCount.Length) {
        TADebug.LogError(eTAG, "Line Over");
        return;
      }

      m_nTextCount[m_nRow] = a_nEndIndex - a_nStartIndex;
      m_nStartIndex[m_nRow] = a_nStartIndex;
      m_nEndIndex[m_nRow] = a_nEndIndex - 1;
      m_nRow++;

      float a_l = a_Pos.x - m_Pos0.x;
      float a_XO = 0.0f;
      if (m_TextAlign == eTextAlign.center) {
        a_XO = (m_AreaSize.x - a_l) / 2;
      }
      else if (m_TextAlign == eTextAlign.right) {
        a_XO = m_AreaSize.x - a_l;
      }

      Vector3 a_Pos2 = Vector3.zero;
      for (int i = a_nStartIndex; i < a_nEndIndex; ++i) {
        a_Pos2 = m_Labels[i].transform.localPosition;
        a_Pos2.x += a_XO;
        m_Labels[i].transform.localPosition = a_Pos2;
      }

      a_Pos.y += m_YI;
      a_Pos.x = m_Pos0.x;
    }
  

    // ウインドウアップ＆アウト
    public void ScrollUp(float p_Time, bool p_bScrollOut) {
      // Pushes an older window back. One normal step raises it by 85% of its scaled height, scales
      // it by 0.75 and multiplies alpha by 0.8; a scroll-out repeats this five times and then sets
      // alpha to 0. E.g. height 200 at scale 1 gives y +170, scale 0.75 and alpha 0.8. The skip
      // button is disabled either way.
      TANGUIUtil.DepthOffset(gameObject, -2);
      Vector3 a_Pos = gameObject.transform.localPosition;
      Vector3 a_Scale = gameObject.transform.localScale;

      float a_nAlpha = m_Widget.alpha;

      int a_nCount = p_bScrollOut == true ? 5 : 1;
      for (int i = 0; i < a_nCount; ++i) {
        a_Pos.y += (m_Size.y * a_Scale.y * 0.85f);
        float a_nOldScale = a_Scale.x;
        a_Scale.x *= 0.75f;
        a_Scale.y *= 0.75f;
        float a_nOffsetX = (m_Size.x * a_nOldScale - m_Size.x * a_Scale.x) / 2;

        a_nAlpha *= 0.80f;
      }

      if (p_bScrollOut) {
        a_nAlpha = 0;
      }

      TweenScale.Begin(gameObject, p_Time, a_Scale);
      TweenPosition.Begin(gameObject, p_Time, a_Pos);

      // Darkening compounds: each call moves the current colour 30% toward black.
      UITexture[] a_Textures = m_Null.GetComponentsInChildren<UITexture>();
      foreach (UITexture a_Tex in a_Textures) {
        Color a_Color = a_Tex.color;
        a_Color = Color.Lerp(a_Color, Color.black, 0.3f);
        a_Tex.color = a_Color;
      }
      TweenAlpha.Begin(m_Widget.gameObject, p_Time, a_nAlpha);
      // Only a scroll-out also fades the balloon; a normal scroll fades just the text root.
      if (p_bScrollOut) {
        TweenAlpha.Begin(m_Fukidashi.fukiRoot.gameObject, p_Time, a_nAlpha);
      }
      m_Fukidashi.SkipButtonDisable();
    }

    /// <summary>
    /// Scales the base size by the glyph's advance relative to 36; e.g. advance 18 at size 24 gives
    /// 24 * 18 / 36 = 12.
    /// </summary>
    private float FontSize(char p_Char, int p_nFontSize)
    {
      float a_fSize = c_FontSize[p_nFontSize];
      CharacterInfo a_CI = new CharacterInfo();
      m_Font.GetCharacterInfo(p_Char, out a_CI);
      float a_fRS = (float)(a_CI.advance) / 36;
      float a_nSize = a_fSize * a_fRS;
      return a_nSize;
    }
  }
}
