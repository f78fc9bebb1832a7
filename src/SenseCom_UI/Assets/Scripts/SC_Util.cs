using SG.Util;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SGCore;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.IO.Compression;
using UnityEngine.Networking;
using System.Linq;
using Newtonsoft.Json.Linq;

public class SC_Util : MonoBehaviour
{
    /// <summary>
    /// Sets a button's gameObject.SetActive(active) property, but returns immediately when the button is null. 
    /// </summary>
    /// <param name="btn"></param>
    /// <param name="active"></param>
    public static void SetButton(Button btn, bool active)
    {
        if (btn != null) btn.gameObject.SetActive(active);
    }

    /// <summary>
    /// Sets the interactable property of a button, but returns immediately when the button is null. 
    /// </summary>
    /// <param name="btn"></param>
    /// <param name="clickable"></param>
    public static void SetButtonClickable(Button btn, bool clickable)
    {
        if (btn != null) btn.interactable = clickable;
    }

    /// <summary>
    /// Starts a Windows explorer session and navigates to the specified directory folder.
    /// </summary>
    /// <param name="directoryPath">The directory you want to navigate to.</param>
    public static void ShowDirectory(string directoryPath)
    {
        directoryPath = Path.GetFullPath(directoryPath);
        Process.Start("explorer.exe", "\"" + directoryPath + "\"");
    }

    /// <summary>
    /// Starts a Windows explorer session and selects the specified file. 
    /// </summary>
    /// <param name="itemPath">The file you want to select.</param>
    public static void ShowFile(string itemPath)
    {
        if (!File.Exists(itemPath))
        {
            UnityEngine.Debug.LogWarning("File does not exist: " + itemPath);
            return;
        }

        itemPath = Path.GetFullPath(itemPath);
        Process process = new Process();
        process.StartInfo = new ProcessStartInfo()
        {
            FileName = "explorer.exe"
            , Arguments = "/select,\"" + itemPath + "\""
            , UseShellExecute = true
        };
        process.Start();
    }

    /// <summary>
    /// Creates a set of data to display at the top of each report. Includes session info, hardware info, SG Connections, etc.
    /// </summary>
    public static List<string> GenerateReportHeader()
    {
        List<string> txtLines = new List<string>();
        txtLines.Add("Session: " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss"));
        txtLines.Add("Device: " + SystemInfo.deviceModel);
        txtLines.Add("OS: " + SystemInfo.operatingSystemFamily.ToString() + " - " + SystemInfo.operatingSystem);
        txtLines.Add("Processor: " + SystemInfo.processorType);
        txtLines.Add("RAM: " + SystemInfo.systemMemorySize + " Mb");
        txtLines.Add("Graphics Card: " + SystemInfo.graphicsDeviceName + " " + SystemInfo.graphicsDeviceVersion + ", Memory: " + SystemInfo.graphicsMemorySize + " Mb");
        txtLines.Add("Running SenseCom v" + Application.version + ", " + Library.SGConnectVersion + ", " + Library.Version);
        txtLines.Add("");
#if UNITY_STANDALONE_WIN
        txtLines.Add("Available Connections (non-SG and SG): ");
        string portList = SC_ConnectionSetup.ListPorts();
        if (portList.Length == 0) txtLines.Add("None");
        else txtLines.Add(portList);

        txtLines.Add("Detected Devices: ");
        string detectionList = SC_ConnectionSetup.ListDevices();
        if (detectionList.Length == 0) txtLines.Add("None");
        else txtLines.Add(detectionList);

        txtLines.Add("Active Connections: ");
        var states = DeviceList.GetConnectionStates(); // only contains sg-devices.
        if (states.Length == 0) txtLines.Add("None");
        else
        {
            for (int i = 0; i < states.Length; i++)
            {
                string connection = states[i].Address;
                if (states[i].ConnectionType != SGCore.SGDevice.ConnectionType.Unknown)
                    connection += " (" + (states[i].ConnectionType == SGCore.SGDevice.ConnectionType.USB ? "USB" : "BT") + ")";
                connection += ":\t";
                connection += states[i].IsConnected ? "Connected" : "Disconnected";
                connection += "\tC: " + states[i].LastConnectionCode.ToString() + "\tE: " + states[i].LastExitCode.ToString() + "\tT: " + states[i].LastTestState.ToString();
                txtLines.Add(connection);
            }
        }
#endif
        return txtLines;
    }

    /// <summary>
    /// Sets the left-most border of a reectTransform anchored on all sides of a RectTransform. 
    /// </summary>
    /// <param name="rt">The RectTransform component for which to shrink.</param>
    /// <param name="left">The left coordinate of the rectTransform</param>
    public static void Rect_SetLeft(RectTransform rt, float left)
    {
        rt.offsetMin = new Vector2(left, rt.offsetMin.y);
    }

    /// <summary>
    /// Sets the right-most border of a rectTransform. 
    /// </summary>
    /// <param name="rt">The RectTransform component for which to shrink.</param>
    /// <param name="right">The right coordinate of the rectTransform</param>
    public static void Rect_SetRight(RectTransform rt, float right)
    {
        rt.offsetMax = new Vector2(-right, rt.offsetMax.y);
    }

    /// <summary>
    /// Sets the top-most border of a rectTransform. 
    /// </summary>
    /// <param name="rt">The RectTransform component for which to shrink.</param>
    /// <param name="top">The top coordinate of the rectTransform</param>
    public static void Rect_SetTop(RectTransform rt, float top)
    {
        rt.offsetMax = new Vector2(rt.offsetMax.x, -top);
    }

    /// <summary>
    /// Sets the botom-most border of a rectTransform. 
    /// </summary>
    /// <param name="rt">The RectTransform component for which to shrink.</param>
    /// <param name="bottom">The bottom coordinate of the rectTransform</param>
    public static void Rect_SetBottom(RectTransform rt, float bottom)
    {
        rt.offsetMin = new Vector2(rt.offsetMin.x, bottom);
    }

    /// <summary>
    /// Loads a JSON file from disk into a string. If the disk file contains several lines, they are all collected as a single string.
    /// </summary>
    /// <param name="filePath">The path of the JSON file on the hard drive,</param>
    public static string LoadJSONFromFile(string filePath)
    {
        if (FileIO.ReadTxtFile(filePath, out string[] lines))
        {
            if (lines.Length > 0)
            {
                string loadedString = lines[0];
                for (int i = 1; i < lines.Length; i++)
                {
                    loadedString += lines[i].Trim(); //only the indentation: spaces inside values stay
                }
                return loadedString;
            }
        }
        else
        {
            UnityEngine.Debug.LogError("Failed to load JSON from " + filePath + ", file likely does not exist!");
        }
        return "";
    }

    public static void DeleteFilesRecursively(string targetDirectory)
    {
        if (Directory.Exists(targetDirectory))
        {
            // Delete all files in the current directory
            string[] files = Directory.GetFiles(targetDirectory);
            foreach (string file in files)
            {
                File.Delete(file);
            }

            // Recursively clean subdirectories
            string[] subdirs = Directory.GetDirectories(targetDirectory);
            foreach (string subdir in subdirs)
            {
                DeleteFilesRecursively(subdir);
                Directory.Delete(subdir);
            }
        }
        else
        {
            UnityEngine.Debug.LogWarning("Directory does not exist: " + targetDirectory);
        }
    }


    public static bool ExtractZipFile(string zipPath, string extractPath)
    {
        try
        {     
            // Create a & clean output folder    
            if (!Directory.Exists(extractPath))
            {
                Directory.CreateDirectory(extractPath);
            }
            else DeleteFilesRecursively(extractPath);

            // Extract the files       
            ZipFile.ExtractToDirectory(zipPath, extractPath);
            UnityEngine.Debug.Log($"Successfully extracted {zipPath} to {extractPath}");
            return true;
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError($"Error extracting zip file: {ex.Message}");
        }
        return false;
  
    }


    public static void CopyAllFilesRecursively(string sourcePath, string destinationPath, bool overwriteExisting)
    {
        if (!Directory.Exists(sourcePath))
        {
            UnityEngine.Debug.LogError("Source folder does not exist: " + sourcePath);
            return;
        }

        // Ensure destination folder exists
        if (!Directory.Exists(destinationPath))
        {
            Directory.CreateDirectory(destinationPath);
        }

        // Copy all files in the current directory
        string[] files = Directory.GetFiles(sourcePath);
        foreach (string file in files)
        {
            string fileName = Path.GetFileName(file);
            string destFile = Path.Combine(destinationPath, fileName);
            File.Copy(file, destFile, overwriteExisting);
        }

        // Recursively copy subdirectories
        string[] subdirs = Directory.GetDirectories(sourcePath);
        foreach (string subdir in subdirs)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(subdir);
            string destSubdir = Path.Combine(destinationPath, dirInfo.Name);
            CopyAllFilesRecursively(subdir, destSubdir, overwriteExisting);
        }
    }

    public static bool DownloadSingleFile(string downloadLink, string destinationPath)
    {
        // Ensure directory exists
        string directory = Path.GetDirectoryName(destinationPath);
        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }

        try
        {
            using (WebClient client = new WebClient())
            {
                // Optional: Set User-Agent to avoid 403 errors
                client.Headers.Add("User-Agent", "SenseCom");

                client.DownloadFile(downloadLink, destinationPath);
                return true;
            }
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError(ex.Message);
        }
        return false;
    }

}
