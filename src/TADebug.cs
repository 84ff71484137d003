/*
 * Runs a debug overlay as one persistent GameObject that buffers a rich-text log and draws IMGUI
 * windows, some of them changing player and game data, while GameInfo reports debug mode. Every
 * caller shares static state: the log string and its logging and console switches, two
 * dictionaries of registered window callbacks, and the GUI skin. The instance property creates the
 * component on first use, and Awake registers the three built-in windows on the level-0 toolbar.
 * Each OnGUI pass scales the GUI to a 640-unit-high layout, draws a toggle button, then runs the
 * callbacks chosen on the two toolbars, each opening a draggable GUI.Window. Separate static
 * helpers collect text for a file written on close, time intervals in milliseconds, dump an
 * object's public fields, and run a coroutine that measures frames per second.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Reflection;
using System.Linq;

using obvitro;

// ================================================
// デバッグ用モジュール
// ================================================
public class TADebug : MonoBehaviour
{
    /// <summary>
    /// The single live component. Awake sets it, Create sets it again to the same component, and
    /// ColdInit clears it.
    /// </summary>
    private static TADebug s_Instance = null;
    /// <summary>
    /// Creates the component lazily on first access, so code can reach the instance without one
    /// being placed in a scene.
    /// </summary>
    public static TADebug instance 
    { 
        get 
        {
            if(s_Instance == null)
                Create();
                
            return s_Instance; 
        } 
    }
    
    /// <summary>
    /// Reference GUI height. GUIMatrixSet scales all debug GUI so that this many units fill the
    /// screen height.
    /// </summary>
    static float c_Height = 640f;
    /// <summary>
    /// Reference width. GUIMatrixSet replaces it on every GUI pass with 640 times the screen aspect
    /// ratio.
    /// </summary>
    static float c_Width = 1136f;
    /// <summary>
    /// Window callback signature. The int is the ID assigned at registration, which the callback
    /// passes on to GUI.Window.
    /// </summary>
    public delegate void guiDrawDelegate(int p_nWinID);

         private static guiDrawDelegate s_GuiDrawDelgate;
        /// <summary>
        /// Accumulated log text with Unity rich-text colour tags. The LOG window shows it and
        /// SendEMail uses it as the body. It only grows until CLEAR or LogClear empties it.
        /// </summary>
        private static string s_Log;
        /// <summary>
        /// s_bVisible decides whether the toolbars and windows draw. s_bLogging decides whether Log
        /// appends anything. s_bStdOutput decides whether Log and LogWarning echo to the Unity
        /// console.
        /// </summary>
        private static bool s_bVisible;
        private static bool s_bLogging;
        private static bool s_bStdOutput;

        /// <summary>
        /// Loaded once in Awake from resources if nothing has set it yet, then assigned to GUI.skin
        /// on every OnGUI pass.
        /// </summary>
        static public GUISkin skin;
        /// <summary>
        /// Registration record for one window callback: the label shown on its toolbar, the ID
        /// passed to GUI.Window, the toolbar level, and an m_bVisible flag. Open sets that flag so
        /// the window draws regardless of toolbar selection.
        /// </summary>
        private class stDrawInfo
        {
            public stDrawInfo(int p_nWindowID, string p_Label, guiDrawDelegate p_Del, int p_nLevel)
            {
                m_bVisible = false;
                m_Label    = p_Label;
                m_Delegate = p_Del;
                m_WindowID = p_nWindowID;
                m_nLevel   = p_nLevel;
            }
            public guiDrawDelegate  m_Delegate;
            public bool             m_bVisible;
            public string           m_Label;
            public int              m_WindowID;
            public int              m_nLevel;
        }
        /// <summary>
        /// State for registrations whose level is not 0: the selected toolbar index, the labels
        /// built in dictionary enumeration order, and the records keyed by callback.
        /// </summary>
        static int                          selectedToolbar  = 0;
        static string[]                     selectLabel      = null;
        static Dictionary<guiDrawDelegate, stDrawInfo> s_ToolbarInfo = new Dictionary<guiDrawDelegate, stDrawInfo>();
        /// <summary>
        /// Level-0 counterpart, holding the built-in ●, BTN and LOG windows. OnGUI draws this
        /// toolbar first.
        /// </summary>
        static int                          selectedToolbar0 = 0;
        static string[]                     selectLabel0     = null;
        static Dictionary<guiDrawDelegate, stDrawInfo> s_ToolbarInfo0 = new Dictionary<guiDrawDelegate, stDrawInfo>();

        /// <summary>
        /// Window rectangles are in reference units. Each GUI.Window call returns the rect after
        /// any drag, and storing it back keeps the position across frames, as the scroll positions
        /// below are kept too.
        /// </summary>
        private Rect    m_ButtonRect		= new Rect( 0.0f,   0.0f, 400.0f, 100.0f );
        private Rect    m_LogRect			= new Rect( 0.0f, 120.0f, 360.0f, 480.0f );
        private Vector2 m_LogScrollPos		= new Vector2(0.0f, 0.0f);
        private Rect    m_ItemRect			= new Rect( 0.0f, 80.0f, 340.0f, 460.0f );
        private Vector2 m_ItemScrollPos 	= new Vector2(0.0f, 0.0f);
        
        /// <summary>
        /// Last window ID handed out. GUIIDGet pre-increments it, so the first registration gets
        /// 101. ColdInit does not reset it, so IDs stay distinct across reinitialisation.
        /// </summary>
        private static int s_GUIId = 100;
        
        /// <summary>
        /// Results of dbgFPS_Exec. Min and max are the frame counts of single one-second windows
        /// and the average covers the whole run. Starting at the extreme float values lets the
        /// first window replace both.
        /// </summary>
        public static float m_dbgMinFPS = float.MaxValue;
        public static float m_dbgMaxFPS = float.MinValue;
        public static float m_dbgAvgFPS = 0.0f;
        
        public static bool m_dbgRecordEnable = false;
   
        public static bool visible
        {
            get { return s_bVisible; }
            set { s_bVisible = value; }
        }

        public static bool logging
        {
            get { return s_bLogging; }
            set { s_bLogging = value; }
        }

        public static bool stdOutput
        {
            get { return s_bStdOutput; }
            set { s_bStdOutput = value; }
        }

        // =============================================================
        // 生成
        // =============================================================
        public static TADebug Create()
        {
        //  GameObject.DontDestroyOnLoad()をした時にstatic変数が戻されるのを回避する為に存在チェックもするようにした
            if(s_Instance != null)
                return s_Instance;
            
            // AddComponent runs Awake at once, and Awake itself sets s_Instance and registers the
            // built-in windows. The next line then stores the same component.
            GameObject container = new GameObject("TADebug");
            s_Instance = container.AddComponent<TADebug>();

            return s_Instance;
        }

        private void Awake()
        {
            // A second TADebug, for example one placed in a loaded scene, destroys itself before
            // registering anything, so the level-0 toolbar never gains a second set of built-in
            // windows.
            if ((s_Instance != null) && (s_Instance != this))
            {
                GameObject.Destroy(gameObject);
                return;
            }        

            // Level 0 puts these windows on the first toolbar. Their labels follow the
            // dictionary's enumeration order.
            GUIDrawDelegateAppend("●", OnGuiDrawItemWindow, 0);
            GUIDrawDelegateAppend("BTN", OnGuiDrawButtonWindow, 0);
            GUIDrawDelegateAppend("LOG", onGuiDrawLogWindow, 0);

            // Keeps the overlay, its stored rects and its registrations across scene loads.
            GameObject.DontDestroyOnLoad(gameObject);
            s_Instance = this;
            
            // SKIN
            if(skin == null)
            {
                try{
                    // A missing resource leaves skin null, and the catch makes any exception from
                    // loading or casting do the same.
                    skin = (GUISkin)Resources.Load(defSystem.c_PrefabPath + "TADebugGUISkin", typeof(GUISkin));
                }
                catch
                {
                    skin	= null;
                }
            }
            
            // The log and the flags are reset after registration, so logging or visibility set
            // before the instance first wakes is overwritten here.
            LogClear();
            
            s_bVisible      = false;
            s_bLogging      = false;
            s_bStdOutput    = false;
        }

        /// <summary>
        /// Tears down the instance and resets the log, flags, skin and both registration
        /// dictionaries, so the next instance access rebuilds everything. Clearing the dictionaries
        /// drops callbacks bound to the destroyed component. DestroyImmediate removes the object
        /// during this call rather than at the end of the frame.
        /// </summary>
        public static void ColdInit()
        {
            if(s_Instance != null)
                GameObject.DestroyImmediate(s_Instance.gameObject);
            
            s_Instance  = null;

            s_GuiDrawDelgate = null;
            
            s_Log       = null;
            
            s_bVisible = false;
            s_bLogging = false;
            s_bStdOutput = false;
        
            skin = null;
                        
            s_ToolbarInfo.Clear();
            s_ToolbarInfo0.Clear();
        }

        void OnApplicationQuit()
        {
            GameObject.Destroy(gameObject);
        }

        // =============================================================
        // 初期化
        // =============================================================
        void Start () 
        {
        }

        void Update () 
        {
        }

        public static void LogClear()
        {
            s_Log       = string.Empty;
        }


        /// <summary>
        /// Appends only while logging is on: a green [D] marker, the tag, the local time in cyan,
        /// then the message and a blank line. The console copy, sent only when stdOutput is on,
        /// contains just msg without tag or time.
        /// </summary>
        public static void Log( string tag, string msg )
        {
            if(s_bLogging)
                s_Log += "<color=lime>[D]</color>:" + tag + ":  <color=cyan>" + System.DateTime.Now.ToString() + "</color>\n" + msg + "\n\n";
            if(s_bStdOutput)
                Debug.Log(msg);
        }

        /// <summary>
        /// Unlike Log, errors are buffered and sent to Debug.LogError regardless of the logging and
        /// stdout switches.
        /// </summary>
        public static void LogError( string tag, string msg )
        {
            s_Log += "<color=red>[E]</color>:" + tag + ":  <color=cyan>" + System.DateTime.Now.ToString() + "</color>\n" + msg + "\n\n";
            Debug.LogError(msg);
        }

        /// <summary>
        /// Warnings are always buffered but reach the console only when stdOutput is on.
        /// </summary>
        public static void LogWarning( string tag, string msg )
        {
            s_Log += "<color=yellow>[W]</color>:" + tag + ":  <color=cyan>" + System.DateTime.Now.ToString() + "</color>\n" + msg + "\n\n";
            if(s_bStdOutput)
                Debug.LogWarning(msg);
        }

        /// <summary>
        /// LogOpen and LogClose only set the overlay flag. The DEBUG ON/OFF button in OnGUI flips
        /// the same flag.
        /// </summary>
        public static void LogOpen()
        {
            s_bVisible  = true;
        }

        public static void LogClose()
        {
            s_bVisible  = false;
        }

        /// <summary>
        /// Registers a window callback and returns its new window ID. Level 0 goes to the first
        /// toolbar and any other level, including the default 1, to the second. The label array is
        /// rebuilt from the dictionary values, so a toolbar button's index matches the index
        /// ToolbarDraw counts while enumerating. Registering an equal delegate (same target and
        /// method) twice at one level makes Dictionary.Add throw ArgumentException, after the ID
        /// has already been consumed.
        /// </summary>
        public static int GUIDrawDelegateAppend( string p_Label , guiDrawDelegate p_Del , int p_nLevel = 1 )
        {
            int nGUIID = GUIIDGet();
            stDrawInfo Info = new stDrawInfo( nGUIID , p_Label , p_Del , p_nLevel );
            if( p_nLevel == 0 )
            {
                s_ToolbarInfo0.Add( p_Del, Info );
                int nIndex = 0;
                selectLabel0  = new string[ s_ToolbarInfo0.Count ];
                foreach(stDrawInfo Val in s_ToolbarInfo0.Values )
                {
                    selectLabel0[ nIndex++ ] = Val.m_Label;
                }
            }
            else
            {
                s_ToolbarInfo.Add( p_Del, Info );
                int nIndex = 0;
                selectLabel  = new string[ s_ToolbarInfo.Count ];
                foreach(stDrawInfo Val in s_ToolbarInfo.Values )
                {
                    selectLabel[ nIndex++ ] = Val.m_Label;
                }
            }
            return nGUIID;
        }

        /// <summary>
        /// Checks the level-0 dictionary first and otherwise removes from the other one.
        /// Dictionary.Remove ignores a missing key, so an unknown callback only causes a label
        /// rebuild. The stored selection is not adjusted here; ToolbarDraw clamps it on the next
        /// pass.
        /// </summary>
        public static void GUIDrawDelegateRemove( guiDrawDelegate p_Del)
        {
            if(s_ToolbarInfo0.ContainsKey(p_Del))
            {
                s_ToolbarInfo0.Remove( p_Del );
                int nIndex = 0;
                selectLabel0  = new string[ s_ToolbarInfo0.Count ];
                foreach(stDrawInfo Val in s_ToolbarInfo0.Values )
                {
                    selectLabel0[ nIndex++ ] = Val.m_Label;
                }
            }
            else
            {
                s_ToolbarInfo.Remove( p_Del );
                int nIndex = 0;
                selectLabel  = new string[ s_ToolbarInfo.Count ];
                foreach(stDrawInfo Val in s_ToolbarInfo.Values )
                {
                    selectLabel[ nIndex++ ] = Val.m_Label;
                }
            }
        }

        /// <summary>
        /// Shows the overlay and pins every record in both toolbars whose label equals name, with
        /// exact, case-sensitive matching. ToolbarDraw then calls a pinned record every pass
        /// whether or not it is selected, and nothing in this class unpins it.
        /// </summary>
        public static void Open(string name)
        {
            s_bVisible = true;
            foreach(stDrawInfo Val in s_ToolbarInfo0.Values )
            {
                if(Val.m_Label.Equals(name))
                {
                    Val.m_bVisible = true;
                }
            }
            foreach(stDrawInfo Val in s_ToolbarInfo.Values )
            {
                if(Val.m_Label.Equals(name))
                {
                    Val.m_bVisible = true;
                }
            }
        }

        static public int GUIIDGet()
        {
            return ++s_GUIId;
        }

        /// <summary>
        /// Scales IMGUI uniformly from the screen height only, so windows keep their shape on any
        /// aspect ratio. For 1920×1080, Scale = 1080/640 = 1.6875 and c_Width = 640 × 1.778 ≈
        /// 1137.8.
        /// </summary>
        static public void GUIMatrixSet()
        {
            float Scale = Screen.height / c_Height;
            Vector3 localScale = new Vector3(Scale,Scale,1.0f);
            c_Width = c_Height * ((float)Screen.width / (float)Screen.height );
            GUI.matrix = Matrix4x4.Scale(localScale);
        }

        static public void GUIMatrixClear()
        {
            // GUI.matrix is global IMGUI state, so restoring identity keeps later GUI code in the
            // same frame unscaled.
            GUI.matrix = Matrix4x4.identity;
        }

        // =============================================================
        // GUI描画
        // =============================================================
        /// <summary>
        /// デバッグ中 (GameInfo.isDebug) だけ開閉ボタンを出し、表示中は各ツールバーで選んだウィンドウ
        /// (Open で開いたものも) を描く
        /// </summary>
        void OnGUI()
        {
            // Nothing is drawn, not even the toggle button, until GameInfo exists and reports
            // debug mode.
            if(GameInfo.instance == null || !GameInfo.instance.isDebug)
                return;
            GUI.skin = skin;
            // The matrix is set before the first control and cleared after the last, so every
            // control and window in between uses reference units.
            GUIMatrixSet();
            if(GUILayout.Button(s_bVisible ? "DEBUG OFF" : "DEBUG ON"))
            {
                s_bVisible	=	!s_bVisible;
            }
            if(s_bVisible)
            {
                // Each call returns the possibly changed selection, which is stored for the next
                // pass.
                selectedToolbar0	=	ToolbarDraw(selectedToolbar0, selectLabel0, s_ToolbarInfo0);
                selectedToolbar		=	ToolbarDraw(selectedToolbar, selectLabel, s_ToolbarInfo);
            }
            GUIMatrixClear();
        }

        /// <summary>
        /// Draws one row of toolbar buttons, then calls the selected record's callback plus any
        /// pinned ones. When nothing is registered it returns 0 without drawing. The clamp keeps a
        /// stored selection valid after a removal shrinks the labels: with 3 labels left and a
        /// stored 4, Min(4, 2) = 2.
        /// </summary>
        static int ToolbarDraw( int p_nSelected, string[] p_Labels, Dictionary<guiDrawDelegate, stDrawInfo> p_Info )
        {
            if(p_Labels == null || p_Labels.Length == 0)
                return 0;
            p_nSelected = Math.Min(GUILayout.Toolbar(p_nSelected, p_Labels), p_Labels.Length - 1);
            int nIndex = 0;
            // ToArray copies the values first, so a callback that registers or removes a window
            // while drawing does not break the loop; changing a Dictionary during enumeration
            // throws. Indices count in the same order the labels were built.
            foreach(stDrawInfo Val in p_Info.Values.ToArray())
            {
                if(nIndex++ == p_nSelected || Val.m_bVisible)
                    Val.m_Delegate(Val.m_WindowID);
            }
            return p_nSelected;
        }

        /// <summary>
        /// Stores the rect GUI.Window returns so that a drag persists into later frames.
        /// </summary>
        public void OnGuiDrawButtonWindow( int p_WindowID )
        {
            m_ButtonRect = GUI.Window( p_WindowID, m_ButtonRect, onButtonWindow, "SWITCH" );
        }

        /// <summary>
        /// The log and stdout buttons name the action a click performs, showing LOG OFF while
        /// logging is on. The two def buttons instead show the current value of the static def
        /// member they flip.
        /// </summary>
        public void onButtonWindow( int p_WindowID )
        {
            GUILayout.BeginHorizontal( "box" );
            if(GUILayout.Button(s_bLogging ? "LOG OFF" : "LOG ON"))
            {
                s_bLogging	=	!s_bLogging;
            }
            if(GUILayout.Button(s_bStdOutput ? "STD OFF" : "STD ON"))
            {
                s_bStdOutput	=	!s_bStdOutput;
            }
            if(GUILayout.Button(def.c_bForceCommError ? "CommError" : "CommNormal"))
            {
                def.c_bForceCommError	=	!def.c_bForceCommError;
            }
            if(GUILayout.Button("TutoDump"))
            {
                // Prints the tutorial completion flags to the console in lowercase hexadecimal; a
                // value of 31 logs "TutoFlag = 1f".
                long tutoFlag	=	GameInfo.instance.tutoCompleteFlag;
                Debug.Log( "TutoFlag = "+ Convert.ToString(tutoFlag , 16));
            }
            if(GUILayout.Button(def.c_DbgForceResoureVersionUp ? "RevVerON" : "ResVerOFF"))
            {
                def.c_DbgForceResoureVersionUp	=	!def.c_DbgForceResoureVersionUp;
            }

            GUILayout.EndHorizontal();
            //ウィンドウのドラッグ
            GUI.DragWindow(new Rect(0, 0, m_ButtonRect.width, m_ButtonRect.height));
        }

        private void onGuiDrawLogWindow( int p_WindowID )
        {
            // Same pattern as the SWITCH window: the returned rect is stored to keep drag
            // position.
            m_LogRect = GUI.Window( p_WindowID, m_LogRect, OnLogWindow, "LOG" );
        }
        /// <summary>
        /// CLEAR empties the same buffer LogClear does. SendEMail opens the Android e-mail composer
        /// of the Prime31 Etcetera plugin with a null recipient, a subject stamped with the current
        /// time, and the whole log as body.
        /// </summary>
        public void OnLogWindow( int p_WindowID )
        {
            GUILayout.BeginVertical("box");
            GUILayout.BeginHorizontal( "box" );
            if(GUILayout.Button("CLEAR"))
            {
                s_Log		=	string.Empty;
            }
            if(GUILayout.Button("SendEMail"))
            {
                Prime31.EtceteraAndroid.showEmailComposer( null, "HOTDOG LOG "+ DateTime.Now.ToString(), s_Log, false );
            }
            
            GUILayout.EndHorizontal();

            // The label grows with s_Log while the window keeps its fixed rect, and the stored
            // scroll position survives between frames.
            m_LogScrollPos  = GUILayout.BeginScrollView(m_LogScrollPos);
            GUILayout.Label(s_Log);
            GUILayout.EndScrollView();

            GUILayout.EndVertical();
            
            //ウィンドウのドラッグ
            GUI.DragWindow(new Rect(0, 0, m_LogRect.width, m_LogRect.height));
        }

        public void OnGuiDrawItemWindow( int p_WindowID )
        {
            // Stores the returned rect so that dragging the ITEM window persists.
            m_ItemRect = GUI.Window( p_WindowID, m_ItemRect, onItemWindow, "ITEM" );
        }

        /// <summary>
        /// Lays out one long scrolling column of debug buttons, each changing player or game data
        /// through GameInfo, CommonUI, TutoHelper or PlayerInfo. GUILayout.Button returns true only
        /// on the event pass of the click, so each handler runs once per click. The scroll view is
        /// 20 units narrower than the window.
        /// </summary>
        public void onItemWindow(int p_WindowID)
        {
            m_ItemScrollPos  = GUILayout.BeginScrollView(m_ItemScrollPos, GUILayout.Width(m_ItemRect.width - 20),
                                                            GUILayout.Height(m_ItemRect.height));
                                                            
            GUILayout.Space(20.0f);
            
            if(GUILayout.Button("コイン +1000"))
            {
                CommonUI.instance.header.Coin_Add(1000, 0, true);
            }
            if(GUILayout.Button("ダイヤ +100"))
            {
                CommonUI.instance.header.Dia_Add(100, 0, true);
            }

            if(GUILayout.Button("投票券 +10"))
            {
                GameInfo.instance.myInfo.VoteN_Add(10);
            }
            if(GUILayout.Button("マネキ +10"))
            {
                GameInfo.instance.myInfo.GachaN_Add(10);
                GameInfo.instance.myInfo.GachaR_Add(10);
                GameInfo.instance.myInfo.GachaS_Add(10);
            }
            // Each chapter button only records its chapter number, and a single ScenarioTo call
            // after them performs the jump. 0 means no chapter button was clicked this pass.
            int nScenarioSkip = 0;
            if(GUILayout.Button("第１章～"))
            {
                nScenarioSkip  = 1;
            }
            if(GUILayout.Button("第２章～"))
            {
                nScenarioSkip  = 2;
            }
            if(GUILayout.Button("第３章～"))
            {
                nScenarioSkip  = 3;
            }
            if(GUILayout.Button("第４章～"))
            {
                nScenarioSkip  = 4;
            }
            if(GUILayout.Button("第６章～"))
            {
                nScenarioSkip  = 6;
            }
            if(GUILayout.Button("第７章～"))
            {
                nScenarioSkip  = 7;
            }
            if(GUILayout.Button("第１０章～"))
            {
                nScenarioSkip  = 10;
            }
            if(GUILayout.Button("第２０章～"))
            {
                nScenarioSkip  = 20;
            }
            if(GUILayout.Button("第３０章～"))
            {
                nScenarioSkip  = 30;
            }
            if(GUILayout.Button("第３２章～"))
            {
                nScenarioSkip  = 32;
            }
            if(GUILayout.Button("第４０章～"))
            {
                nScenarioSkip  = 40;
            }
            if(GUILayout.Button("第５０章～"))
            {
                nScenarioSkip  = 50;
            }
            if(GUILayout.Button("第６０章～"))
            {
                nScenarioSkip  = 60;
            }
            if(GUILayout.Button("第７０章～"))
            {
                nScenarioSkip  = 70;
            }

            if(nScenarioSkip != 0)
            {
                int nEventID        = 0;
                // Jumps to the chosen chapter with event ID 0. The completion callback is empty,
                // so nothing here reacts to the result.
                GameInfo.instance.ScenarioTo(nScenarioSkip, nEventID, true, stat =>
                {
                });
            }

            if(GUILayout.Button("全機能解放"))
            {
                GameInfo.instance.myInfo.Feauture_EnableAll();
            }
            if(GUILayout.Button("全機能使用不可"))
            {
                GameInfo.instance.myInfo.Feauture_ResetAll();
            }                        
            if(GUILayout.Button("チュートリアル(完了)"))
            {
                // Completing the tutorial also enables every feature first.
                GameInfo.instance.myInfo.Feauture_EnableAll();
                TutoHelper.instance.AllCompleted();
            }
            if(GUILayout.Button("チュートリアル(リセット)"))
            {
                // The reset runs in this order: feature flags, badges, tutorial progress, then
                // AreaOpenInfo_dbgAllClose with 1, before the skip flag is cleared.
                GameInfo.instance.myInfo.Feauture_ResetAll();
                GameInfo.instance.myInfo.Badge_ResetAll();
                TutoHelper.instance.ResetAll();
                
                GameInfo.instance.myInfo.AreaOpenInfo_dbgAllClose(1);
                
                GameInfo.instance.tutoAllSkipFlag  = false;
                GameInfo.instance.tutoAllSkipFlag  = false;
            }
            if(GUILayout.Button("酒場チュートリアル(リセット)"))
            {
                TutoHelper.instance.Reset(TutoHelper.eTuto.t011);
            }
            if(GUILayout.Button("バトル(リセット)"))
            {
                GameInfo.instance.BattleDelete();
            }
            // The label shows the current Palace feature state, and clicking flips it.
            if(GUILayout.Button(GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.Palace) ? "パレス:ON" : "パレス:OFF"))
            {
                if(GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.Palace))
                    GameInfo.instance.myInfo.Feauture_Disable(NMyInfo.eFeauture.Palace);
                else    
                    GameInfo.instance.myInfo.Feauture_Enable(NMyInfo.eFeauture.Palace);
            }
            if(GUILayout.Button("パレスGr0"))
            {
                foreach(stPalace Pl in GameInfo.instance.myInfo.palace)
                {
                    Pl.grade    = 0;
                }
            }
            if(GUILayout.Button("パレスGr1"))
            {
                foreach(stPalace Pl in GameInfo.instance.myInfo.palace)
                {
                    Pl.grade    = 1;
                }
            }
            if(GUILayout.Button("パレスGr8"))
            {
                foreach(stPalace Pl in GameInfo.instance.myInfo.palace)
                {
                    Pl.grade    = 8;
                }
            }
            if(GUILayout.Button("パレスGr Up"))
            {
                // The step buttons stay within 0 to 8, the range of the fixed-grade buttons: a
                // palace at grade 8 stays at 8 on Gr Up and one at 0 stays at 0 on Gr Down.
                foreach(stPalace Pl in GameInfo.instance.myInfo.palace)
                {
                    if(Pl.grade < 8)
                        Pl.grade++;
                }
            }
            if(GUILayout.Button("パレスGr Down"))
            {
                foreach(stPalace Pl in GameInfo.instance.myInfo.palace)
                {
                    if(Pl.grade > 0)
                        Pl.grade--;
                }
            }
            if(GUILayout.Button("全アイテム　追加"))
            {
                // Rows with ID 0 are skipped. Every other item table entry is created through
                // CreateNItem with 5 and added.
                foreach(ItemTable.Data Val in def.instance.itemTable.table.Values)
                {
                    if(Val.ID != 0)
                    {
                        NItem obj = GameInfo.instance.myInfo.CreateNItem(Val.ID, 5, true);
                        GameInfo.instance.myInfo.Item_Add(obj);
                    }
                }
            }
            if(GUILayout.Button("全アイテム　削除"))
            {
                GameInfo.instance.myInfo.dbgItemClear();
            }
            if(GUILayout.Button("MENU消耗アイテム追加"))
            {
                // Item names are looked up by type with attribute NONE and handed to dbgItemAdd.
                // Consumables here get 5, equipment below gets 1, and materials get 10.
                List<string>	nameList	=	def.instance.itemTable.FindItemName( obvitro.consts.eITEMTYPE.MENU_CONSUME , obvitro.consts.eATTR.NONE , 0 );
                GameInfo.instance.myInfo.dbgItemAdd( nameList.ToArray() , 5 );
            }

            if(GUILayout.Button("バトル消耗アイテム追加"))
            {
                List<string>	nameList	=	def.instance.itemTable.FindItemName( obvitro.consts.eITEMTYPE.CONSUME , obvitro.consts.eATTR.NONE , 0 );
                GameInfo.instance.myInfo.dbgItemAdd( nameList.ToArray() , 5 );
            }
            if(GUILayout.Button("武具アイテム追加"))
            {
                List<string>	nameList	=	def.instance.itemTable.FindItemName( obvitro.consts.eITEMTYPE.WEAPON , obvitro.consts.eATTR.NONE , 0 );
                GameInfo.instance.myInfo.dbgItemAdd( nameList.ToArray() , 1 );
            }
            if(GUILayout.Button("防具アイテム追加"))
            {
                List<string>	nameList	=	def.instance.itemTable.FindItemName( obvitro.consts.eITEMTYPE.ARMER , obvitro.consts.eATTR.NONE , 0 );
                GameInfo.instance.myInfo.dbgItemAdd( nameList.ToArray() , 1 );
            }
            if(GUILayout.Button("アクセサリーアイテム追加"))
            {
                List<string>	nameList	=	def.instance.itemTable.FindItemName( obvitro.consts.eITEMTYPE.ACCS , obvitro.consts.eATTR.NONE , 0 );
                GameInfo.instance.myInfo.dbgItemAdd( nameList.ToArray() , 1 );
            }
            if(GUILayout.Button("進化素材　追加"))
            {
                List<string>	nameList	=	def.instance.itemTable.FindItemName( obvitro.consts.eITEMTYPE.ATOM_EVO , obvitro.consts.eATTR.NONE , 0 );
                GameInfo.instance.myInfo.dbgItemAdd( nameList.ToArray() , 10 );
            }
            if(GUILayout.Button("強化素材　追加"))
            {
                List<string>	nameList	=	def.instance.itemTable.FindItemName( obvitro.consts.eITEMTYPE.ATOM_LV , obvitro.consts.eATTR.NONE , 0 );
                GameInfo.instance.myInfo.dbgItemAdd( nameList.ToArray() , 10 );
            }
            if(GUILayout.Button("投票券追加"))
            {
                GameInfo.instance.myInfo.VoteN_Add(20);
            }
            if(GUILayout.Button("投票券クリア"))
            {
                // Passes a large amount to VoteN_Use to drain the tickets. The クリア buttons further
                // down do the same with 999999.
                GameInfo.instance.myInfo.VoteN_Use(999);
            }

            if(GUILayout.Button("装備アイテム・LV最大"))
            {
                // Sets every item to one below def.c_ItemMixLevelMax.
                GameInfo.instance.myInfo.Item_LevelSetAll(def.c_ItemMixLevelMax - 1);
            }
            
            if(GUILayout.Button("前回LP更新時間を６０分前にする"))
            {
                // Shifts the last LP-reduction time back by 60 × defSystem.c_MinToSec, as if that
                // much time had passed since the last update.
                long	p_time  = GameInfo.instance.SPReduce_LastTimeGet();
                p_time -= (long)(defSystem.c_MinToSec * 60.0f);
                GameInfo.instance.SPReduce_LastTimeSet( p_time );
            }
            
            
            if(GUILayout.Button("LP回復/上限UPアイテム追加"))
            {
                // These are matched by name through dbgItemAdd, so each string must equal an item
                // table name exactly, including full-width characters.
                string[]    Items   = { "ソウルポイント回復３０",  "ソウルポイント回復５０", "ソウルポイント回復１００", "ソウルポイント回復プリティー", "ＳＰＭＡＸ増加" };
                
                GameInfo.instance.myInfo.dbgItemAdd( Items , 1  );
            }
            
            if(GameInfo.instance.myInfo != null)
            {
                // The level buttons edit a local copy. dbgPlayerLevel_Update and a header redraw
                // run only when the copy differs from the stored level, so clicking Lv1 while
                // already at 1 does nothing. Lv-1 stops at 1.
                int nPlayerLv   = GameInfo.instance.myInfo.level;
                if(GUILayout.Button("プレイヤーLv+1"))
                {
                    nPlayerLv++;
                }
                
                if(GUILayout.Button("プレイヤーLv-1"))
                {
                    if(nPlayerLv > 1)
                        nPlayerLv--;
                }
                if(GUILayout.Button("プレイヤーLv1"))
                {
                    nPlayerLv   = 1;
                }
                if(GUILayout.Button("プレイヤーLv10"))
                {
                    nPlayerLv   = 10;
                }
                if(GUILayout.Button("プレイヤーLv50"))
                {
                    nPlayerLv   = 50;
                }
                if(GUILayout.Button("プレイヤーLv70"))
                {
                    nPlayerLv   = 70;
                }
                if(GUILayout.Button("プレイヤーLv100"))
                {
                    nPlayerLv   = 100;
                }

                if(nPlayerLv != GameInfo.instance.myInfo.level)
                {
                    GameInfo.instance.dbgPlayerLevel_Update( nPlayerLv );
                    
                    CommonUI.instance.header.DrawUpdate();
                }
            }

            if(GUILayout.Button("プレイヤーコスト補正MAX"))
            {
                // These two buttons add +def.c_CostRevMax and −def.c_CostRevMax respectively to
                // the cost correction.
                GameInfo.instance.myInfo.COSTRev_Add(+def.c_CostRevMax);
            }

            if(GUILayout.Button("プレイヤーコスト補正０"))
            {
                GameInfo.instance.myInfo.COSTRev_Add(-def.c_CostRevMax);
            }
            
            if(GUILayout.Button("キャットレベル+1"))
            {
                foreach(NCat cat in GameInfo.instance.myInfo.cats.Values)
                {
                    // Levels are capped at 25 after adding, so a level-23 cat becomes 25 on +5
                    // rather than 28.
                    cat.level++;
                    
                    if(cat.level > 25)
                        cat.level = 25;
                }
            }

            if(GUILayout.Button("キャットレベル+5"))
            {
                foreach(NCat cat in GameInfo.instance.myInfo.cats.Values)
                {
                    cat.level+= 5;
                    
                    if(cat.level > 25)
                        cat.level = 25;
                }
            }
            if(GUILayout.Button("キャットレベル 1"))
            {
                foreach(NCat cat in GameInfo.instance.myInfo.cats.Values)
                {
                    cat.level = 1;
                }
            }
            if(GUILayout.Button("キャットレベル 25"))
            {
                foreach(NCat cat in GameInfo.instance.myInfo.cats.Values)
                {
                    cat.level = 25;
                }
            }
            
            if(GUILayout.Button("編成キャットＬＰ　０"))
            {
                // Only party slot 0 is changed, and a zero ID is skipped. The cats indexer throws
                // KeyNotFoundException if the party holds an ID that is absent from cats.
                long id     = GameInfo.instance.myInfo.party[0];
                
                if(id != 0)
                {
                    NCat    catMine     = GameInfo.instance.myInfo.cats[id];
                    catMine.sp          = 0;
                }
            }
            
            if(GUILayout.Button("編成キャットＬＰ　回復"))
            {
                // Every non-zero party slot gets sp 1000.
                foreach(long id in GameInfo.instance.myInfo.party)
                {
                    if(id != 0)
                    {
                        NCat    catMine     = GameInfo.instance.myInfo.cats[id];
                        catMine.sp          = 1000;
                    }
                }
            }
            
            if(GUILayout.Button("全キャットＬＰ　半減"))
            {
                foreach(NCat cat in GameInfo.instance.myInfo.cats.Values)
                {
                    // Fragment entries (isKakera) keep their sp, and every other cat has its sp
                    // halved.
                    if(cat.isKakera == false)
                        cat.sp      /= 2;
                }
            }
            
            if(GUILayout.Button("全キャットランク 0"))
            {
                foreach(NCat cat in GameInfo.instance.myInfo.cats.Values)
                {
                    cat.charRank    = 0;
                }
            }
            if(GUILayout.Button("全キャットランク 1"))
            {
                foreach(NCat cat in GameInfo.instance.myInfo.cats.Values)
                {
                    cat.charRank    = 1;
                }
            }
            if(GUILayout.Button("全キャットランク 2"))
            {
                foreach(NCat cat in GameInfo.instance.myInfo.cats.Values)
                {
                    cat.charRank    = 2;
                }
            }
            if(GUILayout.Button("全キャットランク 3"))
            {
                foreach(NCat cat in GameInfo.instance.myInfo.cats.Values)
                {
                    cat.charRank    = 3;
                }
            }
            if(GUILayout.Button("全キャットランク 4"))
            {
                foreach(NCat cat in GameInfo.instance.myInfo.cats.Values)
                {
                    cat.charRank    = 4;
                }
            }
            
            if(GUILayout.Button("ビンゴ復活"))
            {
                // Resets the global bingo day, then the bingo day of the EventInfo for every
                // NEvent.eType value. The next button does the same with the full bingo reset.
                GameInfo.instance.Bingo_ResetDay();
                
                foreach( NEvent.eType itemType in Enum.GetValues( typeof( NEvent.eType ) ) )
                {
                    GameInfo.EventInfo      EventInfo   = GameInfo.instance.EventInfoGet( (int)itemType );
                    
                    EventInfo.BingoResetDay();
                }
            }
            
            if(GUILayout.Button("ビンゴ初期化"))
            {
                GameInfo.instance.Bingo_ResetCold();
                
                foreach( NEvent.eType itemType in Enum.GetValues( typeof( NEvent.eType ) ) )
                {
                    GameInfo.EventInfo      EventInfo   = GameInfo.instance.EventInfoGet( (int)itemType );
                    
                    EventInfo.Bingo_Reset();
                }
            }
            
            if(GUILayout.Button("無料マネキ復活"))
            {
                GameInfo.instance.gachaFreeNextDate     = 0L;
            }
            
            if(GUILayout.Button("魔Ｐ追加+5000"))
            {
                // Adds 5000 points to the hell event's EventInfo.
                GameInfo.EventInfo  EventInfo   = GameInfo.instance.EventInfoGet( (int)NEvent.eType.hell );
                EventInfo.PointAdd( 5000 );
            }
            
            if(GUILayout.Button("魔Ｐ追加+5000"))
            {
                GameInfo.EventInfo  EventInfo   = GameInfo.instance.EventInfoGet( (int)NEvent.eType.hell );
                EventInfo.PointAdd( 5000 );
            }
            
            if(GUILayout.Button("魔装追加"))
            {
                // Each ID in def.c_EventHellEquips is created through CreateNItem with 1 and
                // added.
                foreach(int ItemID in def.c_EventHellEquips)
                {
                    NItem   nItem   = GameInfo.instance.myInfo.CreateNItem( ItemID , 1 , true );
                    GameInfo.instance.myInfo.Item_Add( nItem );
                }
            }
            
            if(GUILayout.Button("魔力０"))
            {
                GameInfo.EventInfo  EventInfo   = GameInfo.instance.EventInfoGet( (int)NEvent.eType.hell );
                // Passes 999 to StaminaUse on the hell event's EventInfo to drain it.
                EventInfo.StaminaUse( 999 , 0 );
            }

            if(GUILayout.Button("アイテム倉庫にアイテム追加"))
            {
                // Creates item ID 1 and puts it in the warehouse rather than the inventory.
                NItem	item	=	GameInfo.instance.myInfo.CreateNItem( 1 , 1 , false );
                GameInfo.instance.myInfo.ItemWarehouse_Add(item);
            }


            if(GUILayout.Button("キャットランダム10体 追加"))
            {
                int        count_all  = def.instance.catTable.tableList.Count;
                
                for(int loop=0; loop<10; loop++)
                {
                    // Integer Random.Range excludes its upper bound, so IDs run from 1 to
                    // count_all − 1; with 50 table rows that is 1 to 49. The ten draws can repeat
                    // IDs.
                    int     ID      = UnityEngine.Random.Range( 1 , count_all );
                    NCat    add     = GameInfo.instance.myInfo.CreateNCat( ID , 0 );
                    GameInfo.instance.myInfo.Cat_Add(add);
                }
            }

            if(GUILayout.Button("全キャット 追加"))
            {
                foreach(CharTable.Data val in def.instance.catTable.tableList)
                {
                    if(val.ID != 0)
                    {
                        NCat    all  = GameInfo.instance.myInfo.CreateNCat( val.ID , 0 );
                        GameInfo.instance.myInfo.Cat_Add(all);
                    }
                }
            }

            
            if(GUILayout.Button("全欠片　追加"))
            {
                foreach(CharTable.Data val in def.instance.catTable.tableList)
                {
                    if(val.ID != 0)
                    {
                        NCat    obj;
                        // For each non-zero table ID, a cat already owned gains 10 exp; otherwise
                        // a fragment entry is created with 1 and added.
                        if((obj = GameInfo.instance.myInfo.Cat_Find(val.ID)) == null)
                        {
                            obj = GameInfo.instance.myInfo.CreateNCatKakera( val.ID , 1 );
                            GameInfo.instance.myInfo.Cat_Add(obj);
                        }
                        else
                        {
                            obj.exp += 10;
                        }
                    }
                }
            }

            if(GUILayout.Button("全欠片　削除"))
            {
                GameInfo.instance.myInfo.Kakera_DeleteAll();
            }
            
            if(GUILayout.Button("コイン クリア"))
            {
                // Spends 999999 of each currency through the header so its display updates along
                // with the value.
                CommonUI.instance.header.Coin_Use(999999, true);
            }

            if(GUILayout.Button("ダイヤ クリア"))
            {
                CommonUI.instance.header.Dia_Use(999999, true);
            }

            if(GUILayout.Button("投票券 クリア"))
            {
                GameInfo.instance.myInfo.VoteN_Use(999999);
            }

            if(GUILayout.Button("マネキ クリア"))
            {
                GameInfo.instance.myInfo.GachaN_Use(999999);
                GameInfo.instance.myInfo.GachaR_Use(999999);
                GameInfo.instance.myInfo.GachaS_Use(999999);
            }
            
            if(GUILayout.Button("マネキ確率UP1"))
            {
                GameInfo.instance.Gacha_RateUp(1);
            }
        
            if(GUILayout.Button("マネキ確率UP2"))
            {
                GameInfo.instance.Gacha_RateUp(2);
            }

            if(GUILayout.Button("マネキ確率UP3"))
            {
                GameInfo.instance.Gacha_RateUp(3);
            }

            if(GUILayout.Button("マネキ確率リセット"))
            {
                GameInfo.instance.Gacha_RateReset();
            }
            if(GUILayout.Button("マネキ実行日リセット"))
            {
                GameInfo.instance.Gacha_DateReset();
            }

            
            if(GUILayout.Button("選挙結果確認日リセット"))
            {
                GameInfo.instance.ElectionResultCheckDate   = 0L;
            }
            

            if(GUILayout.Button("アイテム正規化"))
            {
                // Each normalize button saves right after, so the normalized data is written at
                // once.
                GameInfo.instance.myInfo.Item_Normalize();
                GameInfo.Save(true);
            }
            
            if(GUILayout.Button("Cat正規化"))
            {
                GameInfo.instance.myInfo.Cat_Normalize();
                GameInfo.Save(true);
            }
            
            if(GUILayout.Button("パーティー初期化"))
            {
                // Resets level and exp, redraws the header, empties party slots 0 to 4 and the
                // special party, then adds the first def.c_RegistSelectCat cat and saves.
                GameInfo.instance.myInfo.level      = 1;
                GameInfo.instance.myInfo.exp        = 0;
                CommonUI.instance.header.DrawUpdate();
                GameInfo.instance.myInfo.Party_Remove(0);
                GameInfo.instance.myInfo.Party_Remove(1);
                GameInfo.instance.myInfo.Party_Remove(2);
                GameInfo.instance.myInfo.Party_Remove(3);
                GameInfo.instance.myInfo.Party_Remove(4);
                
                GameInfo.instance.SpecialParty_Clear();
                
                NCat cat    = GameInfo.instance.myInfo.CreateNCat( def.c_RegistSelectCat[0] , 0 );
                // The party gets the value Cat_Add returns, not the object created on the line
                // above.
                cat         = GameInfo.instance.myInfo.Cat_Add(cat);
                        
                GameInfo.instance.myInfo.Party_Set(0, cat);
                GameInfo.Save(true);	// セーブ要求
            }

            if(GUILayout.Button("バトルセット整合性チェック"))
            {
                // Loads fresh battle-set, monster, AI and map tables and checks their
                // cross-references. Name errors go through LogError and are always recorded, while
                // the experience report below uses Log and appears only while logging is on.
                BattleSetTable			bsetTable		= BattleSetTable.Create("texts/bset_data");
                CharTable				mobCharTable	= CharTable.CreateMonsterTable();
                AITable					aiTable			= AITable.Create();
                MapTable				mapTable		= MapTable.Create( (int)GameDefine.MapType.Normal );
                
                //---------------------------------------
                // パラメータ一覧表示
                //---------------------------------------
                foreach(string bsetKey in bsetTable.battleSetList.Keys)
                {
                    BattleSetTable.BattleSet	BSet			= bsetTable.battleSetList[bsetKey];
                    Dictionary< string , CharTable.Data >		mobCharByName	= mobCharTable.tableByName;
                    int							Lv;
                    string						monster;
                    string						ai;
                    int							nExpTotal	= 0;
                    
                    // Battle sets whose key starts with A18 add a fixed marker entry to the log.
                    if(bsetKey.StartsWith("A18"))
                    {
                        Log("##", "A18");
                    }
                
                    // Reads at most def.c_MaxMonsterNumInBattleSet slots and stops at the first
                    // slot MonsterGet reports as absent. Empty monster or AI names are skipped
                    // without error.
                    for(int loop=0; loop<def.c_MaxMonsterNumInBattleSet; loop++)
                    {
                        if(BSet.MonsterGet( loop , out Lv , out monster , out ai ) == false )
                            break;
                            
                        if(string.IsNullOrEmpty(monster) == false)
                        {
                            if(mobCharByName.ContainsKey(monster) == false)
                            {
                                LogError("Debug", "モンスター名エラー:[" + monster + "], at bset=" + BSet.Name);
                            }
                            else
                            {
                                CharTable.Data		mobChar		= mobCharByName[monster];
                                GrowData.Data       growdata    = def.instance.growDataManager.Get( GrowDataManager.eType.Monster , mobChar.ID );
                                // Each valid monster adds the experience GrowData.ExpGet gives for
                                // its level and the character's ExpRev.
                                nExpTotal                       += growdata.ExpGet( Lv , mobChar.ExpRev );
                            }
                        }
                        if(string.IsNullOrEmpty(ai) == false)
                        {
                            if(aiTable.aiTable.ContainsKey(ai) == false)
                            {
                                LogError("Debug", "AI名エラー:[" + ai + "], at bset=" + BSet.Name);
                            }
                        }
                    }
                    
                    // The total is stored on the battle set so that the area pass below can add it
                    // up per point.
                    BSet.dbgCanGetExp   = nExpTotal;
                }
                
                // 全マップの経験値総数を求める
                foreach(MapTable.AreaData area in mapTable.areaList)
                {
                    int     nExpTotal   = 0;
                    
                    // Loads the area's points before pointList is read.
                    area.PointLoad();
                    
                    foreach(MapTable.PointData point in area.pointList)
                    {
                        // Each point has four battle-set slots. All four are checked for valid
                        // names, but only slot 0 counts toward the area's experience.
                        for(int loop=0; loop<4; loop++)
                        {
                            string	Bset	=	point.Bset(loop);
                            if(string.IsNullOrEmpty(Bset) == false)
                            {
                                if(bsetTable.battleSetList.ContainsKey(Bset) == false)
                                {
                                    LogError("Debug", "バトルセット名エラー:[" + Bset + "], at area=" + area.Name + ", point=" + point.Name);
                                }
                                else
                                {
                                    if(loop == 0)   // 第１候補だけ経験値を計算する
                                    {
                                        nExpTotal   += bsetTable.battleSetList[Bset].dbgCanGetExp;
                                    }
                                }
                            }
                        }
                    }
                    
                    area.dbgCanGetExp   = nExpTotal;
                }
                
                // The header and the rows below are comma-separated, so the log text can be pasted
                // as CSV.
                Log("経験値","章,獲得経験値,トータル獲得経験値,想定プレイヤーLv,プレイヤーLv,必要経験値,必要トータル経験値");
                
                GrowData.Data       growdataPlayer      = def.instance.growDataManager.Get( GrowDataManager.eType.Player , 0 );
                int                 nTotalExp           = 0;
                foreach(MapTable.AreaData area in mapTable.areaListByScenario)
                {
                    // nPlayerLevel is taken from the area level, so the expected-level and
                    // player-level columns print the same value.
                    int     nPlayerLevel  = area.Level;
                    int     nPlayerExp    = growdataPlayer.ExpGet( nPlayerLevel , 0 );
                    
                    int     nRequireTotalExp = 0;
                    
                    // The required total sums the per-level experience from level 1 to one below
                    // the area level; for level 4 it is ExpGet(1) + ExpGet(2) + ExpGet(3).
                    for(int loop=1; loop<nPlayerLevel; loop++)
                    {
                        nRequireTotalExp  += growdataPlayer.ExpGet( loop , 0 );
                    }
                    
                    // Running total across areas in areaListByScenario order, so each row shows
                    // what has been earned up to and including that chapter.
                    nTotalExp       += area.dbgCanGetExp;
                    Log( "経験値" , string.Format( "[{0}章],{1},{2},{3},{4},{5},{6}" , 
                                                        area.Senario, 
                                                        area.dbgCanGetExp,
                                                        nTotalExp,
                                                        area.Level,
                                                        nPlayerLevel,
                                                        nPlayerExp,
                                                        nRequireTotalExp ) );
                }
            }
            if(GUILayout.Button("ユーザー登録情報消去"))
            {
                PlayerInfo.instance.UserUnregist();
                PlayerInfo.Save(true);							// セーブ要求
            
            }
            
            if(GUILayout.Button("プレイ情報消去"))
            {
                // Player info is cleared and saved first, then game info is cleared, saving is
                // resumed and a save is requested, and the header is redrawn last.
                PlayerInfo.instance.ClearForDebug();
                PlayerInfo.Save(true);							// セーブ要求
                GameInfo.Clear(true);
                GameInfo.SavePause(false);						// セーブ一時停止解除
                GameInfo.Save(true);							// セーブ要求
                
                CommonUI.instance.header.DrawUpdate();
            }
            
            if(GUILayout.Button("デバッグプレイ情報消去"))
            {
                GameInfo.instance.NMyInfo_Reset(true);
                GameInfo.Save(true);							// セーブ要求
            }
            
            if(GUILayout.Button("REBOOT"))
            {
                // Both scene moves pass an empty callback, null and zero delay.
                GameSystem.SceneMove(defSystem.Scene.REBOOT, ()=>{}, null, 0.0f);
            }

            if(GUILayout.Button("Bundle CahceClear"))
            {
                GameSystem.SceneMove(defSystem.Scene.CACHECLEAR, ()=>{}, null, 0.0f);
            }
            
            GUILayout.Space(20.0f);
            GUILayout.EndScrollView();
            GUI.DragWindow(new Rect(0, 0, m_ItemRect.width, m_ItemRect.height));
        }        

        /// <summary>
        /// Records the current Unix time in milliseconds. TimeRap returns the milliseconds elapsed
        /// since then as a float; without an earlier TimeStart the start is 0, so TimeRap returns
        /// the whole Unix time.
        /// </summary>
        public static void TimeStart()
        {
            m_DgbTimeStart  = GameUtils.UnixMilliTime(System.DateTime.Now);
            m_DgbTimeLast   = m_DgbTimeStart;
        }
        
        public static float TimeRap()
        {
            float   fTime   = (float)(GameUtils.UnixMilliTime(System.DateTime.Now) - m_DgbTimeStart);

            return fTime;
        }
        
        //---------------------------
        //ログファイル操作
        //---------------------------
        static double   m_DgbTimeStart      = 0.0f;
        static double   m_DgbTimeLast       = 0.0f;
        /// <summary>
        /// s_FileLogName doubles as the open flag: it is non-null between FileLog_Open and
        /// FileLog_Close, and Write and Close do nothing while it is null.
        /// </summary>
        static string   s_FileLogName;
        static StringBuilder    s_FileLogBuf;
        /// <summary>
        /// Starts a new buffer with an initial capacity of 32768 characters and a START header with
        /// the long date. Calling Open again discards any unwritten buffer.
        /// </summary>
        public static void FileLog_Open( string p_FileName )
        {
            s_FileLogName   = p_FileName;
            s_FileLogBuf    = new StringBuilder( 32768 );
            s_FileLogBuf.AppendFormat( "=== START At {0} ===\n" , System.DateTime.Now.ToLongDateString() , System.DateTime.Now.ToLongTimeString() );
        }
        
        /// <summary>
        /// Appends an END header and writes the whole buffer as UTF-8 to the file name inside
        /// Application.persistentDataPath, replacing any existing file. The name and buffer are
        /// then cleared so later writes are ignored. The path and content also go through Log, so
        /// they appear in the overlay only while logging is on.
        /// </summary>
        public static void FileLog_Close()
        {
            if(s_FileLogName == null)
                return;
                
            s_FileLogBuf.AppendFormat( "=== END At {0} ===\n" , System.DateTime.Now.ToLongDateString() , System.DateTime.Now.ToLongTimeString() );
            
            string  sPath   = FileLog_PathGet() + System.IO.Path.DirectorySeparatorChar + s_FileLogName;
            Log( "Debug" , "Log = " + sPath );
            Log( "Debug" , s_FileLogBuf.ToString() );
            
            System.IO.File.WriteAllText( sPath , s_FileLogBuf.ToString() , System.Text.Encoding.UTF8 );
            
            s_FileLogBuf        = null;
            s_FileLogName       = null;
        }


        /// <summary>
        /// Each entry is one line of the form time,text, for example 14:03:22,spawned, with the
        /// time in the current culture's long time format.
        /// </summary>
        public static void FileLog_Write( string p_Str )
        {
            if(s_FileLogName == null)
                return;
                
            s_FileLogBuf.AppendFormat("{0},{1}\n" , System.DateTime.Now.ToLongTimeString() , p_Str );
        }
        
        public static string FileLog_PathGet()
        {
            string DirPath = Application.persistentDataPath;
            return DirPath;
        }

        /// <summary>
        /// Lists the object's public fields, one per line: strings in quotes, other values followed
        /// by their type name in brackets, and nulls as NULL. A field Lv holding 3 gives Lv : 3
        /// then [System.Int32]. Properties and non-public fields are not listed, and a null
        /// argument throws at GetType.
        /// </summary>
        public static string DumpVar(object oret)
        {
            string	wr			=	string.Empty;

            Type retType = oret.GetType ();

            FieldInfo[] fields = retType.GetFields ();
            
            foreach (FieldInfo field in fields) 
            {
                object	value	=	field.GetValue (oret);
                if (value != null)
                {
                    if( field.FieldType == typeof(string) )
                    {
                        wr += string.Format ("{0} : \"{1}\"\n", field.Name, value);
                    }
                    else
                    {
                        wr += string.Format ("{0} : {1}　[{2}]\n", field.Name, value.ToString(), field.FieldType.ToString());
                    }
                }
                else
                {
                    wr += string.Format ("{0} : NULL\n", field.Name);
                }
            } 

            return	wr;
        }

        
        // =============================================================
        // FPSの計測
        // =============================================================
        public static void  dbgFPSRecord_Start()
        {
            // Needs a live instance to host the coroutine. Stopping first means a restart never
            // leaves two measurements running, and starting by name is what lets StopCoroutine
            // with the same string stop it.
            if(s_Instance == null)
                return;
                
            dbgFPSRecord_Stop();
            s_Instance.StartCoroutine("dbgFPS_Exec");
        }
        
        public static void dbgFPSRecord_Stop()
        {
            if(s_Instance == null)
                return;
                
            s_Instance.StopCoroutine("dbgFPS_Exec");
        }
        
        /// <summary>
        /// Adds one per frame, since yield return 0 resumes on the next frame. When Time.time
        /// reaches the next one-second mark, that window's count updates min and max, and the
        /// average becomes all frames divided by elapsed time, so 120 frames over 2.0 s gives 60.
        /// Because the mark advances by exactly one second, a stall longer than a second makes the
        /// next few frames each close a window with very few frames, which pulls the minimum down.
        /// Time.time follows Time.timeScale.
        /// </summary>
        private IEnumerator  dbgFPS_Exec()
        {
            int     a_nFrameCount           = 0;
            int     a_nTotalFrameCount      = 0;
            float   a_StartTime             = Time.time;
            float   a_NextTime              = Time.time + 1.0f;
            
            m_dbgMinFPS     = float.MaxValue;
            m_dbgMaxFPS     = float.MinValue;
            
            while(true)
            {
                a_nFrameCount++;
                a_nTotalFrameCount++;
                
                if(Time.time >= a_NextTime)
                {
                    if(m_dbgMinFPS > a_nFrameCount)
                        m_dbgMinFPS = a_nFrameCount;
                        
                    if(m_dbgMaxFPS < a_nFrameCount)
                        m_dbgMaxFPS = a_nFrameCount;
                        
                    m_dbgAvgFPS = (float)a_nTotalFrameCount / (Time.time - a_StartTime);
                        
                    a_nFrameCount = 0;
                    a_NextTime++;
                }
                
                yield return 0;
            }
        }
    }
