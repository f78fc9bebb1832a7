// The scene SoftwareUpdate: SC_SoftwareInstallation, the latest release in a scroll view, install it or a chosen release through the updater.
using System.Collections.Generic;
using SG.Util;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Builds the update screen by hand. The release-notes list is made first, because its viewport
    /// holds the text element. The fields SC_SoftwareInstallation needs are gathered first and
    /// passed to Fill through a lookup.
    /// </summary>
    static void SoftwareUpdate()
    {
        Transform root = SceneKit.Child<RectTransform>(null, "SoftwareUpdate");
        SC_StaticScrollList notes = SceneKit.Make<SC_StaticScrollList>("releaseNotes", root);
        Transform group = SceneKit.Child<RectTransform>(root, "specificInstallGroup");
        // Keys are field names. Their values are found under the notes viewport or under
        // specificInstallGroup.
        Dictionary<string, object> given = new Dictionary<string, object>
        {
            ["releaseTextElement"] = SceneKit.Child<Text>(notes.viewPort, "releaseTextElement"),
            ["specificInstallGroup"] = group.gameObject,
            ["versionDropDown"] = SceneKit.Child<Dropdown>(group, "versionDropDown"),
            ["installSpecificBtn"] = SceneKit.Child<Button>(group, "installSpecificBtn"),
            ["closeSpecificBtn"] = SceneKit.Child<Button>(group, "closeSpecificBtn"),
        };
        // GetValueOrDefault returns null for any field not in the dictionary, so Fill gets null
        // for every other field.
        SceneKit.Fill(root.gameObject.AddComponent<SC_SoftwareInstallation>(), f => given.GetValueOrDefault(f));
        // A name containing a slash is a path for Transform.Find.
        // "specificInstallGroup/installSpecificBtn" reaches the button inside the group, which is
        // a different object from the top-level "installBtn".
        foreach (var (button, text) in new[] { ("backBtn", "Back"), ("installBtn", "Install"), ("specificBtn", "Other version"),
            ("specificInstallGroup/installSpecificBtn", "Install"), ("specificInstallGroup/closeSpecificBtn", "Close") })
            SG_Util.SetButtonText(root.Find(button).GetComponent<Button>(), text);
        // The overlay's message is set through the same Label helper used by the main window.
        Label(root.Find("installOverLay"), "Starting the updater...");
    }
}
