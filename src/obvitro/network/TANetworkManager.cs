/*
 * Sends the game's JSON API requests and asset downloads from one lazily created MonoBehaviour
 * that persists across scenes, and turns the replies into typed result objects. Callers build
 * action objects with the builder methods and pass them to Get, GetSecret or
 * GetWithMakeRequestParam. Those methods add a header through Make_RequestParams and start
 * RequestThread. RequestThread posts the JSON, watches it with Timeout_Exec and checks the header
 * status and version flags. It then either hands the WWW to callbackWithJson, which parses the
 * results array into result objects, or runs the error dialogs. Asset bytes go through
 * RequestDownloadThread, which does a size check instead of JSON parsing. All requests share the
 * static server URLs, one progress dialog, a cancel counter that every running timeout watcher
 * reads, and the global button and touch lock flags that error dialogs lift and restore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Text;

namespace obvitro.network
{
    /// <summary>
    /// instance and Create both hand out s_Instance, so repeated access returns the same component
    /// until ColdInit or Clear drops the reference.
    /// </summary>
    public class TANetworkManager : MonoBehaviour
    {
        /// <summary>
        /// Used both as the log tag and as the name of the GameObject that Create makes.
        /// </summary>
        private const string eTAG = "TANetworkManager";

        /// <summary>
        /// Set by ChangeServer; each API endpoint is BASE_URL plus a slash and a def path constant,
        /// for example BASE_URL + "/" + def.c_NetApiGet.
        /// </summary>
        public static string BASE_URL;

		/// <summary>
		/// コンテンツベースURL
		/// </summary>
		public static string CONTENTS_URL;
		/// <summary>
		/// Like the other URLs, chosen by ChangeServer and set to null by ColdInit, so it stays
		/// null after ColdInit until Create or ChangeServer runs again.
		/// </summary>
		public static string BOOK_CONTENTS_URL;
        public static string HELP_CONTENTS_URL;

        /// <summary>
        /// Gets the same value under both server settings in ChangeServer.
        /// </summary>
        public static string HTML_URL;

        /// <summary>
        /// Request option carried alongside eErrorCtrl; GetSecret and Download_resource_sirent pick
        /// Secret, and RequestDownloadThread passes the caller's choice into its retry.
        /// </summary>
        public enum eDialogCtrl
        {
            Normal,
            Secret,
        }
        
        public enum eErrorCtrl
        {
            Normal,
            Ignore,
        }

		/// <summary>
		/// レスポンスコードの定義
		/// </summary>
        public enum eResCode
        {
			/// <summary>
			/// OK is set first when the HTTP exchange succeeds and is then replaced by the header
			/// status that StatusGet reads. Error, CommError and Cancel are client-side values, and
			/// Cancel is also what StatusGet returns when the reply carries no status.
			/// </summary>
			OK = 200,
            Error = -2,
            CommError = -1,
            Cancel = 0,
            /// <summary>
            /// RequestThread gives 501, 902 and 903 their own dialogs, each ending in the reboot
            /// scene. StatusMessageMake treats 504 specially and groups other codes by hundreds, so
            /// 510 follows the 500 rule and 900 to 901 fall to its catch-all.
            /// </summary>
            Maintenance = 501,
            NoUser = 504,
            UserRegist = 510,
            IllegalAction = 900,
            IllegalParam = 901,
			NeedVersionUp = 902,
			NeedDataVersionUp = 903,
			/// <summary>
			/// In StatusMessageMake 301 lands in the 300 bucket, which shows the server's message
			/// without an appended code.
			/// </summary>
			AlreadyPurchased = 301,
		}

        /// <summary>
        /// Read by Timeout_Exec when it sees the cancel counter change. True marks the request as
        /// timed out (Disposed 1, reported as CommError); false marks it as cancelled (Disposed 2,
        /// reported as Cancel). Each CancelAllRequest call overwrites it, and ColdInit resets it.
        /// </summary>
        private static bool                 s_ForceTimeOut = false;  
        private static TANetworkManager     s_Instance;
        /// <summary>
        /// Set to Cancel at the start of each attempt and to the final status once the attempt loop
        /// ends, so lastStatus reads 0 while an attempt is running.
        /// </summary>
        private int                         m_nLastStatus;   
        /// <summary>
        /// Seconds, compared against the sum of Time.deltaTime in Timeout_Exec, so the timeout runs
        /// on Unity's scaled frame time.
        /// </summary>
        private static float                c_NetworkTimeout = 30f;
        
        /// <summary>
        /// The first read calls Create, which builds the GameObject and sets the server URLs before
        /// the instance is returned.
        /// </summary>
        public static TANetworkManager instance
        {
            get {
            	if (s_Instance == null){
            		Create();
            	}
                return s_Instance;
            }
        }
        
        public int lastStatus
        {
            get { return m_nLastStatus; }
        }   
		
		/// <summary>
		/// Builds a GameObject named by eTAG, adds this component, fills the URLs through
		/// ChangeServer and marks the object DontDestroyOnLoad, so coroutines started on it keep
		/// running through scene moves. A second call returns the existing instance untouched.
		/// </summary>
		public static TANetworkManager Create(){
			if (s_Instance != null){
				return s_Instance;
			}

            GameObject go = new GameObject(eTAG);
            s_Instance = go.AddComponent<TANetworkManager>();
			
			ChangeServer();

			DontDestroyOnLoad(go);
			return s_Instance;
		}

		/// <summary>
		/// Returns every static to its startup value, including the dialogs, the cancel counter and
		/// the URLs. It only drops the reference to the current instance without destroying it, so
		/// the next instance access creates a new GameObject and the URLs stay null until then.
		/// </summary>
		public static void ColdInit(){
			s_Instance = null;

            BASE_URL = null;
            CONTENTS_URL = null;
            BOOK_CONTENTS_URL = null;
            HELP_CONTENTS_URL = null;
            HTML_URL = null;

			s_ForceTimeOut = false;

            s_CancelCounter = 0;
            s_DialogNetwork = null;
            s_DialogError = null;
            s_bNoDialogAutoCloseAtSuspend = false;
        }

		/// <summary>
		/// サーバー設定を切り替える
		/// </summary>
		public static void ChangeServer(){
            // def.c_DefaultServer picks between the two URL sets; any value other than RELEASE
            // gets the second set.
            if (def.c_DefaultServer == def.eServer.RELEASE)
            {
                BASE_URL = "https://api.game-server.example/php";
                CONTENTS_URL = "https://assets.game-server.example/5.3.1-9";
                BOOK_CONTENTS_URL = "https://assets.game-server.example/book";
                HELP_CONTENTS_URL = "https://assets.game-server.example/help";
                HTML_URL = "http://www.game-server.example/";
            }
            else
            {
                BASE_URL = "http://api.dev.game-server.example/php";
                CONTENTS_URL = "http://assets.dev.game-server.example/5.3.1-9";
                BOOK_CONTENTS_URL = "http://assets.dev.game-server.example/book";
                HELP_CONTENTS_URL = "http://assets.dev.game-server.example/help";
                HTML_URL = "http://www.game-server.example/";
            }
        }


        /// <summary>
        /// Destroys the component held by instance and drops the static reference.
        /// </summary>
        public static void Clear(){
            if (instance != null){
                GameObject.Destroy(instance);
                s_Instance = null;
            }
        }

        /// <summary>
        /// Unity calls this with true when the app goes to the background. Every running request is
        /// then stopped as a timeout, which RequestThread reports as CommError and, under
        /// eErrorCtrl.Normal, turns into the retry dialog.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus == true)
            {
                CancelAllRequest(true);
            }
        }

        /// <summary>
        /// Touches no WWW directly. Bumping s_CancelCounter makes each running Timeout_Exec, which
        /// captured the old value, stop on its next frame and dispose its request, and the flag
        /// decides how that stop is classified. Requests started after the call capture the new
        /// value and are unaffected.
        /// </summary>
        public static void CancelAllRequest(bool p_ForceTimeOut = false)
        {
            s_ForceTimeOut = p_ForceTimeOut;
            s_CancelCounter++;
        }

        /// <summary>
        /// Watches one WWW and reports back through p_Param, because a coroutine cannot return a
        /// value. Disposed stays 0 when the request finished on its own, becomes 1 for a timeout or
        /// a forced cancel, and 2 for a plain cancel; in both non-zero cases the WWW is disposed.
        /// The method also drives the shared progress dialog from 0 to 1.
        /// </summary>
        IEnumerator Timeout_Exec(Dictionary<string, object> p_Param)
        {
            // Snapshot of the cancel generation; any later CancelAllRequest makes it differ.
            int                     a_nCancelCounter = s_CancelCounter;
            WWW                     www = (WWW)p_Param["WWW"];
            float                   a_fTimeout = c_NetworkTimeout;
            float                   a_fTime = 0.0f;
            if (s_DialogNetwork != null)
            {
                s_DialogNetwork.UpdateProgress(0.0f);
            }
            // Example: at 60 fps each frame adds about 0.0167 seconds, so a request still pending
            // after about 1800 frames has reached 30 seconds and leaves the loop with isDone
            // false.
            while (a_fTime < a_fTimeout && www.isDone == false)
            {
                // The yield comes before the checks, so the request gets at least one frame, and a
                // cancel issued during that frame is seen right after it.
                yield return 0;
                if (s_DialogNetwork != null)
                {
                    s_DialogNetwork.UpdateProgress(www.progress);
                }
                if (a_nCancelCounter != s_CancelCounter)
                {
                    break;
                }
                a_fTime += Time.deltaTime;
            }
            // Sets the bar to full whatever the outcome, so a failed request does not leave
            // partial progress on screen.
            if (s_DialogNetwork != null)
            {
                s_DialogNetwork.UpdateProgress(1.0f);
            }
            
            // The cancel test comes before the completion test, so a request cancelled on the same
            // frame it finished is still disposed and reported as cancelled or timed out.
            if (a_nCancelCounter != s_CancelCounter)
            {
                if (s_ForceTimeOut == true)
                {
                    p_Param["Disposed"] = 1;
                }
                else
                {
                    p_Param["Disposed"] = 2;
                }
                www.Dispose();
            }
            else if (www.isDone == false)
            {
                // The loop ended on time with no cancel and the request still pending: a timeout,
                // code 1.
                p_Param["Disposed"] = 1;
                www.Dispose();
            }
        }

        //汎用ダイアログ
        private static DialogNetwork s_DialogNetwork;
        /// <summary>
        /// Closed and set to null before each new error dialog, so an earlier error dialog does not
        /// stay on screen under the new one.
        /// </summary>
        private static Dialog s_DialogError;
        /// <summary>
        /// Set true by DialogNetworkComm_UpdateProgressCount when a positive total is given. It is
        /// set false whenever the progress dialog is created or closed, and by ColdInit.
        /// </summary>
        private static bool s_bNoDialogAutoCloseAtSuspend;
        /// <summary>
        /// Generation counter for CancelAllRequest, reset only by ColdInit. Only inequality is ever
        /// tested, so wrap-around after int.MaxValue increments still counts as a change.
        /// </summary>
        private static int s_CancelCounter = 0;
        /// <summary>
        /// Returns true only when it creates the dialog. RequestThread keeps that value as its
        /// ownership flag, so a request that shares a dialog the caller opened leaves it open on
        /// success. The dialog is kept across scene changes and gets p_fDelay as its delay.
        /// </summary>
        public static bool DialogNetworkComm_Create(float p_fDelay = 0.0f)
        {
            if (s_DialogNetwork != null)
            {
                return false;
            }
            s_DialogNetwork = DialogNetwork.Create(null, null);
            s_DialogNetwork.isDontCloseAtSceneChange = true;
            s_DialogNetwork.delay = p_fDelay;
            s_DialogNetwork.Open();
            s_bNoDialogAutoCloseAtSuspend = false;
            return true;
        }
        /// <summary>
        /// With no dialog the callback runs at once. Otherwise s_DialogNetwork is cleared only
        /// inside the close callback, so hasDialogComm stays true until the close finishes, and a
        /// Create called in between returns false.
        /// </summary>
        public static void DialogNetworkComm_Close(System.Action p_Callback = null)
        {
            s_bNoDialogAutoCloseAtSuspend = false;
            if (s_DialogNetwork == null)
            {
                if (p_Callback != null)
                {
                    p_Callback();
                }
                return;
            }

            s_DialogNetwork.Close(false, (Dialog dialog) =>
            {
                s_DialogNetwork = null;
                if (p_Callback != null)
                {
                    p_Callback();
                }
            });
        }
        
        /// <summary>
        /// True from a successful DialogNetworkComm_Create until the close callback clears the
        /// field.
        /// </summary>
        public static bool hasDialogComm()
        {
            return s_DialogNetwork != null;
        }
        
        /// <summary>
        /// Example: (3, 10) forwards both counts and sets the suspend flag true; (0, 0) sets it
        /// false.
        /// </summary>
        public static void DialogNetworkComm_UpdateProgressCount(int p_nCount, int p_nTotalCount)
        {
            s_bNoDialogAutoCloseAtSuspend = (p_nTotalCount > 0);
            if (s_DialogNetwork != null)
            {
                s_DialogNetwork.UpdateProgressCount(p_nCount, p_nTotalCount);
            }
        }
        /// <summary>
        /// Like the other update helpers, this does nothing when no progress dialog is open.
        /// </summary>
        public static void DialogNetworkComm_UpdateProgress(float p_fProgress)
        {
            if (s_DialogNetwork != null)
            {
                s_DialogNetwork.UpdateProgress(p_fProgress);
            }
        }
        public static void DialogNetworkComm_MessageSet(string p_Message)
        {
            if (s_DialogNetwork != null)
            {
                s_DialogNetwork.MessageSet(p_Message);
            }
        }

        
        /// <summary>
        /// Runs one JSON request end to end as a coroutine on this component. It sends p_Form as a
        /// UTF-8 POST body, or a plain GET when p_Form is null, waits through Timeout_Exec and maps
        /// the outcome to an eResCode. It calls callback with the live WWW only when the HTTP
        /// status, the header status and both version checks pass. It then closes the progress
        /// dialog and handles failures by status and p_ErrCtrl. On failure callback gets the status
        /// with a null WWW, unless a dialog branch restarts the request or reboots instead.
        /// </summary>
        public IEnumerator RequestThread(string p_Url, JSONObject p_Form, Action<int, WWW> callback, eDialogCtrl p_DialogCtrl = eDialogCtrl.Normal, eErrorCtrl p_ErrCtrl = eErrorCtrl.Normal, bool enableDialog = true)
        {
            TADebug.Log(eTAG, "RequestThread " + p_Url);

            // Only the requests part of the payload is logged, not the header.
            if (p_Form != null)
            {
                TADebug.Log(eTAG, "RequestParam " + (p_Form.HasField("requests") ? p_Form["requests"].ToString() : string.Empty));
            }


            // True only if this call opened the progress dialog. On success only the owner closes
            // it, while any failure closes it whoever opened it.
            bool a_bDialogCreated = false;
            if (enableDialog == true)
            {
                if (hasDialogComm() == false)
                {
                    a_bDialogCreated = DialogNetworkComm_Create();
                }
            }

            // The counter starts at 1, and a CommError decrements it to 0, so after the one-second
            // pause the loop ends and only one attempt is made. Any other status breaks out at
            // once.
            int a_nRetry = 1;
            int a_nStatus = (int)eResCode.Cancel;
            string a_nText = string.Empty;
            // Empty header dictionary passed along with the POST body.
            Dictionary<string, string> httpParam = new Dictionary<string, string>();
            while (a_nRetry > 0)
            {
                m_nLastStatus = (int)eResCode.Cancel;
                byte[] formdata = null;
                if (p_Form != null)
                {
                    // The body is rebuilt on each attempt from the current JSON text of p_Form.
                    formdata = System.Text.Encoding.UTF8.GetBytes(p_Form.ToString());
                }
                // The using block disposes the WWW when the attempt ends, so callback must finish
                // reading www before it returns. Timeout_Exec may already have disposed it on a
                // timeout or cancel.
                using (WWW www = (formdata != null) ? new WWW(p_Url, formdata, httpParam) : new WWW(p_Url))
                {
                    Dictionary<string, object>  a_Param = new Dictionary<string, object>();
                    a_Param.Add("WWW", www);
                    a_Param.Add("Disposed", 0);
                    a_Param.Add("isDownload", 0);
                    
                    // Waits for Timeout_Exec to finish; the shared a_Param dictionary is how it
                    // reports Disposed back.
                    yield return StartCoroutine("Timeout_Exec", a_Param);
                    
                    bool    a_bDone = false;
                    bool    a_bForceCancel = false;
                    // Disposed 2 (plain cancel) maps to Cancel, and 1 (timeout or forced cancel)
                    // maps to CommError. With 0 the WWW finished, and its error string decides
                    // between CommError and OK.
                    if ((int)a_Param["Disposed"] == 2)
                    {
                        a_bForceCancel = true;
                        a_bDone = false;
                        a_nStatus = (int)eResCode.Cancel;
                    }
                    else if ((int)a_Param["Disposed"] == 1)
                    {
                        a_bForceCancel = false;
                        a_bDone = false;
                        a_nStatus = (int)eResCode.CommError;
                    }
                    else
                    {
                        if (www != null)
                        {
                            TADebug.Log(eTAG, "Done = " + www.url);
                            if (string.IsNullOrEmpty(www.error) == false)
                            {
                                TADebug.LogError(eTAG, www.error);
                                a_nStatus = (int)eResCode.CommError;
                            }
                            else
                            {
                                a_nStatus = (int)eResCode.OK;
                            }
                        }
                        else
                        {
                            a_nStatus = (int)eResCode.CommError;
                        }
                        TADebug.Log(eTAG, "a_nStatus = " + a_nStatus);
                    }
                    
                    // Clearing drops the dictionary's reference to the WWW before the result is
                    // used.
                    a_Param.Clear();
                    a_Param = null;
                    
                    // Only an HTTP success gets its body parsed. The header status from StatusGet
                    // then replaces 200; for example, a body whose header status is "501" turns
                    // the result into Maintenance. a_nText keeps the body for StatusMessageMake.
                    if (a_nStatus == 200)
                    {
                        TADebug.Log(eTAG, "Response=" + www.text);
                        
                        JSONObject  a_JSON = JSONObject.Create(www.text, -2);
                        a_nStatus = StatusGet(a_JSON);
                        a_nText = www.text;
                        if (a_nStatus == (int)eResCode.OK)
                        {
                            // The version checks run only on a header status of OK and come before
                            // the callback. DataVersionCheck is asked only when VersionCheck
                            // returns false, and when either returns true, callback is not called.
                            if (PlayerInfo.instance.VersionCheck(a_JSON["header"]))
                            {
                                a_nStatus = (int)eResCode.NeedVersionUp;
                            }
                            else if (PlayerInfo.instance.DataVersionCheck(a_JSON["header"]))
                            {
                                a_nStatus = (int)eResCode.NeedDataVersionUp;
                            }
                            else
                            {
                                if (callback != null)
                                {
                                    callback(a_nStatus, www);
                                }
                                a_nStatus = (int)eResCode.OK;
                            }
                        }
                    }
                    // Only CommError counts as worth another attempt; OK, Cancel and every server
                    // status leave the loop here.
                    if (a_nStatus != (int)eResCode.CommError)
                    {
                        //もう一回やり直しの可能性のない通信タイプなら終了
                        break;
                    }
                    a_nRetry--;
                    yield return new WaitForSeconds(1.0f);
                }
            }
            // lastStatus now holds the result of the last attempt; the failure path below writes
            // it again.
            m_nLastStatus = a_nStatus;
            
            // Waits frame by frame until the close callback fires before going on to error
            // handling.
            if (a_bDialogCreated == true || a_nStatus != (int)eResCode.OK)
            {
                if (s_DialogNetwork != null)
                {
                    bool a_bWait = true;
                    DialogNetworkComm_Close(delegate() { a_bWait = false; });
                    while (a_bWait == true)
                    {
                        yield return 0;
                    }
                    a_bDialogCreated = false;
                    s_DialogNetwork = null;
                }
            }
            
            //エラーだよおおおお！
            if (a_nStatus != (int)eResCode.OK)
            {
                m_nLastStatus = a_nStatus;
                bool    a_bWaiting = true;
                Debug.Log("NetStat=" + a_nStatus.ToString());

                //ポップアップ出しているときはユーザー操作可能にする
                bool a_bKeepButtonDisable = UIButtonTween.disableAll;
                // Together with the button flag read on the line above, these save the input locks
                // in force before the error handling. The branches can then lift the locks while a
                // popup is up and put them back when it closes.
                bool a_bKeepTouchDisable = TouchDisable.isDisable;
                // Any earlier error dialog is closed first so that only the new one remains.
                if (s_DialogError != null)
                {
                    s_DialogError.Close();
                    s_DialogError = null;
                }

                // Maintenance ignores p_ErrCtrl. Input is unlocked for the dialog, and its OK
                // button locks touch again, closes the header and footer and moves to the reboot
                // scene. a_bWaiting is never cleared in this branch, so the coroutine stays in the
                // final wait loop and callback is not called.
                if(a_nStatus == (int)eResCode.Maintenance)
                {
                    UIButtonTween.disableAll       = false;
                    TouchDisable.isDisable     = false;
                    string a_Title = Localization.Get("dialog_net_title_maintenance");
                    string a_Msg = Localization.Get("dialog_net_msg_maintenance");
                    var    a_Dialog = DialogHelper.Create(a_Title, a_Msg, Dialog.eType.OK, false, null, (Dialog dialog, string buttonIndex) => {
                        dialog.Close(true, (Dialog dialog_) => {
                            if (TouchDisable.instance != null)
                            {
                                TouchDisable.isDisable = true;
                            }

                            CommonUI.instance.header.Close(false);
                            CommonUI.instance.footer.Close(false);
                            GameSystem.SceneMove(defSystem.Scene.REBOOT, () => { }, null);
                        });
                    }, null);
                    a_Dialog.Open();
                    
                }
                else if (a_nStatus == (int)eResCode.CommError)
                {
                    // Under Normal error control the retry dialog loops. Each pass unlocks input,
                    // shows Retry/Cancel and waits on a_bDialogWait, and clearing a_bWaiting ends
                    // the outer loop.
                    if (p_ErrCtrl == eErrorCtrl.Normal)
                    {
                        while (a_bWaiting == true)
                        {
                            UIButtonTween.disableAll       = false;
                            TouchDisable.isDisable     = false;

                            bool    a_bDialogWait = true;
                            string  a_Title = Localization.Get("dialog_net_title_error");
                            string  a_Msg = Localization.Get("dialog_net_comm_error");
                            var     a_Dialog = DialogHelper.Create(a_Title, a_Msg, Dialog.eType.RetryCancel, false, null, (Dialog dialog, string buttonTag) => {
                                dialog.Close(true, (Dialog dialog_) => {
                                    // Retry restores the saved input locks and starts a new
                                    // RequestThread with Normal controls and the same URL, form
                                    // and callback. This coroutine then ends without calling
                                    // callback, leaving that to the new run.
                                    if(buttonTag == "retry")
                                    {
                                        UIButtonTween.disableAll = a_bKeepButtonDisable;
                                        TouchDisable.isDisable = a_bKeepTouchDisable;
                                        StartCoroutine(RequestThread(p_Url, p_Form, callback, eDialogCtrl.Normal, eErrorCtrl.Normal));
                                        a_bDialogWait = false;
                                        a_bWaiting = false;
                                    }
                                    else
                                    {
                                        // 再起動に関するダイアログ
                                        string  a_Msg2 = Localization.Get("dialog_net_comm_error_reboot");
                                        // Second step: yes closes the header and footer and goes
                                        // to def.c_TitleScene. Any other button restores the saved
                                        // locks and clears a_bDialogWait, and because a_bWaiting
                                        // is still true, the outer loop shows the Retry/Cancel
                                        // dialog again.
                                        var     a_Dialog2 = DialogHelper.Create(a_Title, a_Msg2, Dialog.eType.NegativeYesNo, false, null, (Dialog dialog2, string buttonTag2) => {
                                                dialog2.Close(true, (Dialog dialog2_) => {

                                                    if (buttonTag2 == "yes")
                                                    {
                                                        // OK
                                                        a_bWaiting = false;
                                                        CommonUI.instance.header.Close(false);
                                                        CommonUI.instance.footer.Close(false);
                                                        GameSystem.SceneMove(def.c_TitleScene, () => { }, null);
                                                    }
                                                    else
                                                    {
                                                        // Cancel 前のダイアログを表示する
                                                        UIButtonTween.disableAll = a_bKeepButtonDisable;
                                                        TouchDisable.isDisable = a_bKeepTouchDisable;
                                                        a_bDialogWait = false;
                                                    }

                                                });
                                            },
                                            null);
                                        a_Dialog2.Open();

                                    }
                                });
                            }, null);
                            a_Dialog.Open();
                            
                            while (a_bDialogWait == true)
                            {
                                yield return 0;
                            }
                        }
                    }
                    else 
                    {
                        // Ignore shows no dialog: the saved locks come back and callback gets
                        // CommError with a null WWW, which callbackWithJson turns into an error
                        // result.
                        UIButtonTween.disableAll   = a_bKeepButtonDisable;
                        TouchDisable.isDisable = a_bKeepTouchDisable;
                        if (callback != null)
                        {
                            callback(a_nStatus, null);
                        }
                        a_bWaiting = false;
                    }
                }
                else if (a_nStatus == (int)eResCode.NeedVersionUp)
                {
                    // App update path: the button restores the saved locks, and after the close
                    // the code opens def.c_MarketURL, discarding any exception from OpenURL. It
                    // then locks touch and moves to the reboot scene. callback is not called, and
                    // a_bWaiting stays true.
                    string      a_Msg = Localization.Get("dialog_net_902");
                    var         a_Dialog = DialogHelper.InstantMessage(a_Msg, (Dialog dialog, string btag) => {
                        UIButtonTween.disableAll = a_bKeepButtonDisable;
                        TouchDisable.isDisable = a_bKeepTouchDisable;
                        dialog.Close(true, (Dialog dialog_) => {
                            try
                            {
                                Application.OpenURL(def.c_MarketURL);
                            }
                            catch
                            {

                            }

                            TADebug.LogError(eTAG, "アプリをバージョンアップします");

                            // 操作できないように
                            if (TouchDisable.instance != null)
                            {
                                TouchDisable.isDisable = true;
                            }

                            // 再起動
                            CommonUI.instance.header.Close(false);
                            CommonUI.instance.footer.Close(false);
                            GameSystem.SceneMove(defSystem.Scene.REBOOT, () => { }, null);
                        });
                    });
                    a_Dialog.Open();
                }
                else if (a_nStatus == (int)eResCode.NeedDataVersionUp)
                {
                    // Data update path: the same flow as the app update, except that it calls
                    // def.Restart() instead of opening a URL before the reboot scene.
                    string      a_Msg = Localization.Get("dialog_net_903");
                    var         a_Dialog = DialogHelper.InstantMessage(a_Msg, (Dialog dialog, string btag) => {
                        UIButtonTween.disableAll = a_bKeepButtonDisable;
                        TouchDisable.isDisable = a_bKeepTouchDisable;

                        dialog.Close(true, (Dialog dialog_) => {
                            TADebug.LogError(eTAG, "リソースをバージョンアップします");

                            // 操作できないように
                            if (TouchDisable.instance != null)
                            {
                                TouchDisable.isDisable = true;
                            }

                            def.Restart();

                            // 再起動
                            CommonUI.instance.header.Close(false);
                            CommonUI.instance.footer.Close(false);
                            GameSystem.SceneMove(defSystem.Scene.REBOOT, () => { }, null);
                        });
                    });
                    a_Dialog.Open();
                }
                else if (p_ErrCtrl == eErrorCtrl.Normal)
                {
                    // Covers all remaining statuses under Normal control, including Cancel and
                    // server errors. StatusMessageMake builds the text and reports whether the
                    // server asked for a restart. Example: a 504 yields the dialog_net_504 text
                    // with the restart flag set, so closing the dialog reboots instead of calling
                    // callback.
                    bool    a_bOutForceTitle = false;
                    string  a_Title = Localization.Get("dialog_net_title_error");
                    string  a_Msg = StatusMessageMake(a_nStatus, a_nText, out a_bOutForceTitle);
                    var     a_Dialog = DialogHelper.Create(a_Title, a_Msg, Dialog.eType.OK, false, null, (Dialog dialog, string buttonIndex) => {
                        UIButtonTween.disableAll   = a_bKeepButtonDisable;
                        TouchDisable.isDisable = a_bKeepTouchDisable;
                        dialog.Close(true, (Dialog dialog_) => {
                            if (a_bOutForceTitle == true)
                            {
                                TADebug.LogWarning(eTAG, "アプリをリスタートします");

                                // 操作できないように
                                if (TouchDisable.instance != null)
                                {
                                    TouchDisable.isDisable = true;
                                }

                                // 再起動
                                CommonUI.instance.header.Close(false);
                                CommonUI.instance.footer.Close(false);
                                // a_bWaiting is cleared only in the scene move's completion
                                // callback, so the coroutine waits until the move finishes.
                                GameSystem.SceneMove(defSystem.Scene.REBOOT, () => 
                                {
                                    a_bWaiting = false;
                                }, null);
                            }
                            else
                            {
                                // Without a restart, the caller gets the status and a null WWW
                                // after the dialog closes.
                                if (callback != null)
                                {
                                    callback(a_nStatus, null);
                                }
                                a_bWaiting = false;
                            }
                        });
                    }, null);
                    a_Dialog.Open();
                }
                else
                {
                    UIButtonTween.disableAll   = a_bKeepButtonDisable;
                    TouchDisable.isDisable = a_bKeepTouchDisable;
                    if (callback != null)
                    {
                        callback(a_nStatus, null);
                    }
                    a_bWaiting = false;
                }
                
                
                // Keeps the coroutine alive until a dialog path clears a_bWaiting, so a caller
                // that yields on RequestThread resumes only after the user has answered.
                while (a_bWaiting == true)
                {
                    yield return 0;
                }
            }
        }


        /// <summary>
        /// Follows the same attempt, timeout and dialog flow as RequestThread, but always sends a
        /// GET and checks size instead of parsing JSON. When dataSize is nonzero, the body must be
        /// exactly that many bytes or the status becomes Error. Failures either offer Retry/Cancel
        /// (Normal) or report straight back (Ignore). callback receives the WWW on success and null
        /// on failure, and the input locks are not changed.
        /// </summary>
        public IEnumerator RequestDownloadThread(string p_Url, Action<WWW> callback, int dataSize = 0, eDialogCtrl p_DialogCtrl = eDialogCtrl.Normal, eErrorCtrl p_ErrCtrl = eErrorCtrl.Normal, bool enableDialog = true)
        {
            TADebug.Log(eTAG, "RequestThread " + p_Url);

            bool a_bDialogCreated = false;
            if (enableDialog == true)
            {
                if (hasDialogComm() == false)
                {
                    a_bDialogCreated = DialogNetworkComm_Create();
                }
            }

            int a_nRetry = 1;
            int a_nStatus = (int)eResCode.Cancel;
            string a_nText = string.Empty;
            Dictionary<string, string> httpParam = new Dictionary<string, string>();
            while (a_nRetry > 0)
            {
                m_nLastStatus = (int)eResCode.Cancel;
                using (WWW www = new WWW(p_Url))
                {
                    Dictionary<string, object> a_Param = new Dictionary<string, object>();
                    a_Param.Add("WWW", www);
                    a_Param.Add("Disposed", 0);
                    a_Param.Add("isDownload", 1);
                    
                    yield return StartCoroutine("Timeout_Exec", a_Param);
                    
                    bool    a_bDone = false;
                    bool    a_bForceCancel = false;
                    if ((int)a_Param["Disposed"] == 2)
                    {
                        a_bForceCancel = true;
                        a_bDone = false;
                        a_nStatus = (int)eResCode.Cancel;
                    }
                    else if ((int)a_Param["Disposed"] == 1)
                    {
                        a_bForceCancel = false;
                        a_bDone = false;
                        a_nStatus = (int)eResCode.CommError;
                    }
                    else
                    {
                        if (www != null)
                        {
                            TADebug.Log(eTAG, "Done = " + www.url);
                            if (string.IsNullOrEmpty(www.error) == false)
                            {
                                TADebug.LogError(eTAG, www.error);
                                a_nStatus = (int)eResCode.CommError;
                            }
                            else
                            {
                                a_nStatus = (int)eResCode.OK;
                            }
                        }
                        else
                        {
                            a_nStatus = (int)eResCode.CommError;
                        }
                        TADebug.Log(eTAG, "a_nStatus = " + a_nStatus);
                    }
                    
                    a_Param.Clear();
                    a_Param = null;

                    if (a_nStatus == 200)
                    {
                        // Example: dataSize 2048 with a 2000-byte body gives Error (-2), which is
                        // not CommError, so the loop exits without the pause and Normal control
                        // shows the retry dialog. A dataSize of 0 accepts any length.
                        if (dataSize == 0 || www.bytes.Length == dataSize)
                        {
                            // Called inside the using block, so the WWW and its bytes must be used
                            // before the callback returns.
                            callback(www);
                            a_nStatus = (int)eResCode.OK;
                        }
                        else
                        {
                            a_nStatus = (int)eResCode.Error;
                        }
                    }

                    if (a_nStatus != (int)eResCode.CommError)
                    {
                        //もう一回やり直しの可能性のない通信タイプなら終了
                        break;
                    }
                    a_nRetry--;
                    yield return new WaitForSeconds(1.0f);
                }
            }
            m_nLastStatus = a_nStatus;

            // Same dialog ownership rule as in RequestThread.
            if (a_bDialogCreated == true || a_nStatus != (int)eResCode.OK)
            {
                if (s_DialogNetwork != null)
                {
                    bool a_bWait = true;
                    DialogNetworkComm_Close(delegate() { a_bWait = false; });
                    while (a_bWait == true)
                    {
                        yield return 0;
                    }
                    a_bDialogCreated = false;
                    s_DialogNetwork = null;
                }
            }

            //エラーだよおおおお！
            if (a_nStatus != (int)eResCode.OK)
            {
                m_nLastStatus = a_nStatus;
                bool    a_bWaiting = true;
                Debug.Log("NetStat=" + a_nStatus.ToString());

                if (s_DialogError != null)
                {
                    s_DialogError.Close();
                    s_DialogError = null;
                }

                // Retry starts a fresh RequestDownloadThread with every original argument, and
                // Cancel passes null. Either way this run ends once the dialog closes.
                if (p_ErrCtrl == eErrorCtrl.Normal)
                {
                    string  a_Title = Localization.Get("dialog_net_title_error");
                    string  a_Msg = Localization.Get("dialog_net_comm_error");
                    var     a_Dialog = DialogHelper.Create(a_Title, a_Msg, Dialog.eType.RetryCancel, false, null, (Dialog dialog, string buttonTag) => {
                        dialog.Close(true, (Dialog dialog_) => {
                            if(buttonTag == "retry")
                            {
                                StartCoroutine(RequestDownloadThread(p_Url, callback, dataSize, p_DialogCtrl, p_ErrCtrl, enableDialog));
                            }
                            else
                            {
                                callback(null);
                            }
                            a_bWaiting = false;
                        });
                    }, null);
                    a_Dialog.Open();
                }
                else 
                {
                    // Ignore reports null immediately, with no dialog.
                    callback(null);
                    a_bWaiting = false;
                }

                while (a_bWaiting == true)
                {
                    yield return 0;
                }
            }
        }

		/// <summary>
		/// Returns a JSONObject that has had one field added and then removed, so it ends up with
		/// no fields; the request builders send it as their empty data payload.
		/// </summary>
		private JSONObject NullJSON()
		{
			var jo = new JSONObject();
			jo.AddField("a", "b");
			jo.RemoveField("a");
			
			return jo;
		}


        
		/// <summary>
		/// Builds the header that Make_RequestParams attaches to every API request. A stored UUID
		/// is preferred, with getUUID as the fallback when it is empty, and a missing token is sent
		/// as an empty string. time is the current local time converted by
		/// TANetworkUtils.DateTimeToUnixTime, and version_check is 1 or 0 from p_bEnableVerUp.
		/// </summary>
		public JSONObject Header_Param(bool p_bEnableVerUp)
		{
			JSONObject		       jo = new JSONObject();
            jo.AddField("os", def.c_OS);
            string  a_UUID = PlayerInfo.instance.getStr(PlayerInfo.eKey.Uuid);
            if (string.IsNullOrEmpty(a_UUID) == true)
            {
                a_UUID = getUUID();
            }
            jo.AddField("uuid", a_UUID);
            string a_Token = PlayerInfo.instance.getStr(PlayerInfo.eKey.Token);
            if(string.IsNullOrEmpty(a_Token) == true)
            {
                a_Token = "";
            }
            jo.AddField("token", a_Token);
            long a_Time = TANetworkUtils.DateTimeToUnixTime(System.DateTime.Now, true);
            jo.AddField("time", a_Time);
            string  a_Data_Version = PlayerInfo.instance.getStr(PlayerInfo.eKey.VersionData);
            jo.AddField("version_api", def.c_VersionApi);
            jo.AddField("version_app", def.c_VersionAppli);
            jo.AddField("version_data", a_Data_Version);
            jo.AddField("version_check", (p_bEnableVerUp == true) ? 1 : 0);
			
            TADebug.Log("NetworkMan", "BasicParam = " + getUUID() + ", " + def.c_OS + ", " + a_Time + ", " + def.c_VersionAppli + ", " + def.c_VersionApi);
			
			return jo;
		}
		
		/// <summary>
		/// Wraps the action objects in a header and a requests list, keeping the order of
		/// p_JSonObjects. Func_AnalysisAction later matches the server's results by action name,
		/// not by position. An empty argument list sends an empty requests list.
		/// </summary>
		public JSONObject Make_RequestParams(bool p_bEnableVerUp, params JSONObject[] p_JSonObjects)
		{
			JSONObject		jo = new JSONObject();
            jo.AddField("header", Header_Param(p_bEnableVerUp));
            JSONObject  requests = new JSONObject();
            foreach(var it in p_JSonObjects){
                requests.Add(it);
            }
			jo.AddField("requests", requests);
            
		    TADebug.Log(eTAG, requests.ToString());
			
			return jo;
		}
		
		/// <summary>
		/// リソースのデータダウンロード.
		/// </summary>
		/// <param name="p_BaseUrl">BaseURL.</param>
		/// <param name="p_URL">URL.</param>
		/// <param name="callback">Callback.</param>
		public void Download_resource(string p_BaseUrl, string p_URL, Action<object> callback)
		{
			// Joins with a single slash: base "a" and path "b/c.dat" give "a/b/c.dat", and a
			// trailing slash on the base produces a double slash.
			string url = string.Format ("{0}/{1}", p_BaseUrl, p_URL);

			// Normal control: a failure shows the Retry/Cancel dialog, and callback gets the
			// bytes, or null after Cancel.
			StartCoroutine (
				RequestDownloadThread(url, (www) => {
	                    if(www != null){
	                       callback(www.bytes); 
	                    }
	                    else{
	                       callback(null); 
	                    }
	            },0,eDialogCtrl.Normal, eErrorCtrl.Normal)
			);
		}
        
		/// <summary>
		/// リソースのデータダウンロード.
		/// </summary>
		/// <param name="p_BaseUrl">BaseURL.</param>
		/// <param name="p_URL">URL.</param>
		/// <param name="callback">Callback.</param>
		public void Download_resource_sirent(string p_BaseUrl, string p_URL, Action<object> callback)
		{
			string url = string.Format ("{0}/{1}", p_BaseUrl, p_URL);

			// Secret, Ignore and no progress dialog: nothing is shown, and any failure calls back
			// with null at once.
			StartCoroutine (
				RequestDownloadThread(url, (www) => {
					if(www != null){
						callback(www.bytes); 
					}
					else{
						callback(null); 
					}
				},0,eDialogCtrl.Secret, eErrorCtrl.Ignore, false)
			);
		}
        
        //以下、userに対するリクエスト
        public JSONObject user_login()
        {
            // Each builder returns an object with action and data fields, and builders without
            // parameters use NullJSON as data. Some builders share or rename an action:
            // user_modify_at_login and user_modify_at_battle both send user_modify, and
            // login_bonus_get sends login_bonus_apply.
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "user_login");
			jo.AddField("data", NullJSON());
            return jo;
        }
        
        public JSONObject login_bonus_check()
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "login_bonus_check");
            jo.AddField("data", NullJSON());
            return jo;        
		}

		public JSONObject login_bonus_get()
		{
			JSONObject      jo = new JSONObject();
			jo.AddField("action", "login_bonus_apply");
			jo.AddField("data", NullJSON());
			return jo;        
		}

        public JSONObject version_get()
        {
            JSONObject      jo = new JSONObject();
            // The action sent is common, and Func_AnalysisAction binds its reply into
            // ResultCommon.
            jo.AddField("action", "common");
            jo.AddField("data", NullJSON());
            return jo;        
        }
        
        public JSONObject time()
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "time");
            jo.AddField("data", NullJSON());
            return jo;        
        }
        
        public JSONObject user_exist()
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "user_exist");
            jo.AddField("data", NullJSON());
            return jo;    
        }
        
        public JSONObject user_regist(string p_Nickname, string p_InviteCode)
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "user_regist");
            JSONObject  data = new JSONObject();
            data.AddField("nickname", p_Nickname);
            data.AddField("invite_code", p_InviteCode);
            jo.AddField("data", data);
            return jo;        
        }
    
        public JSONObject user_transferin(string p_TransferCode)
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "user_transferin");
            JSONObject      data = new JSONObject();
            data.AddField("transfer_code", p_TransferCode);
            jo.AddField("data", data);
            return jo;        
        }
        
        public JSONObject user_transferout(string p_ExportData)
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "user_transferout");
            JSONObject      data = new JSONObject();
            data.AddField("export_data", p_ExportData);
            jo.AddField("data", data);
            return jo;        
        }
    
        public JSONObject user_info()
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "user_info");
            jo.AddField("data", NullJSON());
            return jo;    
        }
        
        public JSONObject user_modify(string p_Nickname, int p_nIconID)
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "user_modify");
            JSONObject      data = new JSONObject();
            data.AddField("nickname", p_Nickname);          
			data.AddField("icon_id", p_nIconID);           
            jo.AddField("data", data);
            return jo;    
        }
        
        /// <summary>
        /// Sends the local player state under user_modify: paid and free currency counts, gacha and
        /// vote counts, level and experience, profile fields and the two diamond consumption
        /// totals.
        /// </summary>
        public JSONObject user_modify_at_login(NMyInfo p_MyInfo)
		{
			JSONObject jo = new JSONObject ();

			jo.AddField("action", "user_modify");
			JSONObject    data = new JSONObject();
            data.AddField ("dia_pay",        p_MyInfo.nDiaPayed);           
            data.AddField ("dia_free",       p_MyInfo.nDiaFree);           
            data.AddField ("coin_pay",       p_MyInfo.nCoinPayed);           
            data.AddField ("coin_free",      p_MyInfo.nCoinFree);           
            data.AddField ("pay_rank",       p_MyInfo.payRank);           
            data.AddField ("gacha_n_num",    p_MyInfo.nGachaN);           
            data.AddField ("gacha_r_num",    p_MyInfo.nGachaR);           
            data.AddField ("gacha_s_num",    p_MyInfo.nGachaS);           
            data.AddField ("vote_n_num",     p_MyInfo.nVoteN);           
            data.AddField ("dogaga_n_num",   p_MyInfo.nDogagaN);           
            data.AddField ("hp_rev",         p_MyInfo.hpMaxRev);           
            data.AddField ("cost_rev",       p_MyInfo.costRev);           
            data.AddField ("level",          p_MyInfo.level);           
            data.AddField ("exp",            p_MyInfo.exp);         
            data.AddField ("nickname",       p_MyInfo.nickname);           
            data.AddField ("icon_id",        p_MyInfo.iconID);           
            data.AddField ("dia_free_consume",  p_MyInfo.nTotalDiaFreeForServer);           
            data.AddField ("dia_pay_consume",   p_MyInfo.nTotalDiaPayedForServer);           
            jo.AddField("data", data);
			return jo;    
		}
		
        /// <summary>
        /// Also a user_modify request, but it carries only the helper cat picked by Party_GetRandom
        /// and the item IDs that cat has equipped. When no cat is returned, data is an empty
        /// object.
        /// </summary>
        public JSONObject user_modify_at_battle(NMyInfo p_MyInfo)
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "user_modify");
            JSONObject      data = new JSONObject();
			NCat a_HelperCat = p_MyInfo.Party_GetRandom ();
			if (a_HelperCat != null) {
				//フレンドパーティにいるキャットが装備している装備品を取得する
				long a_Item0Uid = a_HelperCat.attachItemUid [0];
				long a_Item1Uid = a_HelperCat.attachItemUid [1];
				long a_Item2Uid = a_HelperCat.attachItemUid [2];

				// Slots hold item uids, with 0 meaning empty. An empty slot sends item ID 0;
				// otherwise the uid is looked up in p_MyInfo.items for its itemID. Example: uids
				// {57, 0, 0} send the itemID of item 57 as helper_item0 and 0 for the other two.
				int a_Item0 = 0;
				int a_Item1 = 0;
				int a_Item2 = 0;
				if (a_Item0Uid != 0) {  
					NItem a_Item = p_MyInfo.items [a_Item0Uid];
					a_Item0 = a_Item.itemID;
				}
				if (a_Item1Uid != 0) {  
					NItem a_Item = p_MyInfo.items [a_Item1Uid];
					a_Item1 = a_Item.itemID;
				}
				if (a_Item2Uid != 0) {  
					NItem a_Item = p_MyInfo.items [a_Item2Uid];
					a_Item2 = a_Item.itemID;
				}

				data.AddField ("helper_cat", a_HelperCat.charID);           
				data.AddField ("helper_cat_rank", a_HelperCat.charRank);           
				data.AddField ("helper_cat_level", a_HelperCat.level);           
				data.AddField ("helper_item0", a_Item0);           
                data.AddField ("helper_item1", a_Item1);           
                data.AddField ("helper_item2", a_Item2);           
            }
            jo.AddField("data", data);
            return jo;    
        }
        

        public JSONObject helper_get()
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "helper_get");
            jo.AddField("data", NullJSON());
            return jo;    
        }
        
        public JSONObject election_get()
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "election_get");
            jo.AddField("data", NullJSON());
            return jo;    
        }
        
        public JSONObject election_result_get(long p_nElectionUID)
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "election_result_get");
            JSONObject      data = new JSONObject();
            data.AddField("election_uid", p_nElectionUID);
            jo.AddField("data", data);
            return jo;    
        }

		/// <summary>
		/// Unlike the builders that use NullJSON, this sends a fresh JSONObject as data, as
		/// book_get and book_user_get also do.
		/// </summary>
		public JSONObject election_result_vote_get()
		{
			JSONObject jo = new JSONObject();
			jo.AddField("action", "election_result_vote_get");
			JSONObject data = new JSONObject();
			jo.AddField("data", data);
			return jo;
		}

		public JSONObject election_result_vote_accept(long vote_uid)
		{
			JSONObject jo = new JSONObject();
			jo.AddField("action", "election_result_vote_accept");
			JSONObject data = new JSONObject();
			data.AddField("vote_uid", vote_uid);
			jo.AddField("data", data);
			return jo;
		}

		public JSONObject election_vote_get(long p_nElectionUID)
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "election_vote_get");
            JSONObject      data = new JSONObject();
            data.AddField("election_uid", p_nElectionUID);
            jo.AddField("data", data);
            return jo;    
        }
        
		/// <summary>
		/// uid is included only when an existing vote is passed, so a null p_Vote sends the vote
		/// without it. p_Election and p_NCat must not be null.
		/// </summary>
		public JSONObject election_vote_set(NElection p_Election, NElectionVote p_Vote, NCat p_NCat, int p_nVoteNum)
        {
            JSONObject      jo = new JSONObject();
			jo.AddField ("action", "election_vote_set");
            JSONObject      data = new JSONObject();
			if (p_Vote != null) {
				data.AddField ("uid", p_Vote.uid);
			}
            data.AddField("election_uid", p_Election.uid);
            data.AddField("cat_id", p_NCat.charID);          
            data.AddField("cat_rank", p_NCat.charRank);
			data.AddField ("cat_uid", p_NCat.uid);
            data.AddField("vote_num", p_nVoteNum);          
			data.AddField ("palace_index", p_NCat.palaceIndex); 
            jo.AddField("data", data);
            return jo;    
        }
		
        public JSONObject election_cat_history_get(int p_nCatID, int p_nLimit)
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "election_cat_history_get");
            JSONObject      data = new JSONObject();
            data.AddField("cat_id", p_nCatID);
            data.AddField("limit", p_nLimit);
            jo.AddField("data", data);
            return jo;    
        }
        
        /// <summary>
        /// Slots 0, 1 and 2 of attachItemUid go to equ_wep_uid, equ_arm_uid and equ_acs_uid in that
        /// order.
        /// </summary>
        public JSONObject mycat_add(NCat p_NCat)
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "mycat_add");
            JSONObject      data = new JSONObject();
            data.AddField("char_id", p_NCat.charID);           
            data.AddField("char_rank", p_NCat.charRank);           
            data.AddField("level", p_NCat.level);           
            data.AddField("exp", p_NCat.exp);           
            data.AddField("hp_rev", p_NCat.hpRev);           
            data.AddField("sp", p_NCat.sp);           
            data.AddField("equ_wep_uid", p_NCat.attachItemUid[0]);           
            data.AddField("equ_arm_uid", p_NCat.attachItemUid[1]);           
            data.AddField("equ_acs_uid", p_NCat.attachItemUid[2]);           
            jo.AddField("data", data);
            return jo;    
        }
        
		public JSONObject mycat_sell(NCat p_NCat, int p_nPrice)
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "mycat_sell");
            JSONObject      data = new JSONObject();
            data.AddField("uid", p_NCat.uid);           
            data.AddField("price", p_nPrice);           
            jo.AddField("data", data);
            return jo;    
        }
        
        public JSONObject myitem_add(NItem p_NItem)
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "myitem_add");
            JSONObject      data = new JSONObject();
            data.AddField("uid", p_NItem.uid);           
            data.AddField("item_id", p_NItem.itemID);           
            data.AddField("num", p_NItem.num);           
            data.AddField("mix_level", p_NItem.mixLevel);           
            jo.AddField("data", data);
            return jo;    
        }
        
		/// <summary>
		/// Marked Obsolete, so any caller gets a compiler warning; Func_AnalysisAction still binds
		/// a myitem_sell reply.
		/// </summary>
		[Obsolete]
		public JSONObject myitem_sell(NItem p_NItem, int p_nNum, int p_nPrice)
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "myitem_sell");
            JSONObject      data = new JSONObject();
            data.AddField("uid", p_NItem.uid);           
            data.AddField("num", p_nNum);           
            data.AddField("price", p_nPrice);           
            jo.AddField("data", data);
            return jo;    
        }
        
        public JSONObject gacha_get()
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "gacha_get");
            jo.AddField("data", NullJSON());
            return jo;    
        }
        
        public JSONObject shop_get()
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "shop_get");
            jo.AddField("data", NullJSON());
            return jo;    
        }
        
        public JSONObject achievement_get()
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "achievement_get");
            jo.AddField("data", NullJSON());
            return jo;    
        }
        
        public JSONObject achievement_user_get()
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "achievement_user_get");
            jo.AddField("data", NullJSON());
            return jo;    
        }
        
        public JSONObject achievement_user_cleared(int achievement_uid)
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "achievement_user_cleared");
            JSONObject      data = new JSONObject();
			data.AddField ("achievement_uid", achievement_uid);
            jo.AddField("data", data);
            return jo;    
        }
        
        public JSONObject achievement_user_got(long uid)
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "achievement_user_got");
            JSONObject      data = new JSONObject();
            data.AddField("uid", uid);
            jo.AddField("data", data);
            return jo;    
        }
        
        public JSONObject news_get()
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "news_get");
            jo.AddField("data", NullJSON());
            return jo;    
        }
        
        public JSONObject news_user_read(long p_UID, bool p_bProtect)
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "news_user_read");
            JSONObject      data = new JSONObject();
            data.AddField("news_uid", p_UID);
            data.AddField("protect", (p_bProtect == true) ? 1 : 0);
            jo.AddField("data", data);
            return jo;    
        }
        
        public JSONObject present_set(string p_Title, string p_Message, string p_ItemType, string p_ItemName, int p_nItemNum)
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "present_set");
            JSONObject      data = new JSONObject();
            data.AddField("title", p_Title);
            data.AddField("message", p_Message);
            data.AddField("item_type", p_ItemType);
            data.AddField("item_name", p_ItemName);
            data.AddField("item_num", p_nItemNum);
            jo.AddField("data", data);
            return jo;    
        }
        
        public JSONObject present_get()
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "present_get");
            jo.AddField("data", NullJSON());
            return jo;    
        }
        
        public JSONObject present_user_got(long present_uid)
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "present_user_got");
            JSONObject      data = new JSONObject();
            data.AddField("present_uid", present_uid);
            jo.AddField("data", data);
            return jo;    
        }

        public JSONObject purchase_start(int p_ShopUID)
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "purchase_start");
            JSONObject      data = new JSONObject();
            data.AddField("shop_uid", p_ShopUID);     
            jo.AddField("data", data);
            return jo;    
        }
        
        /// <summary>
        /// Sends the payload and transaction ID unchanged as strings.
        /// </summary>
        public JSONObject purchase_end(string p_Payload, string p_TransactionID)
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "purchase_end");
            JSONObject      data = new JSONObject();
            data.AddField("payload", p_Payload);     
            data.AddField("transaction_id", p_TransactionID);     
            jo.AddField("data", data);
            return jo;    
        }


        public JSONObject book_get()
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "book_get");
            JSONObject      data = new JSONObject();
            jo.AddField("data", data);
            return jo;    
        }
        
        public JSONObject book_user_get()
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "book_user_get");
            JSONObject      data = new JSONObject();
            jo.AddField("data", data);
            return jo;    
        }
        
        /// <summary>
        /// Sends action book_user_purchase, which Func_AnalysisAction maps to
        /// ResultBookUserPurchase.
        /// </summary>
        public JSONObject book_purchase(int p_BookUID, int p_nPurchaseType)
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "book_user_purchase");
            JSONObject      data = new JSONObject();
            data.AddField("book_uid", p_BookUID);
            data.AddField("purchase_type", p_nPurchaseType);
            jo.AddField("data", data);
            return jo;    
        }


        public JSONObject event_get()
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "event_get");
            jo.AddField("data", NullJSON());
            return jo;    
        }
        
        public JSONObject bar_someupdate_check()
        {
            JSONObject      jo = new JSONObject();
            jo.AddField("action", "bar_someupdate_check");
            jo.AddField("data", NullJSON());
            return jo;    
        }
        
        /// <summary>
        /// Posts to the API endpoint with Secret dialog control and Ignore error control, so
        /// ordinary failures come back through callback as error results instead of dialogs. The
        /// progress dialog is still created. With a null callback the request still runs, and its
        /// result is dropped.
        /// </summary>
        public void GetSecret(JSONObject p_Request, Action<Results> callback = null, bool p_bEnableVerUp = false)
        {
            string url = BASE_URL + "/" + def.c_NetApiGet;
            if(callback != null)
            {
                StartCoroutine(RequestThread(url, Make_RequestParams(p_bEnableVerUp, p_Request), delegate(int status, WWW www)
                {
                    callbackWithJson(callback, status, www);
                }, eDialogCtrl.Secret, eErrorCtrl.Ignore));
            }
            else
            {
                StartCoroutine(RequestThread(url, Make_RequestParams(p_bEnableVerUp, p_Request), null, eDialogCtrl.Secret, eErrorCtrl.Ignore));
            }
        }
        
        /// <summary>
        /// Sends no body, so RequestThread issues a plain GET to the version endpoint.
        /// </summary>
        public void GetVersion(Action<Results> callback)
        {
            string url = BASE_URL + "/" + def.c_NetVersionGet;
            StartCoroutine(RequestThread(url, null, delegate(int status, WWW www)
            {
                callbackWithJson(callback, status, www);
            }));
        }
        
        /// <summary>
        /// The Get overloads differ only in how many action objects go into one request; all of
        /// them use the API endpoint, Normal controls and callbackWithJson.
        /// </summary>
        public void Get(JSONObject p_Request, Action<Results> callback, bool p_bEnableVerUp = false)
        {
            string url = BASE_URL + "/" + def.c_NetApiGet;
            StartCoroutine(RequestThread(url, Make_RequestParams(p_bEnableVerUp, p_Request), delegate(int status, WWW www)
            {
                callbackWithJson(callback, status, www);
            }));
        }
        
        public void Get(JSONObject p_Request0, JSONObject p_Request1, Action<Results> callback, bool p_bEnableVerUp = false)
        {
            string url = BASE_URL + "/" + def.c_NetApiGet;
            StartCoroutine(RequestThread(url, Make_RequestParams(p_bEnableVerUp, p_Request0, p_Request1), delegate(int status, WWW www)
            {
                callbackWithJson(callback, status, www);
            }));
        }
        
        public void Get(JSONObject p_Request0, JSONObject p_Request1, JSONObject p_Request2, Action<Results> callback, bool p_bEnableVerUp = false)
        {
            string url = BASE_URL + "/" + def.c_NetApiGet;
            StartCoroutine(RequestThread(url, Make_RequestParams(p_bEnableVerUp, p_Request0, p_Request1, p_Request2), delegate(int status, WWW www)
            {
                callbackWithJson(callback, status, www);
            }));
        }
        
        public void Get(JSONObject p_Request0, JSONObject p_Request1, JSONObject p_Request2, JSONObject p_Request3, Action<Results> callback, bool p_bEnableVerUp = false)
        {
            string url = BASE_URL + "/" + def.c_NetApiGet;
            StartCoroutine(RequestThread(url, Make_RequestParams(p_bEnableVerUp, p_Request0, p_Request1, p_Request2, p_Request3), delegate(int status, WWW www)
            {
                callbackWithJson(callback, status, www);
            }));
        }
        
        public void Get(JSONObject p_Request0, JSONObject p_Request1, JSONObject p_Request2, JSONObject p_Request3, JSONObject p_Request4, Action<Results> callback, bool p_bEnableVerUp = false)
        {
            string url = BASE_URL + "/" + def.c_NetApiGet;
            StartCoroutine(RequestThread(url, Make_RequestParams(p_bEnableVerUp, p_Request0, p_Request1, p_Request2, p_Request3, p_Request4), delegate(int status, WWW www)
            {
                callbackWithJson(callback, status, www);
            }));
        }

		/// <summary>
		/// For a payload already built with Make_RequestParams, which is sent unchanged.
		/// </summary>
		public void GetWithMakeRequestParam(JSONObject p_MakeRequestParam, Action<Results> callback)
		{
			string url = BASE_URL + "/" + def.c_NetApiGet;
			StartCoroutine(RequestThread(url, p_MakeRequestParam, delegate(int status, WWW www)
				{
					callbackWithJson(callback, status, www);
				}));
		}

		public void Get(JSONObject[] p_Requests, Action<Results> callback, bool p_bEnableVerUp = false)
		{
			string url = BASE_URL + "/" + def.c_NetApiGet;
			StartCoroutine(RequestThread(url, Make_RequestParams(p_bEnableVerUp, p_Requests), delegate(int status, WWW www)
			{
				callbackWithJson(callback, status, www);
			}));
		}
		
		/// <summary>
		/// Turns the callback from RequestThread into a Results object. A null WWW, as passed on
		/// every failure, or a null text gives Results.ErrorObject with the status and any WWW
		/// error. Otherwise the text gets two escape rewrites and
		/// GameUtils.String_DecodeFromEscapedUnicode before parsing, and Func_AnalysisAction binds
		/// the parsed result.
		/// </summary>
		private void callbackWithJson(Action<Results> callback, int p_nStatus, WWW www){
            if(callback == null){
                return;
            }
            if (www == null || www.text == null)
            {
                string a_Error = null;
                if (www != null)
                {
                    a_Error = www.error;
                }
                callback(Results.ErrorObject(p_nStatus, a_Error));
            }
            else
            {
                // Rewrites the escaped double quote as a backslash-quote and unescapes forward
                // slashes before the general escaped-Unicode decode on the next line.
                string  a_Text = www.text.Replace("\\u0022", "\\\"");
                a_Text = a_Text.Replace("\\/", "/");
                string  a_Text2 = GameUtils.String_DecodeFromEscapedUnicode(a_Text);
                callback(Func_AnalysisAction(p_nStatus, www.error, JSONObject.Create(a_Text2, -2)));
            }
		}
        
		/// <summary>
		/// Walks pobj.results and skips entries without data. For each known action name it creates
		/// the matching result type, fills it through BindResult and stores it in rt.results under
		/// the action name; unknown action names are passed over. Any exception during the walk
		/// sets the status to Error and takes the message from StatusMessageMake, and rt keeps
		/// whatever results were added before the exception.
		/// </summary>
		private Results Func_AnalysisAction(int p_nStatus, string p_ErrorMessage, JSONObject pobj)
		{
            Results                 rt = new Results();
            
            try
            {
                JSONObject              res;
                JSONObject              data;
                string                  actionName;

				// pobj must hold a results array; its Count is read on every pass.
				for(int i = 0; i < pobj["results"].Count; i++)
                {
                    res = pobj["results"][i];
                    if (res.HasField("data") == false)
                        continue;
                    
                    data = res["data"];
                    TADebug.Log(eTAG, "action= " + res["action"].str);
                    TADebug.Log(eTAG, "data=" + data.ToString());
                    
                    actionName = res["action"].str;

					switch (actionName)
					{
                        // Every case follows the same three steps, so a new action needs a
                        // builder, a case here and a result class.
                        case "common":
                            ResultCommon        res_common = new ResultCommon(actionName);
                            BindResult(res_common, data);
                            rt.results.Add(actionName, res_common);
                            break;
                        case "time":
                            ResultTime          res_time = new ResultTime(actionName);
                            BindResult(res_time, data);
                            rt.results.Add(actionName, res_time);
                            break;
                        case "user_login":
                            ResultUserLogin      res_user_login = new ResultUserLogin(actionName);
                            BindResult(res_user_login, data);
                            rt.results.Add(actionName, res_user_login);
                            break;
                        case "login_bonus_check":
                            ResultLoginBonusCheck res_login_bonus_check = new ResultLoginBonusCheck(actionName);
                            BindResult(res_login_bonus_check, data);
                            rt.results.Add(actionName, res_login_bonus_check);
                            break;
                        case "login_bonus_apply":
                            ResultLoginBonusApply res_login_bonus_apply = new ResultLoginBonusApply(actionName);
                            BindResult(res_login_bonus_apply, data);
                            rt.results.Add(actionName, res_login_bonus_apply);
                            break;
                        case "user_regist":
                            ResultUserRegist     res_user_regist = new ResultUserRegist(actionName);
                            BindResult(res_user_regist, data);
                            rt.results.Add(actionName, res_user_regist);
                            break;
                        case "user_transferin":
                            ResultUserTransferIn    res_user_tansferin = new ResultUserTransferIn(actionName);
                            BindResult(res_user_tansferin, data);
                            rt.results.Add(actionName, res_user_tansferin);
                            break;
                        case "user_transferout":
                            ResultUserTransferOut   res_user_tansferout = new ResultUserTransferOut(actionName);
                            BindResult(res_user_tansferout, data);
                            rt.results.Add(actionName, res_user_tansferout);
                            break;
                        case "user_info":
                            ResultUserInfo       res_user_info = new ResultUserInfo(actionName);
                            BindResult(res_user_info, data);
                            rt.results.Add(actionName, res_user_info);
                            break;
                        case "user_modify":
                            ResultUserModify     res_user_modify = new ResultUserModify(actionName);
                            BindResult(res_user_modify, data);
                            rt.results.Add(actionName, res_user_modify);
                            break;
                        case "helper_get":
                            ResultHelperGet      res_helper_get = new ResultHelperGet(actionName);
                            BindResult(res_helper_get, data);
                            rt.results.Add(actionName, res_helper_get);
                            break;
                        case "election_get":
                            ResultElectionGet    res_election_get = new ResultElectionGet(actionName);
                            BindResult(res_election_get, data);
                            rt.results.Add(actionName, res_election_get);
                            break;
                        case "election_result_get":
                            ResultElectionResultGet    res_election_result_get = new ResultElectionResultGet(actionName);
                            BindResult(res_election_result_get, data);
                            rt.results.Add(actionName, res_election_result_get);
                            break;
						
						case "election_result_vote_get":
							ResultElectionResultVoteGet res_election_result_vote_get = new ResultElectionResultVoteGet(actionName);
							BindResult(res_election_result_vote_get, data);
							rt.results.Add(actionName, res_election_result_vote_get);
							break;

						case "election_result_vote_accept":
							ResultElectionResultVoteAccept res_election_result_vote_accept = new ResultElectionResultVoteAccept(actionName);
							BindResult(res_election_result_vote_accept, data);
							rt.results.Add(actionName, res_election_result_vote_accept);
							break;

						case "election_vote_get":
                            ResultElectionVoteGet    res_election_vote_get = new ResultElectionVoteGet(actionName);
                            BindResult(res_election_vote_get, data);
                            rt.results.Add(actionName, res_election_vote_get);
                            break;
                        case "election_vote_set":
                            ResultElectionVoteSet    res_election_vote_set = new ResultElectionVoteSet(actionName);
                            BindResult(res_election_vote_set, data);
                            rt.results.Add(actionName, res_election_vote_set);
                            break;
                        case "election_cat_history_get":
                            ResultElectionCatHistoryGet    res_election_cat_history_get = new ResultElectionCatHistoryGet(actionName);
                            BindResult(res_election_cat_history_get, data);
                            rt.results.Add(actionName, res_election_cat_history_get);
                            break;
                        case "mycat_add":
                            ResultMyCatAdd       res_mycat_add = new ResultMyCatAdd(actionName);
                            BindResult(res_mycat_add, data);
                            rt.results.Add(actionName, res_mycat_add);
                            break;
                        case "mycat_sell":
                            ResultMyCatSell      res_mycat_sell = new ResultMyCatSell(actionName);
                            BindResult(res_mycat_sell, data);
                            rt.results.Add(actionName, res_mycat_sell);
                            break;
                        case "myitem_add":
                            ResultMyItemAdd      res_myitem_add = new ResultMyItemAdd(actionName);
                            BindResult(res_myitem_add, data);
                            rt.results.Add(actionName, res_myitem_add);
                            break;
                        case "myitem_sell":
                            ResultMyItemSell     res_myitem_sell = new ResultMyItemSell(actionName);
                            BindResult(res_myitem_sell, data);
                            rt.results.Add(actionName, res_myitem_sell);
                            break;
                        case "gacha_get":
                            ResultGachaGet       res_gacha_get = new ResultGachaGet(actionName);
                            BindResult(res_gacha_get, data);
                            rt.results.Add(actionName, res_gacha_get);
                            break;
                        case "shop_get":
                            ResultShopGet        res_shop_get = new ResultShopGet(actionName);
                            BindResult(res_shop_get, data);
                            rt.results.Add(actionName, res_shop_get);
                            break;
                        case "achievement_get":
                            ResultAchievementGet res_achievement_get = new ResultAchievementGet(actionName);
                            BindResult(res_achievement_get, data);
                            rt.results.Add(actionName, res_achievement_get);
                            break;
                        case "achievement_user_get":
                            ResultAchievementUserGet        res_achievement_user_get = new ResultAchievementUserGet(actionName);
                            BindResult(res_achievement_user_get, data);
                            rt.results.Add(actionName, res_achievement_user_get);
                            break;
                        case "achievement_user_cleared":
                            ResultAchievementUserCleared        res_achievement_user_cleared = new ResultAchievementUserCleared(actionName);
                            BindResult(res_achievement_user_cleared, data);
                            rt.results.Add(actionName, res_achievement_user_cleared);
                            break;
                        case "achievement_user_got":
                            ResultAchievementUserGot        res_achievement_user_got = new ResultAchievementUserGot(actionName);
                            BindResult(res_achievement_user_got, data);
                            rt.results.Add(actionName, res_achievement_user_got);
                            break;
                        case "news_get":
                            ResultNewsGet        res_news_get = new ResultNewsGet(actionName);
                            BindResult(res_news_get, data);
                            rt.results.Add(actionName, res_news_get);
                            break;
                        case "news_user_read":
                            ResultNewsUserRead        res_news_user_read = new ResultNewsUserRead(actionName);
                            BindResult(res_news_user_read, data);
                            rt.results.Add(actionName, res_news_user_read);
                            break;
                        case "present_set":
                            ResultPresentSet        res_present_set = new ResultPresentSet(actionName);
                            BindResult(res_present_set, data);
                            rt.results.Add(actionName, res_present_set);
                            break;
                        case "present_get":
                            ResultPresentGet        res_present_get = new ResultPresentGet(actionName);
                            BindResult(res_present_get, data);
                            rt.results.Add(actionName, res_present_get);
                            break;
                        case "present_user_got":
                            ResultPresentUserGot        res_present_user_got = new ResultPresentUserGot(actionName);
                            BindResult(res_present_user_got, data);
                            rt.results.Add(actionName, res_present_user_got);
                            break;
                        case "purchase_start":
                            ResultPurchaseStart     res_purchase_start = new ResultPurchaseStart(actionName);
                            BindResult(res_purchase_start, data);
                            rt.results.Add(actionName, res_purchase_start);
                            break;
                        case "purchase_end":
                            ResultPurchaseEnd     res_purchase_end = new ResultPurchaseEnd(actionName);
                            BindResult(res_purchase_end, data);
                            rt.results.Add(actionName, res_purchase_end);
                            break;
                        case "book_get":
                            ResultBookGet     res_book_get = new ResultBookGet(actionName);
                            BindResult(res_book_get, data);
                            rt.results.Add(actionName, res_book_get);
                            break;
                        case "book_user_get":
                            ResultBookUserGet res_book_user_get = new ResultBookUserGet(actionName);
                            BindResult(res_book_user_get, data);
                            rt.results.Add(actionName, res_book_user_get);
                            break;
                        case "book_user_purchase":
                            ResultBookUserPurchase res_book_user_purchase = new ResultBookUserPurchase(actionName);
                            BindResult(res_book_user_purchase, data);
                            rt.results.Add(actionName, res_book_user_purchase);
                            break;
                        case "event_get":
                            ResultEventGet      res_event_get = new ResultEventGet(actionName);
                            BindResult(res_event_get, data);
                            rt.results.Add(actionName, res_event_get);
                            break;
                        case "bar_someupdate_check":
                            ResultBarSomeUpdateCheckGet      res_bar_someupdate_check = new ResultBarSomeUpdateCheckGet(actionName);
                            BindResult(res_bar_someupdate_check, data);
                            rt.results.Add(actionName, res_bar_someupdate_check);
                            break;
					}
                }
            }
            catch (Exception e)
            {
                TADebug.LogError(eTAG, e.ToString());
                bool    a_bOutForceTitle = false;
                p_nStatus = (int)eResCode.Error;
                p_ErrorMessage = StatusMessageMake(p_nStatus, e.ToString(), out a_bOutForceTitle);
            }
            // On success this is the status RequestThread passed, OK, and errorMessage is the WWW
            // error string that RequestThread already found empty.
            rt.resCode = p_nStatus;
            rt.errorMessage = p_ErrorMessage;

            return rt;
		}

        /// <summary>
        /// Thin wrapper so that every case binds through TASerializer.Decode in the same way.
        /// </summary>
        private void BindResult(object oret, JSONObject odat)
        {
            TASerializer.Decode(oret, odat);
        }

        /// <summary>
        /// Builds a ResultTime by reading time as a long directly, without going through
        /// TASerializer.
        /// </summary>
        private ResultTime func_time(string p_Action, JSONObject odat)
        {
            ResultTime      rt = new ResultTime(p_Action);
            rt.time = odat["time"].L;
	        return rt;
        }

		//------------------------------------------------------------------------------
		//static関数======================================================
		/// <summary>
		/// 送られてくるJSONのActionTypeに合わせた
		/// 返却用クラスのインスタンスのみのリストから特定クラスを取得したい時に使う
		/// public static hoge Result関数みたいな感じでラップ関数つかって外部参照させてあげてちょ
		/// </summary>
		/// <returns>The get.</returns>
		/// <param name="p_Results">P_ results.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static T ResultGet<T>(List<object> p_Results){
			// Returns the first element that is a T, so when two results share a type, the later
			// one is never returned. A null list or no match gives default(T).
			if(p_Results == null){
				return default(T);
			}

			T rt;
			rt = default(T);
			foreach (var it in p_Results) 
			{
				if(it is T){
					rt = (T)it;
					break;
				}
			}
			
			return rt;
		}
		/// <summary>
		/// 獲得したいクラスに明示的なStringの名前が付いている場合に使用する関数
		/// </summary>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		/// <param name="p_ActionName"> Action名 </param>
		/// <param name="p_Results">P_ results.</param>
		/// <returns>The get.</returns>
		public static T ResultGet<T>(string p_ActionName, List<object> p_Results){
			// Matches on ResultBase.actionName and casts the first match to T. The cast throws
			// InvalidCastException if that result is not a T, and a null list or no match gives
			// default(T).
			if(p_Results == null){
				return default(T);
			}

			foreach (var it in p_Results) 
			{
				if(it is ResultBase){
					if(((ResultBase)it).actionName == p_ActionName){
						return (T)it;
					}
				}
			}			
			return default(T);
		}
		/// <summary>
		/// リストから獲得したいクラスと同クラスのインスタンスを総べて詰めて返す関数
		/// </summary>
		/// <returns>The get.</returns>
		/// <param name="p_Results">P_ results.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static List<T> ResultListGet<T>(List<object> p_Results){
			// A null list gives null, but a list with no T gives an empty list, so callers must
			// handle both.
			if(p_Results == null){
				return null;
			}
			
			List<T> trt = new List<T>();
			foreach (var it in p_Results) 
			{
				if(it is T){
					trt.Add((T)it);
				}
			}

			return trt;
		}

        //jsonパース前のフィルタリングに利用
        public static int StatusGet(JSONObject p_JSON)
        {
            // Defaults to Cancel (0) when the JSON is null or lacks a header or a status. A string
            // status goes through int.Parse, which throws FormatException for non-numeric text,
            // and a numeric status is read as int. Example: status "903" gives NeedDataVersionUp.
            int     a_Status = (int)eResCode.Cancel;
            if (p_JSON != null)
            {
                if (p_JSON.HasField("header"))
                {
                    if (p_JSON["header"].HasField("status"))
                    {
                        if (p_JSON["header"]["status"].IsString)
                        {
                            a_Status = int.Parse(p_JSON["header"]["status"].str);
                        }
                        else
                        {
                            a_Status = p_JSON["header"]["status"].i;
                        }
                    }
                }
            }
            return a_Status;
        }

        private static string StatusMessageMake(int p_nStatus, string p_Response, out bool p_outForceTitle)
        {
            // Builds the error dialog text from the raw body. An empty body gives the comm-error
            // text with code -1, and an unparseable or headerless body gives the same text with
            // p_nStatus. Otherwise error_msg is used, or the param-error text when it is absent,
            // and restart sets the force flag.
            p_outForceTitle = false;

            string      a_Message = null;
            if (string.IsNullOrEmpty(p_Response) == true)
            {
                a_Message = Localization.Get("dialog_net_comm_error") + "(code:" + (int)eResCode.CommError + ")";
                return a_Message;
            }
            JSONObject      a_JSON = null;
            JSONObject      a_Header = null;
            a_JSON = JSONObject.Create(p_Response, -2);
            if (a_JSON == null)
            {
                a_Message = Localization.Get("dialog_net_comm_error") + "(code:" + p_nStatus + ")";
                return a_Message;
            }
            if (a_JSON.HasField("header") == false)
            {
                a_Message = Localization.Get("dialog_net_comm_error") + "(code:" + p_nStatus + ")";
                return a_Message;
            }

            a_Header = a_JSON["header"];
            if (a_Header.HasField("error_msg"))
            {
                a_Message = a_Header["error_msg"].str;
                // Turns a doubly escaped newline sequence from the server into a real line break.
                a_Message = a_Message.Replace("\\\\n", "\n");
            }
            else
            {
                a_Message = Localization.Get("dialog_net_param_error") + "(code:-1)";
            }
            if (a_Header.HasField("restart"))
            {
                // Any restart value other than the string "0" asks for a restart, including an
                // empty string.
                p_outForceTitle = (a_Header["restart"].str == "0") ? false : true;
            }
            // Groups by hundreds through integer division. 404 becomes 400 and gets the code
            // appended, and 301 becomes 300 and keeps the message alone. 504 gets its own text and
            // forces a restart, and other 5xx codes append the code. A 2xx returns null, and
            // values outside 200 to 699, such as 0, -2 or 901, get the param-error text with the
            // code.
            int     a_nStatus = p_nStatus / 100 * 100;
            if (a_nStatus == 200)
            {
                return null;
            }
            else if (a_nStatus == 300)
            {   
            }
            else if (a_nStatus == 400)
            {
                a_Message += "\nエラーコード：[" + p_nStatus.ToString() + "]";
            }
            else if (a_nStatus == 500)
            {
                if (p_nStatus == 504)
                {
                    a_Message = Localization.Get("dialog_net_504");
                    p_outForceTitle = true;
                }
                else
                {
                    a_Message += "\nエラーコード：[" + p_nStatus.ToString() + "]";
                }
            }
            else if (a_nStatus == 600)
            {
                a_Message += "\nエラーコード：[" + p_nStatus.ToString() + "]";
            }
            else
            {
                a_Message = Localization.Get("dialog_net_param_error") + "\nエラーコード：[" + p_nStatus.ToString() + "]";
            }
            return a_Message;
        }


        /// <summary>
        /// UUIDの取得
        /// </summary>
        static private string getUUID()
        {
            // Delegates to GameUtils.UuidGet; Header_Param falls back to it when PlayerInfo holds
            // no UUID.
            string uuid = GameUtils.UuidGet();
            return uuid;
        }
    }
}
