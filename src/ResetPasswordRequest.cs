/*
 * Posts an email address to the reset-password route. The promise resolves with null on success
 * and rejects with the server's error string when success is false.
 */
using UnityEngine;

using SimpleJSON;
using System;
using DalnoNor.Framework;

public class ResetPasswordRequest
{
    public string Email;
    
    public ResetPasswordRequest()
    {
        
    }

    public SimplePromise Execute()
    {
        var req = new WWWRequest(ServerAPI.Route("/resetpassword"), ServerAPI.Instance.CookieJar);
        req.Add("email", Email);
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
