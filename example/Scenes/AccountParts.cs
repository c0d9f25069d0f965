using TMPro;
using UnityEngine;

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
        Kit.Set(popup, "popupPanel", panel);
        Kit.Set(popup, "messageText", Kit.Text("Message", panel.transform));
        Kit.Button("Close", panel.transform, popup.Close);
        return popup;
    }

    /// <summary>The account parts of MainMenu: profile displays, invite code, password change, log-out.</summary>
    static void MainMenuAccount(Transform canvas, Transform profilePanel, Transform settingsPanel) { }
}
