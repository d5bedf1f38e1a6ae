/*
 * Builds one HTTP request from a URL, an optional cookie jar and either form fields or a JSON
 * body. It sends the request through Unity's WWW in a coroutine and returns a promise. Post puts
 * the payload in the body, while Get moves the form fields into an escaped query string. Each send
 * makes up to three attempts: the first success stores the response cookies in the jar and
 * resolves with the response text, and if all attempts fail the promise is rejected.
 */
using DalnoNor.Framework;
using DalnoNor.Framework.JSON;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;

public class WWWRequest
{

	private enum ContentType
	{
		Form,
		Json
	}

	private class WWWRequestData
	{

		public WWWRequestData ()
		{
		}

		public string Url;
		public byte[] PostData;
		public Dictionary<string, string> Headers;

		public WWW CreateWWW ()
		{
			return new WWW (Url, PostData, Headers);
		}
	}

	/// <summary>
	/// When true, every attempt counts as failed, so requests reject after MAX_RETRIES tries even
	/// if the server answered.
	/// </summary>
	public static bool SimulateNoConnection = false;

	private const int MAX_RETRIES = 3;

	private string url;
	private Dictionary<string, string> payload = new Dictionary<string, string> ();
	private CookieJar cookieJar;
	private ContentType contentType = ContentType.Form;
	private string jsonString;

	public WWWRequest (string url, CookieJar jar = null)
	{
		this.url = url;
		cookieJar = jar;
	}

	public CookieJar Cookies {
		get {
			return cookieJar;
		}
		set {
			cookieJar = value;
		}
	}

	public WWWRequest JsonObject (System.Object obj)
	{
		Json (DalnoNor.Framework.JSON.JsonSerializer.Serialize (obj).ToString ());
		return this;
	}

	public WWWRequest Json (string jsonString)
	{
		this.jsonString = jsonString;
		contentType = ContentType.Json;
		return this;
	}

	/// <summary>
	/// Dictionary.Add throws on a repeated key. Post ignores these fields once a JSON body is set.
	/// </summary>
	public void Add (string key, string value)
	{
		payload.Add (key, value);
	}

	private SimplePromise MakeRequest (WWWRequestData data)
	{
		SimplePromise promise = new SimplePromise ();

		CoroutineHelper.Instance.StartCoroutine (RequestWorker (data, promise, MAX_RETRIES));

		return promise;
	}

	private IEnumerator RequestWorker (WWWRequestData data, SimplePromise promise, int maxTries)
	{
		for (int i = 0; i < maxTries; ++i) {
			Debug.Log (string.Format ("Request ({0}) " + data.Url, i));
			WWW request = data.CreateWWW ();

			// Polled once per frame until the download finishes.
			while (!request.isDone) {
				yield return null;
			}

			if (String.IsNullOrEmpty (request.error) && !SimulateNoConnection) {
				if (cookieJar != null) {
					cookieJar.ParseHeaders (request.responseHeaders);
				}
				promise.Resolve (request.text);
				yield break;
			}
		}

		promise.Reject (new Exception ("Request timed out after " + maxTries + " retries"));
	}

	/// <summary>
	/// Content-Type is set only for JSON, including on Get; form requests get no explicit
	/// Content-Type here.
	/// </summary>
	private Dictionary<string, string> CreateHeaders ()
	{
		Dictionary<string, string> headers = new Dictionary<string, string> ();
		if (cookieJar != null) {
			headers.Add ("Cookie", cookieJar.CookieString);
		}

		if (contentType != ContentType.Form) {
			headers.Add ("Content-Type", GetMimeString ());
		}

		return headers;
	}

	private string GetMimeString ()
	{
		switch (contentType) {
		case ContentType.Json:
			return "application/json";
		}

		return string.Empty;
	}

	private byte[] MakePostData ()
	{
		if (contentType == ContentType.Json) {
			return Encoding.UTF8.GetBytes (jsonString);
		} else {
			WWWForm postForm = new WWWForm ();

			foreach (KeyValuePair<string, string> kvp in payload) {
				postForm.AddField (kvp.Key, kvp.Value);
			}

			return postForm.data;
		}
	}

	/// <summary>
	/// Only values are escaped. For example, {a: 1, b: 2} builds "?a=1&amp;b=2&amp;", and cutting
	/// the trailing '&amp;' gives "?a=1&amp;b=2". An empty payload gives an empty string.
	/// </summary>
	private string MakeQueryString ()
	{
		if (payload.Count == 0) {
			return string.Empty;
		}

		string output = "?";
		foreach (KeyValuePair<string, string> kvp in payload) {
			output += kvp.Key + "=" + WWW.EscapeURL (kvp.Value) + "&";
		}

		return output.Substring (0, output.Length - 1);
	}

	public SimplePromise Post ()
	{
		WWWRequestData data = new WWWRequestData ();
		data.Url = url;
		data.PostData = MakePostData ();
		data.Headers = CreateHeaders ();

		return MakeRequest (data);
	}

	public SimplePromise Get ()
	{
		WWWRequestData data = new WWWRequestData ();
		data.Url = url + MakeQueryString ();
		data.PostData = null;
		data.Headers = CreateHeaders ();

		return MakeRequest (data);
	}
}
