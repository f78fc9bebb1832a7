/*
 * Sets the application window size through one shared, lazily created ResolutionApplier, and
 * relays its change event to each enabled component's UnityEvent. Each component requests its
 * desired size at Start and the 512 by 250 defaults on quit.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


using SG;

public class SC_ResolutionManager : MonoBehaviour
{
    public class ResolutionApplier
    {
        public event EventHandler ResolutionChanged;

        protected virtual void OnResolutionChanged(EventArgs e)
        {
            EventHandler handler = ResolutionChanged;
            handler?.Invoke(this, e);
        }

        public bool SetScreenResolution(int w, int h)
        {
            // Acts only when the window differs from the request; a width or height of zero or
            // less is replaced by the display's current resolution, and the window stays
            // non-fullscreen. E.g. SetScreenResolution(0, 250) on a 1920 by 1080 display with a
            // 512-wide window requests 1920 by 250.
            if ((Screen.height != h) || (Screen.width != w))
            {
                int newW = w > 0 ? w : Screen.currentResolution.width;
                int newH = h > 0 ? h : Screen.currentResolution.height;
                Screen.SetResolution(newW, newH, false);
                OnResolutionChanged(null);
                return true;
            }
            return false;
        }
    }
    private static ResolutionApplier instance;

    public static ResolutionApplier Instance()
    {
        if(instance == null)
        {
            instance = new ResolutionApplier();
        }

        return instance;
    }

    public int desiredWidth = 512;
    public int desiredheight = 250;

    public const int defaultWidth = 512;
    public const int defaultHeight = 250;

    /// <summary>
    /// Display resolution from Screen.currentResolution, not the window size.
    /// </summary>
    public static int ScreenWidth { get { return Screen.currentResolution.width; } }

    public static int ScreenHeigth { get { return Screen.currentResolution.height; } }

    public static bool SetScreenResolution(int w, int h)
    {
        return Instance().SetScreenResolution(w,h);
    }

    public UnityEvent resolutionChanged = new UnityEvent();

    private void SC_ResolutionManager_ResolutionChanged(object sender, EventArgs e)
    {
        resolutionChanged.Invoke();
    }

    void OnEnable()
    {
        // Subscribed on enable and removed on disable, so a disabled component no longer raises
        // resolutionChanged.
        Instance().ResolutionChanged += SC_ResolutionManager_ResolutionChanged;
    }

    void OnDisable()
    {
        Instance().ResolutionChanged -= SC_ResolutionManager_ResolutionChanged;
    }

    // Start is called before the first frame update
    void Start()
    {
        SetScreenResolution(desiredWidth, desiredheight);
    }

    void OnApplicationQuit()
    {
        //resume this thingy to normal.
        SetScreenResolution(defaultWidth, defaultHeight);
    }

}
