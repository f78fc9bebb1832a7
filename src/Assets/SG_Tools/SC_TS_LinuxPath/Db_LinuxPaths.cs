using System.IO;
using SGCore.Util;
using UnityEngine;

using UnityEngine.UI;


/// <summary>
/// Prints the SGCore file and cache directories once at start.
/// </summary>
public class Db_LinuxPaths : MonoBehaviour
{
	/// <summary> The UI text element where we print out the file paths. </summary>
	public Text textElement;

	//------------------------------------------------------------------------------------------------------------------

	// === Linux Dir ===

	/// <summary>
	/// Gets the base configuration path on Linux.
	/// </summary>
	/// <returns> The value of $XDG_CONFIG_HOME, or $HOME/.config if that is not set, or .config if neither is set. </returns>
	public static string GetLinuxDir()
	{
		// XDG_CONFIG_HOME takes precedence; an empty value is treated the same as unset.
		var home = System.Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

		if (string.IsNullOrEmpty(home))
		{
			home = System.Environment.GetEnvironmentVariable("HOME");

			
			if (string.IsNullOrEmpty(home))
			{
				// With neither variable set, the result is the relative path ".config", resolved
				// against the working directory.
				home = "";
			}
			// E.g. HOME=/home/user gives /home/user/.config.
			home = Path.Combine(home, ".config");
		}

		return home;
		
	}
	
	/// <summary> Returns the Linux directory we use as a ZenroZa home folder. </summary>
	/// <returns> <paramref name="GetLinuxDir"/>/ZenroZa/ </returns>
	public static string GetHomeDirectory()
	{
		// E.g. XDG_CONFIG_HOME=/cfg gives /cfg/ZenroZa.
		return Path.Combine(GetLinuxDir(), "ZenroZa");
	}
	
	//------------------------------------------------------------------------------------------------------------------
	// Unity Events.
	
	void Start()
	{
		string outputText = "FilePaths:";
		// These paths come from SGCore.Util.FileIO, not from the methods above.
		outputText += "\nHome Dir: " + SGCore.Util.FileIO.GetZenroZaFileDirectory();
		outputText += "\nCache Dir: " + SGCore.Util.FileIO.GetZenroZaCacheDirectory();

		textElement.text = outputText;
	}

	void Update()
	{
		
	}
}
