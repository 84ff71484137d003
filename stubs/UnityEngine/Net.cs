// Stand-in for the Unity engine: WWW over real HTTP (and file://), done on a background task. Hosts ending in
// game-server.example are sent to the origin in the setting GAME_SERVER, path kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Each WWW fetches on its own background task and counts as done only once that task
	/// completes.
	/// </summary>
	public class WWW : IDisposable
	{
		static readonly HttpClient s_Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		static readonly List<Task> s_InFlight = new List<Task>();
		readonly Task m_Task;
		byte[] m_Bytes;
		string m_Error;
		AssetBundle m_Bundle;
		readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			m_Task = Task.Run(() => Fetch(postData, headers));
			lock (s_InFlight) s_InFlight.Add(m_Task);
		}
		/// <summary>
		/// Version and crc are ignored and nothing is cached, so every call downloads again.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url); }

		/// <summary>Network answers take no simulated time: the frame waits for requests in flight.</summary>
		internal static void WaitInFlight()
		{
			Task[] all;
			lock (s_InFlight) { all = s_InFlight.ToArray(); s_InFlight.Clear(); }
			Task.WaitAll(all, TimeSpan.FromSeconds(60));
		}

		async Task Fetch(byte[] post, Dictionary<string, string> headers)
		{
			try
			{
				var uri = new Uri(url);
				if (uri.IsFile) { m_Bytes = File.ReadAllBytes(uri.LocalPath); return; }
				string origin = Environment.GetEnvironmentVariable("GAME_SERVER");
				if (uri.Host.EndsWith("game-server.example") && !string.IsNullOrEmpty(origin)) uri = new Uri(origin.TrimEnd('/') + uri.PathAndQuery);
				var req = new HttpRequestMessage(post == null ? HttpMethod.Get : HttpMethod.Post, uri);
				if (post != null)
				{
					req.Content = new ByteArrayContent(post);
					req.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
				}
				if (headers != null)
					foreach (var h in headers)
						if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && req.Content != null) req.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
						else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
				using (HttpResponseMessage resp = await s_Http.SendAsync(req))
				{
					m_Bytes = await resp.Content.ReadAsByteArrayAsync();
					m_Headers["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
					foreach (var h in resp.Headers) m_Headers[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
					foreach (var h in resp.Content.Headers) m_Headers[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
					if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (Exception e) { m_Error = e.Message; }
		}

		public string url { get; private set; }
		public bool isDone { get { return m_Task.IsCompleted; } }
		/// <summary>
		/// Jumps from 0 to 1 at completion, with none of the partial progress Unity reports.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? m_Error : null; } }
		public byte[] bytes { get { return isDone && m_Bytes != null ? m_Bytes : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public Dictionary<string, string> responseHeaders { get { return isDone ? m_Headers : new Dictionary<string, string>(); } }
		public AssetBundle assetBundle { get { return m_Bundle ?? (m_Bundle = isDone && m_Error == null ? AssetBundle.FromBytes(bytes) : null); } }
		public void Dispose() { }
	}
}
