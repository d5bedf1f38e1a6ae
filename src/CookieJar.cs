/*
 * Keeps cookies by name, fills them from a response's Set-Cookie header and turns them back into
 * one Cookie header value. A later value for the same name overwrites the earlier one.
 */
using System;
using System.Collections.Generic;

public class CookieJar
{

	private Dictionary<string, string> cookies = new Dictionary<string, string> ();

	public CookieJar ()
	{

	}

	public void ParseHeaders (Dictionary<string, string> responseHeaders)
	{
		if (responseHeaders.ContainsKey ("SET-COOKIE")) {
			// Each ';'-separated piece is stored as a cookie. Splitting with a limit of 2 keeps
			// any further '=' inside the value, and a piece without '=' is stored with an empty
			// value.
			string[] cookies = responseHeaders ["SET-COOKIE"].Split (';');
			for (int i = 0; i < cookies.Length; ++i) {
				if (cookies [i].Contains ("=")) {
					string[] bits = cookies [i].Split (new char[] { '=' }, 2);
					SetCookie (bits [0], bits [1]);
				} else {
					SetCookie (cookies [i], string.Empty);
				}
			}
		}
	}

	public void SetCookie (string key, string value)
	{
		if (cookies.ContainsKey (key)) {
			cookies [key] = value;
		} else {
			cookies.Add (key, value);
		}
	}

	public void Clear ()
	{
		cookies.Clear ();
	}

	public string CookieString {
		get {
			string output = string.Empty;
			foreach (KeyValuePair<string, string> kvp in cookies) {
				output += kvp.Key + "=" + kvp.Value + "; ";
			}
			if (cookies.Count > 0) {
				output = output.Substring (0, output.Length - 2);
			}
			UnityEngine.Debug.Log ("GetCookieString(" + cookies.Count + " cookies)");
			return output;
		}
	}
}
