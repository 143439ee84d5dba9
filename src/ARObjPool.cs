/*
 * Caches AR model instances keyed by trackable name, so each name is instantiated once and then
 * reused. An entry comes from one of three sources: a prefab in PrefabsForID, a synchronous
 * Resources.Load, or an async load started by WaitLoadResource. An async result is parked under
 * m_BackupRoot until GetARObjInstance or TryGetARObjInstance completes its setup through
 * ValidateLoad. Load state is an int: 0 means loading, -1 means failed or empty, and 1 means
 * ready; lookups drop entries that report -1. At m_ARObjLimit entries, the least recently
 * referenced free entries are destroyed, and LateUpdate unloads unused assets after loads once
 * none are pending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ARObjPool : MonoBehaviour {

	public GameObject[] PrefabsForID;
	/// <summary>
	/// Entry count at which CleanUnusedObj starts evicting.
	/// </summary>
	public int m_ARObjLimit = 50;
	/// <summary>
	/// When false, WaitLoadResource returns at once and GetLoadState reports 1 for unknown names.
	/// </summary>
	public bool m_AsyncLoad = true;
    public GameObject m_FakeObj;
    private bool m_bCleaning;
	/// <summary>
	/// Seconds that must pass after the last unload finished before LateUpdate starts another.
	/// </summary>
	public float m_CleanPeriodLimit = 5.0f;

	public float m_CleanPeriod = -1;
	private float m_LastCleanTime = -1;
	private bool m_bNeedClean;
	/// <summary>
	/// Maps trackable name to its cached instance; entries are added before loading and removed on
	/// eviction or load failure.
	/// </summary>
	private Dictionary<string, ARObjInstance> m_CreatedARObj = new Dictionary<string, ARObjInstance>();
	/// <summary>
	/// Scratch list reused by CleanUnusedObj to collect eviction candidates.
	/// </summary>
	private List<ARObjInstance> m_NoUseInstance = new List<ARObjInstance>();
    public GameObject m_BackupRoot;
    /// <summary>
    /// Names with an async load in flight; LateUpdate holds off unloading while any remain.
    /// </summary>
    private HashSet<string> m_LoadingObjs = new HashSet<string>();

    /// <summary>
    /// One cached model. m_bInUse and m_RefTime drive eviction. m_LoadType 1 means an async
    /// resource entry that still needs SetupInstance, and 0 means the entry is set up.
    /// </summary>
    private class ARObjInstance
	{
		public GameObject m_GameObj = null;
		public ARObjScript m_InstanceScript = null;
		public bool m_bInUse;
		public float m_RefTime;
        public string m_Name;

        private string m_ResPath = null;
        private bool m_bLoading = false;
        // 0 -- gameobj 
        // 1 -- res
        private int m_LoadType = 0;

		/// <summary>
		/// Instantiates and sets up at once, so the entry is ready and marked in use immediately.
		/// </summary>
		public ARObjInstance( GameObject prefabObj, GameObject parentNode, int id, float time, string idname )
		{
			m_GameObj = Instantiate(prefabObj);
			m_bInUse = true;
			SetupInstance(parentNode, id);
			m_RefTime = time;
            m_Name = idname;
            m_bLoading = false;
            m_LoadType = 0;
        }

        /// <summary>
        /// Placeholder with no object yet; WaitLoadComplete fills it in.
        /// </summary>
        public ARObjInstance(string resPath, float time, string idname)
        {
            m_GameObj = null;
            m_bInUse = true;
            m_InstanceScript = null;
            m_RefTime = time;
            m_Name = idname;
            m_ResPath = resPath;
            m_bLoading = false;
            m_LoadType = 1;
        }

        public void RefObj( float reftime )
		{
			m_bInUse = true;
			m_RefTime = reftime;
		}

        /// <summary>
        /// Starts the async load unless one is running. When the asset is missing, m_GameObj stays
        /// null and GetLoadStat reports -1 so callers drop the entry or retry.
        /// </summary>
        public IEnumerator WaitLoadComplete(GameObject connectRoot)
        {

            // Returns at once if a load is running or the entry is already set up; a failed entry
            // keeps m_LoadType 1, so it can be loaded again.
            if (!m_bLoading && m_LoadType == 1)
            {
                m_bLoading = true;
                ResourceRequest rr = Resources.LoadAsync(m_ResPath);
                yield return rr;

                Object obj = rr.asset;

                if (obj != null)
                {
                    m_GameObj = Instantiate(obj) as GameObject;
                    // The object is only parented here; ARObjScript.Reset runs later, when
                    // ValidateLoad calls SetupInstance.
                    m_GameObj.transform.SetParent(connectRoot.transform);
                }

                rr = null;
                yield return null;
                m_bLoading = false;
            }
        }

        public int GetLoadStat()
        {
            if(m_bLoading)
            {
                return 0;
            }
            if(m_GameObj == null)
            {
                return -1;
            }
            return 1;
        }

        /// <summary>
        /// Finishes setup of an async entry the first time it is requested. It returns 0 while
        /// loading and -1 if the load produced nothing. Otherwise SetupInstance runs once and
        /// m_LoadType drops to 0, so later calls return 1 straight away.
        /// </summary>
        public int ValidateLoad(GameObject parentNode, int id)
		{
			if ( m_bLoading )
			{
				return 0;
			}

			if ( m_LoadType > 0 )
			{
				if ( m_GameObj == null )
				{
					return -1;
				}
				SetupInstance( parentNode, id );
				m_LoadType = 0;
			}
			
			return 1;
		}

		// connect ajust and register
		private void SetupInstance( GameObject parentNode, int id )
		{
            // The loaded object must carry ARObjScript on its root; Reset parents it to parentNode
            // and hides it.
            m_InstanceScript = m_GameObj.GetComponent<ARObjScript>();
            m_InstanceScript.Reset(1, parentNode, id);
		}

	};

	private void Awake() {
        m_LoadingObjs.Clear();
    }

    private void Start () {
		// Delays the first automatic unload. With the default limit of 5, Time.time - (start + 10)
		// > 5 holds only after 15 s.
		m_LastCleanTime = Time.time + 10.0f;
		m_bCleaning = false;
	}

	/// <summary>
	/// m_bCleaning stays true for the whole unload, and WaitLoadResource waits on it before
	/// loading. The time is stamped at both ends so the period counts from completion.
	/// </summary>
	private IEnumerator CleanCoroutine ()
	{
		m_LastCleanTime = Time.time;
		m_bCleaning = true;
		m_bNeedClean = false;
		yield return Resources.UnloadUnusedAssets();
		m_bCleaning = false;
		m_LastCleanTime = Time.time;
	}

	public void CleanUnuseRes()
	{
        if (!m_bCleaning)
        {
			StartCoroutine(CleanCoroutine());
		}
	}

	private void LateUpdate()
	{
		// Unloads only after a load set m_bNeedClean, with no async load pending and the period
		// elapsed.
		if ( !m_bCleaning && m_bNeedClean )
		{
            if( m_LoadingObjs.Count < 1)
            {
			    if ( Time.time - m_LastCleanTime > m_CleanPeriodLimit )
			    {
				    CleanUnuseRes();
			    }
            }
		}
	}

	/// <summary>
	/// Marks the entry free for eviction without destroying it. An entry whose load failed is
	/// removed outright, so the next request starts fresh.
	/// </summary>
	public void ReleaseARObj ( ARObjDummy objinfo )
	{
		if ( m_CreatedARObj.ContainsKey ( objinfo.m_TrackableName ) )
		{
            int stat = m_CreatedARObj[objinfo.m_TrackableName].GetLoadStat();
            if( stat < 0)
            {
                m_CreatedARObj.Remove(objinfo.m_TrackableName);
                return;
            }
            m_CreatedARObj [ objinfo.m_TrackableName ].m_bInUse = false;
		}
	}

    public IEnumerator WaitLoadResource(ARObjDummy objinfo)
    {
        // Prefab-based entries and synchronous mode need no coroutine.
        if (!objinfo.m_LoadRes || !m_AsyncLoad)
        {
            yield break;
        }

        if (!m_CreatedARObj.ContainsKey(objinfo.m_TrackableName))
        {
            // No load starts while assets are being unloaded.
            while (m_bCleaning)
            {
                yield return null;
            }
            // Another request may have made the entry while this one waited; it is only
            // re-referenced then.
            if (m_CreatedARObj.ContainsKey(objinfo.m_TrackableName))
            {
                m_CreatedARObj[objinfo.m_TrackableName].RefObj(Time.time);
                yield break;
            }
            AddLoadingObj(objinfo.m_TrackableName);
            ARObjInstance objinstance = new ARObjInstance(objinfo.m_ResPath, Time.time, objinfo.m_TrackableName);

            // Eviction runs before the new entry is added, and the new entry is in use, so it
            // cannot evict itself.
            CleanUnusedObj();

            // Registered before loading so a concurrent request finds the entry instead of
            // creating a second one.
            m_CreatedARObj.Add(objinfo.m_TrackableName, objinstance);
            yield return StartCoroutine(objinstance.WaitLoadComplete(m_BackupRoot));
            RemoveLoadingObj(objinfo.m_TrackableName);
            m_bNeedClean = true;
        }
        else
        {
            // An existing entry is re-referenced, and only a failed one (-1) is loaded again, into
            // the same entry.
            int stat = m_CreatedARObj[objinfo.m_TrackableName].GetLoadStat();
            m_CreatedARObj[objinfo.m_TrackableName].RefObj(Time.time);
            if (stat < 0)
            {
                while (m_bCleaning)
                {
                    yield return null;
                }
                AddLoadingObj(objinfo.m_TrackableName);
                Debug.Log("Retry load Obj:" + objinfo.m_TrackableName);

                yield return StartCoroutine(m_CreatedARObj[objinfo.m_TrackableName].WaitLoadComplete(m_BackupRoot));
                RemoveLoadingObj(objinfo.m_TrackableName);
                m_bNeedClean = true;
            }
        }

    }

    /// <summary>
    /// Unknown names report -1 in async mode, the same as a failure, and 1 in synchronous mode. A
    /// failed entry is removed here, so the next WaitLoadResource creates it anew.
    /// </summary>
    public int GetLoadState(ARObjDummy objinfo)
    {
        if (m_CreatedARObj.ContainsKey(objinfo.m_TrackableName))
        {
            int stat = m_CreatedARObj[objinfo.m_TrackableName].GetLoadStat();
            if (stat < 0)
            {
                m_CreatedARObj.Remove(objinfo.m_TrackableName);
            }
           return stat;
        }

        if (m_AsyncLoad)
        {
            return -1;
        }
         return 1;
}

	/// <summary>
	/// Lookup only, never loads. It returns a ready entry's script and refreshes its reference
	/// time; while loading, on failure (removing the entry) or for an unknown name, it returns
	/// null.
	/// </summary>
	public ARObjScript TryGetARObjInstance ( ARObjDummy objinfo )
	{
		if ( m_CreatedARObj.ContainsKey ( objinfo.m_TrackableName ) )
		{
			
			int stat = m_CreatedARObj[objinfo.m_TrackableName].ValidateLoad(objinfo.m_ConnectRootObj, objinfo.m_ID);
			if ( stat < 0 )
			{
				m_CreatedARObj.Remove (objinfo.m_TrackableName);
				return null;
			}
			else if ( stat == 0 )
			{
				return null;
			}
            m_CreatedARObj[objinfo.m_TrackableName].RefObj ( Time.time);
            return m_CreatedARObj[objinfo.m_TrackableName].m_InstanceScript;

        }
        return null;
    }
	// load object and return script
	public ARObjScript GetARObjInstance ( ARObjDummy objinfo )
	{
		if ( m_CreatedARObj.ContainsKey ( objinfo.m_TrackableName ) )
		{
			
			int stat = m_CreatedARObj[objinfo.m_TrackableName].ValidateLoad(objinfo.m_ConnectRootObj, objinfo.m_ID);
			if ( stat < 0 )
			{
				m_CreatedARObj.Remove (objinfo.m_TrackableName);
				return null;
			}
			else if ( stat == 0 )
			{
				return null;
			}

            m_CreatedARObj[objinfo.m_TrackableName].RefObj ( Time.time);
			return m_CreatedARObj[objinfo.m_TrackableName].m_InstanceScript;
		}
		
		CleanUnusedObj();

		// m_LoadRes selects Resources by path; otherwise the prefab comes from PrefabsForID by
		// m_PrefabIndex.
		if ( objinfo.m_LoadRes )
		{
			GameObject obj = Resources.Load<GameObject>(objinfo.m_ResPath);
			if ( obj == null )
			{
				return null;
			}
			ARObjInstance objinstance = new ARObjInstance ( obj, objinfo.m_ConnectRootObj, objinfo.m_ID, Time.time, objinfo.m_TrackableName);

			m_CreatedARObj.Add ( objinfo.m_TrackableName, objinstance );

			// Only this Resources path requests an asset unload; the prefab path below does not.
			m_bNeedClean = true;
			return objinstance.m_InstanceScript;
		}

		// An out-of-range index yields null and creates no entry.
		if (objinfo.m_PrefabIndex < 0 || objinfo.m_PrefabIndex >= PrefabsForID.Length)
		{
			return null;
		}

		ARObjInstance prefabInstance = new ARObjInstance ( PrefabsForID[objinfo.m_PrefabIndex], objinfo.m_ConnectRootObj, objinfo.m_ID, Time.time, objinfo.m_TrackableName );
        m_CreatedARObj.Add ( objinfo.m_TrackableName, prefabInstance );

		return prefabInstance.m_InstanceScript;
	}

	private bool CanDeleteRes ( ARObjInstance inst )
	{
        // Entries still loading or in use are never evicted.
        if (inst.GetLoadStat() == 0)
        {
            return false;
        }

		if ( inst.m_bInUse )
		{
			return false;
		}

		return true;
	}

	// compare reftime
	private void CleanUnusedObj()
	{
		if ( m_CreatedARObj.Count < m_ARObjLimit )
		{
			return;
		}

		// Evicts two more than the excess. With a limit of 50 and 50 entries, cnt is 2, so the
		// cache drops to 48 if at least two entries are free.
		int cnt = m_CreatedARObj.Count - m_ARObjLimit + 2;

		m_NoUseInstance.Clear();

		foreach( KeyValuePair<string,ARObjInstance> entry in m_CreatedARObj )
		{
			if ( CanDeleteRes ( entry.Value ) )
			{
				m_NoUseInstance.Add(entry.Value);
			}
		}

		if ( m_NoUseInstance.Count > 0 )
		{
			// Oldest reference time first, so the least recently used free entries go first.
			m_NoUseInstance.Sort(
			delegate( ARObjInstance a, ARObjInstance b ) {
				return a.m_RefTime < b.m_RefTime ? -1: a.m_RefTime > b.m_RefTime ? 1: 0;
			}
			);

			// If fewer entries are free than cnt, every free one goes, and the cache can stay at
			// or above the limit.
			cnt = cnt > m_NoUseInstance.Count ? m_NoUseInstance.Count: cnt;
			for ( int i = 0 ; i < cnt ; i ++ )
			{
				m_CreatedARObj.Remove ( m_NoUseInstance[i].m_Name );
				Destroy ( m_NoUseInstance[i].m_GameObj );
			}
			m_NoUseInstance.Clear();
		}
	}

    private void AddLoadingObj( string nameid )
    {
        m_LoadingObjs.Add(nameid);
    }
    private void RemoveLoadingObj(string nameid)
    {
        m_LoadingObjs.Remove(nameid);
    }
}
