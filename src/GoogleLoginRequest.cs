/*
 * On mobile platforms, posts a Google auth code to the server's Google auth route and logs the
 * response. On any other platform the promise is rejected at once and no request is sent.
 */
using UnityEngine;

using SimpleJSON;
using System;
using DalnoNor.Framework;

public class GoogleLoginRequest
{
    string token;    

    public GoogleLoginRequest(string token)
    {
        this.token = token;
    }
    
    public SimplePromise Execute()
    {
        if (Application.isMobilePlatform)
        {
            var req = new WWWRequest(ServerAPI.Route("/auth/google"), ServerAPI.Instance.CookieJar);
            req.Add("code", token);
            return req.Post().Then(delegate(object responseText)
            {
                Debug.Log(responseText);
                JSONNode json = JSON.Parse((string)responseText);
            });
        }
        else
        {
            return SimplePromise.Rejected(new Exception("Google login only avaliable on Android"));
        }
    }
}
