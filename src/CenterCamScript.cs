/*
 * Orbits the camera around a model root, driven by touch gestures passed in through
 * ProcessTouchInputs. The view is held as pan angle, tilt angle and distance. Gestures only move a
 * destination, m_DestViewVar, and Update steps the live m_ViewVar toward it at a capped speed.
 * CalculateView then places the camera on a sphere around a center that slides between near and
 * far points with distance. One finger rotates, or after a hold shifts the view sideways; two
 * fingers pinch-zoom, with m_SubState and m_PointStat tracking held pointers between calls.
 */
using UnityEngine;
using System.Collections.Generic;

public class CenterCamScript : MonoBehaviour {
    public GameObject m_CenterModelRoot;
    /// <summary>
    /// Editable defaults; the *_Current copies are what the camera actually uses, filled from these
    /// by SetDefualtViewVars or from arguments by SetCustomViewVars.
    /// </summary>
    public Vector2 m_TiltLimit = new Vector2(-0.3f, 1.4279966f);
    [HideInInspector]
    public Vector2 m_TiltLimit_Current = new Vector2(-0.3f, 1.4279966f);
    public Vector2 m_DistanceLimit = new Vector2(17.3f, 40f);
    [HideInInspector]
    public Vector2 m_DistanceLimit_Current = new Vector2(17.3f, 40f);
    public Vector3 m_Center_Near = new Vector3(0f, 0f, 0f);
    [HideInInspector]
    public Vector3 m_Center_Near_Current = new Vector3(0f, 0f, 0f);
    public Vector3 m_Center_Far = new Vector3(0f, 0f, 0f);
    [HideInInspector]
    public Vector3 m_Center_Far_Current = new Vector3(0f, 0f, 0f);

    /// <summary>
    /// Two views blended by screen aspect in CalculateDefualtViewVar; components are pan, tilt and
    /// distance, as in m_ViewVar.
    /// </summary>
    public Vector3 m_DefaultViewVar = new Vector3(0f, 0.5f, 19f);
    public Vector3 m_DefualtViewVar_Alt = new Vector3(0f, 0.5f, 19f);
    [HideInInspector]
    public Vector3 m_DefaultViewVar_Current = new Vector3(0f, 0.5f, 19f);

    /// <summary>
    /// Maximum change per second of pan, tilt and distance when Update moves toward the
    /// destination.
    /// </summary>
    public Vector3 m_ViewSpeedLimit = new Vector3(5f, 2f, 40f);

    /// <summary>
    /// A slot holds int.MinValue when it is empty.
    /// </summary>
    private int[] m_PointerID = { int.MinValue, int.MinValue };

    /// <summary>
    /// x is pan and y is tilt, both in radians as fed to Sin and Cos; z is distance from the
    /// center.
    /// </summary>
    private Vector3 m_ViewVar = Vector3.zero;
    private Vector3 m_DestViewVar = Vector3.zero;

    private Vector2[] m_PointerPos = { Vector2.zero, Vector2.zero };
    /// <summary>
    /// -1 means no pointer, 0 or 1 is the index of the single tracked slot, 2 means both slots are
    /// in use.
    /// </summary>
    private int m_PointStat = -1;
    private float m_PointerDistance = -1;

    /// <summary>
    /// 0 is idle, 1 is a single-pointer drag, 2 is a two-pointer pinch.
    /// </summary>
    private int m_SubState = 0;

    private Vector3 m_TempSpeedLimit = Vector3.zero;

    private Vector2 m_pointerDownPos = Vector2.zero;
    /// <summary>
    /// Screen-space offset built up by hold-and-drag; m_oldDownPos keeps its value from the start
    /// of the current drag, and CalculateView turns it into a sideways shift.
    /// </summary>
    private Vector2 m_pointerDownDis = Vector2.zero;
    private Vector2 m_oldDownPos = Vector2.zero;
    private float m_pointerDownTime = 0;

    public float m_transitMoveDis = 5.0f;
    public float m_transitTime = 0.3f;

    private bool m_bTransit = false;

    /// <summary>
    /// x is the gain, and the change is divided by distance times y plus z; the defaults 0 and 1
    /// make that divisor 1.
    /// </summary>
    private Vector3 m_PanModifyVars = new Vector3(3.14f, 0f, 1f);
    private Vector3 m_TiltModifyVars = new Vector3(2f, 0f, 1f);
    /// <summary>
    /// y damps pinch zoom in ZoomCamera; SetSpeedVar rescales it by screen size.
    /// </summary>
    private Vector2 m_DistanceModifyVars = new Vector2(0.01f, 30f);
    //lerp var range
    public Vector2 m_PanModifyVarRange = new Vector2(2.0f, 4.0f);//modify var.x
    public Vector2 m_TiltModifyVarRange = new Vector2(1.2f, 3.0f);//modify var.x
    public Vector2 m_DistanceModifyVarsRange = new Vector2(0.4f, 0.0001f);

    private float m_ScreenAvgSize = -1f;

    private Rect m_TouchRect = new Rect();
    private Camera m_camera;
	// Use this for initialization
	void Awake ()
    {
        m_ViewVar = m_DefaultViewVar_Current;
        m_DestViewVar = m_ViewVar;
        m_camera = GetComponent<Camera>();
	}
    void OnEnable()
    {
        m_oldDownPos = Vector2.zero;
        m_pointerDownPos = Vector2.zero;
        m_pointerDownDis = Vector2.zero;
        m_pointerDownTime = 0;
        m_bTransit = false;
    }
    void Update()
    {
        // Each axis step is capped by speed times frame time: with a distance speed of 40 and
        // deltaTime 0.02, distance moves at most 0.8 per frame.
        Vector3 step = m_DestViewVar - m_ViewVar;
        m_TempSpeedLimit = m_ViewSpeedLimit * Time.deltaTime;
        ClampVector(ref step, ref m_TempSpeedLimit);
        m_ViewVar += step;
        // Wrapping the live pan angle and shifting the destination by the same whole turns keeps
        // the gap between them, so the camera does not spin back the long way.
        m_DestViewVar.x += AdjustAngleRange(ref m_ViewVar.x);
        CalculateView();
    }

    public void EnableEvent()
    {
        
        // Snaps both the live and the destination view to the current default, so no eased motion
        // follows.
        m_ViewVar = m_DefaultViewVar_Current;
        m_DestViewVar = m_ViewVar;
        m_SubState = 0;
        m_PointStat = -1;
        
    }
    public void DisableEvent()
    {
        m_SubState = 0;
        m_PointStat = -1;
    }

    /// <summary>
    /// True only when a gesture ended during this call and no pointer is left down, which is when
    /// ProcessPointer_2 returns 2; the first touch from idle always yields false.
    /// </summary>
    public bool ProcessTouchInputs(ref Dictionary<int, MyTouchEvent> pointEvents)
    {
        int tempProcessCode = 0;

        if (m_SubState == 0)
        {
            tempProcessCode = ProcessPointer_1(ref pointEvents);
        }
        else
        {
            tempProcessCode = ProcessPointer_2(ref pointEvents);
        }

        if (tempProcessCode == 2)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Each component is clamped to [-limit, limit], so limit components must be non-negative.
    /// </summary>
    void ClampVector(ref Vector3 destvec, ref Vector3 limitvector)
    {
        destvec.x = (destvec.x < -limitvector.x) ? -limitvector.x : ((destvec.x > limitvector.x) ? (limitvector.x) : (destvec.x));
        destvec.y = (destvec.y < -limitvector.y) ? -limitvector.y : ((destvec.y > limitvector.y) ? (limitvector.y) : (destvec.y));
        destvec.z = (destvec.z < -limitvector.z) ? -limitvector.z : ((destvec.z > limitvector.z) ? (limitvector.z) : (destvec.z));
    }
    /// <summary>
    /// Clamps into [LimitValue.x, LimitValue.y].
    /// </summary>
    void ClampValue(ref float dest, ref Vector2 LimitValue)
    {
        dest = (dest < LimitValue.x) ? LimitValue.x : ((dest > LimitValue.y) ? LimitValue.y : (dest));
    }

    /// <summary>
    /// Limits and centers take effect on the next frame; the default view only takes effect on the
    /// next EnableEvent.
    /// </summary>
    public void SetCustomViewVars(Vector2 tiltLimit,Vector2 distanceLimit, Vector3 defaultView, Vector3 centerNear, Vector3 centerFar)
    {
        m_TiltLimit_Current = tiltLimit;
        m_DistanceLimit_Current = distanceLimit;

        m_DefaultViewVar_Current = defaultView;
        m_Center_Near_Current = centerNear;
        m_Center_Far_Current = centerFar;
    }

    private Vector3 CalculateDefualtViewVar()
    {
        float _asp = Singleton<Toolbox>.Instance.m_AspRatio;
        // Aspect 1.3333 gives 0 (all Alt view), about 1.7778 gives 1 (all m_DefaultViewVar), and
        // 1.5555 blends half of each.
        float _ratio = ((_asp) - 1.33333f) / 0.444444f;

        _ratio = (_ratio < 0) ? (0) : ((_ratio > 1) ? (1) : (_ratio));

        return m_DefualtViewVar_Alt * (1 - _ratio) + m_DefaultViewVar * _ratio;
    }

    public void SetDefualtViewVars()
    {
        m_TiltLimit_Current = m_TiltLimit;
        m_DistanceLimit_Current = m_DistanceLimit;

        m_DefaultViewVar_Current = CalculateDefualtViewVar();
        m_Center_Far_Current = m_Center_Far;
        m_Center_Near_Current = m_Center_Near;
    }

    /// <summary>
    /// Resetting the destination drops motion still queued from the last gesture. The first DOWN or
    /// MOVE pointer fills slot 0, a second fills the other slot, and more are ignored. Returns 1 if
    /// any pointer was taken, else 0.
    /// </summary>
    private int ProcessPointer_1(ref Dictionary<int, MyTouchEvent> pointEvents)
    {
        m_DestViewVar = m_ViewVar;

        foreach(KeyValuePair<int,MyTouchEvent> item in pointEvents)
        {
            if (item.Value.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_DOWN ||
                item.Value.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE)
            {
                if (item.Value.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_DOWN)
                {
                    m_pointerDownTime = Time.time;
                    m_pointerDownPos = item.Value.Position;
                }
                if (m_PointStat == -1)
                {
                    m_PointerID[0] = item.Key;
                    m_PointerPos[0] = item.Value.Position;
                    m_PointStat = 0;
                }
                else if (m_PointStat == 0 || m_PointStat == 1)
                {
                    // With m_PointStat 0 this is slot 1; with 1 it is slot 0.
                    m_PointerID[1 - m_PointStat] = item.Key;
                    m_PointerPos[1 - m_PointStat] = item.Value.Position;
                    m_PointStat = 2;
                }
            }
        }
        if (m_PointStat == 2)
        {
            m_SubState = 2;
            m_PointerDistance = Vector2.Distance(m_PointerPos[0], m_PointerPos[1]);
            return 1;
        }
        else if (m_PointStat >= 0)
        {
            m_SubState = 1;
            m_PointerDistance = -1;
            return 1;
        }
        else
        {
            return 0;
        }
    }

    private int ProcessPointer_2_Sub1(ref Dictionary<int, MyTouchEvent> pointEvents)
    {
        // The tracked pointer's key must be in the dictionary; both calling paths check this
        // first.
        Vector2 newpos = pointEvents[m_PointerID[m_PointStat]].Position;
        foreach (KeyValuePair<int, MyTouchEvent> item in pointEvents)
        {
            // A newly pressed pointer turns the drag into a pinch measured from both current
            // positions; clearing the down time stops the hold timer.
            if (item.Key != m_PointerID[m_PointStat] &&
            item.Value.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_DOWN)
            {
                //add point
                m_PointerID[1 - m_PointStat] = item.Key;
                m_PointerPos[1 - m_PointStat] = item.Value.Position;
                m_DestViewVar = m_ViewVar;
                m_PointerPos[m_PointStat] = newpos;
                //substate=2
                m_PointStat = 2;
                m_SubState = 2;
                m_PointerDistance = Vector2.Distance(m_PointerPos[0], m_PointerPos[1]);
                m_pointerDownTime = 0;
                return 1;
            }
        }

        //Camera move
        if (pointEvents[m_PointerID[m_PointStat]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE)
        {
            // Within m_transitTime of the press, moving beyond m_transitMoveDis on either axis
            // commits to rotation. The first move after that time switches to translation, rebased
            // at the current position. With 0.3 s and 5, a 12-unit flick within 0.1 s rotates.
            if (m_pointerDownTime > 0)
            {
                if ((Time.time - m_pointerDownTime) < m_transitTime)
                {
                    float _movex = pointEvents[m_PointerID[m_PointStat]].Position.x - m_pointerDownPos.x;
                    float _movey = pointEvents[m_PointerID[m_PointStat]].Position.y - m_pointerDownPos.y;
                    if ((Mathf.Abs(_movex) > m_transitMoveDis) || (Mathf.Abs(_movey) > m_transitMoveDis))
                    {
                        m_pointerDownTime = 0;
                        m_pointerDownPos = Vector2.zero;
                        // Commits the offset built so far, so a later translation continues from
                        // it.
                        m_oldDownPos = m_pointerDownDis;
                        m_bTransit = false;
                    }
                }
                else
                {
                    m_bTransit = true;
                    m_pointerDownTime = 0;

                    m_pointerDownPos = pointEvents[m_PointerID[m_PointStat]].Position;
                }
            }
            if (m_bTransit)
            {
                // Offset equals the offset at drag start plus the movement since the rebase point.
                m_pointerDownDis = m_oldDownPos + pointEvents[m_PointerID[m_PointStat]].Position - m_pointerDownPos;
            }
            else
            {
                PanCamera(newpos);
            }
        }
        return 1;
    }

    /// <summary>
    /// Converts a screen offset into world units at the given distance, using the visible frustum
    /// size. At a 60° field of view and distance 20 the view is 2·20·tan 30° ≈ 23.1 high, so 108 of
    /// 1080 rows moves 2.31. Each axis is limited to 45% of the visible size either way.
    /// </summary>
    private Vector2 GetCamMoveDis(Vector2 pointerDis, float deltaDis)
    {
        Vector2 _moveDis = Vector2.zero;
        float _camAspect = m_camera.aspect;
        float _camFov = (m_camera.fieldOfView) * 0.5f * Mathf.Deg2Rad;
        float _sceneHei = 2 * deltaDis * Mathf.Tan(_camFov);
        float _sceneWid = _camAspect * _sceneHei;

        _moveDis.x = pointerDis.x * _sceneWid / Screen.width;
        _moveDis.y = pointerDis.y * _sceneHei / Screen.height;

        _moveDis.x = Mathf.Clamp(_moveDis.x, -_sceneWid*0.45f, _sceneWid*0.45f);
        _moveDis.y = Mathf.Clamp(_moveDis.y, -_sceneHei * 0.45f, _sceneHei * 0.45f);

        return _moveDis;
    }

    /// <summary>
    /// Returns 2 when the gesture ended and the rescan found no pointer; otherwise 1 or 0, and only
    /// 2 matters to ProcessTouchInputs.
    /// </summary>
    private int ProcessPointer_2(ref Dictionary<int, MyTouchEvent> pointEvents)
    {
        if (m_SubState == 1)
        {
            //if error
            if (!pointEvents.ContainsKey(m_PointerID[m_PointStat]))
            {
                m_PointerID[m_PointStat] = int.MinValue;
                m_SubState = 0;
                m_PointStat = -1;
                m_PointerDistance = -1;
                m_DestViewVar = m_ViewVar;
                // Rescanning lets a pointer pressed in the same batch start a new gesture at once.
                if (ProcessPointer_1(ref pointEvents) == 0)
                {
                    return 2;
                }
                else
                {
                    return 1;
                }
            }
            //point up ?
            if (
                pointEvents[m_PointerID[m_PointStat]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_UP ||
                pointEvents[m_PointerID[m_PointStat]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_CLICK
                )
            {
                m_bTransit = false;
                m_oldDownPos = m_pointerDownDis;
                m_PointerID[m_PointStat] = int.MinValue;
                m_SubState = 0;
                m_PointStat = -1;
                m_PointerDistance = -1;
                m_DestViewVar = m_ViewVar;
                if (ProcessPointer_1(ref pointEvents) == 0)
                {
                    return 2;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                return ProcessPointer_2_Sub1(ref pointEvents);
            }
        }
        else if (m_SubState == 2)
        {
            //Pointer0=================================================
            //if error
            if (!pointEvents.ContainsKey(m_PointerID[0]))
            {
                m_PointerID[0] = int.MinValue;
                m_PointerDistance = -1;
                m_DestViewVar = m_ViewVar;
                m_SubState = 1;
                m_PointStat = 1;
            }
            else if(
                pointEvents[m_PointerID[0]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_UP ||
                pointEvents[m_PointerID[0]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_CLICK)
            {
                m_PointerID[0] = int.MinValue;
                m_PointerDistance = -1;
                m_DestViewVar = m_ViewVar;
                m_SubState = 1;
                m_PointStat = 1;
            }
            //Pointer1=================================================
            //if error
            if (!pointEvents.ContainsKey(m_PointerID[1]))
            {
                m_PointerID[1] = int.MinValue;
                m_PointerDistance = -1;
                m_DestViewVar = m_ViewVar;
                if (m_PointStat == 1)//substate=0 & stat=-1
                {
                    m_SubState = 0;
                    m_PointStat = -1;
                }
                else//while poitstat==0, substate=1 & stat=0
                {
                    m_SubState = 1;
                    m_PointStat = 0;
                }
            }
            else if (
                pointEvents[m_PointerID[1]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_UP ||
                pointEvents[m_PointerID[1]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_CLICK
                )
            {
                m_PointerID[1] = int.MinValue;
                m_PointerDistance = -1;
                m_DestViewVar = m_ViewVar;
                if (m_PointStat == 1)//substate=0 & stat=-1
                {
                    m_SubState = 0;
                    m_PointStat = -1;
                }
                else//while poitstat==0, substate=1 & stat=0
                {
                    m_SubState = 1;
                    m_PointStat = 0;
                }
            }
            if (m_SubState == 0)//to state0
            {
                if (ProcessPointer_1(ref pointEvents) == 0)
                {
                    return 2;
                }
                else
                {
                    return 1;
                }
            }
            else if (m_SubState == 1)//to state1
            {
                // The remaining finger restarts the hold timer with translation off, so it can
                // choose rotate or translate again.
                m_bTransit = false;
                m_oldDownPos = m_pointerDownDis;
                m_pointerDownTime = Time.time;
                return ProcessPointer_2_Sub1(ref pointEvents);
            }
            else//stay in state2
            {
                // Zoom reads both positions even if only one of them moved.
                if (pointEvents[m_PointerID[0]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE ||
                    pointEvents[m_PointerID[1]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE)
                {
                    Vector2 newpos0 = pointEvents[m_PointerID[0]].Position;
                    Vector2 newpos1 = pointEvents[m_PointerID[1]].Position;
                    
                    ZoomCamera(newpos0, newpos1);
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Arguments are speeds from 0 to 1, clamped by LerpFloat; the screen average is computed once,
    /// on the first call. With the range 0.4 to 0.0001 and a 1500 average, distance speed 0 gives
    /// damping 600 and speed 1 gives 0.15, so pinch responds more strongly.
    /// </summary>
    public void SetSpeedVar(float panspeed, float tiltspeed, float distspeed)
    {
        
        if (m_ScreenAvgSize < 0)
        {
            m_ScreenAvgSize = (Screen.width + Screen.height) * 0.5f;
        }

        m_PanModifyVars.x = LerpFloat(ref m_PanModifyVarRange, panspeed);
        m_TiltModifyVars.x = LerpFloat(ref m_TiltModifyVarRange, tiltspeed);
        m_DistanceModifyVars.y = LerpFloat(ref m_DistanceModifyVarsRange, distspeed)*m_ScreenAvgSize;
    }

    private float LerpFloat(ref Vector2 range, float ratio)
    {
        ratio = (ratio < 0) ? (0) : ((ratio > 1) ? (1) : (ratio));
        return (range.x * (1 - ratio) + range.y * ratio);
    }

    public void SetInputRect(Rect rect)
    {
        m_TouchRect.x = rect.x;
        m_TouchRect.y = rect.y;
        m_TouchRect.width = rect.width;
        m_TouchRect.height = rect.height;
    }

    /// <summary>
    /// Pan rotates about the world up axis, tilt raises the camera, and distance is the radius. The
    /// look-at center slides from near at the lower distance limit to far at the upper, relative to
    /// m_CenterModelRoot. The ratio is not clamped, so distances outside the limits extrapolate.
    /// </summary>
    void CalculateView()
    {
        Vector3 vecView = new Vector3(
            m_ViewVar.z * Mathf.Cos(m_ViewVar.y) * Mathf.Cos(m_ViewVar.x),
            m_ViewVar.z * Mathf.Sin(m_ViewVar.y),
            m_ViewVar.z * Mathf.Cos(m_ViewVar.y) * Mathf.Sin(m_ViewVar.x));

        float _centerRatio = (m_ViewVar.z - m_DistanceLimit_Current.x) / (m_DistanceLimit_Current.y - m_DistanceLimit_Current.x);
        Vector3 centerposition = m_Center_Near_Current * (1.0f - _centerRatio) + m_Center_Far_Current * _centerRatio + m_CenterModelRoot.transform.position;

        transform.position = centerposition + vecView;
        transform.LookAt(centerposition, new Vector3(0f, 1f, 0f));

        // Shifting after LookAt moves the camera opposite to the offset along its own right and up
        // axes without changing its direction.
        Vector2 camMovedis = GetCamMoveDis(m_pointerDownDis, Vector3.Magnitude(vecView));

        transform.localPosition -= transform.right * camMovedis.x;
        transform.localPosition -= transform.up * camMovedis.y;
    }

    /// <summary>
    /// Wraps into [0, 2π) and returns minus the whole turns removed: 7.0 becomes about 0.717, and
    /// the return is about -6.283.
    /// </summary>
    float AdjustAngleRange(ref float destangle)
    {
        if (destangle < Mathf.PI * 2f && destangle >= 0)
        {

            return 0;
        }
        float dec = Mathf.Floor(destangle / (Mathf.PI * 2f));
        dec *= Mathf.PI * 2f;
        destangle = destangle - dec;
        return -dec;
    }

    /// <summary>
    /// Moves destangle by whole turns into (refangle - π, refangle + π].
    /// </summary>
    void AdjustAngleToNearst(ref float destangle, float refangle)
    {
        while (destangle > refangle + Mathf.PI)
        {
            destangle = destangle - Mathf.PI * 2f;
        }
        while (destangle <= refangle - Mathf.PI)
        {
            destangle = destangle + Mathf.PI * 2f;
        }
    }

    /// <summary>
    /// Spreading fingers from 100 to 170 apart with damping 30 gives 130/200 = 0.65, so distance 20
    /// becomes 13, then clamps up to the lower limit, 17.3 by default.
    /// </summary>
    void ZoomCamera(Vector2 pos0,Vector2 pos1)
    {
        float _distance = Vector2.Distance(pos0, pos1);

        float _scalar = (m_PointerDistance + m_DistanceModifyVars.y) / (_distance + m_DistanceModifyVars.y);
        m_PointerPos[0] = pos0;
        m_PointerPos[1] = pos1;
        m_PointerDistance = _distance;
        m_DestViewVar.z *= _scalar;

        ClampValue(ref m_DestViewVar.z,ref m_DistanceLimit_Current);
    }
    void ZoomCamera2(float ratio)
    {
        m_DestViewVar.z *= ratio;
        ClampValue(ref m_DestViewVar.z, ref m_DistanceLimit_Current);
    }

    /// <summary>
    /// dec is old minus new, normalized by the input rect, so SetInputRect must have set a nonzero
    /// size first. Dragging the full rect width turns pan by the gain in radians when the divisor
    /// is 1. Tilt is clamped here; pan is left for Update to wrap.
    /// </summary>
    void PanCamera(Vector2 newpos)
    {
        Vector2 dec = m_PointerPos[m_PointStat] - newpos;

        dec.x = dec.x / m_TouchRect.width;
        dec.y = dec.y / m_TouchRect.height;
        
        // Storing the new position makes the next call measure only the motion since this one.
        m_PointerPos[m_PointStat] = newpos;

        Vector2 adjustedDec = new Vector2(dec.x * m_PanModifyVars.x / (m_ViewVar.z * m_PanModifyVars.y + m_PanModifyVars.z),
            dec.y * m_TiltModifyVars.x / (m_ViewVar.z * m_TiltModifyVars.y + m_TiltModifyVars.z));

        m_DestViewVar.x += adjustedDec.x;
        m_DestViewVar.y += adjustedDec.y;

        ClampValue(ref m_DestViewVar.y, ref m_TiltLimit_Current);
        


    }
}
