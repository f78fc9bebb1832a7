/*
 * Exposes one static color code string for other scripts to read.
 */
using UnityEngine;

public class SC_ColorCodes : MonoBehaviour 
{
    public static string darkestBlue = "1D3551FF"; 

}
