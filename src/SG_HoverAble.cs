using UnityEngine;
using UnityEngine.EventSystems;

///Monobehaviour component that dispatches a hover event when the mouse hovers over this object - and clears it when the mouse isn't on it anymore.
public class SG_HoverAble : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public bool HoveredOver { get; private set; }

    public SC_DevicePanel panel;

    public float hoverTimeout = 0.2f;

    private float appearTime;

    // Use this for initialization
    void Start()
    {
        if (panel == null)
            panel = transform.parent.GetComponent<SC_DevicePanel>();
    }

    // Update is called once per frame
    void Update()
    {
        // Counting stops once the timeout is passed, so the tooltip is not re-requested every
        // frame of a long hover.
        if (HoveredOver && appearTime <= hoverTimeout)
        {
            appearTime += Time.deltaTime;
            if (appearTime >= hoverTimeout)
            {
                if (panel)
                {
                    this.panel.SetTooltip(true);
                }
            }
        }
    }

    /// Sends messages to the owner SC_DevicePanel before resetting its own state.
    public void EndHover()
    {
        HoveredOver = false;
        // Reset so the next hover waits the full timeout again.
        appearTime = 0;
        if (panel)
        {
            this.panel.SetTooltip(false);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        HoveredOver = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        EndHover();
    }

    private void OnDisable()
    {
        // Disabling counts as the pointer leaving, so the tooltip is hidden.
        EndHover();
    }

    public void OnPointerClick(PointerEventData ped)
    {
        // Only right clicks open the menu; other buttons are ignored.
        if (ped.button == PointerEventData.InputButton.Right)
        {
            if (panel != null)
            {
                this.panel.SetRightClickMenu(true);
            }
        }
    }
}
