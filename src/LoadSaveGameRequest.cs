/*
 * Fetches the player's saved game with a GET and builds a DBSaveGameData holding the profile's
 * string fields and the completed region ids. A false success flag rejects the promise with the
 * server's error text.
 */
using UnityEngine;

using SimpleJSON;
using System;
using DalnoNor.Framework;

public class LoadSaveGameRequest
{
	public LoadSaveGameRequest()
    {
        
    }

    public SimplePromise Execute()
    {
        var req = new WWWRequest(ServerAPI.Route("/api/loadsavedgame"), ServerAPI.Instance.CookieJar);
        return req.Get().Then(delegate(object responseText)
        {
            Debug.Log(responseText);
            JSONNode json = JSON.Parse((string)responseText);
            var success = json["success"].AsBool;
            if (!success)
            {
                // Error happened
                var error = json["error"].Value;
                return SimplePromise.Rejected(new Exception(error));
            }

            // Both the Profile and the CompletedRegions sections are read from this data object.
            var data = json["data"];            

            // Parse save game data
            var gameData = new DBSaveGameData();

            // Parse profile
            var profile = data["Profile"];
            gameData.Profile = new DBUserProfile()
            {
                Email = profile["Email"].Value,
                Name = profile["Name"].Value,

                Gender = profile["Gender"].Value,
                Location = profile["Location"].Value,
                Company = profile["Company"].Value,
            };

            // Parse completed regions
            var completedRegions = data["CompletedRegions"].AsArray;
            // Entries keep the server's order, and each one is read as an integer region id; an
            // empty array leaves CompletedRegions empty.
            for (var i = 0; i < completedRegions.Count; i++)
            {
                var val = completedRegions[i].AsInt;
                gameData.CompletedRegions.Add(val);
            }

            return SimplePromise.Resolved(gameData);
        });
    }
}
