using UnityEngine;

/// <summary>
/// A page that PageStackManager pushes and pops. m_ShowState is 1 while shown, 0 when closed.
/// </summary>
public abstract class PageBaseClass : MonoBehaviour
{
    public int m_ShowState;

    public abstract int GetPageID();
    public abstract void OnInFocus();
    public abstract void OnLostFocus();
    public abstract void ShowPage();
    public abstract void ClosePage();
    public abstract void StartFadeIn(System.Action endAction);
    public abstract void StartFadeOut(System.Action endAction);
    public abstract void SetIntent(System.Object obj);
}
