using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A panel that MutexPanelsManager shows and hides; showing one hides the others of its group.
/// m_InterruptTouch makes the panel take every touch while shown; m_BlockTouch keeps the touches
/// over the panel from the scene behind it.
/// </summary>
public abstract class MutexPanelBase : MonoBehaviour
{
    public bool m_InterruptTouch;
    public bool m_BlockTouch;

    public abstract int GetMutexGroup();
    public abstract void OpenPanelInstant();
    public abstract bool OpenPanel();
    public abstract void ClosePanelInstant();
    public abstract bool ClosePanel();

    /// <summary>
    /// For a panel that is not shown (it may still be fading out). Returns 1 to interrupt the touch.
    /// </summary>
    public abstract int CumulateBlockedTouchEvent(ref Dictionary<int, MyTouchEvent> pointEvents, ref Dictionary<int, MyTouchEvent.POINTER_EVENT_TYPE> exceptPoint);

    /// <summary>
    /// For a shown panel. Returns 1 to interrupt the touch.
    /// </summary>
    public abstract int ProcessTouchEvent(ref Dictionary<int, MyTouchEvent> pointEvents, ref Dictionary<int, MyTouchEvent.POINTER_EVENT_TYPE> exceptPoint);
}
