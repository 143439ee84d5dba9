/*
 * Groups the page textures by locale, sorts each group into reading order, and draws a fractional
 * page position by blending two neighbouring pages through a material into a render texture.
 * InitPages must run first, since every other method reads only the mapping it builds. Callers
 * clamp a position with GetRollPos, then pass the returned locale to GetRollPage and GetRollTitle.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class ARObjInfoPanel : MonoBehaviour
{
	#region Public Variables
	[HideInInspector]
	public int			m_ID;				// the panel id

	/// <summary>
	/// Parallel arrays: entry i of m_Pages belongs to locale m_LocaleIndex[i] at reading position
	/// m_PageIndex[i].
	/// </summary>
	public Texture2D[]	m_Pages;			// pages:
	public int[]		m_PageIndex;		// in order
	public int[]		m_LocaleIndex;		// locale index, align with 0.en, 1.zh-CN, 2.others
	public Texture2D[]	m_Titles;			// titles in locales
	#endregion
	
	#region Non-Public Variables
	private Dictionary<int, List<PageIndexStruct> >	
						m_PageMapping			= new Dictionary<int, List<PageIndexStruct> >();
	/// <summary>
	/// Page count per locale, kept as float so GetRollPos can clamp against count minus one
	/// directly.
	/// </summary>
	private Dictionary<int, float>					m_LocalePageNumf = new Dictionary<int, float>();
	
	private int			m_PageTex1ID;
	private int			m_PageTex2ID;
	private int			m_PagePropertiesID;
	#endregion
	
	#region public functions
	// called by ARObjScript.Reset()
	public void InitPages( int id )
	{
		// init var
		m_ID					= id;
		
		// Init shader property ids
		m_PageTex1ID			= Shader.PropertyToID( "_PageTex1" );
		m_PageTex2ID			= Shader.PropertyToID( "_PageTex2" );
		m_PagePropertiesID		= Shader.PropertyToID( "_PageProperties");

		m_PageMapping.Clear();
		m_LocalePageNumf.Clear();
		
		// With unequal lengths the cleared mapping stays empty, so every locale then reports no
		// content.
		if ( m_Pages.Length != m_PageIndex.Length || m_PageIndex.Length != m_LocaleIndex.Length )
		{
			return;
		}
		
		// sort out the mapping
		for ( int i = 0; i < m_Pages.Length; ++i )
		{
			int locale			= m_LocaleIndex[i];
			if ( !m_PageMapping.ContainsKey( locale ) )
			{
				m_PageMapping.Add( locale, new List<PageIndexStruct>() );
			}
			
			// add page info
			m_PageMapping[locale].Add( new PageIndexStruct( i, m_PageIndex[i] ) );
		}
		
		// sort out page by index in mapping
		foreach ( KeyValuePair< int, List< PageIndexStruct > > iter in m_PageMapping )
		{
		    // Ascending by m_PageIndex, so list position n is the nth page to show whatever order
		    // the arrays use.
		    iter.Value.Sort(delegate(PageIndexStruct a, PageIndexStruct b){
		            return a.m_PageIndex - b.m_PageIndex;
		        });
			
			// get page number
			m_LocalePageNumf.Add( iter.Key, iter.Value.Count );
		}
	}
	
	/// <summary>
	/// Returns the locale actually used, or -1 with pagevalue reset to 0. The fallback passes -1 as
	/// its own default, so only one retry happens. With 3 pages, 2.7 clamps to 2.0 and -0.5 to 0.0.
	/// </summary>
	public int GetRollPos( int locale, ref float pagevalue, int defaultlocale )
	{
		// check if current locale supported
		if ( !m_PageMapping.ContainsKey( locale ) )
		{
			if ( !m_PageMapping.ContainsKey( defaultlocale ) )
			{
				pagevalue		= 0.0f;
				return -1;
			}
			else
			{
				return GetRollPos( defaultlocale, ref pagevalue, -1 );
			}
		}
		
		// clamp the page
		pagevalue				= pagevalue < 0.0f ? 0.0f : ( pagevalue > ( m_LocalePageNumf[locale] - 1.0f ) ? ( m_LocalePageNumf[locale] - 1.0f ) : pagevalue );
		return locale;
	}

	public void GetRollPage( int locale, float pagevalue, ref RenderTexture RT, ref Material mat, Texture2D blanktex, 
	                        ref Vector4 pageproperties, ref Texture2D titleTex )
	{
		if ( !m_PageMapping.ContainsKey( locale ) )
		{
			mat.SetTexture( m_PageTex1ID, blanktex );
			mat.SetTexture( m_PageTex2ID, blanktex );
			titleTex			= blanktex;
			pageproperties.z	= 0.0f;
		}
		else
		{
			// For 3 pages and pagevalue 1.25: floor 1, blend 0.25 in z, ceil 2. At 2.0 the ceil is
			// clamped to 2, so both slots hold the last page.
			int pageFloor		= Mathf.FloorToInt( pagevalue );
			pageproperties.z	= pagevalue - Mathf.Floor( pagevalue );
			int pageCount		= m_PageMapping[locale].Count;
			int pageCeil		= pageFloor + 1;
			pageCeil			= pageCeil > ( pageCount - 1 ) ? ( pageCount - 1 ) : pageCeil;
			
			mat.SetTexture( m_PageTex1ID, m_Pages[m_PageMapping[locale][pageFloor].m_GlobalIndex] );
			mat.SetTexture( m_PageTex2ID, m_Pages[m_PageMapping[locale][pageCeil].m_GlobalIndex] );
			// Titles are indexed by the locale number itself, not by page.
			titleTex			= m_Titles[locale];
		}
		
		mat.SetVector( m_PagePropertiesID, pageproperties );
		// The blank texture is only the source; the output comes from the material's page
		// textures.
		Graphics.Blit( blanktex, RT, mat );
	}
	
	// title image source
	public void GetRollTitle( int locale, Texture2D blanktex, Texture2D titleTex, ref Image titleImg )
	{
		// check locale support
		if ( !m_PageMapping.ContainsKey( locale ) )
		{
			// A new sprite is created on every call.
			titleImg.sprite	= Sprite.Create( blanktex, 
			                                 new Rect( 0.0f, 0.0f, blanktex.width, blanktex.height ), 
			                                 new Vector2( 0.5f, 0.5f ) );
		}
		else
		{
			titleImg.sprite	= Sprite.Create( titleTex, 
			                                 new Rect( 0.0f, 0.0f, titleTex.width, titleTex.height ), 
			                                 new Vector2( 0.5f, 0.5f ) );
		}
	}
	
	// does this information contains the locale content
	public bool HasLocaleContent( int locale )
	{
		if ( !m_PageMapping.ContainsKey( locale ) )
		{
			return false;
		}
		return true;
	}
	#endregion
	
	#region Inner classes
	private class PageIndexStruct
	{
		/// <summary>
		/// Index into m_Pages; m_PageIndex is only the sort key.
		/// </summary>
		public int			m_GlobalIndex;
		public int			m_PageIndex;
		
		public PageIndexStruct( int index, int pageIndex )
		{
			m_GlobalIndex	= index;
			m_PageIndex		= pageIndex;
		}
	}
	#endregion
}
