// Stand-in for UnityEngine's WWW and WWWForm (the Unity engine is not here): plain C#, headless.
// Real HTTP with System.Net.Http; the request runs on a Task and isDone turns true when it ends.
// Response header names are upper-case; several SET-COOKIE headers are joined with "; ".
// Frames run faster than real time, so a frame waits (up to 30 s) for the requests started before it:
// a request started in one frame is done when the next frame starts.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWWForm {
		readonly StringBuilder body = new StringBuilder();

		public void AddField(string fieldName, string value) {
			if (body.Length > 0) body.Append('&');
			body.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value ?? ""));
		}

		public byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }
		public Dictionary<string, string> headers {
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
	}

	public class WWW : CustomYieldInstruction {
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = TimeSpan.FromSeconds(30) };
		static readonly List<Task> pending = new List<Task>();

		volatile bool done;
		string errorText;
		byte[] body = new byte[0];
		Dictionary<string, string> headers = new Dictionary<string, string>();

		public string url { get; }

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			this.url = url;
			Task task = Task.Run(() => Send(postData, headers));
			lock (pending) pending.Add(task);
		}

		internal static void WaitForPending() {
			Task[] tasks;
			lock (pending) {
				tasks = pending.ToArray();
				pending.Clear();
			}
			if (tasks.Length > 0) Task.WaitAll(tasks, TimeSpan.FromSeconds(30));
		}

		async Task Send(byte[] postData, Dictionary<string, string> requestHeaders) {
			try {
				var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null) {
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				if (requestHeaders != null)
					foreach (var h in requestHeaders) {
						if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && request.Content != null) {
							request.Content.Headers.Remove("Content-Type");
							request.Content.Headers.TryAddWithoutValidation("Content-Type", h.Value);
						} else if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null) {
							request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
				using (HttpResponseMessage response = await client.SendAsync(request)) {
					body = await response.Content.ReadAsByteArrayAsync();
					var result = new Dictionary<string, string>();
					result["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (var h in response.Headers) result[h.Key.ToUpperInvariant()] = string.Join("; ", h.Value);
					foreach (var h in response.Content.Headers) result[h.Key.ToUpperInvariant()] = string.Join("; ", h.Value);
					headers = result;
					if (!response.IsSuccessStatusCode) errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			} catch (Exception e) {
				errorText = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			done = true;
		}

		public bool isDone { get { return done; } }
		public string error { get { return done ? errorText : null; } }
		public byte[] bytes { get { return done ? body : new byte[0]; } }
		public string text { get { return done ? Encoding.UTF8.GetString(body) : ""; } }
		public Dictionary<string, string> responseHeaders { get { return done ? headers : new Dictionary<string, string>(); } }
		public override bool keepWaiting { get { return !done; } }

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}
}
