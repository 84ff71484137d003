/*
 * Shows a speaker name and a message in an NGUI window, revealing the message a few characters per
 * frame and acting on control tokens embedded in the text. MessageSet parses the raw string with
 * MessageInspect into pages of lines, each line holding its visible text plus commands keyed to
 * character positions, then restarts the Process_Exec coroutine that walks them. The coroutine
 * waits while the message label is disabled, so text only appears once Open's scale tween ends in
 * onOpened. Touches arrive through onDummyButtonDidPush and program steps through onStepByProgram,
 * both as flags the coroutine polls each frame.
 */
using UnityEngine;
using System.Collections;
using System.Text;

/// <summary>
/// The first window is kept in the static instance field; Awake destroys the GameObject of any
/// later one.
/// </summary>
public class MessageWindow : MonoBehaviour
{
	/// <summary>
	/// Colour written into NGUI's [RRGGBB] markup when a message uses the "[&lt;" highlight token;
	/// "[&gt;" closes it with [-].
	/// </summary>
	const string c_ColorHighlight = "FFFF00";

	// System Command Tag
	enum eCmd
	{
		PageChange,		// These are window command.
		WaitTouch,

		WaitTime, 		// These are Time processing command.
		WaitSecond,

		StartEvent,		// This is event command.

		ColorSet, 		// These are text ootput attribute command.
		ColorRestore,
		
		SE,				// This is sound effect command.
		
		FadeIn,			// These are fade command.
		FadeOut,
		FadeWait,

		WhiteIn,		// These are white command.
		WhiteOut,

		Shake,			// This is shake command.
		GamePause,		// This is pause command.
		GameContinue,	// This is continue command.
		
		WindowVisible,	// This is visible command.
		
		ScreenTouchable,// This is touchable command.
	}

	// Text token
	const char c_Tkn_PageChange	= '|';	// Change page.
	/// <summary>
	/// Both this and the newline below split a '|' section into lines in MessageInspect, and every
	/// c_LinePerPage-th line also ends a page.
	/// </summary>
	const char c_Tkn_LineFeed	= ';';	// Feed a line. 
	const char c_Tkn_LineFeed2	= '\n';	// Feed a line. 

	const char c_Tkn_WaitTouch	= '#';	// Waiting command by touching screen.
	/// <summary>
	/// Treated as a pause token wherever it appears in the text, and each one adds a 0.1 second
	/// wait.
	/// </summary>
	const char c_Tkn_WaitTime	= '.';	// Specify the time wait command.
	/// <summary>
	/// Written as *seconds*; a value of 0 or less waits for onStepByProgram instead of a timer.
	/// </summary>
	const char c_Tkn_WaitSecond	= '*';	// Waiting command during a time period.

	/// <summary>
	/// Written as &amp;name,arg,...&amp;; the text between the marks is split on commas and passed
	/// to onEventHandle.
	/// </summary>
	const char c_Tkn_StartEvent	= '&';	// The identification start of the event name and argument.

	/// <summary>
	/// Three forms: [&lt; to highlight, [&gt; to restore, or [RRGGBB] for any colour; a '[' at the
	/// end of a line only logs an error.
	/// </summary>
	const char c_Tkn_Color		= '[';	// Change the font color.

	/// <summary>
	/// Written as ^name^, with the name kept as the command's data.
	/// </summary>
	const char c_Tkn_SE			= '^';	// Play to sound effect.

	/// <summary>
	/// Followed by one of &lt; &gt; . ( ) for fade in, fade out, wait for the fade, white in and
	/// white out.
	/// </summary>
	const char c_Tkn_Fade		= '@';	// The identification start of the fade token.
	
	/// <summary>
	/// Followed by s, p or c for shake, pause and continue.
	/// </summary>
	const char c_Tkn_System		= '$';	// The identification start of the system token.

	/// <summary>
	/// Followed by + or - to show or hide the window, or &lt; or &gt; to make the screen touchable
	/// or not.
	/// </summary>
	const char c_Tkn_Window		= '{';	// The identification start of the window token.

	// Attribute
	private struct stAttr
	{
		/// <summary>
		/// Length of the visible text built so far when the token was met, so the command runs just
		/// before the character at that position is shown; a value equal to the text length runs
		/// after the last character.
		/// </summary>
		public int	index;		// Byte of the text as a starting point.
		public eCmd	cmd;		// Command.
		/// <summary>
		/// Command argument: seconds, event text, colour hex, or "true"/"false"; null for commands
		/// that take none.
		/// </summary>
		public string	data;
	};

	private struct stLineInfo
	{
		/// <summary>
		/// Commands of this line in the order their tokens appeared, so commands with equal indexes
		/// run in source order.
		/// </summary>
		public ArrayList	attrArray;	// stAttr type ArrayList. ArrayList.
		/// <summary>
		/// Line text with every token removed.
		/// </summary>
		public string		text;		// String.
	};
	private static readonly string eTAG = "MessageWindow";
	/// <summary>
	/// MessageInspect ends a page after every third line of a '|' section as well as at the
	/// section's last line.
	/// </summary>
	static int c_LinePerPage = 3;

	//--------------------------------------------------------------------------------------
	// Replaces the token class
	static string[,] c_Rep = new string[,]
	{
		{ c_Tkn_PageChange.ToString(),	"PageChange",	},	// Change page.
		{ c_Tkn_LineFeed.ToString(),	"LineFeed",		},	// Feed a line. 
		{ c_Tkn_LineFeed2.ToString(),	"LineFeed2",	},	// Feed a line. 
		{ c_Tkn_WaitTouch.ToString(),	"WaitTouch",	},	// Waiting command by touching screen.
		{ c_Tkn_WaitTime.ToString(),	"WaitTime", 	},	// Specify the time wait command.
		{ c_Tkn_WaitSecond.ToString(),	"WaitSecond",	},	// Waiting command during a time period.
		{ c_Tkn_StartEvent.ToString(),	"StartEvent",	},	// The identification start of the event name and argument.
		{ c_Tkn_Color + "<",			"HighLight",	},	// Highlight the font color.
		{ c_Tkn_Color + ">", 			"ColorRestore",	},	// Change the font color.
		{ c_Tkn_SE.ToString(),			"SE",			},	// Play a sound effect.
		{ c_Tkn_Fade + "<",				"FadeIn",		},	// The identification start of the fade in the token.
		{ c_Tkn_Fade + ">",				"FadeOut",		},	// The identification start of the fade out in the token.
		{ c_Tkn_Fade + ".",				"FadeWait",		},	// The identification start of the fade wait in the token.
		{ c_Tkn_Fade + "(",				"WhiteIn",		},	// The identification start of the white in the token.
		{ c_Tkn_Fade + ")",				"WhiteOut",		},	// The identification start of the white out in the token.
		{ c_Tkn_System.ToString(),		"System",		},	// The identification start of the system token.
		{ c_Tkn_Window.ToString(),		"Window",		},	// The identification start of the window token.
	};
		
	//--------------------------------------------------------------------------------------
	public static MessageWindow instance;
	/// <summary>
	/// The fade-in, fade-out and fade-wait commands call fadeBack directly, so messages using them
	/// need it assigned.
	/// </summary>
	public Fade fadeFront;	// Anterior Fade
	public Fade fadeBack;	// Posterior Fade

	/// <summary>
	/// Its active state is set by ScreenTouchableSet: active while the screen is set not touchable.
	/// </summary>
	GameObject     m_DummyButton;
	UIPanel        m_ParentPanel;
	GameObject     m_Object;
	UILabel        m_LabelWho;
	UILabel        m_LabelMessage;
	UISprite       m_SpWindow;
	UISprite       m_PageIcon;

	string m_Who;		// Who.
	string m_Message;	// Message.

	bool m_bOpened;

	//--------------------------------------------------------------------------------------
	// Message output control unit.
	int      m_nIndex;
	string   m_SavedColor;
	string   m_CurrentColor;
	ArrayList m_Pages = null;
	string   m_CurrentText;
	bool     m_bProccessing;	// Message output control (True of while, False of PageChange)
	/// <summary>
	/// Set by onDummyButtonDidPush and cleared by Process_Exec; a touch either ends a wait or,
	/// during normal reveal, switches on page skipping.
	/// </summary>
	bool     m_bTouched;		// Screen touch determination.
	/// <summary>
	/// Set by onStepByProgram; releases a wait written with zero or negative seconds.
	/// </summary>
	bool     m_bStepByProgram;
	/// <summary>
	/// Characters revealed per second; Process_Exec divides elapsed line time by 1/this value to
	/// get how many characters should be visible.
	/// </summary>
	float m_fMessageSpeed = 30.0f;
	public delegate void	OnFinish();
	public delegate void	OnEventEnd( string p_EventName );
	public delegate bool	OnEventHandle(string[] p_EventNameAndParams, OnEventEnd p_EventEndHandler);
	public OnFinish onFinish = null;
	public OnEventHandle onEventHandle = null;
	/// <summary>
	/// True while an event started by a &amp; token is running; onEventEnd clears it and
	/// Process_Exec polls it.
	/// </summary>
	bool m_bEventWaiting;
	public void onEventEnd(string p_EventName){
		m_bEventWaiting = false;
	}
	/// <summary>
	/// int.MaxValue means no depth was given, so Start leaves the panel depth as authored; Create
	/// always sets it, to 0 by default.
	/// </summary>
	int m_nDepth = int.MaxValue;
	//--------------------------------------------------------------------------------------
	// Initialization static.
	public static MessageWindow Create (string p_PrefName, int p_nDepth = 0) {
		// Loads and instantiates the prefab, then looks for the MessageWindow on its root, else on
		// a child, else adds one to the root.
		GameObject kObject = ResourceManager.PrefabLoadAndInstantiate (p_PrefName,
																			Vector3.zero,
																			null,
																			true);
		MessageWindow kMessageWindow = kObject.GetComponent<MessageWindow> ();
		if (kMessageWindow == null) {
			kMessageWindow = kObject.GetComponentInChildren<MessageWindow>();
			if( kMessageWindow == null ){
				kMessageWindow = kObject.AddComponent<MessageWindow> ();
			}
		}
		// Only stored here; Start copies it to the panel, so a DepthSet call after Start does not
		// change the panel.
		kMessageWindow.DepthSet (p_nDepth);
		return kMessageWindow;
	}
	public void DepthSet(int p_nDepth){
		m_nDepth = p_nDepth;
	}
	//--------------------------------------------------------------------------------------
	// Resource release (must discard the generated resource at the time of initialization above).
	public static void Dispose( MessageWindow	p_Window ){
		if (p_Window != null) {
			Destroy (p_Window.gameObject);
			p_Window = null;
		}
	}

	//--------------------------------------------------------------------------------------
	// Call first time.
	void Awake(){
		// Keeps the first window as the shared instance; any later one destroys its own
		// GameObject.
		if( instance != null ){
			Destroy( gameObject );
			return;
		}
		instance = this;
	}

	//--------------------------------------------------------------------------------------
	// Initialization method.
	void Start(){
		// Data backup.
		m_bOpened = false;
		m_Message = string.Empty;	// Nuke
		m_Who     = string.Empty;	// At least is set despite empty.
		// These child paths are fixed: if DummyButton, Object/Who, Object/Message, Object/Window
		// or Object/Page/Page is missing, FindChild returns null and reading .gameObject throws.
		m_DummyButton = transform.FindChild( "DummyButton" ).gameObject;
		m_ParentPanel = GetComponent<UIPanel> ();
		if (m_nDepth != int.MaxValue) {
			m_ParentPanel.depth = m_nDepth;
		}
		m_Object      = transform.FindChild( "Object" ).gameObject;

		m_LabelWho     = transform.FindChild( "Object/Who" ).gameObject.GetComponent<UILabel>();
		m_LabelMessage = transform.FindChild( "Object/Message" ).gameObject.GetComponent<UILabel>();
		m_SpWindow     = transform.FindChild( "Object/Window" ).gameObject.GetComponent<UISprite>();
		m_PageIcon     = transform.FindChild( "Object/Page/Page" ).gameObject.GetComponent<UISprite>();

		// Set up the display string.
		m_LabelWho.text = m_Message;
		m_LabelMessage.text = m_Who;

		// And it does not draw the re-hidden unless soon after the activation.
		m_LabelWho.enabled     = false;
		m_LabelMessage.enabled = false;
		m_SpWindow.enabled     = false;
		m_PageIcon.enabled     = false;

		// Deactivates DummyButton until Open calls ScreenTouchableSet(false).
		ScreenTouchableSet (true);

		m_bProccessing = false;
	}

	//--------------------------------------------------------------------------------------
	// Update processing (normal update method.)
	void Update(){
	}

	// The message conversion process
	ArrayList MessageInspect( string p_Message ){
		// Control token is the only extraction token splitter ( )
		char[] lineSplitter = new char[]{		// System of line feeds cannot be changed without deep a myth
									 c_Tkn_LineFeed,
									 c_Tkn_LineFeed2, };
		// Each '|' section becomes one page entry, and ';' and newline split it into lines:
		// "Hi;There|Bye" gives two entries, holding the lines "Hi" and "There", then "Bye".
		string[] texts = p_Message.Split(c_Tkn_PageChange);
		ArrayList result = new ArrayList(texts.Length);
		// Attribute analysis Recursive
		foreach( string page in texts ){
			ArrayList lines = new ArrayList();
			string[] pages = page.Split(lineSplitter);
			for (int n = 0; n < pages.Length; ++n) {
				string unit = pages[n];
				stLineInfo line;
				line.attrArray = new ArrayList();
				StringBuilder strBuilder = new StringBuilder();
				// Control token
				for( int i = 0; i < unit.Length; ++i ){
					char key = unit[i];
					switch( key ){
					case c_Tkn_WaitTouch:
					{
						stAttr _attr;
						_attr.index = strBuilder.Length;
						_attr.cmd   = eCmd.WaitTouch;
						_attr.data  = null;
						line.attrArray.Add( _attr );
						break;
					}
					case c_Tkn_WaitTime:
					{
						stAttr _attr;
						_attr.index = strBuilder.Length;
						_attr.cmd   = eCmd.WaitTime;
						_attr.data  = null;
						line.attrArray.Add( _attr );
						break;
					}
					case c_Tkn_WaitSecond:
					{
						// The argument runs to the next '*', and i jumps to that closing mark so
						// the loop resumes after it; with no closing mark the '*' is dropped and
						// the rest stays as text.
						int nPos = unit.IndexOf(key, i+1);
						if( nPos != -1 ){
							string work = unit.Substring( i+1, nPos-(i+1) );
							stAttr _attr;
							_attr.index = strBuilder.Length;
							_attr.cmd   = eCmd.WaitSecond;
							_attr.data  = work;
							line.attrArray.Add( _attr );
							i = nPos;
						} else {
							TADebug.LogError ( eTAG, "token Error [c_Tkn_WaitSecond]" + unit );
						}
						break;
					}
					case c_Tkn_StartEvent:
					{
						int nPos = unit.IndexOf(key, i+1);
						if( nPos != -1 ){
							string work = unit.Substring( i+1, nPos-(i+1) );
							stAttr _attr;
							_attr.index = strBuilder.Length;
							_attr.cmd   = eCmd.StartEvent;
							_attr.data  = work;
							line.attrArray.Add( _attr );
							i = nPos;
						} else {
							TADebug.LogError ( eTAG, "token Error [c_Tkn_WaitEvent]" + unit );
						}
						break;
					
					}
					case c_Tkn_Color:
					{
						// A '[' needs at least one character after it; otherwise only an error is
						// logged.
						if( i < unit.Length - 1 ){
							char kType = unit[i+1];
							if(kType == '>'){
								stAttr _attr;
								_attr.index = strBuilder.Length;
								_attr.cmd   = eCmd.ColorRestore;
								_attr.data = null;
								line.attrArray.Add( _attr );
								++i;
							} else if(kType == '<'){
								stAttr _attr;
								_attr.index = strBuilder.Length;
								_attr.cmd   = eCmd.ColorSet;
								_attr.data = c_ColorHighlight;
								line.attrArray.Add( _attr );
								++i;
							} else {
								// Any other form reads up to ']': "[FF0000]" stores data "FF0000"
								// and moves i past the bracket.
								int nPos = unit.IndexOf(']', i+1);
								if( nPos != -1 ){
									string work = unit.Substring( i+1, nPos-(i+1) );
									stAttr _attr;
									_attr.index = strBuilder.Length;
									_attr.cmd   = eCmd.ColorSet;
									_attr.data = work;
									line.attrArray.Add( _attr );
									i = nPos;
								} else {
									TADebug.LogError ( eTAG, "token Error [c_Tkn_Color]" + unit );
								}
							}
						} else {
							TADebug.LogError ( eTAG, "token Error [c_Tkn_Color] " + unit );
						}
						break;
					}
					case c_Tkn_SE:
					{
						int nPos = unit.IndexOf(key, i+1);
						if( nPos != -1 ){
							string work = unit.Substring( i+1, nPos-(i+1) );
							stAttr _attr;
							_attr.index = strBuilder.Length;
							_attr.cmd   = eCmd.SE;
							_attr.data  = work;
							line.attrArray.Add( _attr );
							i = nPos;
						} else {
							TADebug.LogError ( eTAG, "token Error [c_Tkn_SE]" + unit );
						}
						break;
					}
					case c_Tkn_Fade:
					{
						// After '@', a character that is not one of the five adds no command and i
						// is not advanced, so that character is read again as ordinary text while
						// the '@' itself is dropped.
						if( i < unit.Length - 1 ) {
							char kType = unit[i+1];
							if(kType == '<'){
								stAttr _attr;
								_attr.index = strBuilder.Length;
								_attr.cmd   = eCmd.FadeIn;
								_attr.data  = null;
								line.attrArray.Add( _attr );
								++i;
							} else if(kType == '>'){
								stAttr _attr;
								_attr.index = strBuilder.Length;
								_attr.cmd   = eCmd.FadeOut;
								_attr.data  = null;
								line.attrArray.Add( _attr );
								++i;
							} else if(kType == '.'){
								stAttr _attr;
								_attr.index = strBuilder.Length;
								_attr.cmd   = eCmd.FadeWait;
								_attr.data  = null;
								line.attrArray.Add( _attr );
								++i;
							} else if(kType == '('){
								stAttr _attr;
								_attr.index = strBuilder.Length;
								_attr.cmd   = eCmd.WhiteIn;
								_attr.data  = null;
								line.attrArray.Add( _attr );
								++i;
							} else if(kType == ')'){
								stAttr _attr;
								_attr.index = strBuilder.Length;
								_attr.cmd   = eCmd.WhiteOut;
								_attr.data  = null;
								line.attrArray.Add( _attr );
								++i;
							}
						} else {
							TADebug.LogError ( eTAG, "token Error [c_Tkn_Fade] " + unit );
						}
						break;
					}
					case c_Tkn_System:
					{
						// Same pattern as '@': only s, p and c are recognised, and any other
						// character after '$' stays as text.
						if( i < unit.Length - 1 ) {
							char kType = unit[i+1];
							if(kType == 's'){
								stAttr _attr;
								_attr.index = strBuilder.Length;
								_attr.cmd   = eCmd.Shake;
								_attr.data  = null;
								line.attrArray.Add( _attr );
								++i;
							} else if(kType == 'p'){
								stAttr _attr;
								_attr.index = strBuilder.Length;
								_attr.cmd   = eCmd.GamePause;
								_attr.data  = null;
								line.attrArray.Add( _attr );
								++i;
							} else if(kType == 'c'){
								stAttr _attr;
								_attr.index = strBuilder.Length;
								_attr.cmd   = eCmd.GameContinue;
								_attr.data  = null;
								line.attrArray.Add( _attr );
								++i;
							}
						} else {
							TADebug.LogError ( eTAG, "token Error [c_Tkn_System] " + unit );
						}
						break;
					}
					case c_Tkn_Window:
					{
						if( i < unit.Length - 1 ) {
							char kType = unit[i+1];
							// The attribute is filled in here but only added for + - < >.
							stAttr _attr;
							_attr.index = strBuilder.Length;
							if(kType == '+'){
								_attr.cmd   = eCmd.WindowVisible;
								_attr.data  = "true";
								line.attrArray.Add( _attr );
								++i;
							} else if(kType == '-'){
								_attr.cmd   = eCmd.WindowVisible;
								_attr.data  = "false";
								line.attrArray.Add( _attr );
								++i;
							} else if(kType == '<'){
								_attr.cmd   = eCmd.ScreenTouchable;
								_attr.data  = "true";
								line.attrArray.Add( _attr );
								++i;
							} else if(kType == '>'){
								_attr.cmd   = eCmd.ScreenTouchable;
								_attr.data  = "false";
								line.attrArray.Add( _attr );
								++i;
							}
						} else {
							TADebug.LogError ( eTAG, "token Error [c_Tkn_Window] " + unit );
						}
						break;
					}
					default:
						strBuilder.Append(key);
						break;
					}
				}
				// Page change card
				if (n == pages.Length - 1 || (n+1) % c_LinePerPage == 0) {
					stAttr _attr;
					_attr.index = strBuilder.Length;
					_attr.cmd   = eCmd.PageChange;
					_attr.data  = null;
					line.attrArray.Add( _attr );
				}
				line.text = strBuilder.ToString();
				lines.Add(line);
			}
			result.Add( lines );
		}
		// Finish
		return result;
	}
	
	//--------------------------------------------------------------------------------------
	public void MessageSpeedSet(float p_NumPerSecond){
		m_fMessageSpeed = p_NumPerSecond;
	}

	//--------------------------------------------------------------------------------------
	// Message Settings (this means of use).
	public void MessageSet(string p_Who, string[] p_Message){
		StringBuilder strBuilder = new StringBuilder ();
		for (int i = 0; i < p_Message.Length; i++) {
			if( i != 0 ){
				strBuilder.Append ("\n");
			}
			strBuilder.Append (p_Message[i]);
		}
		MessageSet (p_Who, strBuilder.ToString ());
	}
	public void MessageSet( string p_Who, string p_Message ){
		// Because Process_Exec is started by name below, stopping it by name ends any message
		// still running.
		StopCoroutine ("Process_Exec");
		m_Who     = p_Who;
		m_Message = string.Empty;
		// Clears the visible text of an open window at once; a closed window gets its text the
		// next time the coroutine applies it.
		if (m_bOpened) {
			MessageApply(m_Who, m_Message);
		}
		
		m_Pages = MessageInspect (p_Message);
		m_nIndex = 0;
		m_SavedColor = "White";
		m_CurrentText = string.Empty;
		m_bProccessing = true;
		m_bTouched     = false;
		
		StartCoroutine("Process_Exec");
	}

	// In Only Message lines.
	IEnumerator Process_Exec(){
		// Walks pages, then lines, then character positions; the accumulated text is written to
		// the labels through MessageApply at each wait and once per frame.
		int p_nPageNum = m_Pages.Count;
		bool a_bPageChanged = false;
		foreach (ArrayList page in m_Pages) {
			int a_nLineNum = page.Count;
			bool a_bPageSkipping = false;
			StringBuilder text   = new StringBuilder();
			m_bTouched = false;
			for (int i = 0; i < page.Count; ++i) {
				float m_LineTime = 0f;
				stLineInfo line = (stLineInfo)page [i];
				int a_nAttrNum = line.attrArray.Count;
				int a_nAttrIndex = 0;
				// j runs up to text.Length inclusive, so commands indexed after the last
				// character, such as the end-of-page PageChange, also run.
				for (int j = 0; j <= line.text.Length; ) {
					m_LineTime += Time.deltaTime;
					// How many characters should be visible after m_LineTime seconds, minus those
					// already shown. At 30 per second, 0.1 s gives 3, so with j=1 two more are
					// added this frame; a result of 0 or less adds none.
					int numPerSeconds = (int)(m_LineTime / (1f/m_fMessageSpeed));
					numPerSeconds -= j;
					for (int k = 0; k < numPerSeconds && j <= line.text.Length; ++j, ++k) {
						// Blocks while the labels are disabled: before onOpened runs after Open,
						// and after Close.
						while( !m_LabelMessage.enabled ){
							a_bPageSkipping = false;
							yield return 0;
						}
						// Runs every command whose index equals j before character j is appended.
						while (a_nAttrIndex < a_nAttrNum) {
							stAttr attr = (stAttr)line.attrArray [a_nAttrIndex];
							if (attr.index != j) {
								break;
							}
							switch (attr.cmd) {
							case eCmd.ColorSet: {
									text.Append ("["); text.Append (attr.data); text.Append ("]");
									break;
								}
							case eCmd.ColorRestore: {
									text.Append ("[-]");
									break;
								}
							case eCmd.FadeIn: {
									fadeBack.FadeIn (Color.black, 1.0f);
									break;
								}
							case eCmd.FadeOut: {
									fadeBack.FadeOut (Color.black, 1.0f, true);
									break;
								}
							case eCmd.FadeWait: {
									a_bPageSkipping = false;
									// Shows the text so far, then holds until fadeBack finishes
									// fading.
									MessageApply(m_Who, text);
									while( fadeBack.isFading ){
										yield return 0;
									}
									break;
								}
							case eCmd.WhiteIn: {
									break;
								}
							case eCmd.WhiteOut: {
									break;
								}
							case eCmd.SE: {
									break;
								}
							case eCmd.WaitTime: {
									// Timed waits are passed over while page skipping is on.
									if( a_bPageSkipping == false ){
										MessageApply(m_Who, text);
										yield return new WaitForSeconds(0.1f);
									}
									break;
								}
							case eCmd.WaitSecond: {
									if( a_bPageSkipping == false ){
										MessageApply(m_Who, text);
										// A non-numeric argument makes float.Parse throw.
										float fWaitTime = float.Parse(attr.data, System.Globalization.CultureInfo.InvariantCulture);
										if( fWaitTime > 0 ){
											yield return new WaitForSeconds(fWaitTime);
										} else {
											// Zero or negative seconds waits for an
											// onStepByProgram call instead of a timer; the flag is
											// cleared first so an earlier call cannot release this
											// wait.
											m_bStepByProgram = false;
											{
												// WaitStart
												while( m_bStepByProgram == false ){
													yield return 0;
												}
												m_bStepByProgram = false;
											}
										}
									}
									break;
								}
							case eCmd.WaitTouch: {
									// Clearing the flag first means only a touch made after this
									// point ends the wait; the page icon shows while it lasts.
									m_bTouched = false;
									m_PageIcon.enabled = true;
									MessageApply(m_Who, text);
									while( m_bTouched == false ){
										yield return 0;
									}
									m_bTouched = false;
									a_bPageSkipping = false;
									m_PageIcon.enabled = false;
									break;
								}
							case eCmd.PageChange: {
									m_bTouched = false;
									m_PageIcon.enabled = true;
									MessageApply(m_Who, text);
									while( m_bTouched == false ){
										yield return 0;
									}
									m_bTouched = false;
									a_bPageSkipping = false;
									m_PageIcon.enabled = false;
									// Tells the end of this step to start a fresh text buffer, so
									// the next page begins empty.
									a_bPageChanged = true;
									break;
								}
							case eCmd.StartEvent: {
								if (onEventHandle != null) {
									// Event text "name,a,b" reaches the handler as
									// {"name","a","b"}; the handler's return value decides whether
									// to wait for onEventEnd.
									string[] a_EventNameAndParams = attr.data.Split(',');
										m_bEventWaiting = onEventHandle.Invoke(a_EventNameAndParams, new OnEventEnd(onEventEnd));
								}
								if (m_bEventWaiting) {
									MessageApply(m_Who, text);
									a_bPageSkipping = false;
									while (m_bEventWaiting) {
										yield return 0;
									}
								}
								break;
							}
							case eCmd.Shake: {
									break;
								}
							case eCmd.GamePause: {
									break;
								}
							case eCmd.GameContinue: {
									break;
								}
							case eCmd.WindowVisible: {
									if (attr.data.Equals ("true")) {
										VisibilitySet (true);
									} else {
										VisibilitySet (false);
									}
									break;
								}
							case eCmd.ScreenTouchable: {
									if (attr.data.Equals ("true")) {
										ScreenTouchableSet (true);
									} else {
										ScreenTouchableSet (false);
									}
									break;
								}
							default:
								TADebug.LogError (eTAG, "Unknown Tag " + attr.cmd );
								break;
							}
							++a_nAttrIndex;
						}
						if (j < line.text.Length) {
							text.Append (line.text [j]);
						}
					}
					// After a page change the buffer is replaced instead of shown, so the old page
					// stays on screen until the next write.
					if (a_bPageChanged) {
						a_bPageSkipping = false;
						a_bPageChanged = false;
						text = new StringBuilder();
					} else {
						MessageApply (m_Who, text);
						// Without page skipping the coroutine yields one frame per step. A touch
						// seen after the yield turns skipping on, and further steps then run in
						// the same frame until a touch, fade or event wait clears it.
						if (a_bPageSkipping == false) {
							yield return 0;
							if(m_bTouched == true){
								m_bTouched = false;
								a_bPageSkipping = true;
							}
						}
					}
				}
				// Joins lines with a newline, except after a page's last line or into an empty
				// buffer, such as just after a page change.
				if( i < page.Count - 1 && text.Length > 0 ){
					text.Append (c_Tkn_LineFeed2);
				}
			}
		}
		// Runs once after every page has been shown; a message stopped by MessageSet or by
		// deactivating the GameObject never reaches it.
		if (onFinish != null) {
			onFinish();
		}
	}
	//--------------------------------------------------------------------------------------
	public void MessageApply(string p_Who, StringBuilder p_String){
		MessageApply (p_Who, p_String.ToString ());
	}
	public void MessageApply(string p_Who, string p_Message){
		m_LabelWho.text     = p_Who;		// Blow label setting.
		m_LabelMessage.text = p_Message;	// Blow label setting.
	}
	//--------------------------------------------------------------------------------------
	// Screen visible change.
	public void VisibilitySet( bool p_bIsVisible ){
		if (m_ParentPanel != null) {
			// Alpha 0 hides the panel without deactivating it, so Process_Exec keeps running while
			// the window is invisible.
			m_ParentPanel.alpha = p_bIsVisible ? 1 : 0;
		}
	}
	public void ScreenTouchableSet( bool p_bIsTouchable ){
		if (m_DummyButton != null) {
			m_DummyButton.SetActive (!p_bIsTouchable);
		}
	}
	//--------------------------------------------------------------------------------------
	// Opening.
	public void Open(){
		if (!m_bOpened) {
			// Activates DummyButton while the window is open.
			ScreenTouchableSet (false);
			m_SpWindow.enabled = true;
			m_LabelWho.enabled = false;
			m_LabelMessage.enabled = false;
			m_bOpened = true;
			// Scales the window from flat to full height over 0.3 s; the labels stay disabled
			// until onOpened, which also holds back Process_Exec.
			TweenScale c = UITweener.Begin<TweenScale>(gameObject, 0.3f);
			c.from = new Vector3(1, 0.01f, 1);
			c.to = new Vector3(1, 1, 1);
			c.method = UITweener.Method.EaseIn;
			c.style = UITweener.Style.Once;
			c.Play(true);
			// Set an event receiver.
			c.eventReceiver = this.gameObject;
			// Call the specified function when finishing.
			c.callWhenFinished = "onOpened";
		}
	}
	// Closing.
	public void Close(){
		if( m_bOpened ){
			m_bOpened = false;
			// Disabling the labels at once stops Process_Exec at its label check until the window
			// is opened again.
			m_LabelWho.enabled = false;
			m_LabelMessage.enabled = false;
			TweenScale c = UITweener.Begin<TweenScale>(gameObject, 0.3f);
			c.from = new Vector3(1, 1, 1);
			c.to = new Vector3(1, 0.01f, 1);
			c.method = UITweener.Method.EaseOut;
			c.style = UITweener.Style.Once;
			c.Play(true);
			// Set an event receiver.
			c.eventReceiver = this.gameObject;
			// Call the specified function when finishing.
			c.callWhenFinished = "onClosed";
		}
	}
	public void onOpened(){
		TADebug.Log (eTAG, "onOpened");
		// Removes the finished tween component so the next Open or Close starts with a new one.
		TweenScale c = gameObject.GetComponent<TweenScale>();
		if (c != null) {
			Destroy(c);
		}
		m_LabelWho.enabled = true;
		m_LabelMessage.enabled = true;
	}
	public void onClosed()
	{
		TADebug.Log (eTAG, "onClosed");
		TweenScale c = gameObject.GetComponent<TweenScale>();
		if (c != null) {
			Destroy(c);
		}
		// Deactivating the GameObject also stops every coroutine running on it, Process_Exec
		// included.
		gameObject.SetActive (false);
		m_SpWindow.enabled     = false;
		if (m_DummyButton != null) {
			m_DummyButton.SetActive (false);
		}
	}
	//--------------------------------------------------------------------------------------
	// Change of position.
	public void PositionSet( Vector3 p_Pos ){
		gameObject.transform.localPosition = p_Pos;
	}
	//--------------------------------------------------------------------------------------
	public void onDummyButtonDidPush(){
		TADebug.Log (eTAG, "onDummyButtonDidPush");
		// Consumed by Process_Exec, where it ends a touch wait or starts page skipping.
		m_bTouched = true;
	}
	public void onStepByProgram(){
		m_bStepByProgram = true;
	}
}
