/*
 * Builds the Splash, Loading and Auth scenes: the objects, components and Inspector values each
 * scene starts with. Splash creates the data managers and hands them the shared ServerUrl and
 * Data, so Start must assign both before it loads Splash. Loading points its manager at MainMenu.
 * Auth wires every login and register button straight to an AuthManager method. PasswordField adds
 * a masked field with an eye button, and both forms use it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Splash: the kept managers (ApiConfig, InventoryDataManager, GameDataManager, ShopDataManager) and
    /// AuthCheckManager with Canvas/ProgressBar and Canvas/ProgressText.
    /// </summary>
    static void Splash()
    {
        // The value comes from ServerUrl, which Start assigns before loading Splash; building this
        // scene any earlier would pass a null base URL.
        Kit.Set(Kit.Add<ApiConfig>("ApiConfig"), "baseUrl", ServerUrl);
        // Both managers get the same GameData instance, so inventory and profile data land in the
        // single asset that every scene shares.
        Kit.Add<InventoryDataManager>("InventoryDataManager").activeGameDataAsset = Data;
        Kit.Add<GameDataManager>("GameDataManager").ActiveGameDataAsset = Data;
        Kit.Add<ShopDataManager>("ShopDataManager");

        Transform canvas = Kit.Obj("Canvas").transform;
        Kit.Image("Logo", canvas).sprite = Kit.Sprite("SplashLogo");
        var check = Kit.Add<AuthCheckManager>("AuthCheckManager");
        // The "progressBar" and "progressText" strings name the fields to fill, so they must match
        // the field names in AuthCheckManager exactly.
        Kit.Set(check, "progressBar", Kit.Slider("ProgressBar", canvas));
        Kit.Set(check, "progressText", Kit.Text("ProgressText", canvas, "0%"));
    }

    /// <summary>Loading: LoadingSceneManager with Canvas/LoadingSlider and Canvas/ProgressText, on to MainMenu.</summary>
    static void Loading()
    {
        Transform canvas = Kit.Obj("Canvas").transform;
        var loading = Kit.Add<LoadingSceneManager>("LoadingSceneManager");
        loading.loadingSlider = Kit.Slider("LoadingSlider", canvas);
        loading.progressText = Kit.Text("ProgressText", canvas, "0%");
        // The destination must be one of the names Start registered with EngineHost.
        loading.sceneToLoad = "MainMenu";
    }

    /// <summary>
    /// Auth: Canvas/LoginPanel (UserOrEmail, Password/ShowPassword, LoginButton, ToRegisterButton),
    /// Canvas/RegisterPanel (Username, Email, Password/ShowPassword, Terms, RegisterButton, ToLoginButton),
    /// Canvas/LoadingPanel/LoadingText, Canvas/FeedbackPopup, Canvas/Language (reads the saved language);
    /// AuthManager on its own root.
    /// </summary>
    static void Auth()
    {
        Transform canvas = Kit.Obj("Canvas").transform;
        var auth = Kit.Add<AuthManager>("AuthManager");

        Transform login = Kit.Obj("LoginPanel", canvas).transform;
        auth.loginPanel = login.gameObject;
        auth.logUserEmailInput = Kit.Input("UserOrEmail", login);
        // Each panel gets its own "Password" child, so the two fields sit under different parents.
        auth.logPasswordInput = PasswordField(login);
        auth.loginButton = Kit.Button("LoginButton", login, auth.OnLoginButtonClicked);
        auth.switchRegButton = Kit.Button("ToRegisterButton", login, auth.SwitchToRegisterPanel);

        Transform register = Kit.Obj("RegisterPanel", canvas).transform;
        auth.registerPanel = register.gameObject;
        auth.regUsernameInput = Kit.Input("Username", register);
        auth.regEmailInput = Kit.Input("Email", register);
        auth.regPasswordInput = PasswordField(register);
        auth.tosCheckbox = Kit.Add<Toggle>("Terms", register);
        // The Terms box starts unchecked, so the player has to tick it.
        auth.tosCheckbox.isOn = false;
        Kit.Text("Label", auth.tosCheckbox.transform, "I agree to the Terms and Conditions");
        auth.registerButton = Kit.Button("RegisterButton", register, auth.OnRegisterButtonClicked);
        auth.switchLoginButton = Kit.Button("ToLoginButton", register, auth.SwitchToLoginPanel);

        GameObject loadingPanel = Kit.Obj("LoadingPanel", canvas);
        auth.loadingPanel = loadingPanel;
        auth.loadingText = Kit.Text("LoadingText", loadingPanel.transform);

        FeedbackPopupUI(canvas);
        Kit.Add<LanguageSelector>("Language", canvas);
    }

    /// <summary>A password field "Password" with its eye button "ShowPassword" (TogglePasswordVisibility wires itself).</summary>
    static TMP_InputField PasswordField(Transform parent)
    {
        TMP_InputField field = Kit.Input("Password", parent);
        field.contentType = TMP_InputField.ContentType.Password;
        // The eye button is a child of the field and carries the toggle component itself.
        Button eye = Kit.Button("ShowPassword", field.transform);
        var toggle = eye.gameObject.AddComponent<TogglePasswordVisibility>();
        Kit.Set(toggle, "targetInputField", field);
        Kit.Set(toggle, "toggleButton", eye);
        // The toggle swaps its sprites on this Image, so the eye button's own icon is the one that
        // changes.
        Kit.Set(toggle, "buttonImage", eye.GetComponent<Image>());
        Kit.Set(toggle, "showPasswordSprite", Kit.Sprite("EyeOpen"));
        Kit.Set(toggle, "hidePasswordSprite", Kit.Sprite("EyeClosed"));
        return field;
    }
}
