using System.Collections.Generic;

/// <summary>
/// Keeps panels by index, in the order they were added. Panels of the same group (0 to the group
/// number - 1) are mutually exclusive: showing one hides the shown others. A panel whose group is
/// out of that range is shown on its own. An index that no panel holds does nothing and gives 0.
/// </summary>
public class MutexPanelsManager
{
    private int m_GroupNumber;
    private List<MutexPanelBase> m_Panels = new List<MutexPanelBase>();
    private List<bool> m_PanelShow = new List<bool>();

    public MutexPanelsManager(int groupNumber)
    {
        m_GroupNumber = groupNumber;
    }

    public int AddMutexPanel(MutexPanelBase panel)
    {
        m_Panels.Add(panel);
        m_PanelShow.Add(false);
        return m_Panels.Count - 1;
    }

    /// <summary>
    /// Returns 1 when the panel opened (with a fade, or at once), 0 otherwise.
    /// </summary>
    public int ShowPanel(int index, bool fade)
    {
        if (index < 0 || index >= m_Panels.Count)
        {
            return 0;
        }

        int group = m_Panels[index].GetMutexGroup();
        if (group >= 0 && group < m_GroupNumber)
        {
            for (int i = 0; i < m_Panels.Count; i++)
            {
                if (i != index && m_PanelShow[i] && m_Panels[i].GetMutexGroup() == group)
                {
                    HidePanel(i);
                }
            }
        }

        if (fade)
        {
            if (!m_Panels[index].OpenPanel())
            {
                return 0;
            }
        }
        else
        {
            m_Panels[index].OpenPanelInstant();
        }
        m_PanelShow[index] = true;
        return 1;
    }

    /// <summary>
    /// Returns 1 when the panel closed, 0 otherwise.
    /// </summary>
    public int HidePanel(int index)
    {
        if (index < 0 || index >= m_Panels.Count)
        {
            return 0;
        }

        if (!m_Panels[index].ClosePanel())
        {
            return 0;
        }
        m_PanelShow[index] = false;
        return 1;
    }

    /// <summary>
    /// 0 for an unknown index, 1 hidden, 2 shown.
    /// </summary>
    public int IsPanelShow(int index)
    {
        if (index < 0 || index >= m_Panels.Count)
        {
            return 0;
        }
        return m_PanelShow[index] ? 2 : 1;
    }

    /// <summary>
    /// Shown panels process the touches, the others only block them (one still fading out still
    /// blocks). The panels add the points they cover to exceptPoint. Returns how many panels
    /// interrupted the touch.
    /// </summary>
    public int ProcessTouchEvent_Alt(ref Dictionary<int, MyTouchEvent> pointEvents, ref Dictionary<int, MyTouchEvent.POINTER_EVENT_TYPE> exceptPoint)
    {
        int interruptCount = 0;
        for (int i = 0; i < m_Panels.Count; i++)
        {
            int result;
            if (m_PanelShow[i])
            {
                result = m_Panels[i].ProcessTouchEvent(ref pointEvents, ref exceptPoint);
            }
            else
            {
                result = m_Panels[i].CumulateBlockedTouchEvent(ref pointEvents, ref exceptPoint);
            }

            if (result == 1)
            {
                interruptCount++;
            }
        }
        return interruptCount;
    }
}
