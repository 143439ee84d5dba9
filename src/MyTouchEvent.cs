using UnityEngine;

/// <summary>
/// One finger's event for the current frame, kept by WindowTouchEventProcessor under its finger id.
/// A class, so callers can change PointerEvent through the dictionary.
/// </summary>
public class MyTouchEvent
{
    public enum POINTER_EVENT_TYPE
    {
        PT_DOWN,
        PT_MOVE,
        PT_UP,
        PT_CLICK
    }

    public POINTER_EVENT_TYPE PointerEvent { get; set; }

    /// <summary>
    /// Screen pixels, origin bottom-left.
    /// </summary>
    public Vector2 Position { get; set; }

    /// <summary>
    /// Time and place of the PT_DOWN, for telling a click from a drag.
    /// </summary>
    public float DownTime { get; set; }
    public Vector2 DownPosition { get; set; }
}
