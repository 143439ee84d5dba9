/*
 * Turns one tracked touch into a Y-axis rotation amount. ProcessYRotate receives the current
 * pointer events and latches onto the first pointer that is down or moving. While that pointer
 * moves, it returns the horizontal drag as a fraction of the input rect width, scaled by a speed
 * set between m_RotateYRange.x and m_RotateYRange.y.
 */
using UnityEngine;
using System.Collections.Generic;

public class ARObjTouchProcessor : MonoBehaviour {

	private Vector2 m_PointPos = new Vector2();
    
	private float m_RotateYRatio = 180;

	public Vector2 m_RotateYRange = new Vector2(100.0f, 500);
	
	/// <summary>
	/// -1 means no pointer is being tracked.
	/// </summary>
	private int m_PointID = -1;
	private Rect m_TouchRect = new Rect();

	public void SetRotateSpeed(float ratio)
	{
		ratio = ratio < 0 ? 0 : ratio > 1 ? 1: ratio;
		// Clamps ratio to 0..1, then blends linearly; with the default range of 100 to 500, a
		// ratio of 0.5 gives 300.
		m_RotateYRatio = m_RotateYRange.x * (1 - ratio) + m_RotateYRange.y * ratio;
	}

	public void Reset()
	{
		m_PointID = -1;
	}

	public float ProcessYRotate( ref Dictionary<int,MyTouchEvent> pointEvents )
	{
		if (m_PointID >= 0)
		{
			if (pointEvents.ContainsKey( m_PointID ))
			{
				MyTouchEvent evt = pointEvents[m_PointID];
				
				if ( evt.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_CLICK || evt.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_UP )
				{
					// A click or release ends tracking, and the search below can pick up a new
					// pointer in the same call.
					m_PointID = -1;
				}
				else if ( evt.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE )
				{
					return CalcuPan(evt.Position);
				}
				else
				{
					// Any other event just resets the reference position with no rotation.
					m_PointPos = evt.Position;
				}
			}
			else
			{
				// The tracked pointer has no event this call, so tracking is dropped.
				m_PointID = -1;
			}
		}
		
		if (m_PointID < 0)
		{
			foreach(KeyValuePair<int, MyTouchEvent>entry in pointEvents)
			{
				if ( entry.Value.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_DOWN ||
				    entry.Value.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE )
				{
					m_PointID = entry.Key;
					m_PointPos = entry.Value.Position;
					break;
				}
			}
		}
		// Picking up a pointer returns no rotation; movement is measured from the next call.
		return 0;
	}

	public void SetInputRect( Rect rect )
	{
		m_TouchRect.x = rect.x;
		m_TouchRect.y = rect.y;
		m_TouchRect.width = rect.width;
		m_TouchRect.height = rect.height;
	}
	
	private float CalcuPan( Vector2 newpos )
	{
		// Dragging left gives a positive value. Moving 50 pixels left across a 500-pixel rect
		// gives 0.1, times the default 180, for 18.
		Vector2 delta = m_PointPos- newpos;
		
		delta.x /= m_TouchRect.width;

		m_PointPos = newpos;

		return m_RotateYRatio*delta.x;
	}
}
