using UnityEngine;

/// <summary>
/// Holds horizontal and vertical limits, both 1 by default.
/// </summary>
public class SC_UIGraph : MonoBehaviour
{
    public float horizontalLimit = 1f;
    public float verticalLimit = 1f;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
