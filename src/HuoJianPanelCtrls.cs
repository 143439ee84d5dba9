/*
 * Attaches one panel from an array to a follow anchor for eight seconds, then returns it to its
 * parent's origin. ReceiveID selects the panel and schedules HidePanel, Update copies the anchor's
 * world pose each frame, and InitPanels resets everything. GetAnchor must be called before
 * ReceiveID.
 */
using UnityEngine;

public class HuoJianPanelCtrls : MonoBehaviour
{
    private bool isShow = false;
    private int _panelLenght = 0;//面板组的 长度

    private Transform _fllowTarget = null;
    public bool isShowPanel = false;

    public Transform[] _titlePanels = null;
    private int id = -1;

    void Start()
    {
        // Cached length; InitPanels resets nothing if called before Start.
        _panelLenght = _titlePanels.Length;
        InitPanels();
    }

    public void GetAnchor(Transform _pos)
    {
        _fllowTarget = _pos;
    }

    public void InitPanels()
    {
        for (int i = 0; i < _panelLenght; i++)
        {
            _titlePanels[i].localPosition = Vector3.zero;
            _titlePanels[i].localRotation = Quaternion.identity;
        }
        id = -1;
        isShow = false;
        isShowPanel = false;
        // Drops any pending HidePanel so an old timer cannot fire after a reset.
        CancelInvoke();
    }

    void Update()
    {
        // -1 means no panel selected.
        if (id < 0) return;
        if (isShow)
        {
            if (isShowPanel)
            {
                _titlePanels[id].position = _fllowTarget.position;
                _titlePanels[id].rotation = _fllowTarget.rotation;
            }
            else
            {
                _titlePanels[id].localPosition = Vector3.zero;
                _titlePanels[id].localRotation = Quaternion.identity;
            }
        }
    }

    public void ReceiveID(int _id)
    {
        id = _id;
        isShow = true;
        isShowPanel = true;

        // Earlier timers stay pending, so whichever fires first hides the current panel.
        Invoke("HidePanel", 8f);
    }

    void HidePanel()
    {
        isShow = false;
        isShowPanel = false;

        _titlePanels[id].localPosition = Vector3.zero;
        _titlePanels[id].localRotation = Quaternion.identity;
    }
}
