using UnityEngine;
using UnityEngine.EventSystems;
using System;

/// <summary> A GameObject that can be clicked using the UnityEvent system. </summary>
public class SC_ClickableArea : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Carries the raw pointer data to listeners of Clicked, so they can read which button was used
    /// and where the click landed.
    /// </summary>
    public class SC_ClickEvent : EventArgs
    {
        public PointerEventData ClickData { get; protected set; }
        public SC_ClickEvent(PointerEventData ped)
        {
            ClickData = ped;
        }
    }

    public delegate void ClickMeHandler(object source, SC_ClickEvent args);

    public event ClickMeHandler Clicked;
    protected virtual void OnAreaClicked(PointerEventData click)
    {
        // Copy the delegate to a local first, so a listener removing itself between the null check
        // and the call cannot make the call hit null.
        ClickMeHandler handler = Clicked;
        if (handler != null) // If no one is listening, don't call it - creates an exception
        {
            handler(this, new SC_ClickEvent(click));
        }
    }

    public virtual void OnPointerClick(PointerEventData ped) //For Triggers/EventSystems 
    {
        OnAreaClicked(ped);
    }
}
