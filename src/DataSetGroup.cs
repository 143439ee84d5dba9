/*
 * Holds an ID, default 0, and a name used as a data set path.
 */
using UnityEngine;

public class DataSetGroup
{
	private int m_ID;
	private string m_name;
	
	public DataSetGroup()
	{
		m_ID = 0;
	}
		
	public int ID
	{
		get{ return m_ID;}
		set{ m_ID = value;}
	}
	
	public string Name
	{
		get{return m_name;}
		set{m_name = value;}
	}
}
