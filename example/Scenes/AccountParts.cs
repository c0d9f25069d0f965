/*
 * Builds MainMenu's account interface and the feedback popup that scenes reuse, linking components
 * by setting public fields directly and other fields by name through Kit.Set. The invite view and
 * the password manager both get the shared Data object. The change-password flow has no state of
 * its own: two button lambdas swap which of Account and the hidden ChangePasswordPanel is active.
 * The password manager is handed the same pair of objects.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The FeedbackPopup of a scene: CANVAS/FeedbackPopup with Panel (hidden at start), Panel/Message
    /// and Panel/Close.
    /// </summary>
    static FeedbackPopup FeedbackPopupUI(Transform canvas)
    {
        var popup = Kit.Add<FeedbackPopup>("FeedbackPopup", canvas);
        GameObject panel = Kit.Obj("Panel", popup.transform);
        // Kit.Set is used because these fields are set by name rather than through public members.
        Kit.Set(popup, "popupPanel", panel);
        Kit.Set(popup, "messageText", Kit.Text("Message", panel.transform));
        Kit.Button("Close", panel.transform, popup.Close);
        return popup;
    }

    /// <summary>
    /// The account parts of MainMenu: CANVAS/TopBar/{Username,Coin,Diamond,Level};
    /// PROFILE/Stats/{Username,Email,Level,XP,HighScore,CodeInvite}; PROFILE/Invite/{Code,Count,CopyButton}
    /// (DataDisplayInvite, CopyTextButton); PROFILE/Account/ChangePasswordButton and the hidden
    /// PROFILE/ChangePasswordPanel/{CurrentPassword,NewPassword,ConfirmButton,CancelButton} with
    /// PROFILE/ChangePasswordManager; SETTINGS/LogoutButton; CANVAS/FeedbackPopup.
    /// </summary>
    static void MainMenuAccount(Transform canvas, Transform profilePanel, Transform settingsPanel)
    {
        Transform top = Kit.Obj("TopBar", canvas).transform;
        // Each DataType gets its own text named after it. TopBar and Stats therefore both hold
        // "Username" and "Level", and only the parent tells their paths apart.
        foreach (DataType type in new[] { DataType.Username, DataType.Coin, DataType.Diamond, DataType.Level })
            DataDisplay(top, type);

        Transform stats = Kit.Obj("Stats", profilePanel).transform;
        foreach (DataType type in new[] { DataType.Username, DataType.Email, DataType.Level, DataType.XP, DataType.HighScore, DataType.CodeInvite })
            DataDisplay(stats, type);

        var invite = Kit.Add<DataDisplayInvite>("Invite", profilePanel);
        invite.playerData = Data;
        invite.codeText = Kit.Text("Code", invite.transform);
        invite.inviteCountTexts.Add(Kit.Text("Count", invite.transform));
        Button copyButton = Kit.Button("CopyButton", invite.transform);
        // CopyTextButton sits on the button's own object and is pointed at the invite code text.
        var copy = copyButton.gameObject.AddComponent<CopyTextButton>();
        Kit.Set(copy, "sourceText", invite.codeText);
        Kit.Set(copy, "copyButton", copyButton);

        GameObject account = Kit.Obj("Account", profilePanel);
        // The panel is created inactive, so only Account shows until ChangePasswordButton is
        // clicked.
        GameObject passwordPanel = Kit.Obj("ChangePasswordPanel", profilePanel, active: false);
        Kit.Button("ChangePasswordButton", account.transform, () => { passwordPanel.SetActive(true); account.SetActive(false); });
        var password = Kit.Add<ChangePasswordManager>("ChangePasswordManager", profilePanel);
        password.currentPasswordField = Kit.Input("CurrentPassword", passwordPanel.transform);
        // Both fields use the Password content type, which the show command reports as
        // contentType.
        password.currentPasswordField.contentType = TMP_InputField.ContentType.Password;
        password.newPasswordField = Kit.Input("NewPassword", passwordPanel.transform);
        password.newPasswordField.contentType = TMP_InputField.ContentType.Password;
        password.confirmButton = Kit.Button("ConfirmButton", passwordPanel.transform);
        Kit.Button("CancelButton", passwordPanel.transform, () => { account.SetActive(true); passwordPanel.SetActive(false); });
        // The manager gets the same two objects that the Cancel and ChangePassword lambdas swap.
        password.panelToDeactivate = passwordPanel;
        password.panelToActivate = account;
        password.playerData = Data;

        Kit.Button("LogoutButton", settingsPanel, () => AuthCheckManager.ClearLoginSession());

        FeedbackPopupUI(canvas);
    }

    /// <summary>A text named after its DataType, shown by a DataDisplayManager.</summary>
    static void DataDisplay(Transform parent, DataType type)
    {
        TextMeshProUGUI text = Kit.Text(type.ToString(), parent, "Loading...");
        var display = text.gameObject.AddComponent<DataDisplayManager>();
        display.dataType = type;
        display.targetText = text;
    }
}
