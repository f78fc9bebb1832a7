using UnityEngine;
using UnityEngine.UI;

///Tool component that allows you to copy text over from a 3D world text mesh to a UI text, or vice-versa.
public class SC_CloneTxt : MonoBehaviour
{

    /// This component clones a text's content from some UI text to a world space text mesh, or vice-versa. 
    /// Both are expected as parameters, but either direction can be cloned as per the user's choosing.
    public enum CloneDirection
    {
        UI_to_World,
        World_to_UI,
    }
    public CloneDirection direction = CloneDirection.World_to_UI;
    public bool copyActive = true;

    public TextMesh worldText;

    public Text UIText;

    /// Public property to set or get the string content of the world text mesh
    public string WorldTextContent
    {
        get
        {
            // An unassigned source reads as an empty string, so cloning from it blanks the target
            // instead of doing nothing.
            return worldText != null ? worldText.text : "";
        }
        set
        {
            if (worldText != null)
                worldText.text = value;
        }
    }

    /// Public property to set or get the string content of the UI text
    public string UITextContent
    {
        get
        {
            return UIText != null ? UIText.text : "";
        }
        set
        {
            if (UIText != null)
                UIText.text = value;
        }
    }

    /// Clones the text in the specified direction. Nothing happens when both are null or when copy is set to false.
    public void CloneText()
    {
        // When copyActive is false, neither text is touched, even from LateUpdate.
        if (this.copyActive)
        {
            if (this.direction == CloneDirection.UI_to_World)
            {
                WorldTextContent = UITextContent;
            }
            else
            {
                UITextContent = WorldTextContent;
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        CloneText();
    }

    // Called every frame, after all Updates
    void LateUpdate()
    {
        // This copies every frame after Updates, so any direct edit to the target text is
        // overwritten within the same frame.
        CloneText();
    }
}
