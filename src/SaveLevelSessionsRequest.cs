/*
 * Serialises the level session list into a JSON body under the key LevelSessions and posts it to
 * the level session route. A null list rejects before any request is sent, and any response text
 * resolves the promise with null.
 */
using UnityEngine;

using SimpleJSON;
using System.Collections.Generic;
using DalnoNor.Framework;
using DalnoNor.Framework.JSON;
using System;

public class SaveLevelSessionsRequest
{
    public List<DBLevelSession> LevelSessions;

	public SaveLevelSessionsRequest()
    {
        
    }

    public SimplePromise Execute()
    {
        if (LevelSessions == null)
            return SimplePromise.Rejected(new Exception("No LevelSessions specified"));
    
        var req = new JSONClass();
        req.Add("LevelSessions", JsonSerializer.CreateListNode(LevelSessions));
        
        Debug.Log(req.ToString());
        var wwwreq = new WWWRequest(ServerAPI.Route("/api/levelsession"), ServerAPI.Instance.CookieJar);

        return wwwreq.Json(req.ToString()).Post().Then(delegate(object responseText)
        {
            return SimplePromise.Resolved(null);
        });
    }
}
