// Account jobs (JOBS.md A, 1-12): Splash, Loading and Auth scenes and the account parts of MainMenu,
// driven through the example host's commands against the server stand-in.
using System.Collections.Generic;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Harness;

/// <summary>
/// Tests play the game end to end. Each one launches it with fresh or saved prefs, works the UI by
/// hierarchy paths, and waits with Until for a scene, popup text or server result before asserting.
/// The helpers follow a player's route: ToAuth reaches the login panel, Register and Login fill its
/// forms, and ToMenu chains them with AwaitMenu to leave a new user in MainMenu. Post calls go
/// straight to the server to set up or check state beside the UI. FakeServer and GameServerHost
/// stand up other servers so the client meets bad answers or none.
/// </summary>
public class AccountTests : GameTest
{
    /// <summary>
    /// Built on the first FakeServer call and shared by every later test in the class; nothing here
    /// stops it.
    /// </summary>
    static WebApplication fake;
    static string fakeUrl;

    // --- player's hands ---

    static string ToAuth(string prefs = null, string url = null)
    {
        // Launch gives back the prefs it started from; callers keep that string and pass it to a
        // later launch to come back as the same device.
        prefs = Harness.Launch(prefs, url);
        // The splash test sees 50% at 1.5 s and the relaunch test sees 100% within 3.2 s, so 3.5 s
        // leaves a little room.
        Until(() => Scene == "Auth", 3.5f);
        EngineHost.Step(); // AuthManager.Start
        return prefs;
    }

    static void Register(string name, string email, string password, bool terms = true)
    {
        // Starts on the login panel, so callers must be there: after a launch, or after a
        // successful registration, which switches back to it.
        Do("click Canvas/LoginPanel/ToRegisterButton");
        Do("type Canvas/RegisterPanel/Username " + name);
        Do("type Canvas/RegisterPanel/Email " + email);
        Do("type Canvas/RegisterPanel/Password " + password);
        // A click flips the toggle, so it is clicked only when its state differs from the wanted
        // one; an unconditional click would invert a toggle that already matched.
        if (Get<Toggle>("Canvas/RegisterPanel/Terms").isOn != terms) Do("click Canvas/RegisterPanel/Terms");
        Do("click Canvas/RegisterPanel/RegisterButton");
        // Returns once the loading panel is hidden, so callers can read the popup without waiting
        // themselves.
        Until(() => !Active("Canvas/LoadingPanel"));
    }

    /// <summary>
    /// Nothing is awaited here; callers wait on the popup or scene that the answer leads to.
    /// </summary>
    static void Login(string nameOrEmail, string password)
    {
        Do("type Canvas/LoginPanel/UserOrEmail " + nameOrEmail);
        Do("type Canvas/LoginPanel/Password " + password);
        Do("click Canvas/LoginPanel/LoginButton");
    }

    /// <summary>A new user registered and logged in through Auth, waiting in MainMenu with the profile loaded.</summary>
    static string ToMenu(out string name, string url = null)
    {
        string prefs = ToAuth(null, url);
        name = Harness.NewName();
        Register(name, name + "@mail.com", "secret1");
        Login(name, "secret1");
        AwaitMenu(name);
        return prefs;
    }

    /// <summary>
    /// Matching the username as well as the scene checks that the top bar shows this user's
    /// profile, not only that MainMenu loaded.
    /// </summary>
    static void AwaitMenu(string name, float seconds = 5f)
    {
        Until(() => Scene == "MainMenu" && Text("Canvas/TopBar/Username") == name, seconds);
        EngineHost.Step(); // MainMenuManager.Start
    }

    /// <summary>
    /// Looked up on every use, so it follows scene reloads; outside MainMenu it gives null and
    /// OpenProfile would throw.
    /// </summary>
    static MainMenuManager Menu => UnityEngine.Object.FindObjectOfType<MainMenuManager>();

    /// <summary>Opens the profile panel the way the menu's profile button does and returns its path.</summary>
    static string OpenProfile()
    {
        Do($"call {PathOf(Menu.gameObject)} MainMenuManager.OnProfileButtonClicked");
        return PathOf(Menu.profilePanel);
    }

    /// <summary>A server that answers every {kind}/x.php with a fixed body: "noid" (success, no user_id), "html".</summary>
    static string FakeServer(string kind)
    {
        // Only the first call builds and starts the server; later calls reuse it, since the kind
        // travels in the returned path.
        if (fake == null)
        {
            fakeUrl = FreeUrl();
            fake = WebApplication.CreateBuilder().Build();
            fake.Urls.Add(fakeUrl);
            // The file name is ignored, so every script answers alike, and any kind but noid gets
            // the HTML body. For example, FakeServer("html") returns {url}/api/html/; a login then
            // posts to .../api/html/login.php and receives the HTML page.
            fake.MapPost("/api/{kind}/{file}", (string kind) => kind == "noid"
                ? Results.Text("{\"success\":true,\"message_en\":\"Login successful.\",\"message_id\":\"Login berhasil.\"}", "application/json")
                : Results.Text("<html>Fatal error</html>", "text/html"));
            fake.Start();
        }
        return $"{fakeUrl}/api/{kind}/";
    }

    // --- 1, 2: Splash and Loading ---

    [Fact]
    public void SplashHoldsTheLoadedSceneUntilMinTimeThenGoesToAuthWithoutSession()
    {
        Harness.Launch();
        Harness.Wait(1.5f);
        Assert.Equal("Splash", Scene); // Auth is loaded (progress 0.9) but held until minLoadingTime
        Assert.InRange(Get<Slider>("Canvas/ProgressBar").value, 0.45f, 0.55f);
        Assert.Equal("50%", Text("Canvas/ProgressText"));
        Until(() => Scene == "Auth", 2f);
        EngineHost.Step();
        // Without a saved session, Splash must end in Auth's login panel.
        Assert.False(PlayerPrefs.HasKey("IsLoggedIn"));
        Assert.True(Active("Canvas/LoginPanel"));
        Assert.False(Active("Canvas/RegisterPanel"));
    }

    [Fact]
    public void LoadingSceneAnimatesToHundredPercentThenLoadsMainMenu()
    {
        ToAuth(); // Splash's held load is done
        Do("scene Loading");
        Harness.Wait(1f);
        Assert.Equal("Loading", Scene);
        Assert.InRange(Get<Slider>("Canvas/LoadingSlider").value, 0.45f, 0.55f);
        float last = 0;
        // The slider vanishes with the Loading scene, so ?? keeps the last value read before
        // MainMenu, which must have come close to 1.
        Until(() => { last = Find("Canvas/LoadingSlider")?.GetComponent<Slider>().value ?? last; return Scene == "MainMenu"; }, 1.2f);
        Assert.True(last > 0.98f);

        // A loading screen without a slider loads its scene as soon as it is ready.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Loading");
        // With the slider removed right after the load, the switch must come within 0.2 s, far
        // sooner than the animated run above.
        Get<LoadingSceneManager>("LoadingSceneManager").loadingSlider = null;
        Until(() => Scene == "MainMenu", 0.2f);
    }

    // --- 3, 5: Register, panels and password field ---

    [Theory]
    [InlineData(false, "Email", "You must agree to the Terms and Conditions.")]
    [InlineData(true, "Username", "All fields are required.")]
    public void RegisterRefusesLocallyWithoutSending(bool terms, string blank, string message)
    {
        ToAuth();
        string name = Harness.NewName();
        List<string> log = Logs(() => Register(blank == "Username" ? "" : name, blank == "Email" ? "" : name + "@mail.com", blank == "Password" ? "" : "secret1", terms));
        Assert.Equal(message, Text(Popup));
        // No debug log means no request was built.
        Assert.DoesNotContain(log, m => m.Contains("REGISTER DEBUG"));
        Assert.True(Active("Canvas/RegisterPanel"));
        // A login with that name is refused, so no account was made.
        Assert.Contains("Wrong", Post("login.php", ("username_or_email", name), ("password", "secret1")).GetRawText());
    }

    [Fact]
    public void RegisterShowsTheServersAnswerAndReturnsToLogin()
    {
        ToAuth();
        string name = Harness.NewName();
        Register(name, name + "@mail.com", "secret1");
        Assert.Equal("Registration successful. Please log in.", Text(Popup));
        Assert.True(Active("Canvas/LoginPanel"));
        Assert.False(Active("Canvas/RegisterPanel"));
        // Same name with a new email leaves only the username clash for the server to report.
        Register(name, "x" + name + "@mail.com", "secret1");
        Assert.Equal("Username is already taken.", Text(Popup));
        Assert.True(Active("Canvas/RegisterPanel"));
    }

    [Theory]
    [InlineData("Canvas/LoginPanel")]
    public void PanelsSwitchAndTheEyeFlipsThePasswordField(string panel)
    {
        ToAuth();
        Do("click Canvas/LoginPanel/ToRegisterButton");
        Assert.False(Active("Canvas/LoginPanel"));
        if (panel == "Canvas/LoginPanel") Do("click Canvas/RegisterPanel/ToLoginButton");
        Assert.False(Active(panel == "Canvas/LoginPanel" ? "Canvas/RegisterPanel" : "Canvas/LoginPanel"));
        var field = Get<TMP_InputField>(panel + "/Password");
        var eye = Get<Image>(panel + "/Password/ShowPassword");
        // Field type and eye sprite are compared as one pair, so each click must change both.
        Assert.Equal(("Password", "EyeOpen"), (field.contentType.ToString(), eye.sprite.name));
        Do($"click {panel}/Password/ShowPassword");
        Assert.Equal(("Standard", "EyeClosed"), (field.contentType.ToString(), eye.sprite.name));
        Do($"click {panel}/Password/ShowPassword");
        Assert.Equal(("Password", "EyeOpen"), (field.contentType.ToString(), eye.sprite.name));
    }

    // --- 4: Log in ---

    [Theory]
    [InlineData(false)]
    public void LoginShowsProgressAndTheUsersProfileInMainMenu(bool byEmail)
    {
        ToAuth();
        string name = Harness.NewName();
        Register(name, name + "@mail.com", "secret1");
        // A wrong password first: the refusal is shown and no session is saved.
        Login(name, "wrong1");
        Until(() => Text(Popup) == "Wrong username/email or password.");
        Assert.False(PlayerPrefs.HasKey("IsLoggedIn"));

        Login(byEmail ? name + "@mail.com" : name, "secret1");
        var shown = new HashSet<string>();
        // Sampling the label at each check collects every loading text shown, both the 30% stage
        // and the plain one.
        Until(() => { shown.Add(Text("Canvas/LoadingPanel/LoadingText") ?? ""); return Scene == "MainMenu"; });
        Assert.Contains("Loading... 30%", shown);
        Assert.Contains("Loading...", shown);
        AwaitMenu(name);
        // The id saved in prefs must be the one the loaded profile carries.
        Assert.Equal(PlayerPrefs.GetInt("CurrentUserID").ToString(), Scenes.Data.id_user);
        Assert.Equal(new[] { "500", "10", "1" }, new[] { Text("Canvas/TopBar/Coin"), Text("Canvas/TopBar/Diamond"), Text("Canvas/TopBar/Level") });
        Until(() => InventoryDataManager.Instance.IsInventoryLoaded());
        string profile = OpenProfile();
        Assert.Equal(name + "@mail.com", Text(profile + "/Stats/Email"));
        // Eight characters from capital letters and the digits 2 to 9.
        Assert.Matches("^[A-Z2-9]{8}$", Text(profile + "/Stats/CodeInvite"));
    }

    [Theory]
    [InlineData("noid", "Login successful.")]
    [InlineData("html", "Server responded with invalid data. Check PHP script for non-JSON output.")]
    [InlineData("down", "Connection Error: Check your network.")]
    public void LoginFailuresStayInAuthWithoutSession(string server, string message)
    {
        // For down, a free port with nothing listening gives a connection error; the other cases
        // point the game at the fixed-answer server.
        ToAuth(null, server == "down" ? FreeUrl() + "/api/" : FakeServer(server));
        Login("someone", "secret1");
        Until(() => Text(Popup) == message);
        // The extra second checks that no late scene change follows the popup, even after noid's
        // success message.
        Harness.Wait(1f);
        Assert.Equal("Auth", Scene);
        Assert.False(PlayerPrefs.HasKey("IsLoggedIn"));
        Assert.True(Get<Button>("Canvas/LoginPanel/LoginButton").interactable);
    }

    // --- 6, 7: Relaunch and log out ---

    [Fact]
    public void RelaunchLandsInMainMenuWithOwnProfileAndLogOutReturnsToAuth()
    {
        string prefs = ToMenu(out string name);
        // Worked numbers: 500 starting coins plus 250 reward minus 300 for item 1 gives the 450
        // expected after relaunch.
        Post("update_rewards.php", ("user_id", Scenes.Data.id_user), ("coin_reward", "250"), ("high_score_candidate", "0"));
        Post("purchase_item.php", ("user_id", Scenes.Data.id_user), ("item_id", 1), ("currency", "coin"), ("price", 300));

        Harness.Launch(prefs);
        Until(() => Text("Canvas/ProgressText") == "100%", 3.2f);
        // MainMenu must follow Splash's 100% at once, with no stop in Auth.
        AwaitMenu(name, 0.2f);
        Assert.Equal("450", Text("Canvas/TopBar/Coin"));
        Until(() => InventoryDataManager.Instance.HasItem(1));

        Do($"call {PathOf(Menu.gameObject)} MainMenuManager.OnSettingsButtonClicked");
        Do($"click {PathOf(Menu.settingsPanel)}/LogoutButton");
        Assert.Equal("Auth", Scene);
        Assert.False(PlayerPrefs.HasKey("IsLoggedIn") || PlayerPrefs.HasKey("CurrentUserID") || PlayerPrefs.HasKey("SessionToken"));
        // A relaunch with the same prefs after logout must stop in Auth.
        ToAuth(prefs);

        // Another player on this device gets their own (empty) inventory, not the cached one.
        string other = Harness.NewName();
        Register(other, other + "@mail.com", "secret1");
        Login(other, "secret1");
        AwaitMenu(other);
        // Item 1 belonged to the first player; waiting for it to vanish checks that the inventory
        // is reloaded for the new user.
        Until(() => !InventoryDataManager.Instance.HasItem(1));
    }

    // --- 8, 9: Profile sync and update ---

    [Fact]
    public void PeriodicFetchRefreshesEveryDisplayWithGrouping()
    {
        ToMenu(out string name);
        string profile = OpenProfile();
        Post("update_rewards.php", ("user_id", Scenes.Data.id_user), ("coin_reward", "1000"), ("high_score_candidate", "12345"));
        Post("update_profile.php", ("user_id", Scenes.Data.id_user), ("email", "n" + name + "@mail.com"), ("is_username_change", "false"));
        // After 30 s the coins still read 500. After 61 s they read 500 plus 1000 as 1,500, so the
        // refresh falls between those times.
        Harness.Wait(30f);
        Assert.Equal("500", Text("Canvas/TopBar/Coin"));
        Harness.Wait(31f);
        Assert.Equal("1,500", Text("Canvas/TopBar/Coin"));
        Assert.Equal("12,345", Text(profile + "/Stats/HighScore"));
        Assert.Equal("n" + name + "@mail.com", Text(profile + "/Stats/Email"));
        // XP added locally reaches the profile panel at once, grouped as 2,500.
        Scenes.Data.AddXP(2500);
        Assert.Equal("2,500", Text(profile + "/Stats/XP"));
    }

    [Fact]
    public void SendUpdateProfileRequestChangesTheNameOnServerAndMenuAndRelaysRefusals()
    {
        ToMenu(out string name);
        // The second registration leaves the second user logged in, so renaming to the first
        // user's name must collide.
        ToMenu(out string other);
        var results = new List<(bool, string)>();
        string renamed = Harness.NewName();
        GameDataManager gdm = GameDataManager.Instance;
        gdm.StartCoroutine(gdm.SendUpdateProfileRequest(name, null, true, (ok, msg) => results.Add((ok, msg))));
        Until(() => results.Count == 1);
        Assert.Equal((false, "Username sudah digunakan."), results[0]);
        // After the refusal, the top bar keeps the current name.
        Assert.Equal(other, Text("Canvas/TopBar/Username"));

        gdm.StartCoroutine(gdm.SendUpdateProfileRequest(renamed, null, true, (ok, msg) => results.Add((ok, msg))));
        Until(() => results.Count == 2);
        Assert.True(results[1].Item1);
        Assert.Equal(renamed, Text("Canvas/TopBar/Username"));
        Assert.Contains(renamed, Post("get_profile.php", ("user_id", Scenes.Data.id_user)).GetRawText());
    }

    // --- 10: Change password ---

    [Theory]
    [InlineData("", "secret2", "Please fill in both password fields.")]
    [InlineData("secret1", "abc", "New password must be at least 6 characters.")]
    [InlineData("secret1", "secret1", "New password cannot be the same as the current password.")]
    [InlineData("secret1", "secret2", "Login data is invalid. Please relog.")]
    public void ChangePasswordRefusesLocally(string current, string next, string message)
    {
        string name = "";
        // In the session case the game jumps to MainMenu without logging in, so the local checks
        // pass and the missing login data stops the change; name stays empty and the server check
        // below is skipped.
        if (message.StartsWith("Login")) { Harness.Launch(); Do("scene MainMenu"); }
        else ToMenu(out name);
        string panel = OpenProfile() + "/ChangePasswordPanel";
        Do($"click {PathOf(Menu.profilePanel)}/Account/ChangePasswordButton");
        Do($"type {panel}/CurrentPassword {current}");
        Do($"type {panel}/NewPassword {next}");
        Do($"click {panel}/ConfirmButton");
        Harness.Wait(0.3f);
        Assert.Equal(message, Text(Popup));
        Assert.True(Active(panel));
        // Every refusal leaves the old password working on the server.
        if (name != "") Assert.Contains("\"success\":true", Post("login.php", ("username_or_email", name), ("password", "secret1")).GetRawText());
    }

    [Fact]
    public void ChangePasswordGoesToTheServerAndSwapsPanels()
    {
        ToMenu(out string name);
        string profile = OpenProfile(), panel = profile + "/ChangePasswordPanel";
        Do($"click {profile}/Account/ChangePasswordButton");
        Do($"type {panel}/CurrentPassword wrong12");
        Do($"type {panel}/NewPassword secret2");
        Do($"click {panel}/ConfirmButton");
        Until(() => Text(Popup) == "Current password is incorrect.");
        // A server refusal keeps what was typed, so only the current password is retyped.
        Assert.Equal("secret2", Get<TMP_InputField>(panel + "/NewPassword").text);

        Do($"type {panel}/CurrentPassword secret1");
        Do($"click {panel}/ConfirmButton");
        Until(() => Text(Popup) == "Password changed.");
        Assert.False(Active(panel));
        Assert.True(Active(profile + "/Account"));
        Do($"click {profile}/Account/ChangePasswordButton");
        // After success, the fields are empty when the panel is opened again.
        Assert.Equal("", Get<TMP_InputField>(panel + "/CurrentPassword").text);

        // With the session cleared, the old password must fail and the new one must log in.
        AuthCheckManager.ClearLoginSession();
        Login(name, "secret1");
        Until(() => Text(Popup) == "Wrong username/email or password.");
        Login(name, "secret2");
        Until(() => Scene == "MainMenu", 3f);
    }

    // --- 11: Invite code and referral count ---

    [Fact]
    public void InviteCodeIsShownCopiedAndCounted()
    {
        ToMenu(out string name);
        string code = Scenes.Data.code_refferal, invited = Harness.NewName();
        // The invited player registers straight on the server with this user's code.
        Post("register.php", ("username", invited), ("email", invited + "@mail.com"), ("password", "secret1"), ("code_invite", code));
        // Reloading MainMenu makes the profile fetch the count again.
        Do("scene MainMenu");
        string invite = OpenProfile() + "/Invite";
        Until(() => Text(invite + "/Count") == "1");
        Assert.Equal(code, Text(invite + "/Code"));
        Do($"click {invite}/CopyButton");
        Assert.Equal(code, GUIUtility.systemCopyBuffer);
        Assert.Equal("Copied: " + code, Text(Popup));
    }

    [Fact]
    public async System.Threading.Tasks.Task ReferralCountShowsErrWhenServerIsDownAndZeroWhenRefused()
    {
        string url = FreeUrl();
        // A private server on its own URL, so stopping it affects no other test.
        WebApplication own = GameServerHost.Start(url);
        ToMenu(out _, url + "/api/");
        await own.StopAsync();
        Do("scene MainMenu");
        string invite = OpenProfile() + "/Invite";
        // With the server gone, the count shows ERR instead of a number.
        Until(() => Text(invite + "/Count") == "ERR");

        own = GameServerHost.Start(url); // a fresh server: the user is unknown, get_referral refuses
        try
        {
            Do("scene MainMenu");
            OpenProfile();
            Until(() => Text(invite + "/Count") == "0");
        }
        finally { await own.StopAsync(); }
    }

    // --- 12: Popups follow the language ---

    [Fact]
    public void PopupsFollowTheChosenLanguage()
    {
        string prefs = ToMenu(out string name);
        // Popups raised after the switch must use Indonesian.
        LanguageSelector.SetLanguageAndNotify("id");
        string invite = OpenProfile() + "/Invite";
        Do($"click {invite}/CopyButton");
        Assert.Equal("Tersalin: " + Scenes.Data.code_refferal, Text(Popup));
        Do($"call {PathOf(Menu.gameObject)} MainMenuManager.OnSettingsButtonClicked");
        Do($"click {PathOf(Menu.settingsPanel)}/LogoutButton");
        LanguageSelector.CurrentLanguage = "en"; // a relaunch starts from the default; Auth reads the saved one
        ToAuth(prefs);
        Login(name, "wrong12");
        Until(() => Text(Popup) == "Username/email atau kata sandi salah.");
        Do("click Canvas/FeedbackPopup/Panel/Close");
        Assert.False(Active("Canvas/FeedbackPopup/Panel"));
        // The terms refusal is local, yet it follows the language too: Indonesian here, English
        // after switching back.
        Register(Harness.NewName(), "a@b.c", "secret1", terms: false);
        Assert.Equal("Anda harus menyetujui Syarat dan Ketentuan.", Text(Popup));
        LanguageSelector.SetLanguageAndNotify("en");
        Register(Harness.NewName(), "a@b.c", "secret1", terms: false);
        Assert.Equal("You must agree to the Terms and Conditions.", Text(Popup));
    }
}
