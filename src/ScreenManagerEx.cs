/*
 * Tracks the menu flow as a stack of state names and raises each name's enter and exit handlers as
 * states are pushed and popped. Pushing exits the old top and enters the new one; popping exits
 * the top and enters the state below. Beside the stack it keeps the open panels, a set of keys
 * that hold input off, and a canvas flag, which the Player's commands read before touching the
 * screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A stack of named screen states (menus), with enter and exit events per state, the panels open
/// over them, and the keys that block input.
/// </summary>
public class ScreenManagerEx : MonoBehaviour
{
    private static ScreenManagerEx instance;
    /// <summary>
    /// Uses the same lookup as MessageBoxManager: the scene's instance, or else a new one kept
    /// across scene loads.
    /// </summary>
    public static ScreenManagerEx Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType<ScreenManagerEx>();
                if (!instance)
                {
                    var go = new GameObject(nameof(ScreenManagerEx));
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<ScreenManagerEx>();
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// A saved copy of the screen states, kept by GlobalManager.
    /// </summary>
    public class StateMemento
    {
    }

    private class StateEvent
    {
        public Action onEnter;
        public Action onExit;
    }

    public EventSystem eventSystem;

    /// <summary>
    /// A list used as a stack with the last item on top, so States reads from bottom to top.
    /// </summary>
    private readonly List<string> stateStack = new List<string>();
    private readonly List<string> openPanels = new List<string>();
    private readonly HashSet<string> inputLocks = new HashSet<string>();
    private readonly Dictionary<string, StateEvent> stateEvents = new Dictionary<string, StateEvent>();
    private bool initialized;

    public IList<string> States => stateStack;
    public IList<string> Panels => openPanels;
    public bool InputEnabled => inputLocks.Count == 0;
    public bool CanvasActive { get; private set; } = true;

    /// <summary>
    /// Called by every scene that shows screens; only the first call starts an empty stack.
    /// </summary>
    public void Initialize()
    {
        if (initialized)
        {
            return;
        }
        initialized = true;
        stateStack.Clear();
        openPanels.Clear();
    }

    public void PushState(string stateName)
    {
        // Exit fires while the old state is still the top, before the new one is added; the same
        // name may be pushed twice, which fires its exit and then its enter.
        var previous = GetPeekStateName();
        if (previous != null)
        {
            Raise(previous, false);
        }
        stateStack.Add(stateName);
        Raise(stateName, true);
    }

    public void PopState()
    {
        var current = GetPeekStateName();
        if (current == null)
        {
            return;
        }
        // The state is removed before its exit fires, so an exit handler already sees the state
        // below as the top; popping an empty stack does nothing.
        stateStack.RemoveAt(stateStack.Count - 1);
        Raise(current, false);
        var next = GetPeekStateName();
        if (next != null)
        {
            Raise(next, true);
        }
    }

    public string GetPeekStateName()
    {
        return stateStack.Count == 0 ? null : stateStack[stateStack.Count - 1];
    }

    public void OpenPanel(string panelName)
    {
        // Panels are kept unique, so a panel opened twice needs only one close.
        if (!openPanels.Contains(panelName))
        {
            openPanels.Add(panelName);
        }
    }

    public void ClosePanel(string panelName)
    {
        openPanels.Remove(panelName);
    }

    /// <summary>
    /// Input is blocked while any key holds it off.
    /// </summary>
    public void SetInputState(string key, bool enable)
    {
        // The keys form a set: holding the same key off twice is undone by one enable, while two
        // keys both need enabling. For example, locks "a" and "b" keep InputEnabled false until
        // both are removed.
        if (enable)
        {
            inputLocks.Remove(key);
        }
        else
        {
            inputLocks.Add(key);
        }
    }

    public void SetCanvasActive(bool active)
    {
        CanvasActive = active;
    }

    public void RegisterStateEvent(string stateName, Action onEnter, Action onExit = null)
    {
        if (!stateEvents.TryGetValue(stateName, out var stateEvent))
        {
            stateEvent = new StateEvent();
            stateEvents.Add(stateName, stateEvent);
        }
        stateEvent.onEnter += onEnter;
        stateEvent.onExit += onExit;
    }

    public void UnregisterStateEvent(string stateName, Action onEnter, Action onExit = null)
    {
        if (stateEvents.TryGetValue(stateName, out var stateEvent))
        {
            // Removing a handler that was never added leaves the other handlers as they are.
            stateEvent.onEnter -= onEnter;
            stateEvent.onExit -= onExit;
        }
    }

    private void Raise(string stateName, bool enter)
    {
        if (stateEvents.TryGetValue(stateName, out var stateEvent))
        {
            (enter ? stateEvent.onEnter : stateEvent.onExit)?.Invoke();
        }
    }
}
