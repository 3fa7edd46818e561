/*
 * Keeps the open message boxes as a stack of names, with the top one shown, each name's arguments
 * in a dictionary, and optional open and close hooks per name. Open pushes a name and fires its
 * hook. Close takes a name out wherever it sits in the stack, then runs its close hook and result
 * callback. After each change every bound property is re-notified, so views follow CurrentOpenMSG
 * and CurrentArgs.
 */
using System;
using System.Collections.Generic;
using Dravetix.DataBinding;
using UnityEngine;

public enum MessageBoxResult
{
    None,
    Yes,
    No,
    Ok,
    Cancel,
    Close,
    Quit,
    Dummy,
}

/// <summary>
/// Opens the named message boxes, one over another, and hands the answer to the opener's callback.
/// The open box's buttons are bound to YesCommand and NoCommand (binding source "MessageBox").
/// </summary>
public class MessageBoxManager : BindableMonoBehaviour
{
    public class MessageBoxArgs
    {
        public string titleText;
        public string messageText;
        public string yesText;
        public string noText;
        public string iconName;
        public string count;
        public bool onlyYesButton;
        public Action<MessageBoxResult> resultCallback;
    }

    private class StateEvent
    {
        public Action onOpen;
        public Action onClose;
    }

    private static MessageBoxManager instance;
    /// <summary>
    /// Uses the manager found in the scene, or else builds one on a new object that is kept across
    /// scene loads.
    /// </summary>
    public static MessageBoxManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType<MessageBoxManager>();
                if (!instance)
                {
                    var go = new GameObject(nameof(MessageBoxManager));
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<MessageBoxManager>();
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// The top is the box shown; a name pushed twice appears twice, while openArgs holds only its
    /// latest arguments.
    /// </summary>
    private readonly Stack<string> msgboxNameStack = new Stack<string>();
    private readonly Dictionary<string, MessageBoxArgs> openArgs = new Dictionary<string, MessageBoxArgs>();
    private readonly Dictionary<string, StateEvent> stateEvents = new Dictionary<string, StateEvent>();
    private bool initialized;

    public Stack<string> MsgboxNameStack => msgboxNameStack;

    public string CurrentOpenMSG => msgboxNameStack.Count == 0 ? null : msgboxNameStack.Peek();

    public MessageBoxArgs CurrentArgs => CurrentOpenMSG != null && openArgs.TryGetValue(CurrentOpenMSG, out var args) ? args : null;

    public ICommand YesCommand { get; private set; }
    public ICommand NoCommand { get; private set; }

    /// <summary>
    /// Runs only once, and Open calls it, so the commands and the binding source exist before any
    /// box is shown; both commands close whatever box is on top.
    /// </summary>
    public void Initalize()
    {
        if (initialized)
        {
            return;
        }
        initialized = true;
        YesCommand = new RelayCommand(() => CloseCurrentMessagebox(false, MessageBoxResult.Yes));
        NoCommand = new RelayCommand(() => CloseCurrentMessagebox(false, MessageBoxResult.No));
        BindUtility.AddSource(this, "MessageBox");
    }

    public void Open(string name, MessageBoxArgs args)
    {
        Initalize();
        openArgs[name] = args;
        msgboxNameStack.Push(name);
        // Properties are notified before the open hook runs, so the hook already sees the new box
        // as current.
        NotifyAllPropertiesChanged();
        if (stateEvents.TryGetValue(name, out var stateEvent))
        {
            stateEvent.onOpen?.Invoke();
        }
    }

    /// <summary>
    /// Closes the box of that name and hands the result to its callback once; closing a box that
    /// isn't open does nothing.
    /// </summary>
    public void Close(string name, bool closeWithBackKey = false, MessageBoxResult result = MessageBoxResult.None)
    {
        if (!openArgs.TryGetValue(name, out var args))
        {
            return;
        }
        openArgs.Remove(name);
        // A list copied from a stack lists the top first, and Remove drops the first match, so the
        // topmost copy of the name goes; pushing from the end back restores the order. For
        // example, with A on top of B on top of C, closing B turns [A,B,C] into [A,C], then C and
        // A are pushed and A stays on top.
        var names = new List<string>(msgboxNameStack);
        names.Remove(name);
        msgboxNameStack.Clear();
        for (int i = names.Count - 1; i >= 0; i--)
        {
            msgboxNameStack.Push(names[i]);
        }
        NotifyAllPropertiesChanged();
        // The hooks and the callback run only after the box is gone from both collections, so a
        // callback may open the next box straight away.
        if (stateEvents.TryGetValue(name, out var stateEvent))
        {
            stateEvent.onClose?.Invoke();
        }
        args?.resultCallback?.Invoke(result);
    }

    public void CloseCurrentMessagebox(bool closeWithBackKey = false, MessageBoxResult result = MessageBoxResult.None)
    {
        if (CurrentOpenMSG != null)
        {
            Close(CurrentOpenMSG, closeWithBackKey, result);
        }
    }

    /// <summary>
    /// Hides the boxes still shown after their names were cleared, without any callback.
    /// </summary>
    public void VirtualCloseCurrentMsgBox()
    {
        // The keys are copied first, because removing from a dictionary while enumerating it
        // throws.
        foreach (var name in new List<string>(openArgs.Keys))
        {
            if (!msgboxNameStack.Contains(name))
            {
                openArgs.Remove(name);
                if (stateEvents.TryGetValue(name, out var stateEvent))
                {
                    stateEvent.onClose?.Invoke();
                }
            }
        }
        NotifyAllPropertiesChanged();
    }

    public void RegisterStateEvent(string name, Action onOpen, Action onClose = null)
    {
        if (!stateEvents.TryGetValue(name, out var stateEvent))
        {
            stateEvent = new StateEvent();
            stateEvents.Add(name, stateEvent);
        }
        // Handlers add up: registering the same one twice runs it twice, and a null onClose adds
        // nothing.
        stateEvent.onOpen += onOpen;
        stateEvent.onClose += onClose;
    }
}
