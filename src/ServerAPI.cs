/*
 * Wraps the game server's calls for sign-in, registration, auth checks, profile saving, password
 * reset and level-session analytics, and each call returns a SimplePromise. Most methods fill a
 * request object's fields and return whatever its Execute gives. CheckAuth is the one method that
 * builds its URL itself through Route and hands over this object's cookie jar. Instance creates
 * one shared object on first use, though the public constructor can still create others, each with
 * its own jar.
 */
using UnityEngine;
using DalnoNor.Framework;
using System.Collections.Generic;
using UnityEngine.Networking;

public class ServerAPI
{
    public string UserUniqueID;

    public bool IsOnline = false;

    public const string SERVER_URL = "https://game-server-dev.example";

    /// <summary>
    /// Set on the first read of Instance and reused after that; an object made with new ServerAPI()
    /// does not replace it.
    /// </summary>
    private static ServerAPI instance;
    public ServerAPI()
    {
        // Each instance gets its own jar, so cookies are not shared between separately constructed
        // instances.
        cookieJar = new CookieJar();
    }

    public static ServerAPI Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ServerAPI();
            }

            return instance;
        }
    }

    private CookieJar cookieJar;
    public CookieJar CookieJar
    {
        get
        {
            return cookieJar;
        }
    }


    ///////////////////////////////////////////////////////////////////////
    // URL Routes
    ///////////////////////////////////////////////////////////////////////
    public static string Route(string path)
    {
        // No separator is added, so the path must start with "/", e.g. Route("/checkauth") gives
        // SERVER_URL + "/checkauth"; the environment variable GAME_SERVER_URL names another server.
        return (System.Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? SERVER_URL) + path;
    }

    ///////////////////////////////////////////////////////////////////////
    // Authentication Routes
    ///////////////////////////////////////////////////////////////////////
    public SimplePromise GoogleSignIn(string idToken)
    {
        GoogleLoginRequest request = new GoogleLoginRequest(idToken);
        return request.Execute();
    }

    public SimplePromise SignOut()
    {
        // Signing out sends nothing to the server and gives back a promise already resolved with
        // null.
        return SimplePromise.Resolved(null);
    }

    public SimplePromise CheckAuth()
    {
        // This request carries this instance's cookie jar and sends one "var" value with a GET to
        // the checkauth route.
        WWWRequest request = new WWWRequest(Route("/checkauth"), this.cookieJar);
        request.Add("var", "Hello World");

        return request.Get();
    }

    ///////////////////////////////////////////////////////////////////////
    // Level Analytics
    ///////////////////////////////////////////////////////////////////////

    public SimplePromise SaveLevelSessions(List<DBLevelSession> sessions)
    {
        // A null list throws here on Count before any request is built.
        Debug.Log("Save level sessions: " + sessions.Count);

        SaveLevelSessionsRequest request = new SaveLevelSessionsRequest();
        request.LevelSessions = sessions;

        return request.Execute();
    }

    ///////////////////////////////////////////////////////////////////////
    // User Profile
    ///////////////////////////////////////////////////////////////////////

    public SimplePromise SignIn(string email, string password)
    {
        var request = new LoginRequest();
        request.Email = email;
        request.Password = password;

        return request.Execute();
    }

    public SimplePromise Register(string email, string password)
    {
        var request = new RegisterRequest();
        request.Email = email;
        request.Password = password;

        return request.Execute();
    }
    public SimplePromise SaveProfile(DBUserProfile profile)
    {
        var request = new SaveProfileRequest();
        request.Profile = profile;

        return request.Execute();
    }

    public SimplePromise ForgotPassword(string email)
    {
        var request = new ResetPasswordRequest();
        request.Email = email;

        return request.Execute();
    }
}
