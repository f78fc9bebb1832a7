/*
 * Holds a single static SGDevice field shared across the program.
 */
using UnityEngine;
using SGCore;

public class SC_GlobalVars
{
    public static SGDevice sceneLoadDevice;
}
