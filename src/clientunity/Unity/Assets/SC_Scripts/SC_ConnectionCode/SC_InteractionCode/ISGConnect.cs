using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

/// <summary>
/// Static C++ Interface of the SGConnect DLL.
/// </summary>
public static class ISGConnect
{
    #region Initializing and Closing

    /// <summary>
    /// C++ Interface to initialize the connection library and open up serial ports.
    /// </summary>
    /// <returns>Int Value indicating if the connection was succesfull (>0) or not (-1 for errors, -2 if exception).</returns>
    [DllImport("SGConnect", EntryPoint = "Init")]
    public static extern int Init();

    /// <summary>
    /// close Serial connections, terminate threads and dispose of remaining resources..
    /// </summary>
    /// <returns>Whether or not this was successfull (>0) or not (-1 to -5 depending on reason, -2 an exception was thrown.</returns>
    [DllImport("SGConnect", EntryPoint = "Dispose")]
    public static extern int Dispose();

    #endregion

    #region Ports and Lists

    /// <summary> C++ Interface to get all serial ports currently open on this device. </summary>
    /// <param name="output">StringBuilder that will fill it up with "port_name \r\n port_name \r\n etc."</param>
    /// <returns>1 if this operation succeded, 0 or lower if not</returns>
    [DllImport("SGConnect", EntryPoint = "GetPortInfo")]
    private extern static int I_GetPortInfo(bool withBT, StringBuilder output);

    /// <summary>
    /// Returns a list of serial ports that this device has access to;
    /// </summary>
    /// <param name="withBT">Whether to include Bluetooth ports.</param>
    /// <param name="ports">The ports that were found.</param>
    /// <returns>True if the ports could be read.</returns>
    public static bool GetPortInfo(bool withBT, out string[] ports)
    {
        // Never returns null: every failure path, including a result other than 1 or any
        // exception, gives an empty array and false.
        try
        {
            // Fixed 4096-character buffer handed to the native call.
            StringBuilder s = new StringBuilder(4096);
            int result = I_GetPortInfo(withBT, s);
            if (result == 1)
            {
                string s2 = s.ToString();
                // Drops one trailing NUL character.
                if (s2.Length > 0 && s2[s2.Length-1] == 0)
                {
                    s2 = s2.Substring(0, s2.Length - 1);
                }
                // Entries are separated by '@'. For example, "COM3@COM4@" splits into "COM3",
                // "COM4" and "", and the empty one is dropped below.
                string[] ps = s2.Split('@');
                List<string> portsA = new List<string>();
                for (int i = 0; i < ps.Length; i++)
                {
                    // Only entries containing "COM" are kept. The match is case-sensitive.
                    if (ps[i].Length > 0 && ps[i].Contains("COM"))
                    {
                        portsA.Add(ps[i]);
                    }
                }
                ports = portsA.ToArray();
                return true;
            }
        }
        catch(DllNotFoundException e)
        {
            Debug.LogError("DLL Not Found!");

            SC_Logging.Log("ERROR when reading ports: DLL not found!");
            SC_Logging.Log(e.Message);
            SC_Logging.Log(e.StackTrace);

        }
        catch(Exception e)
        {
            Debug.Log("Strange error in C++ interface:");
            Debug.Log(e.Message);

            SC_Logging.Log("ERROR Unhandled error when reading ports\r\n" + e.Message + "\r\n" + e.StackTrace);
        }

        ports = new string[0];
        return false;
    }
    #endregion
}
