// Stand-in for the Unity engine (UnityEngine): working replacement; real HTTP through a shared HttpClient (GET, or POST with a body and headers), started at construction. A coroutine that yields it holds the headless frame loop until the answer (frames take no real time here).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW
	{
		static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly Task m_task;
		volatile bool m_done;
		byte[] m_bytes = new byte[0];
		string m_error;

		public WWW(string _url) : this(_url, null, null) { }

		public WWW(string _url, byte[] _postData, Dictionary<string, string> _headers)
		{
			m_task = Task.Run(() => Fetch(_url, _postData, _headers));
		}

		async Task Fetch(string _url, byte[] _postData, Dictionary<string, string> _headers)
		{
			try
			{
				HttpRequestMessage req = new HttpRequestMessage(_postData == null ? HttpMethod.Get : HttpMethod.Post, _url);
				if (_postData != null)
				{
					req.Content = new ByteArrayContent(_postData);
					req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				if (_headers != null)
					foreach (KeyValuePair<string, string> h in _headers)
					{
						if (req.Content != null && (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)))
						{
							req.Content.Headers.Remove(h.Key);
							req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
						else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				using (HttpResponseMessage resp = await s_http.SendAsync(req).ConfigureAwait(false))
				{
					m_bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!resp.IsSuccessStatusCode) m_error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_error = e.GetBaseException().Message;
			}
			m_done = true;
		}

		// For the frame loop: blocks until the request has finished.
		internal bool Wait()
		{
			try { m_task.Wait(); }
			catch (Exception) { }
			return m_done;
		}

		public bool isDone => m_done;
		// Null while running and after a 2xx answer.
		public string error => m_done ? m_error : null;
		public byte[] bytes => m_done ? m_bytes : new byte[0];
		public string text => m_done ? Encoding.UTF8.GetString(m_bytes) : "";
	}
}
