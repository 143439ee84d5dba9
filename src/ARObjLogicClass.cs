using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ARObjLogicClass : MonoBehaviour
{
	#region public members
	// Click ID
	public int[]			m_ClickID;						// For the same AR model, every click id must be unique
	/// <summary>
	/// The value -2 marks an entry as the default for its click ID, used whatever the current
	/// animation state is.
	/// </summary>
	public int[]			m_CurrentAniStateID;			// The current animation state: if (-2), unlimited
	public ClickAction[]	m_ClickAction;					// The action after click registered
	public int[]			m_DestIndex;					// The index referenced to the action
	public int[]			m_PostAnimIndex;				// The index Post animation after the change index;
	
	// public enumerate
	public enum ClickAction
	{
		PlayTriggerAnim,		// play animation with the index
		SwitchScene,			// switch to scene with the index
		NoAction				// Nothing to do
	};
	#endregion
	
	#region protected members
	private LogicState		m_DefaultAction;
	
	private Dictionary< int, List<LogicState> >
							m_ClickMapping			= new Dictionary< int, List<LogicState> >();
	private Dictionary< int, LogicState >
							m_DefaultActionMapping	= new Dictionary< int, LogicState >();

	public class LogicState
	{
		public int				m_CurrentAniState;
		public int				m_ClickID;
		public ClickAction		m_Action;
		public int				m_ActionDest;
		public int				m_PostAnimIndex;
		
		public LogicState( int currentAni, int clickID, ClickAction action, int actionDest, int postAnimIndex )
		{
			m_CurrentAniState	= currentAni;
			m_ClickID			= clickID;
			m_Action			= action;
			m_ActionDest		= actionDest;
			m_PostAnimIndex		= postAnimIndex;
		}
	};
	#endregion
	
	#region public functions
	// called by ARObjScript.Reset()
	public void InitStateLogic()
	{
		// set default action
		m_DefaultAction		= new LogicState(0, 0, ClickAction.NoAction, -1, -1);
			
		m_ClickMapping.Clear();
		m_DefaultActionMapping.Clear();
		
		// check array size
		if ( m_ClickID.Length != m_ClickAction.Length || m_CurrentAniStateID.Length != m_ClickID.Length || m_DestIndex.Length != m_ClickAction.Length )
		{
			return;
		}
		
		// first check if Post Anim index same number with others
		bool usePostAnim = true;
		// If m_PostAnimIndex has a different length it is ignored and every post animation becomes
		// -1.
		if ( m_ClickID.Length != m_PostAnimIndex.Length )
		{
			usePostAnim		= false;
		}
		
		for ( int i = 0; i < m_ClickID.Length; ++i )
		{
			// check the animator ID
			if ( m_CurrentAniStateID[i] != -2 )		// with definition of a clickable
			{
				if ( !m_ClickMapping.ContainsKey( m_ClickID[i] ) )
				{
					m_ClickMapping.Add( m_ClickID[i], new List<LogicState>() );
				}
				
				// get post animation
				m_ClickMapping[ m_ClickID[i] ].Add( new LogicState( m_CurrentAniStateID[i], m_ClickID[i], 
				                                                   m_ClickAction[i], m_DestIndex[i], 
				                                                   usePostAnim ? m_PostAnimIndex[i] : -1 ) );
			}
			else		// default
			{
				// Only the first default per click ID is kept, and later duplicates are dropped.
				if ( !m_DefaultActionMapping.ContainsKey( m_ClickID[i] ) )
				{
					m_DefaultActionMapping.Add( m_ClickID[i], new LogicState( m_CurrentAniStateID[i], m_ClickID[i], 
					                                                   m_ClickAction[i], m_DestIndex[i],
					                                                   usePostAnim ? m_PostAnimIndex[i] : -1) );
				}
			}
		}
	}
	
	// get action from click
	public LogicState GetAction( int clickID, int curentAniState )
	{
		// check defined actions
		if ( m_ClickMapping.ContainsKey( clickID ) )
		{
			for ( int i = 0; i < m_ClickMapping[ clickID ].Count; ++i )
			{
				if ( m_ClickMapping[clickID][i].m_CurrentAniState == curentAniState )
				{
					return m_ClickMapping[clickID][i];
				}
			}
		}
		
		// if not defined, check default actions
		if ( m_DefaultActionMapping.ContainsKey( clickID ) )	// user defined
		{
			return m_DefaultActionMapping[clickID];
		}
		else
		{
			return m_DefaultAction;
		}
	}
	
	#endregion
}
