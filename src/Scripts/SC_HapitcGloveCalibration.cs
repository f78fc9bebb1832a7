using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SC_HapitcGloveCalibration : MonoBehaviour
{
    /// <summary>
    /// Loads build index 0 in Single mode, which unloads every other open scene.
    /// </summary>
    public void ReturnToMain()
    {
        // Main scene is 0
        SceneManager.LoadScene(0, LoadSceneMode.Single);
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
