/*
 * Writes messages to a session log file; the first call in a session overwrites the file and every
 * later call appends to it.
 */
using UnityEngine;
using SG.Util;

public class SC_Logging : MonoBehaviour
{
    static string outputDir = SGCore.Util.FileIO.GetZenroZaFileDirectory();
    static string logFileName = "sessionLog.txt";
    static bool firstLog = true;
    public static void Log(string message)
    {
        bool append = true;
        if (firstLog) 
        {
            firstLog = false;
            append = false;
        }
        FileIO.SaveTxtFile(outputDir, logFileName, new string[] { message }, append);
    }
}
