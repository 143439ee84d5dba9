using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A stack of open pages; only the top one has focus. OnSubImgClick opens m_SubPage (the pattern
/// page) with the picture index as its intent.
/// </summary>
public class PageStackManager : MonoBehaviour
{
    public PageBaseClass m_SubPage;

    private Stack<PageBaseClass> m_PageStack = new Stack<PageBaseClass>();

    /// <summary>
    /// If the page is already on top only its intent changes. Otherwise the top page loses focus
    /// and the page fades in on top of it.
    /// </summary>
    public void OnSubImgClick(int index)
    {
        InstructionPageIntent intent = new InstructionPageIntent();
        intent.m_PatternID = index;

        if (m_PageStack.Count > 0 && m_PageStack.Peek() == m_SubPage)
        {
            m_SubPage.SetIntent(intent);
            return;
        }

        if (m_PageStack.Count > 0)
        {
            m_PageStack.Peek().OnLostFocus();
        }
        m_SubPage.SetIntent(intent);
        m_SubPage.StartFadeIn(null);
        m_PageStack.Push(m_SubPage);
    }

    /// <summary>
    /// The top page fades out and leaves the stack; the one under it gets the focus back. An empty
    /// stack does nothing.
    /// </summary>
    public void PopPage()
    {
        if (m_PageStack.Count == 0)
        {
            return;
        }

        m_PageStack.Pop().StartFadeOut(null);
        if (m_PageStack.Count > 0)
        {
            m_PageStack.Peek().OnInFocus();
        }
    }
}
