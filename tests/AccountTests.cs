using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using GameServices;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The account jobs through the game's contexts, against the server stand-in on a free loopback port.</summary>
public class AccountTests
{
	/// <summary>
	/// A static initializer, so the server is started the first time the class is used and is then
	/// shared by every test in it.
	/// </summary>
	static readonly string ServerUrl = StartServer();
	static int accountCount;

	static string StartServer()
	{
		// Port 0 makes the OS pick a free port. The probe is stopped right away so that
		// GameServer.Start can bind that same port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		GameServer.Start(port);
		return "http://127.0.0.1:" + port;
	}

	/// <summary>A fresh game pointed at the server: no session held, nobody on the game services.</summary>
	static void Prepare()
	{
		// Set before TestScene.Boot, so it is already in place when the scene starts. Clearing the
		// ServerAPI cookie jar means nothing a previous test stored there carries into this one.
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", ServerUrl);
		GameServicesPlatform.Reset();
		ServerAPI.Instance.CookieJar.Clear();
	}

	static GameStateMachine BootToLogin()
	{
		// Each test gets a fresh boot and waits until LoginState is current before touching its
		// fields.
		Prepare();
		GameStateMachine gsm = TestScene.Boot();
		gsm.TransitionTo("LoginState");
		TestScene.WaitFor("LoginState");
		return gsm;
	}

	static string Register(GameStateMachine gsm)
	{
		// The password is always "pw", the same as Login's default, so Login(gsm, email) signs
		// into an account made here. Waiting for LoginState assumes the registration succeeds.
		string email = "player" + (++accountCount) + "@example.com";
		gsm.TransitionTo("RegisterState");
		TestScene.WaitFor("RegisterState");
		gsm.RegisterState.Email = email;
		gsm.RegisterState.Password = "pw";
		gsm.RegisterState.Register();
		TestScene.WaitFor("LoginState");
		return email;
	}

	static void Login(GameStateMachine gsm, string email, string password = "pw")
	{
		gsm.LoginState.Email = email;
		gsm.LoginState.Password = password;
		// Login does not wait. Callers either WaitFor the target state, or Run frames when the
		// login is expected to fail and stay on LoginState.
		gsm.LoginState.Login("MainMenuState");
	}

	static string CheckAuth(GameStateMachine gsm)
	{
		gsm.MainMenuState.CheckAuth();
		TestScene.Run(10);
		return gsm.MainMenuState.Status;
	}

	/// <summary>Queues a passed, unsent session in the device save, logs out and logs in as the given account.</summary>
	static void QueueSessionThenLogInAs(GameStateMachine gsm, string email)
	{
		// The session is added while the current account is still signed in, so it lands in that
		// account's device save. The later login decides what happens to it: uploaded if it is the
		// same account, left out if it is another.
		GameManager.Instance.LocalSave.AddGameSession(new DBLevelSession { LevelId = FirstRegion().RegionInfo.Id, Passed = true });
		gsm.LoginState.Logout("LoginState");
		TestScene.WaitFor("LoginState");
		Login(gsm, email);
		TestScene.WaitFor("MainMenuState");
	}

	static RegionInfoContext FirstRegion()
	{
		// Any region would do. The tests only need the same one on every call, which First gives
		// as long as the lookup is not changed in between.
		return GameManager.Instance.RegionLookup.Values.First();
	}

	[Fact]
	public void RegisterGoesToLoginAndATakenEmailIsRefused()
	{
		GameStateMachine gsm = BootToLogin();
		string email = Register(gsm);
		gsm.TransitionTo("RegisterState");
		TestScene.WaitFor("RegisterState");
		gsm.RegisterState.Email = email;
		gsm.RegisterState.Register();
		// Run rather than WaitFor, because a refused registration should leave the game in
		// RegisterState.
		TestScene.Run(10);
		Assert.Equal("RegisterState", gsm.StateName);
		Assert.Equal("Register failed: Email is already registered", gsm.RegisterState.Status);
	}

	[Fact]
	public void LoginUploadsQueuedSessionsOnceThenAppliesTheServerSave()
	{
		GameStateMachine gsm = BootToLogin();
		string email = Register(gsm);
		Login(gsm, email);
		TestScene.WaitFor("MainMenuState");
		Assert.Equal("Success", gsm.LoginState.Status);
		Assert.Equal(email, gsm.EditProfileState.Email);
		Assert.False(FirstRegion().IsComplete);

		// A passed region whose upload was never made stays queued in this account's device save.
		QueueSessionThenLogInAs(gsm, email);
		// One session stored on the server, an empty local queue and a completed region together
		// show that the queued upload happened and the server save was applied.
		Assert.Equal(1, GameServer.LevelSessionCount(email));
		Assert.Empty(GameManager.Instance.LocalSave.LevelSessions);
		Assert.True(FirstRegion().IsComplete);
	}

	[Fact]
	public void WrongPasswordShowsLoginFailedAndStaysOffline()
	{
		GameStateMachine gsm = BootToLogin();
		Login(gsm, Register(gsm), "wrong");
		// Enough frames for the login reply; the game must still be on LoginState afterwards and
		// must not have left offline mode.
		TestScene.Run(30);
		Assert.Equal("LoginState", gsm.StateName);
		Assert.Equal("Login failed: Wrong email or password", gsm.LoginState.Status);
		Assert.True(gsm.Player.IsOfflineMode);
	}

	[Fact]
	public void OfflinePlayKeepsProgressInMemoryWithNoSession()
	{
		GameStateMachine gsm = BootToLogin();
		gsm.LoginState.SetOfflineMode();
		gsm.TransitionTo("MainMenuState");
		TestScene.WaitFor("MainMenuState");
		GameManager.Instance.LocalSave.AddGameSession(new DBLevelSession { LevelId = FirstRegion().RegionInfo.Id, Passed = true });
		Assert.Contains(FirstRegion().RegionInfo.Id, GameManager.Instance.LocalSave.PassedRegionIds);
		// Offline play must not write a device save folder, and without a session the auth check
		// fails.
		Assert.False(Directory.Exists(Path.Combine(Application.persistentDataPath, "Saves")));
		Assert.StartsWith("Could not auth", CheckAuth(gsm));
	}

	[Fact]
	public void ForgotPasswordShowsTheServersAnswer()
	{
		GameStateMachine gsm = BootToLogin();
		string email = Register(gsm);
		gsm.TransitionTo("ForgotPasswordState");
		TestScene.WaitFor("ForgotPasswordState");
		ForgotPasswordStateContext forgot = (ForgotPasswordStateContext)gsm.CurrentState;
		forgot.Email = email;
		forgot.Submit();
		TestScene.Run(10);
		Assert.True(gsm.GenericDialogState.IsOpen);
		Assert.Equal("An reset code has been sent to your email", gsm.GenericDialogState.Content);
		// The first button is clicked before the second submit, so the content checked next comes
		// from the answer for the unknown email.
		gsm.GenericDialogState.Buttons[0].Click();
		forgot.Email = "nobody@example.com";
		forgot.Submit();
		TestScene.Run(10);
		Assert.Equal("An error occured", gsm.GenericDialogState.Content);
	}

	[Fact]
	public void EditProfileSavesToTheServerAndNeedsASession()
	{
		GameStateMachine gsm = BootToLogin();
		string email = Register(gsm);
		Login(gsm, email);
		TestScene.WaitFor("MainMenuState");
		gsm.MainMenuState.EditProfile();
		TestScene.WaitFor("EditProfileState");
		gsm.EditProfileState.Name = "Ann";
		// The null Company is sent with the save. After the next login it comes back as an empty
		// string.
		gsm.EditProfileState.Company = null;
		gsm.EditProfileState.Save("MainMenuState");
		TestScene.WaitFor("MainMenuState");

		// Logging out into EditProfileState puts the game back on the profile screen with no
		// session, so the save below has to be refused.
		gsm.LoginState.Logout("EditProfileState");
		TestScene.WaitFor("EditProfileState");
		gsm.EditProfileState.Save("MainMenuState");
		TestScene.Run(10);
		Assert.Equal("EditProfileState", gsm.StateName);
		Assert.Equal("Save failed: Not signed in", gsm.EditProfileState.Status);

		// Name is cleared locally first, so "Ann" after the login can only come from the profile
		// loaded from the server.
		gsm.EditProfileState.Name = null;
		Login(gsm, email);
		TestScene.WaitFor("MainMenuState");
		Assert.Equal("Ann", gsm.EditProfileState.Name);
		Assert.Equal("", gsm.EditProfileState.Company);
	}

	[Fact]
	public void CheckAuthIsOkOnlyUntilLogout()
	{
		GameStateMachine gsm = BootToLogin();
		Login(gsm, Register(gsm));
		TestScene.WaitFor("MainMenuState");
		// Set by hand so the test can check that logout clears the region's progress.
		FirstRegion().IsComplete = true;
		Assert.Equal("Auth is ok", CheckAuth(gsm));

		gsm.LoginState.Logout("LoginState");
		TestScene.WaitFor("LoginState");
		Assert.False(FirstRegion().IsComplete);
		Assert.True(gsm.Player.IsOfflineMode);
		Assert.False(gsm.Social.IsAuthenticated);
		Assert.StartsWith("Could not auth", CheckAuth(gsm));
	}

	[Fact]
	public void AfterALogoutTheNextAccountStartsWithoutThePreviousPlayersSessions()
	{
		GameStateMachine gsm = BootToLogin();
		string first = Register(gsm), second = Register(gsm);
		Login(gsm, first);
		TestScene.WaitFor("MainMenuState");
		QueueSessionThenLogInAs(gsm, second);
		// Zero sessions for the second account: the first player's queued session was not uploaded
		// under it, and its progress did not carry over.
		Assert.Equal(0, GameServer.LevelSessionCount(second));
		Assert.False(FirstRegion().IsComplete);
	}

	[Fact]
	public void GoogleSignInOnDesktopPlaysOnTheDeviceSave()
	{
		GameStateMachine gsm = BootToLogin();
		gsm.LoginState.GoogleLogin("MainMenuState");
		TestScene.Run(10);
		Assert.Equal("Login failed: Sign-in failed", gsm.LoginState.Status);

		// Signed in on the game services, but the server sign-in is mobile only: a device save is needed.
		GameServicesPlatform.User = "gplayer";
		gsm.LoginState.GoogleLogin("MainMenuState");
		TestScene.Run(10);
		Assert.Equal("LoginState", gsm.StateName);
		Assert.Equal("Login failed: Could not connect to server and no local profile", gsm.LoginState.Status);

		// A device save in a folder named by the game-services user. Its PassedRegions list holds
		// the first region's id, and the completed region checked at the end shows the file was
		// read.
		string folder = Path.Combine(Application.persistentDataPath, "Saves", "gplayer");
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, "Save.dat"), "{\"PassedRegions\":[" + FirstRegion().RegionInfo.Id + "]}");
		gsm.LoginState.GoogleLogin("MainMenuState");
		TestScene.WaitFor("MainMenuState");
		Assert.True(gsm.LoginState.IsGoogleMethod);
		// The Google path succeeded without server auth, playing on the device save.
		Assert.False(gsm.LoginState.HasServerAuth);
		Assert.True(FirstRegion().IsComplete);
	}

	[Fact]
	public void AchievementsAndLeaderboardShowThroughTheGameServices()
	{
		GameStateMachine gsm = BootToLogin();
		gsm.TransitionTo("MainMenuState");
		TestScene.WaitFor("MainMenuState");
		gsm.MainMenuState.ShowAchievements();
		gsm.MainMenuState.ShowLeaderboard();
		Assert.Equal(1, GameServicesPlatform.AchievementsUIShown);
		Assert.Equal(1, GameServicesPlatform.LeaderboardUIShown);
	}

	[Fact]
	public void BotScriptRunsTheAccountJobs()
	{
		Prepare();
		// The script must return 0, and its output must show both the passing and the failing auth
		// check.
		Assert.Equal(0, TestScene.PlayScript("accounts.txt", out string text));
		Assert.Contains("MainMenuState.Status = Auth is ok", text);
		Assert.Contains("MainMenuState.Status = Could not auth", text);
	}
}
