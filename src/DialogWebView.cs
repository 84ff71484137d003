/*
 * Dialog that hosts a UniWebView inside the rectangle spanned by two UI widgets. Create and
 * CreateCustom instantiate the prefab and store the URL and button settings. Start then waits
 * until the base dialog reports it is open before creating the web view and loading the URL. Load
 * results arrive through OnLoadComplete, which either shows the page or switches to an error text.
 * A close message from the page, the view's own close request, or closing the dialog each detach
 * the view and clear _webView, after which a later initWebView can build a new one.
 */
using System;
using System.Collections;
using UnityEngine;

public class DialogWebView : Dialog
{
    private static string eTAG = "DialogWebView";
    protected UniWebView _webView;
    
    public Action<bool, string> onPageLoaded;

    protected string m_URL;
    public UIWidget webViewFrame;
    public UIWidget leftTop;
    public UIWidget rightBottom;
    public GameObject prevButton;
    public GameObject indicator;
    public GameObject buttonRoot;

    /// <summary>
    /// Held from creation until Start, which applies them to the prev and close buttons.
    /// </summary>
    private bool m_bEnablePrevButton;
    private bool m_bEnableCloseButton;
    /// <summary>
    /// Set after a failed load so that later completion events are ignored until a new load or init
    /// clears it.
    /// </summary>
    private bool m_bError = false;
    
    public static DialogWebView Create(string p_URL, bool p_bEnableCancel, bool p_bEnablePrevButton, 
        Transform parent, Dialog.onDialogButtonDidPush del)
    {
        return CreateCustom("Dialog/DialogWebView", p_URL, p_bEnableCancel, p_bEnablePrevButton, parent, del);
    }

    public static DialogWebView CreateCustom(string p_PrefabName, string p_URL, bool p_bEnableCloseButton, bool p_bEnablePrevButton,
        Transform parent, Dialog.onDialogButtonDidPush del)
    {
        DialogWebView webview = ResourceManager.PrefabLoadAndInstantiate<DialogWebView>(p_PrefabName);
        webview.AttachParent(parent);
        webview.gameObject.SetActive(false);
        webview.init(p_URL, p_bEnableCloseButton, p_bEnablePrevButton);
        webview.m_Del = del;
        return webview;
    }

    private void init(string p_URL, bool p_bEnableCloseButton, bool p_bEnablePrevButton)
    {
        Init();
        m_URL = p_URL;
        m_bEnablePrevButton = p_bEnablePrevButton;
        m_bEnableCloseButton = p_bEnableCloseButton;
    }

    protected void initWebView()
    {
        UICamera cam = GameUtils.FindCameraWithTag("UICamera");
        TADebug.Log(eTAG, "WebView UICamera=" + cam);
        Vector3 pos;
        Vector3 edge;
        if(cam != null)
        {
            // Corners are projected to screen pixels, and y is flipped because screen coordinates
            // start at the bottom while the insets are measured from the top.
            pos = cam.GetComponent<Camera>().WorldToScreenPoint(leftTop.transform.position);
            edge = cam.GetComponent<Camera>().WorldToScreenPoint(rightBottom.transform.position);
            pos.y = Screen.height - pos.y;
            edge.y = Screen.height - edge.y;
            TADebug.Log(eTAG, "WebView Screen(A)=" + pos.x +"," + pos.y + " :: " + edge.x + "," + edge.y);
        }
        else
        {
            // Without a UI camera the view uses a fixed margin of 10 pixels at the top and left
            // and 20 at the bottom and right.
            pos = new Vector3(10, 10, 0);
            edge = new Vector3(Screen.width - 20, Screen.height - 20, 0);
            TADebug.Log(eTAG, "WebView Screen(B)=" + pos.x + "," + pos.y + " :: " + edge.x + "," + edge.y);
        }

        m_bError = false;
        // Only one web view is created; while _webView is set, a repeated call changes nothing
        // except the error flag.
        if (_webView == null)
        {
            // Insets are given as top, left, bottom, right. Example on a 1080x1920 screen:
            // top-left at (100,120) and bottom-right at (980,1720) give 120, 100, 200, 100.
            UniWebViewEdgeInsets rect = new UniWebViewEdgeInsets((int)(pos.y), (int)(pos.x), (int)(Screen.height - edge.y), (int)(Screen.width - edge.x));
            _webView = gameObject.AddComponent<UniWebView>();
            _webView.OnReceivedMessage += OnReceivedMessage;
            _webView.OnLoadComplete += OnLoadComplete;
            _webView.OnWebViewShouldClose += OnWebViewShouldClose;
            _webView.OnEvalJavaScriptFinished += OnEvalJavaScriptFinished;
            _webView.insets = rect;
            _webView.backButtonEnable = m_bEnablePrevButton;
            _webView.SetShowSpinnerWhenLoading(true);
            _webView.CleanCache();
            _webView.EvaluatingJavaScript("window.getSelection().removeAllRanges();");
            // With no URL the view is created empty, ready for Load or LoadHtmlString.
            if(m_URL != null)
            {
                TADebug.Log(eTAG, "WebView Url =" + m_URL);
                _webView.Load(m_URL);
            }

            TADebug.Log(eTAG, "WebView Pos =" + rect.left + "," + rect.right + "," + rect.top + "," + rect.bottom);
        }
    }

    //指定URLを開く
    public void Load(string p_Url)
    {
        m_URL = p_Url;
        m_bError = false;
        // Requires initWebView to have run, since _webView is used without a check.
        _webView.Load(m_URL);
    }

    public void LoadHtmlString(string p_Html, string p_BaseUrl)
    {
        m_URL = p_BaseUrl;
        m_bError = false;
        if (_webView != null)
        {
            // The view is disabled before the HTML is loaded; nothing happens if the view does not
            // exist yet.
            _webView.enabled = false;
            _webView.LoadHTMLString(p_Html, p_BaseUrl);
        }
    }

    private void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
    {
        TADebug.Log(eTAG, "UniWebView::OnLoadComplete " + success + ", " + errorMessage);
        Indicator_Visible(false);
        // After an error, further results are dropped, and onPageLoaded is not called for them.
        if(m_bError) return;

        if (onPageLoaded != null) onPageLoaded(success, errorMessage);
        if (success)
        {
            webView.Show();
        }
        else
        {
            m_bError = true;
            // On failure the view is disabled, and the dialog's own message label shows a retry
            // text in its place.
            webView.enabled = false;
            Message_Set("電波状況の良い場所で再度お試し下さい");
            TADebug.Log(eTAG, "Something wrong in webview loading: " + errorMessage);
        }
    }

    private void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
    {
        TADebug.Log(eTAG, "UniWebView::OnReceivedMessage " + message.rawMessage);
        // A message is formatted in uniwebview://path?key0=value&key1=value&key2=value format.
        // message.path is "path"
        // message.args are key-value pairs

        //uniwebview://close?response_code=1
        if (string.Equals(message.path, eClose))
        {
            // A close message from the page hides and destroys the view, removes all four handlers
            // and clears _webView, so closing the dialog later does not touch the view again.
            webView.Hide();
            Destroy(webView);
            webView.OnReceivedMessage -= OnReceivedMessage;
            webView.OnLoadComplete -= OnLoadComplete;
            webView.OnWebViewShouldClose -= OnWebViewShouldClose;
            webView.OnEvalJavaScriptFinished -= OnEvalJavaScriptFinished;
            _webView = null;
        }
    }

    public void ShowAlertInWebview(float time, bool first)
    {
        TADebug.Log(eTAG, "UniWebView::ShowAlertInWebview " + time + ", " + first);
        if (first)
        {
            // Only the first call runs the page's sample function with the given time.
            _webView.EvaluatingJavaScript("sample(" + time + ")");
        }
    }

    private void OnEvalJavaScriptFinished(UniWebView webView, string result)
    {
        // Javascript evaluation finished. You can check result in the "result" string.
        TADebug.Log(eTAG, "js result: " + result);
    }

    private bool OnWebViewShouldClose(UniWebView webView)
    {
        TADebug.Log(eTAG, "UniWebView::OnWebViewShouldClose ");
        // Only the current view may close itself, and clearing _webView stops Close from
        // destroying it a second time.
        if (webView == _webView)
        {
            _webView = null;
            return true;
        }
        return false;
    }

    public DialogWebView Open()
    {
        base.Open();
        return this;
    }

    public override void Close()
    {
        Close(true, null);
    }

    public override void Close(bool p_bIsAnim, onDialogClosed del)
    {                
        // The base close runs first; then any remaining web view is hidden, destroyed and
        // unhooked.
        base.Close(p_bIsAnim, del);

        if (_webView != null)
        {
            _webView.Hide();
            Destroy(_webView);
            _webView.OnReceivedMessage -= OnReceivedMessage;
            _webView.OnLoadComplete -= OnLoadComplete;
            _webView.OnWebViewShouldClose -= OnWebViewShouldClose;
            _webView.OnEvalJavaScriptFinished -= OnEvalJavaScriptFinished;
            _webView = null;
        }
    }

    public void onPrevButtonDidPush()
    {
        TADebug.Log(eTAG, "onPrevButtonDidPush");
        if (_webView != null)
        {
            _webView.GoBack();
        }
    }

    protected void Indicator_Visible(bool p_bVisible)
    {
        if (indicator != null)
        {
            indicator.SetActive(p_bVisible);
        }
    }

    protected void Message_Set(string p_Message)
    {
        if (messageLabel != null)
        {
            messageLabel.text = p_Message;
        }
    }

    // Use this for initialization
    IEnumerator Start()
    {
        base.Start();

        // The prev button is hidden when the back button is not allowed; otherwise its UIButton is
        // enabled.
        if (!m_bEnablePrevButton && prevButton != null)
        {
            prevButton.SetActive(false);
        }
        else if (prevButton != null)
        {
            UIButton prevBtn = prevButton.GetComponent<UIButton>();
            // When the back button is allowed, the component is kept active and enabled. Only the
            // flag hides it entirely.
            prevBtn.enabled = true;
        }

        CloseButton_Enable(m_bEnableCloseButton);

        // Polls once per frame until the base dialog marks itself opened, so the web view is only
        // created and positioned once the dialog counts as open.
        while( m_bOpened == false)
        {
            yield return 0;
        }

        initWebView();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnApplicationPause(bool pauseStatus)
    {
        TADebug.Log(eTAG, "OnApplicationPause " + pauseStatus);
    }
}
