using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// After being enabled, this polls for up to maxFrames frames. If the scrollbar is inactive, the
/// viewport's left offset is set to 0.
/// </summary>
public class SC_StaticScrollList : MonoBehaviour
{
    /// Script that removes scrollBar offset if there's no scrollbar
    public Scrollbar scrollBar;
    public RectTransform viewPort;

    protected int maxFrames = 5;
    protected int checks;

    /// <summary> Recheck the scrollbars for some time; </summary>
    public void StartCheckingAgain()
    {
        this.enabled = true;
        checks = 0;
    }

    public bool CheckScrollBar()
    {
        // scrollBar and viewPort must both be assigned.
        if (!scrollBar.gameObject.activeSelf)
        {//No Scrollbar
            SC_Util.Rect_SetLeft(viewPort, 0f); //Left to right
            return true;
        }
        return false;
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        bool scrolled = CheckScrollBar();
        ++checks;
        // Stops at the first frame without a scrollbar, or after maxFrames (5) frames.
        if (scrolled || (checks >= maxFrames))
        {//We found one; stop checking!
            checks = 0;
            this.enabled = false;
        }
    }
}
