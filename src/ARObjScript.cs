/*
 * Controls one AR model's setup, visibility and hit testing. Reset prepares an instance for reuse.
 * It caches the colliders and the optional animation, logic, info panel and commentary components,
 * parents the model to a node and hides its visible child. SetVisble toggles display, attaching or
 * detaching the panel and voice with the given ARObjManager, and re-enables renderers over two
 * frames. The order field picks per-model behaviour in Reset and CheckClosetHit: 1 drives a
 * MissileAnimCtrl, 3 an AlphaCtrl child, and 0 is the default collider test.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

public class ARObjScript : MonoBehaviour {

	[HideInInspector]
	public int m_ObjExistType = 1;
	// 0 -- default
	// 1 -- instanced

	public Vector3 m_CenterCamOffset_Near = new Vector3( 0, 2.0f, 0);
	public Vector3 m_CenterCamOffset_Far = new Vector3( 0, 2.0f,0);
	public Vector2 m_CenterCamTiltLimit = new Vector2( -0.3f, 1.4279966f);
	public Vector2 m_CenterCamDistanceLimit = new Vector2( 17.3f, 40.0f);
    public Vector3 m_CenterCamDefaultVar = new Vector3(0.0f,0.5f,19);
    public Vector3 m_CenterCamDefaultVar_Alt = new Vector3(0f, 0.5f, 19);

    /// <summary>
    /// Objects whose colliders CheckClosetHit tests; a returned hit index refers to this array.
    /// </summary>
    public GameObject[] m_ColliderObjs;
	public GameObject m_VisbleGameObj;
	public bool m_OverrideCenterCamDefault = false;

	/// <summary>
	/// CheckClosetHit ignores every ray while this is false.
	/// </summary>
	private bool			m_bVis;
	private Collider[]		m_Colliders;
	private ARObjAnimClass	m_AniClass;
	private ARObjLogicClass	m_LogicClass;
	private ARObjInfoPanel	m_InfoPanelClass;
	private ARObjCommentaryClass m_CommVoiceClass;
    MissileAnimCtrl ddAnim;

	private Transform		m_transform;
	/// <summary>
	/// Copied from m_ColliderObjs.Length in Reset, so the collider loops and HideARObj/DisplayARObj
	/// depend on Reset having run.
	/// </summary>
	private int				m_ColliderLenght;
	/// <summary>
	/// Accumulated Y angle in degrees; Reset and ConnectToParent set it back to zero.
	/// </summary>
	private float			m_YRotate = 0;
    private ARObjManager m_ARManager;
    /// <summary>
    /// Limits ChangeLocale(1) to the first hit after the model is shown; SetVisble clears it.
    /// </summary>
    private bool isPlayVoice = false;
    public int order = 0;

    private AlphaCtrl m_AlphaCtrl;

    //操作ID
    public int m_ObjID;

	void InitColliders()
	{
		if (m_ColliderLenght > 0) {
			// Built parallel to m_ColliderObjs, so index i names the same object in both.
			m_Colliders = new Collider[ m_ColliderLenght ];
			for (int i=0; i<m_ColliderLenght; ++i) {
				m_Colliders[i] = m_ColliderObjs[i].GetComponent<Collider>();
			}
		}
	}

	// used for cached obj
	public void Reset( int existType, GameObject parentNode, int id)
	{
		m_transform = transform;
		m_ColliderLenght = m_ColliderObjs.Length;
        if (order == 1)
        {
            ddAnim = GetComponent<MissileAnimCtrl>();
        }
        else if(order == 3)
        {
            // Order 3 expects a child at fyd/tkmk that carries an AlphaCtrl.
            m_AlphaCtrl = transform.FindChild("fyd/tkmk").GetComponent<AlphaCtrl>();
        }

        m_ObjExistType = existType;

		InitColliders ();

		m_YRotate = 0;

		m_AniClass = GetComponent <ARObjAnimClass>();
		if ( m_AniClass != null )
		{
			m_AniClass.Init();
		}
		m_LogicClass = GetComponent <ARObjLogicClass>();
		if ( m_LogicClass != null )
		{
			m_LogicClass.InitStateLogic();
		}

		m_InfoPanelClass = GetComponent <ARObjInfoPanel> ();
		if ( m_InfoPanelClass != null )
		{
			m_InfoPanelClass.InitPages( id );
		}

		m_CommVoiceClass = GetComponent <ARObjCommentaryClass>();
		if ( m_CommVoiceClass != null )
		{
			m_CommVoiceClass.Init( id );
		}

        
        m_transform.SetParent( parentNode.transform );
        m_transform.localPosition = Vector3.zero;
        m_transform.localRotation = Quaternion.identity;
        m_transform.localScale = Vector3.one;

        m_bVis = false;
        // Starts hidden with m_bVis false, so the first SetVisble(true) gets past its same-state
        // check.
        m_VisbleGameObj.SetActive(  m_bVis );
	}

	// check hit
	public int CheckClosetHit( Ray ray, float raylength, ref float hitlength )
	{

		// Returns the index of the nearest hit collider, or -1 when hidden, with no colliders,
		// with the pointer over a UI element, or on a default-order miss. It returns -3 for order
		// 1, for an order 3 miss and for any other order. Only orders 0 and 3 set hitlength.
		if ( !m_bVis )
		{
			return -1;
		}

		int minindex = -1;

		if (m_ColliderObjs.Length < 1)
        {
            return minindex;
        }

        if (EventSystem.current.IsPointerOverGameObject()) {
            //当触碰在UGUI元素时，禁用基于UI的一切检测
             return -1;
        }
        if (order == 3)
        {

            // Starts at -3, so an order 3 miss reports -3 rather than -1.
            minindex = -3;
            RaycastHit hit;
            float minlength = 1000000f;

            for (int i = 0; i < m_ColliderLenght; i++)
            {
                if (m_Colliders[i].Raycast(ray, out hit, raylength))
                {
                    if (hit.distance < minlength)
                    {
                        minindex = i;
                        minlength = hit.distance;

                        // Runs on every closer hit found, so AlphaChange can fire more than once
                        // in a call; isPlayVoice keeps the locale change to once per showing.
                        if (m_AlphaCtrl != null)
                        {
                            m_AlphaCtrl.AlphaChange();
                        }
                        if (m_ARManager != null && !isPlayVoice)
                        {
                            m_ARManager.ChangeLocale(1);
                            isPlayVoice = true;
                        }
                    }
                }
            }
            hitlength = minlength;
            return minindex;
        }
        else if (order == 1)
        {

            RaycastHit hit;

            // Casts against the whole scene with unlimited length, not only this model's
            // colliders, and returns -3 whether or not it hits.
            if (Physics.Raycast(ray, out hit))
            {
                if (m_ARManager != null && !isPlayVoice)
                {
                    m_ARManager.ChangeLocale(1);
                    isPlayVoice = true;
                }
                if (ddAnim != null)
                {
                    ddAnim.PlayAnim();
                }
            }
            return -3;
        }
        else if (order == 0)
        {
            // The default order tests this model's colliders: the nearest hit gives its index, and
            // no hit gives -1.
            RaycastHit hit;
            float minlength = 1000000f;

            for (int i = 0; i < m_ColliderLenght; i++)
            {
                if (m_Colliders[i].Raycast(ray, out hit, raylength) && hit.distance < minlength)
                {
                    minindex = i;
                    minlength = hit.distance;
                }
            }
            // With no hit, hitlength comes back as 1000000.
            hitlength = minlength;
            return minindex;
        }



        return -3;

	}

	// set visible and register/remove
	public void SetVisble( bool bVis, ARObjManager manager )
	{
		// A repeated call with the same state does nothing, so the manager is stored and panels
		// are attached or detached only on a change.
		if ( bVis == m_bVis )
		{
			return;
		}

		m_bVis = bVis;

        m_ARManager = manager;

        if (!m_bVis)
		{
			// remove panel

			if ( m_AniClass!=null )
			{
				m_AniClass.OnTrackLost();
			}
			if ( m_InfoPanelClass != null )
			{
				manager.DetachInfoPanel(m_InfoPanelClass);
			}
			if ( m_CommVoiceClass != null )
			{
				manager.DetachCommVoice(m_CommVoiceClass);
			}

		}


		// Runs for showing and hiding alike, applying m_bVis to the visible object.
		StartCoroutine(SetVisibleLate(manager));

		if ( m_bVis)
		{
			if ( m_AniClass != null )
			{
				m_AniClass.Resume();
			}
			if (m_InfoPanelClass != null)
			{
				manager.AttachInfoPanel(m_InfoPanelClass);
			}
			if (m_CommVoiceClass != null)
			{
				manager.AttachCommVoice(m_CommVoiceClass);
			}

            // Non-default models reset the locale and re-arm the one-time hit voice each time they
            // are shown.
            if(order !=0)
            {
                manager.ChangeLocale(0);
                isPlayVoice = false;
            }
     
        }
    }

	/// <summary>
	/// Activates or deactivates the visible object with every renderer and collider off, then turns
	/// renderers on half per frame. With 5 renderers, halfcnt is 2, so indices 0 to 2 come on after
	/// one frame and 3 and 4 after the next; colliders are enabled last. When hiding, this leaves
	/// them enabled on the inactive object for the next show.
	/// </summary>
	private IEnumerator SetVisibleLate( ARObjManager manager )
	{

		m_VisbleGameObj.SetActive( m_bVis );
		Renderer[] rendererComponents = m_VisbleGameObj.GetComponentsInChildren<Renderer> (true);
		Collider[] colliderComponents = m_VisbleGameObj.GetComponentsInChildren<Collider> (true);
		int cnt =rendererComponents.Length;
		int halfcnt = cnt / 2;
		foreach ( Renderer component in rendererComponents ) {
			component.enabled = false;
		}
		foreach( Collider component in colliderComponents)
		{
			component.enabled = false;
		}

		yield return null;
		for (int k=0;k<=halfcnt;++k) {
			rendererComponents [k].enabled = true;
		}
		yield return null;
		for (int k=halfcnt+1;k<cnt;++k) {
			rendererComponents [k].enabled = true;
		}
		foreach( Collider component in colliderComponents)
		{
			component.enabled = true;
		}
	}

	// process click event
	public int ProcessClick ( int subID )
	{
		// Needs ARObjAnimClass and ARObjLogicClass on the object. The logic maps the clicked
		// sub-collider and current animation state to an action. A trigger animation returns 0, a
		// scene switch returns its destination, and any other action returns 0.
		int animState = m_AniClass.GetCurrentAniState ();

		ARObjLogicClass.LogicState logicstate = m_LogicClass.GetAction (subID,animState);
		switch ( logicstate.m_Action )
		{
		case ARObjLogicClass.ClickAction.PlayTriggerAnim:
			{
				m_AniClass.StartPlayTriggerAnim( logicstate.m_ActionDest );

				return 0;
			}
		case ARObjLogicClass.ClickAction.SwitchScene:
			{
				return logicstate.m_ActionDest;
			}
		}

		return 0;
	}

	public void ConnectToParent( GameObject gameobj, Vector3 localoffset, Vector3 localscale)
	{
		m_transform.SetParent( gameobj.transform );
		m_transform.localPosition = localoffset;
		m_transform.localRotation = Quaternion.identity;
		m_transform.localScale = localscale;
		m_YRotate = 0;

        // The missile animation looks up the centre camera only when attached under a node named
        // CenterModelRoot.
        if (ddAnim != null && gameobj.transform.name.Equals("CenterModelRoot"))
        {
            ddAnim.FindCenterCam();
        }

    }

	public void RotateYAxi( float delta )
	{
		m_YRotate += delta;
		// The rotation is rebuilt from the running total, so any other local rotation is replaced.
		m_transform.localRotation = Quaternion.Euler ( 0, m_YRotate,0 );
	}

	public void StopPlayAudio()
	{
		if ( m_CommVoiceClass != null )
		{
			m_CommVoiceClass.StopVoice ();
		}
	}

    public int SetObjCaoZuoID()
    {
        if (m_ObjID > 0)
        {
            return m_ObjID;
        }
        else
        {
            return -1;
        }
    }
public void HideARObj()
	{
        // Deactivates only the collider objects; the visible object and m_bVis stay as they are.
        if (m_ColliderLenght > 0)
        {
            for (int i = 0; i < m_ColliderLenght; ++i)
            {
                m_ColliderObjs[i].SetActive(false);
            }
        }
    }

    public void DisplayARObj()
    {
        if (m_ColliderLenght > 0)
        {
            for (int i = 0; i < m_ColliderLenght; ++i)
            {
                m_ColliderObjs[i].SetActive(true);
            }
        }
    }
}
