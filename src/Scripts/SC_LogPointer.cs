/*
 * A MonoBehaviour whose Start and Update methods do nothing.
 */
using UnityEngine;

public class SC_LogPointer : MonoBehaviour
{
    private void Start()
    {
    }


    private void Update()
    {
    }
}
