/*
 * Runs downloads one at a time from a queue. Each request is a GameObject that CreateDLRequest
 * makes under a lazily created singleton which survives scene loads. A caller creates a request,
 * enqueues it, and gets the bytes, the text or null on error through onLoaded. A request destroyed
 * before or during its download gets no callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ダウンロード要求を順番に1件ずつ実行する
/// </summary>
public class DownloadManager : MonoBehaviour
{
	class Request {
		public GameObject		owner;
		public string			url;
		public bool				binary;		// true: bytes / false: text を返す
		public Action<object>	onLoaded;	// 失敗時は null
		public bool				autoDestroy;
	}

	static DownloadManager s_Instance;
	Dictionary<GameObject, Request> m_Requests = new Dictionary<GameObject, Request>();
	Queue<GameObject> m_Queue = new Queue<GameObject>();
	/// <summary>
	/// Set while Download_Exec runs, so a later enqueue only adds to the queue instead of starting
	/// a second coroutine.
	/// </summary>
	bool m_bRunning;

	public static DownloadManager instance {
		get {
			if (s_Instance == null) {
				GameObject go = new GameObject("DownloadManager");
				DontDestroyOnLoad(go);
				s_Instance = go.AddComponent<DownloadManager>();
			}
			return s_Instance;
		}
	}

	public GameObject CreateDLRequest(GameObject p_Owner, string p_URL, bool p_bBinary, Action<object> p_OnLoaded, bool p_bAutoDestroy)
	{
		GameObject go = new GameObject("DLRequest");
		go.transform.parent = transform;
		m_Requests[go] = new Request { owner = p_Owner, url = p_URL, binary = p_bBinary, onLoaded = p_OnLoaded, autoDestroy = p_bAutoDestroy };
		return go;
	}

	public void EnqueueDownloadRequest(GameObject p_Request)
	{
		m_Queue.Enqueue(p_Request);
		if (!m_bRunning) {
			StartCoroutine(Download_Exec());
		}
	}

	public void DestroyDLRequest(GameObject p_Request)
	{
		m_Requests.Remove(p_Request);
		Destroy(p_Request);
	}

	IEnumerator Download_Exec()
	{
		m_bRunning = true;
		while (m_Queue.Count > 0) {
			GameObject go = m_Queue.Dequeue();
			Request r;
			// Requests destroyed while still queued are no longer in m_Requests and are skipped.
			if (!m_Requests.TryGetValue(go, out r)) {
				continue;
			}
			WWW www = new WWW(r.url);
			yield return www;
			object a_Data = !string.IsNullOrEmpty(www.error) ? null : r.binary ? (object)www.bytes : www.text;
			www.Dispose();
			// 要求元が破棄済み、または要求が取り消されていれば通知しない
			if (r.owner != null && m_Requests.ContainsKey(go)) {
				r.onLoaded(a_Data);
			}
			// Without autoDestroy, the caller must call DestroyDLRequest to remove the handle.
			if (r.autoDestroy) {
				DestroyDLRequest(go);
			}
		}
		m_bRunning = false;
	}
}
