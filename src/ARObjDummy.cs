using UnityEngine;
using System.Collections;
using Vuforia;

public class ARObjDummy : MonoBehaviour
{
	#region Public Variables
	public string				m_TrackableName;			// Trackable(model target) name
	public string				m_ResPath;
	public int					m_PrefabIndex;				// The AR Object index in Resources/ARModel folder
	public float				m_DelayTime					= 1.0f;		// delay duration; before release an AR object
	public int					m_OpeningParticleIndex		= -1;
	public bool					m_LoadRes					= false;	// load the model from Resources at m_ResPath
	public bool					m_CenterScreen				= true;		// Put the object in center screen when activated
	#endregion

	#region Non-Public Variables
	[HideInInspector]
	public ARObjPool			m_ObjPool;					// ObjectPool calss
	public int					m_ID;						// ID for scene call back
	
	private TrackableBehaviour	m_TrackBehaviour;			// track object
	private ARObjManager		m_Manager;					// ObjectManager
	
	[HideInInspector]
	public GameObject			m_ConnectRootObj;			// the object(not necessary to be the track behaviour) that current ARObj is connected to.

	private int					m_IndexInList = 0;
	
	private bool				m_bStopUpdate;				// is frame update stopped.
	private bool				m_bDetected;				// is trackable detected
	private bool				m_bVis;						// is the ARObj visible
	private bool				m_DelayFuncRun;				// flag: is the delay function running
	#endregion

	#region MonoBehaviour Functions
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// check if stops update
		if ( m_bStopUpdate )
		{
			return;
		}
		
		// check the trackable behaviour
		if ( m_TrackBehaviour != null )
		{
			// Detect the trackable behaviour
			if ( m_TrackBehaviour.CurrentStatus == TrackableBehaviour.Status.TRACKED || 
				m_TrackBehaviour.CurrentStatus == TrackableBehaviour.Status.EXTENDED_TRACKED ||
			    m_TrackBehaviour.CurrentStatus == TrackableBehaviour.Status.DETECTED )
			{
				// With a delay under 0.01 seconds the object is reported as tracked on the first
				// detected frame, skipping the coroutine and the resource wait.
				if ( m_DelayTime < 0.01f )
				{
					// The manager is notified only on the transition from undetected to detected,
					// so it receives one true per detection.
					if ( !m_bDetected )
					{
						// put open partcile first
						this.PlayOpeningParticle();
						m_Manager.SetObjTrackModify( m_IndexInList, true );
					}
					m_bDetected = true;
				}
				else
				{
					// m_DelayFuncRun keeps a second DelayRecheck from starting while one is
					// waiting, and the opening particle plays once per attempt.
					if ( !m_DelayFuncRun && !m_bDetected )	// the detect delay function is not running
					{
						// put open partcile first
						this.PlayOpeningParticle();
						// coroutine running
						StartCoroutine( DelayRecheck() );
					}
				}
			}
			else	// untracked or lost
			{
				// The manager is told false only if a true was sent before, keeping the
				// notifications paired.
				if ( m_bDetected )
				{
					m_Manager.SetObjTrackModify( m_IndexInList, false );
				}
				m_bDetected = false;
			}
		}
	}
	#endregion
	
	#region Internal Functions
	private void PlayOpeningParticle()
	{
		// play open effect
		if ( m_OpeningParticleIndex >= 0 )
		{
			m_Manager.PlayIntroParticleEff( m_OpeningParticleIndex, m_TrackBehaviour.gameObject );
		}
	} 
	
	/// <summary>
	/// Waits for the resource and for m_DelayTime measured from the coroutine start, so loading
	/// time counts toward the delay. Tracking is then checked again, and if it was lost in the
	/// meantime the pooled object is released instead of shown.
	/// </summary>
	IEnumerator DelayRecheck()
	{
		m_DelayFuncRun = true;
		
		float startload = Time.time;
		
		// wait load resource
		yield return StartCoroutine( m_ObjPool.WaitLoadResource( this ) );
		
		// delay a while then decide whether to show the desired ARObj
		while ( Time.time - startload < m_DelayTime )
		{
			yield return null;
		}
		
		// check if stop already
		if ( m_bStopUpdate )
		{
			// hide the object
			m_ObjPool.ReleaseARObj( this );
		}
		else
		{
			if ( m_TrackBehaviour != null )
			{
				// check the trackable behaviour
				if ( m_TrackBehaviour.CurrentStatus == TrackableBehaviour.Status.TRACKED || 
					m_TrackBehaviour.CurrentStatus == TrackableBehaviour.Status.EXTENDED_TRACKED ||
				    m_TrackBehaviour.CurrentStatus == TrackableBehaviour.Status.DETECTED )
				{
					if ( !m_bDetected )
					{
						m_Manager.SetObjTrackModify( m_IndexInList, true );
					}
					m_bDetected = true;
				}
				else
				{
					m_ObjPool.ReleaseARObj( this );
				}
			}
		}
			
		// Cleared last so Update cannot start a new recheck until this one has fully finished.
		m_DelayFuncRun = false;
	}
	#endregion
	
	#region Public Functions
	/// <summary>
	/// Must run before any other call, because the other members dereference the manager, the pool
	/// and the trackable. The dummy is parented to the trackable with an identity local transform.
	/// </summary>
	public void Init( TrackableBehaviour tb, ARObjManager manager, int index, ARObjPool objPool )
	{
		m_Manager				= manager;
		m_TrackBehaviour		= tb;
		m_bDetected				= false;
		m_DelayFuncRun			= false;
		m_IndexInList			= index;
		m_ObjPool				= objPool;
		
		m_ConnectRootObj		= m_TrackBehaviour.gameObject;
		
		// set parent
		this.transform.SetParent( m_ConnectRootObj.transform );
		this.transform.localPosition	= Vector3.zero;
		this.transform.localRotation	= Quaternion.identity;
		this.transform.localScale		= Vector3.one;
	}
	
	// called by ARObjManager.ProcessModify()
	public void SetVisble( bool bVis )
	{
		// check if already visible or not
		if ( bVis == m_bVis )
		{
			return;
		}
		
		m_bVis = bVis;
		
		if ( m_bVis )
		{
			// get display obj
			ARObjScript script = m_ObjPool.GetARObjInstance( this );
			if ( script != null )
			{
				// set visible
				script.SetVisble( m_bVis, m_Manager );
			}
		}
		else
		{
			ARObjScript script = m_ObjPool.TryGetARObjInstance( this );
			if ( script != null )
			{
				// set visible
				script.SetVisble( m_bVis, m_Manager );
			}
			m_ObjPool.ReleaseARObj( this );
		}
	}
	
	// link the root object to the center transparent object
	public void ConnectToCenterObj( GameObject gameobj )
	{
		// The root is recorded even when no instance exists, so ConnectToARRoot can restore it
		// later.
		m_ConnectRootObj = gameobj;
		
		ARObjScript script = m_ObjPool.GetARObjInstance( this );
		if ( script == null )
		{
			return;
		}
		
		script.ConnectToParent( gameobj, Vector3.zero, Vector3.one );
	}
	
	// connect to AR root
	public void ConnectToARRoot()
	{
		// restore 
		m_ConnectRootObj = m_TrackBehaviour.gameObject;
		
		ARObjScript script = m_ObjPool.GetARObjInstance( this );
		if ( script == null )
		{
			return;
		}
		
		script.ConnectToParent( m_TrackBehaviour.gameObject, Vector3.zero, Vector3.one );
	}
	
	// callback from UI/DragRotate.cs
	public void RotateYAxi( float delta )
	{
		// Drag deltas below 0.01 are ignored, which avoids fetching an instance for jitter.
		if ( Mathf.Abs (delta) < 0.01f )
		{
			return;
		}
			
		ARObjScript script = m_ObjPool.GetARObjInstance( this );
		if ( script == null )
		{
			return;
		}
		
		script.RotateYAxi( delta );
	}
	
	// called from scene manager click, returns the action id after click
	public int ProcessClick( int subID )
	{
		ARObjScript script = m_ObjPool.GetARObjInstance( this );
		if ( script == null )
		{
			return 0;
		}
		
		return script.ProcessClick( subID );
	}
	
	// scene changing happening now, stop all frame updates
	public void HideAndStop()
	{
		m_bStopUpdate		= true;
		
		m_bVis				= false;
		m_bDetected			= false;
		
		if ( !m_DelayFuncRun )
		{
			// get the current visibility
			ARObjScript script = m_ObjPool.TryGetARObjInstance( this );
			if ( script != null )
			{
				// set visible
				script.SetVisble( false, m_Manager );
				m_ObjPool.ReleaseARObj( this );
			}
		}
	}
	
	// Stop audio logic play at interact
	public void StopAudioAtInteract()
	{
		ARObjScript script = m_ObjPool.TryGetARObjInstance( this );
		if ( script != null )
		{
			script.StopPlayAudio();
		}
	}
	
	// Interaction happpening, hide AR obj for drag
	public void HideARObj()
	{
		// hide forced
		ARObjScript script = m_ObjPool.TryGetARObjInstance( this );
		if ( script != null )
		{
			script.HideARObj();
		}
	}
	
	// Restore ar obj visibility
	public void DisplayARObj()
	{
		ARObjScript script = m_ObjPool.TryGetARObjInstance( this );
		if ( script != null )
		{
			script.DisplayARObj();
		}
	}
	
	// Hold current position of the AR camera from updating
	public void HoldARCamera()
	{
		m_bStopUpdate			= true;
	}
	
	// restore AR Obj script update
	public void ResumeUpdate()
	{
		m_bStopUpdate			= false;
	}

	public int GetObjCaoZuoPanelID()
	{
		ARObjScript script = m_ObjPool.TryGetARObjInstance( this );
		if ( script != null )
		{
			return script.SetObjCaoZuoID();
		}
		return -1;
	}
	
	public int CheckClosetHit(Ray ray, float raylength, ref float hitlength)
	{
		// Hidden objects never report a hit. -1 means no hit.
		if ( !m_bVis )
		{
			return -1;
		}
		
		ARObjScript script = m_ObjPool.GetARObjInstance( this );
		if ( script == null )
		{
			return -1;
		}
		
		return script.CheckClosetHit(ray, raylength, ref hitlength);
	}
	
	/// <summary>
	/// Returns false and leaves the ref values untouched when there is no instance or no override.
	/// </summary>
	public bool GetCenterCamVars(ref Vector3 centerNear, ref Vector3 centerFar, ref Vector2 tiltLimit, ref Vector2 distLimit,
	                             ref Vector3 defaultView )
	{
		
		ARObjScript script = m_ObjPool.GetARObjInstance( this );
		if ( script == null )
		{
			return false;
		}
		
		if ( script.m_OverrideCenterCamDefault )
		{
			// ratio
			float ratio		= ( Singleton<Toolbox>.Instance.m_AspRatio - 1.33333f ) / 0.44444f;
			ratio			= ratio < 0.0f ? 0.0f : ( ratio > 1.0f ? 1.0f : ratio );
			
			// assign the values
			centerNear.x			= script.m_CenterCamOffset_Near.x;
			centerNear.y			= script.m_CenterCamOffset_Near.y;
			centerNear.z			= script.m_CenterCamOffset_Near.z;
			
			centerFar.x				= script.m_CenterCamOffset_Far.x;
			centerFar.y				= script.m_CenterCamOffset_Far.y;
			centerFar.z				= script.m_CenterCamOffset_Far.z;
			
			tiltLimit.x				= script.m_CenterCamTiltLimit.x;
			tiltLimit.y				= script.m_CenterCamTiltLimit.y;
			distLimit.x				= script.m_CenterCamDistanceLimit.x;
			distLimit.y				= script.m_CenterCamDistanceLimit.y;
			defaultView.x			= script.m_CenterCamDefaultVar.x * ratio + ( 1.0f - ratio ) * script.m_CenterCamDefaultVar_Alt.x;
			defaultView.y			= script.m_CenterCamDefaultVar.y * ratio + ( 1.0f - ratio ) * script.m_CenterCamDefaultVar_Alt.y;
			defaultView.z			= script.m_CenterCamDefaultVar.z * ratio + ( 1.0f - ratio ) * script.m_CenterCamDefaultVar_Alt.z;
			
			return true;
		}	
		else
		{
			return false;
		}
	}
	
	#endregion
}
