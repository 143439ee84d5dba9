using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Turns the frame's touches into one MyTouchEvent per finger. Only a touch that begins inside the
/// input rect is taken: PT_DOWN, then PT_MOVE while it moves or rests, then PT_CLICK or PT_UP.
/// </summary>
public class WindowTouchEventProcessor : MonoBehaviour
{
    public Dictionary<int, MyTouchEvent> m_PointEvents = new Dictionary<int, MyTouchEvent>();

    /// <summary>
    /// A touch that ends within this many seconds and pixels of its start is a click.
    /// </summary>
    public float m_ClickTime = 0.3f;
    public float m_ClickDistance = 10.0f;

    private Rect m_InputRect = new Rect();
    private HashSet<int> m_SeenPoints = new HashSet<int>();
    private List<int> m_DeadPoints = new List<int>();

    public void SetInputRect(Rect rect)
    {
        m_InputRect = rect;
    }

    /// <summary>
    /// Only a Began touch makes an entry, so a finger dropped by ClearEvent or begun outside the
    /// rect gives nothing until it lifts and touches again. A finger that vanished with no end
    /// gives PT_UP.
    /// </summary>
    public void UpdatePointers(Touch[] touches)
    {
        m_SeenPoints.Clear();
        foreach (Touch touch in touches)
        {
            m_SeenPoints.Add(touch.fingerId);
            MyTouchEvent evt;
            if (touch.phase == TouchPhase.Began)
            {
                m_PointEvents.Remove(touch.fingerId);
                if (m_InputRect.Contains(touch.position))
                {
                    evt = new MyTouchEvent();
                    evt.PointerEvent = MyTouchEvent.POINTER_EVENT_TYPE.PT_DOWN;
                    evt.Position = touch.position;
                    evt.DownTime = Time.time;
                    evt.DownPosition = touch.position;
                    m_PointEvents.Add(touch.fingerId, evt);
                }
            }
            else if (m_PointEvents.TryGetValue(touch.fingerId, out evt) && IsAlive(evt))
            {
                evt.Position = touch.position;
                if (touch.phase == TouchPhase.Ended && Time.time - evt.DownTime <= m_ClickTime
                    && Vector2.Distance(touch.position, evt.DownPosition) <= m_ClickDistance)
                {
                    evt.PointerEvent = MyTouchEvent.POINTER_EVENT_TYPE.PT_CLICK;
                }
                else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    evt.PointerEvent = MyTouchEvent.POINTER_EVENT_TYPE.PT_UP;
                }
                else
                {
                    evt.PointerEvent = MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE;
                }
            }
        }

        foreach (KeyValuePair<int, MyTouchEvent> key_value in m_PointEvents)
        {
            if (!m_SeenPoints.Contains(key_value.Key) && IsAlive(key_value.Value))
            {
                key_value.Value.PointerEvent = MyTouchEvent.POINTER_EVENT_TYPE.PT_UP;
            }
        }
    }

    /// <summary>
    /// Drops every entry; fingers still down stay dropped until they lift.
    /// </summary>
    public void ClearEvent()
    {
        m_PointEvents.Clear();
    }

    /// <summary>
    /// Drops the finished (PT_UP and PT_CLICK) entries.
    /// </summary>
    public void ClearDeadPoint()
    {
        m_DeadPoints.Clear();
        foreach (KeyValuePair<int, MyTouchEvent> key_value in m_PointEvents)
        {
            if (!IsAlive(key_value.Value))
            {
                m_DeadPoints.Add(key_value.Key);
            }
        }
        foreach (int id in m_DeadPoints)
        {
            m_PointEvents.Remove(id);
        }
    }

    private bool IsAlive(MyTouchEvent evt)
    {
        return evt.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_DOWN
            || evt.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE;
    }
}
