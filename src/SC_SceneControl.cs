using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;



public class SC_SceneControl : MonoBehaviour
{
    /// <summary>
    /// Adding a value needs a case in GetSceneName and an entry in GetBuildScenes. Without the
    /// case, the new value resolves to the main menu scene.
    /// </summary>
    public enum SCScene { MainMenu = 0, HG_Calibration = 1, Troubleshoot_SenseCom = 2, Troubleshoot_Nova = 3, Troubleshoot_DK1 = 4, Troubleshoot_Nova2 = 5,
        UploadFirmware_Nova2 = 6, BLEPairing = 7, SoftwareUpdate = 8, HG_ExtendedCalibration = 9,
    }

    /// <summary>
    /// Collects the scene from an enum value.
    /// </summary>
    /// <param name="scene"></param>
    /// <returns></returns>
    public static string GetSceneName(SCScene scene)
    {
        switch (scene)
        {
            case SCScene.HG_Calibration:
                return "HG_Calibration_v2";
            case SCScene.Troubleshoot_SenseCom:
                return "SC_Troubleshoot";
            case SCScene.Troubleshoot_Nova:
                return "Nova_TroubleShoot_v2";
            case SCScene.Troubleshoot_DK1:
                return "DK1_TroubleShoot_v2";
            case SCScene.Troubleshoot_Nova2:
                return "Nova2_Troubleshoot";
            case SCScene.UploadFirmware_Nova2:
                return "Nova2_FirmwareUploads";
            case SCScene.BLEPairing:
                return "BLEPairing";
            case SCScene.SoftwareUpdate:
                return "SoftwareUpdate";
            case SCScene.HG_ExtendedCalibration:
                return "HG_Calibration_Extended";
            // MainMenu has no case of its own and lands here, as does any integer cast to SCScene
            // outside the listed values.
            default:
                return "SenseCom_Base";
        }
    }

    /// <summary>
    /// Switch to this scene.
    /// </summary>
    /// <param name="sceneName"></param>
    public static void GoToScene(string sceneName)
    {
        // Loads in Single mode, which unloads every open scene. The name must match a scene in the
        // build settings, or Unity reports an error and does not load it.
        SceneManager.LoadScene(sceneName);
    }

    /// <summary>
    /// Switch to another scene, using an enum value. This function will retrieve the actual string 
    /// </summary>
    /// <param name="scene"></param>
    public static void GoToScene(SCScene scene)
    {
        string sceneName = GetSceneName(scene);
        if (sceneName.Length > 0)
        { 
            GoToScene(sceneName);
        }
    }

    /// <summary>
    /// return to the main menu scene
    /// </summary>
    public static void ReturnToMainMenu()
    {
        SC_SceneControl.GoToScene(SCScene.MainMenu);
    }

    /// <summary>
    /// A button's call to 'retaurn to main menu'
    /// </summary>
    public void ReturnToMain_Btn()
    {
        SC_SceneControl.ReturnToMainMenu();
    }


    protected static string ToScenePath(SCScene scene) { return ToScenePath(GetSceneName(scene)); }
    /// <summary>
    /// For example, HG_Calibration gives "Assets/Scenes/HG_Calibration_v2.unity". Scenes must sit
    /// directly in that folder under these names.
    /// </summary>
    protected static string ToScenePath(string sceneName) { return "Assets/Scenes/" + sceneName + ".unity"; }

    /// <summary>
    /// List of the Buildscenes used by SenseCom for the Unity Build- We need all of these for compatibility's sake
    /// </summary>
    /// <returns></returns>
    public static string[] GetBuildScenes()
    {
        List<string> buildscenes = new List<string>();
        // MainMenu goes first so that, in a build list, it becomes build index 0, the scene Unity
        // opens at startup.
        buildscenes.Add(ToScenePath(SCScene.MainMenu));
        buildscenes.Add(ToScenePath(SCScene.HG_Calibration));
        buildscenes.Add(ToScenePath(SCScene.Troubleshoot_SenseCom));
        buildscenes.Add(ToScenePath(SCScene.Troubleshoot_Nova));
        buildscenes.Add(ToScenePath(SCScene.Troubleshoot_DK1));
        buildscenes.Add(ToScenePath(SCScene.Troubleshoot_Nova2));
        buildscenes.Add(ToScenePath(SCScene.UploadFirmware_Nova2));
        buildscenes.Add(ToScenePath(SCScene.BLEPairing));
        buildscenes.Add(ToScenePath(SCScene.SoftwareUpdate));
        buildscenes.Add(ToScenePath(SCScene.HG_ExtendedCalibration));

        return buildscenes.ToArray();
    }




}//Class: SC_Scene management
