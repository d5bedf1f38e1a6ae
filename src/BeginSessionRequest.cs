/*
 * Asks the server to begin a session with a GET through the shared cookie jar. The promise
 * resolves with the integer SessionId from the response data, or rejects when success is false.
 */
using UnityEngine;

using SimpleJSON;
using System;
using DalnoNor.Framework;

public class BeginSessionRequest
{
    public BeginSessionRequest()
    {
        
    }

    public SimplePromise Execute()
    {
        var req = new WWWRequest(ServerAPI.Route("/api/beginsession"), ServerAPI.Instance.CookieJar);
        return req.Get().Then(delegate(object responseText)
        {
            JSONNode json = JSON.Parse((string)responseText);
            var success = json["success"].AsBool;
            if (!success)
            {
                // Error happened
                return SimplePromise.Rejected(new Exception("Error creating session"));
            }
            var data = json["data"];

            // Get session id
            var levelSessionId = data["SessionId"].AsInt;
            return SimplePromise.Resolved(levelSessionId);
        });
    }
}
