// The host's typed commands: show the screen as text, and drive its widgets as a user would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Commands
{
    /// <summary> Runs one command line. Returns how long further commands wait (wait SECONDS), else 0. </summary>
    public static float Run(string line)
    {
        // Surrounding spaces are trimmed first, so a blank line or one whose first visible
        // character is '#' does nothing and returns 0, which holds no later command.
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return 0;
        // Word takes the first word off `line` each time it is called. `rest` keeps everything
        // after the command, spaces included, and click, rightclick, hover and unhover use it
        // whole. type and set take a one-word `name` and the remainder as `value`. For example,
        // "set Panel/Volume 0.5" gives command "set", rest "Panel/Volume 0.5", name "Panel/Volume"
        // and value "0.5".
        string command = Word(ref line), rest = line, name = Word(ref line), value = line;
        try
        {
            switch (command)
            {
                case "show": Show(); break;
                case "scene": Console.WriteLine("scene " + SceneManager.GetActiveScene().name); break;
                case "quit": Application.Quit(); break;
                case "wait":
                    // The number is parsed with the invariant culture, so "0.5" works under any
                    // system locale. The seconds are returned to the caller as a hold; Program.Run
                    // adds them to its holdUntil time.
                    if (float.TryParse(name, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) return seconds;
                    Console.WriteLine("[Host] wait needs seconds");
                    break;
                case "key":
                    // With ignoreCase set to true, "space" and "Space" are both accepted.
                    // Enum.TryParse also accepts a bare number such as "9999", and IsDefined
                    // rejects any value that names no KeyCode.
                    if (Enum.TryParse(name, true, out KeyCode key) && Enum.IsDefined(key)) Engine.PressKey(key);
                    else Console.WriteLine("[Host] unknown key " + name);
                    break;
                case "click": Click(rest, PointerEventData.InputButton.Left); break;
                case "rightclick": Click(rest, PointerEventData.InputButton.Right); break;
                case "hover": Hover(rest, true); break;
                case "unhover": Hover(rest, false); break;
                case "type": Type(name, value); break;
                case "set": Set(name, value); break;
                default: Console.WriteLine("[Host] unknown command " + command); break;
            }
        }
        catch (Exception e) { Debug.LogException(e); }
        // An exception thrown by any command is logged by the catch above instead of escaping, so
        // control reaches here and the player loop keeps running.
        return 0;
    }

    /// <summary>
    /// Splits at the first space. The rest is TrimStart-ed, so several spaces between words count
    /// as one. With no space left, the whole line is the word and `line` becomes "". For example,
    /// "a  b c" returns "a" and leaves "b c".
    /// </summary>
    static string Word(ref string line)
    {
        int space = line.IndexOf(' ');
        string word = space < 0 ? line : line.Substring(0, space);
        line = space < 0 ? "" : line.Substring(space + 1).TrimStart();
        return word;
    }

    // ---- show

    /// <summary> The window size, then the active objects that show something, as an indented tree. </summary>
    public static void Show()
    {
        StringBuilder screen = new StringBuilder();
        screen.Append("window ").Append(Screen.width).Append(" x ").Append(Screen.height).Append('\n');
        foreach (GameObject root in Engine.RootObjects()) screen.Append(Tree(root.transform, 0));
        // `screen` already ends in '\n', and WriteLine adds another, so the screen text is
        // followed by an empty line.
        Console.WriteLine(screen.ToString()); // a blank line ends the screen
    }

    /// <summary>
    /// Children are built before the node itself, so a node with nothing to show is still printed
    /// when some descendant shows something. An inactive object, or one wholly outside the window,
    /// is dropped together with its whole subtree. Each depth level indents by two spaces.
    /// </summary>
    static string Tree(Transform t, int depth)
    {
        if (!t.gameObject.activeInHierarchy || !InWindow(t)) return "";
        StringBuilder children = new StringBuilder();
        foreach (Transform child in t) children.Append(Tree(child, depth + 1));
        string shows = Shows(t.gameObject);
        if (shows.Length == 0 && children.Length == 0) return "";
        return new string(' ', depth * 2) + t.name + (shows.Length > 0 ? ": " + shows : "") + "\n" + children;
    }

    /// <summary> What an object's enabled widgets hold, e.g. Text "Hi", Button interactable=false, Slider 0.5 [0..1]. </summary>
    static string Shows(GameObject go)
    {
        List<string> parts = new List<string>();
        foreach (Component c in go.GetComponents<Component>())
        {
            // Disabled Behaviours are skipped. Components that are not Behaviours are always
            // looked at.
            if (c is Behaviour b && !b.enabled) continue;
            string off = c is Selectable s && !s.interactable ? " interactable=false" : "";
            switch (c)
            {
                // Empty texts and Images without a sprite add nothing, so an object holding only
                // those shows nothing.
                case Text text when text.text.Length > 0: parts.Add("Text " + Quote(text.text)); break;
                case TextMesh mesh when mesh.text.Length > 0: parts.Add("TextMesh " + Quote(mesh.text)); break;
                case Image image when image.sprite != null: parts.Add("Image " + image.sprite.name); break;
                case Button _: parts.Add("Button" + off); break;
                case Toggle toggle: parts.Add("Toggle " + (toggle.isOn ? "on" : "off") + off); break;
                case Slider slider: parts.Add("Slider " + Number(slider.value) + " [" + Number(slider.minValue) + ".." + Number(slider.maxValue) + "]" + off); break;
                case InputField field: parts.Add("InputField " + Quote(field.text) + off); break;
                case Dropdown drop:
                    // A dropdown value at or beyond the option count prints empty quotes instead
                    // of throwing.
                    string option = drop.value < drop.options.Count ? drop.options[drop.value].text : null;
                    parts.Add("Dropdown " + drop.value + " " + Quote(option ?? "") + off);
                    break;
            }
        }
        return string.Join(", ", parts);
    }

    /// <summary> False for an object wholly outside the window (centred on the origin), as a panel slid out of view. </summary>
    static bool InWindow(Transform t)
    {
        // Any Transform that is not a RectTransform counts as inside the window. For a
        // RectTransform, the world rectangle is its sizeDelta scaled by lossyScale and placed by
        // its pivot; it is then checked for overlap with a window centred on the origin. For
        // example, width 100, scale 1, pivot 0.5 and x 0 give the span -50..50, which overlaps
        // -400..400 on an 800-pixel-wide screen.
        if (!(t is RectTransform r)) return true;
        Vector3 at = r.position, scale = r.lossyScale;
        float w = r.sizeDelta.x * scale.x, h = r.sizeDelta.y * scale.y, left = at.x - r.pivot.x * w, bottom = at.y - r.pivot.y * h;
        return left < Screen.width / 2f && left + w > -Screen.width / 2f && bottom < Screen.height / 2f && bottom + h > -Screen.height / 2f;
    }

    /// <summary>
    /// Carriage returns are dropped and newlines written as \n, so a multi-line text stays on one
    /// output line and cannot print the empty line that follows the screen.
    /// </summary>
    static string Quote(string s) { return "\"" + s.Replace("\r", "").Replace("\n", "\\n") + "\""; }
    /// <summary>
    /// Prints at most three decimals with a '.' separator: 1 prints as "1", 0.5 as "0.5" and
    /// 0.12345 as "0.123".
    /// </summary>
    static string Number(float f) { return f.ToString("0.###", CultureInfo.InvariantCulture); }

    // ---- finding objects

    /// <summary> The first active object, in tree order, whose path ends with NAME ("a/b/c" or just "c").
    /// A part "b#N" picks the N-th of the objects named b that the path fits, in the order show lists them. </summary>
    public static GameObject Find(string name)
    {
        // A part "b#N" loses its suffix, and N and that part's position are remembered. The '#'
        // must come after the first character, and a suffix that is not a number leaves the part
        // unchanged. If several parts carry a number, the last one wins. Without any, `at` is the
        // last part and `nth` is 1.
        string[] path = name.Split('/');
        int nth = 1, at = path.Length - 1;
        for (int i = 0; i < path.Length; i++)
        {
            int hash = path[i].LastIndexOf('#');
            if (hash > 0 && int.TryParse(path[i].Substring(hash + 1), out int n))
            {
                path[i] = path[i].Substring(0, hash);
                nth = n;
                at = i;
            }
        }
        List<GameObject> hits = new List<GameObject>();
        // Collects every matching object in depth-first order, across all root objects.
        foreach (GameObject root in Engine.RootObjects()) Find(root.transform, path, hits);
        List<Transform> picked = new List<Transform>();
        // Each hit is walked up to its ancestor at the numbered part, and those ancestors are
        // counted once each, in order. The hit that completes the count is returned. For example,
        // "list#2/label" returns the first label under the second matching list.
        foreach (GameObject hit in hits)
        {
            Transform t = hit.transform;
            for (int i = path.Length - 1; i > at; i--) t = t.parent;
            if (!picked.Contains(t)) picked.Add(t);
            if (picked.Count == nth) return hit;
        }
        Console.WriteLine("[Host] no active object " + name);
        return null;
    }

    static void Find(Transform t, string[] path, List<GameObject> hits)
    {
        // An inactive object is skipped along with its children.
        if (!t.gameObject.activeInHierarchy) return;
        Transform up = t;
        // Compares the last path part with this object, then earlier parts with each parent in
        // turn. The object is added only when part 0 also matches, so the path may begin at any
        // depth.
        for (int i = path.Length - 1; i >= 0 && up != null && up.name == path[i]; i--, up = up.parent)
            if (i == 0) hits.Add(t.gameObject);
        foreach (Transform child in t) Find(child, path, hits);
    }

    // ---- pointer events, as Unity's EventSystem sends them

    static PointerEventData Pointer(GameObject go, PointerEventData.InputButton button)
    {
        Vector3 at = go.transform.position;
        // The pointer position is the object's world x and y.
        return new PointerEventData(EventSystem.current) { button = button, position = new Vector2(at.x, at.y) };
    }

    /// <summary> Live handlers of one kind on an object. </summary>
    static List<T> Handlers<T>(GameObject go)
    {
        List<T> found = new List<T>();
        foreach (T h in go.GetComponents<T>())
            if (!(h is Behaviour b) || b.isActiveAndEnabled) found.Add(h);
        return found;
    }

    /// <summary> The click goes to the nearest object, from NAME up, that handles clicks. </summary>
    static void Click(string name, PointerEventData.InputButton button)
    {
        GameObject go = Find(name);
        if (go == null) return;
        PointerEventData data = Pointer(go, button);
        // Walks up from the named object and stops at the first object with live click handlers.
        // Every handler there receives the same event, and objects further up get nothing.
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            List<IPointerClickHandler> handlers = Handlers<IPointerClickHandler>(t.gameObject);
            if (handlers.Count == 0) continue;
            Button b = t.GetComponent<Button>();
            // A left click on a Button that is not interactable only logs a note; the handlers
            // still receive the click.
            if (b != null && button == PointerEventData.InputButton.Left && !b.IsInteractable()) Console.WriteLine("[Host] " + name + " is not interactable");
            foreach (IPointerClickHandler h in handlers) Send(() => h.OnPointerClick(data));
            return;
        }
        Console.WriteLine("[Host] nothing to click on " + name);
    }

    /// <summary> Pointer enter or exit, sent to the object and each of its parents. </summary>
    static void Hover(string name, bool enter)
    {
        GameObject go = Find(name);
        if (go == null) return;
        PointerEventData data = Pointer(go, PointerEventData.InputButton.Left);
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            // Unlike a click, enter and exit events go to every level from the object up to the
            // root.
            if (enter) foreach (IPointerEnterHandler h in Handlers<IPointerEnterHandler>(t.gameObject)) Send(() => h.OnPointerEnter(data));
            else foreach (IPointerExitHandler h in Handlers<IPointerExitHandler>(t.gameObject)) Send(() => h.OnPointerExit(data));
        }
    }

    static void Send(Action handler)
    {
        // Each handler runs in its own try, so one that throws does not stop the others.
        try { handler(); }
        catch (Exception e) { Debug.LogException(e); }
    }

    // ---- typing and setting values

    static T Widget<T>(string name) where T : Selectable
    {
        // Returns null when Find failed, after Find has already logged it. When the component is
        // missing, it logs and returns null. When the widget is inactive or not interactable, it
        // also logs and returns null.
        GameObject go = Find(name);
        T widget = go != null ? go.GetComponent<T>() : null;
        if (go != null && widget == null) Console.WriteLine("[Host] " + name + " has no " + typeof(T).Name);
        else if (widget != null && !(widget.IsActive() && widget.IsInteractable()))
        {
            Console.WriteLine("[Host] " + name + " is not interactable");
            return null;
        }
        return widget;
    }

    static void Type(string name, string text)
    {
        InputField field = Widget<InputField>(name);
        if (field == null) return;
        field.text = text;
        // Assigns the text, then fires onEndEdit with the field's text, so listeners run as they
        // would after a user finished editing.
        field.onEndEdit.Invoke(field.text);
    }

    /// <summary> Slider or scrollbar value, toggle on/off/true/false, dropdown index or option text, input field text. </summary>
    static void Set(string name, string value)
    {
        Selectable widget = Widget<Selectable>(name);
        // The value is parsed once. The Slider and Scrollbar cases use it only when it is a
        // number, and a non-number falls through to the message at the end.
        bool isNumber = float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float number);
        switch (widget)
        {
            case null: return;
            case Slider slider when isNumber: slider.value = number; return;
            case Scrollbar bar when isNumber: bar.value = number; return;
            case InputField field: field.text = value; return;
            // Only these four words, exactly as written, set a toggle. Any other value reaches the
            // message.
            case Toggle toggle when value == "on" || value == "true" || value == "off" || value == "false":
                toggle.isOn = value == "on" || value == "true";
                return;
            case Dropdown drop:
                // Option text is matched first, ignoring case. A number is taken as an index only
                // when no option text matches and it lies in 0..Count-1. So with options "2", "5"
                // and "9", the value "2" selects index 0.
                int index = drop.options.FindIndex(o => string.Equals(o.text, value, StringComparison.OrdinalIgnoreCase));
                if (index < 0 && int.TryParse(value, out int i) && i >= 0 && i < drop.options.Count) index = i;
                if (index >= 0)
                {
                    drop.value = index;
                    return;
                }
                // Reaches the message when no option text matched and the value was no valid
                // index.
                break;
        }
        Console.WriteLine("[Host] cannot set " + name + " to " + value);
    }
}
