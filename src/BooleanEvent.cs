using UnityEngine.Events;

/// <summary>
/// An event with a bool, raised by a view model and heard by the views bound to it.
/// </summary>
public class BooleanEvent : UnityEvent<bool>
{
}
