/*
 * Registers an account by posting the email and password to the register route with the shared
 * cookie jar. The promise resolves with null when the response's success flag is true, and
 * otherwise rejects carrying the server's error text.
 */
using UnityEngine;

using SimpleJSON;
using System;
using DalnoNor.Framework;

public class RegisterRequest
{
    public string Email;
    public string Password;
    
    public RegisterRequest()
    {
        
    }

    public SimplePromise Execute()
    {        
        var req = new WWWRequest(ServerAPI.Route("/api/register"), ServerAPI.Instance.CookieJar);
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
