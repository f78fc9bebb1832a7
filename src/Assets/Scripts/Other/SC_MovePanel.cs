/*
 * Slides a UI panel horizontally by one panel width between an open and a closed position. Setup
 * runs once, from Start or the first SetState, and derives both positions from where the panel
 * sits at that moment and whether it is marked open. SetState then either snaps there or flags a
 * move that UpdateMove advances each frame. Subclasses react through FullyOpened and FullyClosed,
 * which fire on arrival or at once on a snap.
 */
using UnityEngine;

public class SC_MovePanel : MonoBehaviour
{
    protected RectTransform rect;
    protected float elementWidth;
    protected Vector2 startPosition;

    public float fullyOpenedIn_s = 0.25f;
    protected float moveSpeed = 100;

    public KeyCode debugToggleKey;
    public KeyCode debugToggleSnapKey;

    [SerializeField]
    protected bool isOpen = true;


    /// <summary>
    /// True until the first Setup call; it keeps SetupPanel and RecalcSpeed from running twice.
    /// </summary>
    protected bool setup = true;

    protected bool target;
    protected bool moving;
    protected float openX;
    protected float closedX;

    public bool IsOpened
    {
        get
        {
            return isOpen;
        }
    }
    public bool FullOpen
    {
        get
        {
            return isOpen && !moving;
        }
    }
    public bool FullClosed
    {
        get
        {
            return !isOpen && !moving;
        }
    }

    protected virtual void FullyClosed() { }

    protected virtual void FullyOpened() { }

    protected virtual void SetupPanel()
    {
        rect = gameObject.GetComponent<RectTransform>();
        elementWidth = rect.sizeDelta.x;
        startPosition = rect.anchoredPosition;
        // The starting position counts as whichever state isOpen says; e.g. x = 100 with width 300
        // gives open 100 and closed -200 when marked open, or open 400 and closed 100 when marked
        // closed.
        openX = isOpen ? startPosition.x : startPosition.x + elementWidth;
        closedX = isOpen ? startPosition.x - elementWidth : startPosition.x;
        if (isOpen)
        {
            FullyOpened();
        }
        else
        {
            FullyClosed();
        }
    }

    public virtual void ToggleState(bool snap = false)
    {
        SetState(!isOpen, snap);
    }

    public virtual void SetState(bool opened, bool snap = false)
    {
        Setup();
        isOpen = opened;
        // A speed of zero or less also snaps, so the panel never waits on movement that cannot
        // happen.
        if (snap || moveSpeed <= 0)
        {
            moving = false; //if we were moving, stop.
            if (opened)
            {
                FullyOpened();
            }
            else
            {
                FullyClosed();
            }
            rect.anchoredPosition = new Vector2(opened ? openX : closedX, startPosition.y);
        }
        else
        {
            moving = true;
        }
    }

    protected virtual void UpdateMove()
    {
        if (moving)
        {
            // Opening moves toward larger x and closing toward smaller x; a reversal mid-slide
            // continues from the current position.
            float dir = (isOpen ? 1 : -1);
            float moveBy = Time.deltaTime * moveSpeed * dir;
            Vector2 newPos = rect.anchoredPosition + new Vector2(moveBy, 0);
            if (isOpen)
            {
                if (newPos.x >= openX)
                {
                    newPos.x = openX;
                    moving = false;
                    FullyOpened();
                }
            }
            else
            {
                if (newPos.x <= closedX)
                {
                    newPos.x = closedX;
                    moving = false;
                    FullyClosed();
                }
            }

            rect.anchoredPosition = newPos;
        }
    }

    protected virtual void RecalcSpeed()
    {
        // One panel width per fullyOpenedIn_s seconds: width 300 with 0.25 s gives 1200 units per
        // second.
        moveSpeed = elementWidth * (1f / fullyOpenedIn_s);
    }

    public void Setup()
    {
        if (setup)
        {
            setup = false;
            SetupPanel();
            RecalcSpeed();
        }
    }

    protected virtual void Start()
    {
        Setup();
    }

    protected virtual void Update()
    {
        UpdateMove();

        if (Input.GetKeyDown(debugToggleKey))
        {
            ToggleState();
        }
        else
        {
            if (Input.GetKeyDown(debugToggleSnapKey))
            {
                ToggleState(true);
            }
        }
    }
}
