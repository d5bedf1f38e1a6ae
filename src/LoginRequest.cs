/*
 * Posts the email and password to the app auth route through the shared cookie jar. The promise
 * resolves with null on success and otherwise rejects with the server's error message.
 */
using UnityEngine;

using SimpleJSON;
using DalnoNor.Framework;
using System;

public class LoginRequest
{
    public string Email;
    public string Password;
    
	public LoginRequest()
    {
        
    }

    public SimplePromise Execute()
    {
        var req = new WWWRequest(ServerAPI.Route("/auth/app"), ServerAPI.Instance.CookieJar);
        req.Add("email", Email);
        req.Add("password", Password);
        return req.Post().Then(delegate(object responseText)
        {
            JSONNode json = JSON.Parse((string)responseText);
            var success = json["success"].AsBool;
            if (!success)
            {
                // Error happened
                var error = json["error"].Value;
                return SimplePromise.Rejected(new Exception(error));
            }

            return SimplePromise.Resolved(null);
        });
    }
}
