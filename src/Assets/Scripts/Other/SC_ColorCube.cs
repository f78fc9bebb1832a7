/*
 * Colors a cube's six face renderers with a fixed palette when the component starts; UpdateColors
 * maps each face to one palette entry and ApplyColor writes it, skipping any face left unassigned.
 */
using UnityEngine;

public class SC_ColorCube : MonoBehaviour
{
    public MeshRenderer up;
    public MeshRenderer down;
    public MeshRenderer left;
    public MeshRenderer right;
    public MeshRenderer front;
    public MeshRenderer back;

    /// <summary>
    /// Shared by every instance; indices 0 to 5 go to up, down, left, right, front and back in that
    /// order.
    /// </summary>
    protected static Color[] sideColors = new Color[] { Color.green, Color.yellow, Color.blue, Color.magenta, Color.red, Color.white };

    public static void ApplyColor(MeshRenderer rendr, Color col)
    {
        if (rendr != null)
        {
            rendr.material.color = col;
        }
    }

    public void UpdateColors()
    {
        ApplyColor(up, sideColors[0]);
        ApplyColor(down, sideColors[1]);
        ApplyColor(left, sideColors[2]);
        ApplyColor(right, sideColors[3]);
        ApplyColor(front, sideColors[4]);
        ApplyColor(back, sideColors[5]);
    }

    // Start is called before the first frame update
    protected void Start()
    {
        UpdateColors();
    }
}
