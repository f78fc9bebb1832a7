// The scenes of both programs, built by code. Each scene is one parameterless static method of this partial class,
// named after the scene, in its own file host/Scenes/<SceneName>.cs; it creates the scene's objects (see SceneKit).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
    /// <summary> Build order: SC_SceneControl's scenes by their index, the updater, then every other scene by name. </summary>
    public static readonly string[] Named =
    {
        "SenseCom_Base", "HG_Calibration_v2", "SC_Troubleshoot", "Nova_TroubleShoot_v2", "DK1_TroubleShoot_v2", "Nova2_Troubleshoot",
        "Nova2_FirmwareUploads", "BLEPairing", "SoftwareUpdate", "HG_Calibration_Extended", "SenseComUpdater_Standalone",
    };

    /// <summary> Every scene method of this class, by scene name. </summary>
    public static readonly Dictionary<string, Action> All = typeof(Scenes)
        .GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
        .Where(m => m.ReturnType == typeof(void) && m.GetParameters().Length == 0 && !m.Name.Contains('<') && m.Name != nameof(Register))
        .ToDictionary(m => m.Name, m => (Action)m.CreateDelegate(typeof(Action)));

    /// <summary> Hands the build list and the builder to the engine. </summary>
    public static void Register()
    {
        Engine.BuildScenes = Named.Concat(All.Keys.Where(k => !Named.Contains(k)).OrderBy(k => k, StringComparer.Ordinal)).ToArray();
        Engine.SceneBuilder = name => All[name]();
    }
}
