using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Android's back key (Escape): runs the latest added event, unless the manager is blocked.
/// </summary>
public class AndroidInputManager : MonoBehaviour
{
    public static bool blockedManager;

    static readonly List<Action> events = new List<Action>();

    public static void addEvent(Action action)
    {
        events.Add(action);
    }

    public static void removeEvent(Action action)
    {
        events.Remove(action);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !blockedManager && events.Count > 0)
        {
            events[events.Count - 1]();
        }
    }
}
