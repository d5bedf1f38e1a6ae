/*
 * Posts the profile, serialised as a JSON object, to the save-profile route. The promise resolves
 * with null when success is true and otherwise rejects with the server's error.
 */
using UnityEngine;

using SimpleJSON;
using DalnoNor.Framework;
using System;

public class SaveProfileRequest
{
    public DBUserProfile Profile;
    
    public SaveProfileRequest()
    {
        
    }

    public SimplePromise Execute()
    {
        var req = new WWWRequest(ServerAPI.Route("/api/saveprofile"), ServerAPI.Instance.CookieJar);
        // The body is built from the Profile field when Execute runs, so the field must be set
        // before calling it.
        return req.JsonObject(Profile).Post().Then(delegate(object responseText)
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
