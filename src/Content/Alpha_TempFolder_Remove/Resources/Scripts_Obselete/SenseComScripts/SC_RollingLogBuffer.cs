using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps tabs on the latest messages (10 by default) and shows them in a text element.
/// Once you reach more than that, it deletes the oldest one.
/// </summary>
public class SC_RollingLogBuffer : MonoBehaviour
{
    [SerializeField] int maxLines = 10;
    [SerializeField] bool latestOnTop = true;

    [SerializeField] Text textElement;
    private readonly Queue<string> lines = new Queue<string>();
    

    public void Log(string message)
    {
        // Null or empty messages are dropped and take up no line.
        if (string.IsNullOrEmpty(message))
        {
            return;
        }

        lines.Enqueue(message);

        // A while loop rather than an if, so lowering maxLines at runtime trims several lines at
        // once. A maxLines of 0 or less leaves the queue empty.
        while (lines.Count > maxLines)
        {
            lines.Dequeue();
        }

        RefreshText();
    }

    public void Clear()
    {
        lines.Clear();
        RefreshText();
    }

    private void RefreshText()
    {
        // Without a text element, lines are still buffered and show up once one is assigned.
        if (textElement == null)
        {
            return;
        }

        if (latestOnTop)
        {
            // Reverse a copy, so the queue keeps oldest-first order for Dequeue.
            string[] reversed = lines.ToArray();
            System.Array.Reverse(reversed);
            textElement.text = string.Join("\n", reversed);
        }
        else
        {
            textElement.text = string.Join("\n", lines);
        }
    }
}
