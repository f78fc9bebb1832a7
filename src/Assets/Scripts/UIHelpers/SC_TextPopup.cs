/*
 * Wraps a popup's Text component and GameObject: Text reads "" and ignores writes when no text is
 * assigned, and Showing shows or hides the whole object.
 */
using UnityEngine;
using UnityEngine.UI;

public class SC_TextPopup : MonoBehaviour
{
    public Text itemText;
    protected RectTransform rect;

    public virtual string Text
    {
        get { return (itemText != null) ? itemText.text : ""; }
        set { if (itemText != null) itemText.text = value;  }
    }

    public RectTransform Rect { get
        {
            // Looked up once on first use and cached.
            if (rect == null)
                rect = GetComponent<RectTransform>();
            return rect;
        } }

    public bool Showing
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

}
