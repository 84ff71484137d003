// Stand-in for the UniWebView plug-in (a native web view laid over the game).
// There is no browser: a page load logs the URL and reports failure, so the dialog shows its own message.
using System;
using UnityEngine;

public struct UniWebViewEdgeInsets
{
	public int top;
	public int left;
	public int bottom;
	public int right;

	public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
	{
		top = aTop;
		left = aLeft;
		bottom = aBottom;
		right = aRight;
	}
}

public class UniWebViewMessage
{
	public string rawMessage;
	public string path;
}

public class UniWebView : MonoBehaviour
{
	public event Action<UniWebView, UniWebViewMessage> OnReceivedMessage;
	public event Action<UniWebView, bool, string> OnLoadComplete;
	public event Func<UniWebView, bool> OnWebViewShouldClose;
	public event Action<UniWebView, string> OnEvalJavaScriptFinished;

	public UniWebViewEdgeInsets insets;
	public bool backButtonEnable;

	public void SetShowSpinnerWhenLoading(bool show) { }
	public void CleanCache() { }
	public void EvaluatingJavaScript(string javaScript) { Debug.Log("UniWebView.EvaluatingJavaScript " + javaScript); }
	public void Show() { Debug.Log("UniWebView.Show"); }
	public void Hide() { Debug.Log("UniWebView.Hide"); }
	public void GoBack() { Debug.Log("UniWebView.GoBack"); }

	public void Load(string url)
	{
		Debug.Log("UniWebView.Load " + url);
		// uniwebview:// への遷移はページを読まずにメッセージとして渡す
		if (url.StartsWith("uniwebview://"))
		{
			OnReceivedMessage?.Invoke(this, new UniWebViewMessage { rawMessage = url, path = url.Substring(13).Split('?')[0] });
			return;
		}
		OnLoadComplete?.Invoke(this, false, "no web view (stand-in)");
	}

	public void LoadHTMLString(string htmlString, string baseUrl)
	{
		Debug.Log("UniWebView.LoadHTMLString " + baseUrl);
		OnLoadComplete?.Invoke(this, false, "no web view (stand-in)");
	}
}
