// The scene SenseCom_Base: SenseCom's main window (device panels, right-click menu, details, main menu and settings, rescan and update popups).
using SG.Util;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Builds the main window in dependency order. The connection setup comes first because its
    /// shutdown overlay is reused by the update notice. The main logic comes next because the panel
    /// template, menu and calibration are all handed it through their field lambdas.
    /// </summary>
    static void SenseCom_Base()
    {
        SC_ConnectionSetup setup = SceneKit.Make<SC_ConnectionSetup>();
        // This same overlay object is passed to the software-update notice further down, as its
        // "shutDownOverlay".
        Label(setup.shutdownOverlay.transform, "Closing SenseCom...");
        SceneKit.Make<SC_Debugger>();
        SceneKit.Make<SC_ResolutionManager>();

        // the device panels, their right-click menu, tooltip and details window
        SC_MainLogic main = SceneKit.Make<SC_MainLogic>(fields: p => p == "panelTemplate" ? SceneKit.Skip : null);
        // Skip on the line above keeps Make from filling panelTemplate itself. Here the template
        // is made as a child of main, with its "mainPanel" field pointing back at main.
        main.panelTemplate = SceneKit.Make<SC_DevicePanel>("panelTemplate", main.transform, p => p == "mainPanel" ? main : null).gameObject;
        // The template object stays inactive in the scene.
        main.panelTemplate.SetActive(false);
        // The template and the detail window's clone panel both get the same firmware-warning
        // sprite.
        foreach (SC_DevicePanel panel in new[] { main.panelTemplate.GetComponent<SC_DevicePanel>(), main.detailWindow.clonePanel })
            panel.firmwareImage.sprite = new Sprite("FirmwareWarning");
        foreach (SC_DevicePanel holder in new[] { main.leftHandPlaceHolder, main.rightHandPlaceHolder })
        {
            // Passing false keeps the placeholder's local layout values instead of preserving its
            // world position while it moves into devicesGroup.
            holder.transform.SetParent(main.devicesGroup.transform, false);
            string side = holder == main.leftHandPlaceHolder ? "Left" : "Right";
            // For the left holder the path is "Icons/Gloves/Nova2_Left_Disconnected".
            // Resources.Load returns null if no sprite exists at that path.
            holder.deviceDisonnectedImage.sprite = Resources.Load<Sprite>("Icons/Gloves/Nova2_" + side + "_Disconnected");
        }
        main.tooltipText.transform.SetParent(main.tooltipPanel, false);
        // The two arrays are paired by index and must keep the same length and order. For example,
        // buzzBtn (index 2) is labelled "Identify", so reordering only one array mislabels the
        // buttons.
        Button[] menuButtons = { main.detailBtn, main.calibrateBtn, main.buzzBtn, main.troubleshootBtn };
        string[] menuTexts = { "Details", "Calibrate", "Identify", "Troubleshoot" };
        for (int i = 0; i < menuButtons.Length; i++)
        {
            menuButtons[i].transform.SetParent(main.rightClickMenu, false);
            SG_Util.SetButtonText(menuButtons[i], menuTexts[i]);
        }
        main.goPairButton.transform.SetParent(main.warningPopup.transform, false);
        SG_Util.SetButtonText(main.goPairButton, "Pair");
        Button getSoftware = SceneKit.Child<Button>(main.warningPopup.transform, "getSoftwareBtn"); // "Get Software", from the warning menu
        SG_Util.SetButtonText(getSoftware, "Get Software");
        SC_WebsiteBtn site = getSoftware.gameObject.AddComponent<SC_WebsiteBtn>();
        site.button = getSoftware;
        site.website = SC_VersionInfo.archiveRoot + "Gartatix/SenseCom/releases/latest";
        SG_Util.SetButtonText(main.detailWindow.diagnosticsBtn, "Troubleshoot");
        SG_Util.SetButtonText(main.detailWindow.firmwareButton, "Update Firmware");
        Button close = SceneKit.Child<Button>(main.detailWindow.transform, "closeBtn");
        SG_Util.SetButtonText(close, "Close");
        // Close only deactivates the detail window; nothing is destroyed.
        close.onClick.AddListener(() => main.detailWindow.gameObject.SetActive(false));

        // the main menu and the settings page, sliding in from the window's left edge
        SC_MainMenu menu = SceneKit.Make<SC_MainMenu>(fields: p => p == "settingsPanel/mainLogic" ? main : null);
        RectTransform menuPanel = (RectTransform)menu.mainMenuExp.transform;
        menuPanel.sizeDelta = new Vector2(200, 250);
        // Worked example: if defaultWidth were 800, x would be 100 - 400 = -300. For a 200-wide
        // panel centred there, that spans -400 to -200.
        menuPanel.anchoredPosition = new Vector2(100 - SC_MainLogic.defaultWidth / 2, 0); // open at the window's left edge
        // Each entry is parented through its transform. settingsHL is already passed as one, so
        // all four end up as children of the menu panel.
        foreach (Component c in new Component[] { menu.settingsButton, menu.settingsHL.transform, menu.connectionsButton, menu.blePairButton })
            c.transform.SetParent(menuPanel, false);
        SG_Util.SetButtonText(menu.menuButton, "Menu");
        SG_Util.SetButtonText(menu.settingsButton, "Settings");
        SG_Util.SetButtonText(menu.connectionsButton, "Connections");
        SG_Util.SetButtonText(menu.blePairButton, "Pair BLE gloves");
        Bubble(menu.transform);
        SC_SettingsMenu settings = menu.settingsPanel;
        ((RectTransform)settings.transform).sizeDelta = new Vector2(SC_MainLogic.defaultWidth, SC_MainLogic.defaultHeight);
        SG_Util.SetButtonText(settings.closeSettingsBtn, "Close");
        settings.swUpdateText.text = "Version";
        settings.swBranchText.text = "Branch";
        Bubble(settings.transform);

        // The calibration script gets the same main logic through its "mainLogic" field.
        SC_HG_Calibration calibration = SceneKit.Make<SC_HG_Calibration>(fields: p => p == "mainLogic" ? main : null);
        SG_Util.SetButtonText(calibration.calibrationButton, "Calibrate");

        SC_Reconnect_Devices reconnect = SceneKit.Make<SC_Reconnect_Devices>();
        SG_Util.SetButtonText(reconnect.scanBtn, "Rescan");
        // Each progress bar moves into the popup it belongs to: the idle bar into the idle popup
        // and the progression bar into the scan popup.
        reconnect.idleScanBar.transform.SetParent(reconnect.idlePopup.transform, false);
        reconnect.progressionBar.transform.SetParent(reconnect.scanPopup.transform, false);
        Label(reconnect.idlePopup.transform, "A connection has gone idle. Press Rescan to try it again.");
        Label(reconnect.scanPopup.transform, "Rescanning...");

        SC_NotifySoftwareUpdate notify = SceneKit.Make<SC_NotifySoftwareUpdate>(fields: p => p == "shutDownOverlay" ? setup.shutdownOverlay : null);
        Transform n = notify.transform;
        // Each call passes three name and text pairs, which gives three buttons per popup.
        Popup(n, "swPopup", "A new version of SenseCom is available.", "installBtn", "Install", "dismissBtn", "Not now", "noRemindBtn", "Don't remind me");
        Popup(n, "swDismissPopup", "You will not be reminded of this release again.", "installAnywayButton", "Install anyway",
            "dismissAnywayBtn", "Remind me later", "confirmNoRemindBtn", "Don't remind me");

        // The "updates available" dot of a menu.
        static void Bubble(Transform owner)
        {
            // Transform.Find without a slash searches only the owner's direct children, so the
            // bubble element must sit directly under the menu or settings object.
            SceneKit.Child<Image>(owner.Find("updatesBubbleElement"), "Image").sprite = new Sprite("UpdateBubble");
        }

        // Moves the buttons (name, text, name, text...) of a script into its popup, which gets a message.
        static void Popup(Transform owner, string popup, string message, params string[] buttons)
        {
            // The popup and its buttons are all looked up among the owner's direct children. The
            // buttons then move into the popup.
            Transform p = owner.Find(popup);
            Label(p, message);
            // Steps by two through the pairs. With six entries, i takes 0, 2 and 4, and buttons[i
            // + 1] is the text. An odd-length list would index past the end.
            for (int i = 0; i < buttons.Length; i += 2)
            {
                Transform b = owner.Find(buttons[i]);
                b.SetParent(p, false);
                SG_Util.SetButtonText(b.GetComponent<Button>(), buttons[i + 1]);
            }
        }
    }

    /// <summary> A text "Text" under PARENT: the message of a popup or overlay. </summary>
    static void Label(Transform parent, string text)
    {
        // This is the Text named "Text" under the given parent; popups, overlays and the shutdown
        // screen all use it for their message.
        SceneKit.Child<Text>(parent, "Text").text = text;
    }
}
