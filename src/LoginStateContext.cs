/*
 * Handles player authentication for the login screens and reports progress through bound
 * properties. Standard login signs in to the game server with email and password. Google login
 * signs in through the social API and then exchanges its ID token with the server, falling back to
 * a local save if that exchange fails. Both paths call SetPlayerId, which points LocalGameSave at
 * the player's folder and loads it, before OnLoginSuccess uploads queued sessions and pulls the
 * server save. Logout resets progression, the local save and the server session, and returns the
 * game to offline mode.
 */
using DalnoNor.Framework;
using DalnoNor.SocialAPI;
using System.Collections;
using Slash.Unity.DataBind.Core.Data;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoginStateContext : Context
{
    private readonly Property<string> statusProperty = new Property<string>();
    private readonly Property<string> emailProperty = new Property<string>();
    private readonly Property<string> passwordProperty = new Property<string>();
    private readonly Property<bool> isGoogleMethodProperty = new Property<bool>();
    private readonly Property<bool> isStandardMethodProperty = new Property<bool>();
    private readonly Property<bool> isLoadingProperty = new Property<bool>();

    /// <summary>
    /// HasServerAuth decides in OnLoginSuccess whether the server save is fetched; HasLocalProfile
    /// records whether SetPlayerId found and loaded a save file.
    /// </summary>
    public bool HasServerAuth = false;
    public bool HasLocalProfile = false;

    /// <summary>
    /// Set only on a successful login and read by Logout to choose how to sign out; it starts as
    /// Standard.
    /// </summary>
    private AuthenticationMethod authMethod = AuthenticationMethod.Standard;


    public LoginStateContext()
    {
        // Syncs the shared authentication flag with the social API at construction, so a player
        // who is already signed in shows as using the Google method.
        GameStateMachine.Instance.Social.IsAuthenticated = GameStateMachine.Instance.Social.API.IsSignedIn();

        if(GameStateMachine.Instance.Social.IsAuthenticated)
        {
            this.IsGoogleMethod = true;
        }
    }

    public bool IsLoading
    {
        get
        {
            return this.isLoadingProperty.Value;
        }

        set
        {
            this.isLoadingProperty.Value = value;
        }
    }

    public string Status
    {
        get
        {
            return this.statusProperty.Value;
        }

        set
        {
            this.statusProperty.Value = value;
        }
    }

    public string Email
    {
        get
        {
            return this.emailProperty.Value;
        }

        set
        {
            this.emailProperty.Value = value;
        }
    }

    public string Password
    {
        get
        {
            return this.passwordProperty.Value;
        }

        set
        {
            this.passwordProperty.Value = value;
        }
    }

    public bool IsGoogleMethod
    {
        get
        {
            return this.isGoogleMethodProperty.Value;
        }

        set
        {
            this.isGoogleMethodProperty.Value = value;
        }
    }

    public bool IsStandardMethod
    {
        get
        {
            return this.isStandardMethodProperty.Value;
        }

        set
        {
            this.isStandardMethodProperty.Value = value;
        }
    }

    public void SetOfflineMode()
    {
        GameStateMachine.Instance.Player.IsOfflineMode = true;
    }

    public void Register()
    {
        GameStateMachine.Instance.TransitionTo("RegisterState");
    }

    public void Login(string callbackState)
    {
        this.IsLoading = true;

        // OnLoginFailed sets offline mode again if the sign-in is rejected.
        GameStateMachine.Instance.Player.IsOfflineMode = false;

        ServerAPI.Instance.SignIn(this.Email, this.Password)
        .Then(result => {
            // Immediately Try to load our local save
            this.HasLocalProfile = this.SetPlayerId(this.Email);
            Debug.Log("HasLocalProfile: " + this.HasLocalProfile);

            this.HasServerAuth = true;
            this.Status = "Success";
            CoroutineHelper.Instance.StartCoroutine(this.OnLoginSuccess(AuthenticationMethod.Standard, callbackState));
        })
        .Catch(ex => {
            this.OnLoginFailed(AuthenticationMethod.Standard, ex.Message);
        }).Done();
    }

    /// <summary>
    /// Google sign-out is immediate and also tweens the background farm out. Standard sign-out runs
    /// LogoutComplete only once the server sign-out promise resolves.
    /// </summary>
    public void Logout(string stateCallback = null)
    {
        if(this.authMethod == AuthenticationMethod.Google)
        {
            SocialContext.Instance.API.SignOut();

            GameManager.Instance.BackgroundFarm.TweenOut();

            this.LogoutComplete(stateCallback);
        }
        else if(this.authMethod == AuthenticationMethod.Standard)
        {
            ServerAPI.Instance.SignOut()
            .Then(obj => {
                this.LogoutComplete(stateCallback);
            });
        }
    }

    /// <summary>
    /// Replaces LocalSave with an empty instance rather than deleting the file, so the save on disk
    /// is still there for a later login with the same id.
    /// </summary>
    private void LogoutComplete(string stateCallback = null)
    {
        GameManager.Instance.ResetProgression();
        GameManager.Instance.LocalSave = new LocalGameSave();
        GameStateMachine.Instance.Player.IsOfflineMode = true;

        ServerAPI.Instance.UserUniqueID = null;
        ServerAPI.Instance.IsOnline = false;
        ServerAPI.Instance.CookieJar.Clear();

        this.IsGoogleMethod = false;
        this.IsStandardMethod = false;

        GameStateMachine.Instance.Social.IsAuthenticated = false;

        if (!string.IsNullOrEmpty(stateCallback))
        {
            GameStateMachine.Instance.TransitionTo(stateCallback);
        }
    }

    public void GoogleLogin(string callbackState)
    {
        this.Status = "Try login...";
        this.IsLoading = true;

        this.GoogleLoginPromise(false)
        .Then(sessionId =>
        {
            CoroutineHelper.Instance.StartCoroutine(this.OnLoginSuccess(AuthenticationMethod.Google, callbackState));
        })
        .Catch(ex => 
        {
            this.OnLoginFailed(AuthenticationMethod.Google, ex.Message);
        }).Done();
    }

    /// <summary>
    /// Returns the promise instead of calling Done, so a caller can wait on it. No callbackState is
    /// passed, so OnLoginSuccess makes no transition and the caller decides where to go.
    /// </summary>
    public SimplePromise GoogleSilentLogin()
    {
        this.IsLoading = true;

        return this.GoogleLoginPromise(true)
        .Then(sessionId =>
        {
            return SimplePromise.WaitFor(this.OnLoginSuccess(AuthenticationMethod.Google));
        })
        .Catch(ex => 
        {
            this.OnLoginFailed(AuthenticationMethod.Google, ex.Message, true);
        });
    }

    /// <summary>
    /// Resolves with the server sign-in data, or with null when the server step fails but a local
    /// save exists. It rejects when the server step fails and no local save was found.
    /// </summary>
    private SimplePromise GoogleLoginPromise(bool silent)
    {
        SimplePromise googleServicesPromise;
        if (silent)
        {
            googleServicesPromise = SocialContext.Instance.API.SilentSignIn();
        }
        else
        {
            googleServicesPromise = SocialContext.Instance.API.SignIn();
        }

        return googleServicesPromise.Then(obj =>
        {
            // Auth with server
            this.Status = "Connecting to server...";

            // Runs before the server exchange so that HasLocalProfile is known when the Catch
            // below chooses between the offline fallback and failure.
            this.HasLocalProfile = this.SetPlayerId(SocialContext.Instance.API.GetUserId());
            Debug.Log("HasLocalProfile: " + this.HasLocalProfile);

            return new SimplePromise((resolve, reject) =>
            {
                SocialContext.Instance.API.GetIdToken()
                .Then(idToken =>
                {
                    return ServerAPI.Instance.GoogleSignIn((string)idToken).Then(data =>
                    {
                        Debug.Log("HasServerAuth: True");
                        this.HasServerAuth = true;

                        resolve(data);
                    });
                })
                .Catch(ex =>
                {
                    Debug.Log("HasServerAuth: False");
                    this.HasServerAuth = false;

                    // With a local save the login goes on without the server, and OnLoginSuccess
                    // then takes its HasLocalProfile branch.
                    if(this.HasLocalProfile == true)
                    {
                        resolve(null);
                    }
                    else
                    {
                        Debug.Log("No local profile. Login failed");
                        reject(new System.Exception("Could not connect to server and no local profile"));
                    }
                });
            });
        });
    }

    /// <summary>
    /// Sets the id first, because LocalGameSave builds its file path from Player.UniqueID. It then
    /// loads that save if present and reports whether it existed.
    /// </summary>
    private bool SetPlayerId(string id)
    {
        Debug.Log("SetPlayerId = " + id);

        GameStateMachine.Instance.Player.UniqueID = id;

        if (GameManager.Instance.LocalSave.Exists)
        {
            GameManager.Instance.LocalSave.Load();
            return true;
        }

        return false;
    }

    /// <summary>
    /// A silent attempt clears the status instead of showing the error text.
    /// </summary>
    private void OnLoginFailed(AuthenticationMethod method, string error, bool wasSilent = false)
    {
        this.IsLoading = false;
        GameStateMachine.Instance.Player.IsOfflineMode = true;

        if(wasSilent)
        {
            this.Status = string.Empty;
        }
        else
        {
            this.Status = "Login failed: " + error;
        }
    }

    /// <summary>
    /// Coroutine run after either sign-in path. With server auth it uploads the queued sessions and
    /// waits for that, then runs a fixed 3-second timer alongside the server save request and
    /// applies the downloaded save. With only a local profile it uses the save that SetPlayerId
    /// already loaded. If a callbackState is given, it is entered once loading completes.
    /// </summary>
    private IEnumerator OnLoginSuccess(AuthenticationMethod method, string callbackState = null)
    {
        GameStateMachine.Instance.Player.IsOfflineMode = false;

        ServerAPI.Instance.IsOnline = true;

        this.authMethod = method;

        this.IsStandardMethod = this.authMethod == AuthenticationMethod.Standard;
        this.IsGoogleMethod = this.authMethod == AuthenticationMethod.Google;

        GameStateMachine.Instance.Social.IsAuthenticated = true;

        if (this.HasServerAuth)
        {
            // Save all of our cached Records
            if (GameManager.Instance.LocalSave.LevelSessions.Count > 0)
            {
                var savePromise = ServerAPI.Instance.SaveLevelSessions(GameManager.Instance.LocalSave.LevelSessions)
                .Then(obj =>
                {
                    GameManager.Instance.LocalSave.ClearGameSessions();
                })
                .Catch(ex => 
                {
                    this.IsLoading = false;
                    // An upload failure only sets the status text; the coroutine still goes on to
                    // load the server save, and the sessions stay queued because ClearGameSessions
                    // runs only on success.
                    this.Status = "Failed to sync progress";
                });

                savePromise.Done();

                while(savePromise.CurrentState == SimplePromise.SimplePromiseState.Pending)
                {
                    yield return null;
                }

                if(savePromise.CurrentState == SimplePromise.SimplePromiseState.Rejected)
                {
                    Debug.Log("Save promise failed");
                }
            }

            LoadSaveGameRequest loadSaveGameRequest = new LoadSaveGameRequest();

            yield return SimplePromise.YieldAll
            (
                // This simple timer is for animation of the loading text
                SimplePromiseTimer.WaitFor(3.0f),

                loadSaveGameRequest.Execute()
                    .Then(savedGameData => 
                    {
                        // Overwrites the local profile and passed regions with the server copy,
                        // while any sessions that failed to upload stay queued.
                        GameManager.Instance.LocalSave.LoadFromData(savedGameData as DBSaveGameData);
                        GameStateMachine.Instance.Player.OnSavedGameLoaded();
                        this.IsLoading = false;

                        if (!string.IsNullOrEmpty(callbackState))
                        {
                            GameStateMachine.Instance.TransitionTo(callbackState);
                        }
                    })
                    .Catch(ex => 
                    {
                        this.IsLoading = false;
                        this.Status = "Failed to sync progress";
                    })
            );
        }
        else if(this.HasLocalProfile)
        {
            GameStateMachine.Instance.Player.OnSavedGameLoaded();
            this.IsLoading = false;
            if (!string.IsNullOrEmpty(callbackState))
            {
                GameStateMachine.Instance.TransitionTo(callbackState);
            }
        }
        else
        {
            // Reached when neither flag is set; IsLoading stays true and no transition happens.
            Debug.LogError("Invalid state, no server auth or local profile");
        }
    }
}
