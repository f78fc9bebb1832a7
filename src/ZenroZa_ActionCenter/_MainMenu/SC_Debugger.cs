/*
 * Each frame after SC_ConnectionSetup.initCode turns positive, fetches at most one
 * connection-library message, logs it if asked, and appends it to
 * SC_ConnectionSetup.internalMessages.
 */
using UnityEngine;
using SGCore.Diagnostics;


public class SC_Debugger : MonoBehaviour
{
    /// <summary>
    /// When set, each fetched message is also written to the Unity console.
    /// </summary>
    public bool logToConsole;


    private void OnEnable()
    {
        
    }


    private void Update()
    {
        string message;
        if (SC_ConnectionSetup.initCode > 0)
        {
            if (SGCore.Diagnostics.Debugger.GetConnectionLibMessages(out message))
            {
                if (logToConsole) { Debug.Log(message); }
                SC_ConnectionSetup.internalMessages.Add(message);
            }
        }
    }

}
