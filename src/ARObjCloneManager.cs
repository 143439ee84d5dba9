/*
 * Spawns the bomber, target, TKMK, rocket (HuoJian) and DPC models relative to the parent camera,
 * and shows or hides them. Each model is created by a Clone call that runs a short delayed
 * coroutine. Display, Hide and Distory calls then deactivate and reactivate that same instance
 * rather than destroying it. Rocket and bomber placement takes the parent's forward vector, drops
 * its vertical part and puts the model along that flat direction at a fixed distance from the
 * world origin. The Display, Hide and TKMK command methods use the stored instance and its
 * interaction component, so the matching Clone coroutine has to finish first.
 */
using UnityEngine;
using System.Collections;

public class ARObjCloneManager : MonoBehaviour {
    public GameObject targetPrefab;
    GameObject targets;
    public GameObject feijiPrefab;
    /// <summary>
    /// Holds only the latest bomber; each CloneMissile replaces the reference, and HideBomber and
    /// DisplayBomber act on whichever is stored.
    /// </summary>
    private GameObject m_Bomber;
    private GameObject m_tkmk;
    private GameObject m_HuoJian;

    /// <summary>
    /// Handed to each new rocket's HuoJianInteract through GetAnchor.
    /// </summary>
    public Transform m_TitlePanelAnchor;
    /// <summary>
    /// TKMK引擎
    /// </summary>
    public GameObject tkmkPrefab;

    /// <summary>
    /// 火箭
    /// </summary>
    public GameObject huojianPrefab;

    private HuoJianInteract m_HuoJianInteract;
    private TKMKInteract m_TKMKInteract;

    /// <summary>
    /// Cached in Start and passed to the rocket and DPC interaction components when they are
    /// created, so Start must run before those clone coroutines.
    /// </summary>
    private Camera _parentCam;

    public GameObject dpcPrefab;
    private GameObject m_DPC;
    private DPCInteract m_DPCInteract;

    private void Start()
    {
        _parentCam = transform.parent.GetComponent<Camera>();
    }

    /// <summary>
    /// 复制导弹
    /// </summary>
    public void CloneMissile() {
        StartCoroutine(CloneBomberDelay());
	}

    /// <summary>
    /// Waits 0.2 s, then creates the bomber, marks it shown and faces it along the parent's right
    /// axis. The spawn position is then overwritten by the placement below.
    /// </summary>
    IEnumerator CloneBomberDelay()
    {
        yield return new WaitForSeconds(0.2f);
        m_Bomber = Instantiate(feijiPrefab, transform.localPosition, Quaternion.identity) as GameObject;
        isHideBomber = false;
        m_Bomber.transform.forward = transform.parent.right;
        Vector3 cameraForward = transform.parent.forward;
        // Zeroing Y keeps the bomber level with the world origin. For example, a forward of (0,
        // 0.6, 0.8) becomes (0, 0, 0.8), which normalises to (0, 0, 1), so the bomber lands at (0,
        // 0, 4).
        Vector3 flatForward = new Vector3(cameraForward.x, 0f, cameraForward.z);
        m_Bomber.transform.position = Vector3.Normalize(flatForward) * 4f;
    }

    public void HideBomber()
    {
        // The flag stops a second hide, and it is set only when a bomber actually exists.
        if (!isHideBomber)
        {
            if (m_Bomber != null)
            {
                m_Bomber.SetActive(false);
                isHideBomber = true;
            }
        }  
    }

    public void DisplayBomber()
    {
       StartCoroutine(DisplayBomberDelay());

    }
      IEnumerator DisplayBomberDelay()
    {
        yield return new WaitForSeconds(0.2f);
        // Only a bomber hidden by HideBomber is shown again, and it is re-aimed and re-placed from
        // the camera's current heading, the same way as on creation.
        if (isHideBomber)
        {
           m_Bomber.SetActive(true);
            m_Bomber.transform.forward = transform.parent.right;
           Vector3 cameraForward = transform.parent.forward;
            Vector3 flatForward = new Vector3(cameraForward.x, 0f, cameraForward.z);
            m_Bomber.transform.position = Vector3.Normalize(flatForward) * 4f;
        isHideBomber = false;
        }
    }
    /// <summary>
    /// True while HideBomber has the bomber deactivated; creation and DisplayBomberDelay clear it.
    /// </summary>
    private bool isHideBomber =false;

    /// <summary>
    /// 复制目标位置
    /// </summary>
    public void CloneTarget()
    {
        targets = Instantiate(targetPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        // Integer Random.Range excludes the upper bound, so value is 1 or 2. On 2 the target turns
        // 35 degrees about Y; on 1 it keeps the identity rotation.
        int value = Random.Range(1, 3);//随机方向可能是朝右蹲 也可能是朝左蹲的假人
        if (value == 2)
        {
            targets.transform.rotation = Quaternion.Euler(new Vector3(0f, 35, 0f));
        }
    }

    public void DestoryTargets()
    {
        // Destroys only the latest target, because each CloneTarget overwrites targets.
        Destroy(targets);
    }

    public void CloneTKMK()
    {
        StartCoroutine(CloneTKMKDelay());
    }

    public void DisplayTKMK()
    {
        m_tkmk.SetActive(true);
    }

    IEnumerator CloneTKMKDelay()
    {
        yield return new WaitForSeconds(0.1f);
        m_tkmk = Instantiate(tkmkPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        if (m_tkmk != null)
        {
            m_TKMKInteract = m_tkmk.GetComponent<TKMKInteract>();
        }
    }

    /// <summary>
    /// Resets the TKMK interaction state before deactivating, so DisplayTKMK brings the same
    /// instance back in its initial state.
    /// </summary>
    public void DistoryTKMK()
    {
        m_TKMKInteract.InitTKMK();
        m_tkmk.SetActive(false);
    }

    /// <summary>
    /// This and the next three forward straight to TKMKInteract and need CloneTKMK to have
    /// completed.
    /// </summary>
    public void TKMKVacuum()
    {
        m_TKMKInteract.TKMK_Vacuum();
    }
    public void TKMK_Cool()
    {
        m_TKMKInteract.TKMK_Cooling();
    }
    public void TKMK_Hot()
    {
        m_TKMKInteract.TKMK_Heating();
    }
    public void TKMK_Discharge()
    {
        m_TKMKInteract.TKMK_Discharge();
    }


    /// <summary>
    /// 火箭
    /// </summary>
    public void CloneHuoJian()
    {
        StartCoroutine(CloneHuoJianDelay());
    }

    public void DisplayHuoJian()
    {
        StartCoroutine(DisplayHuoJianDelay());
    }

    IEnumerator DisplayHuoJianDelay()
    {
        yield return new WaitForSeconds(0.1f);
        m_HuoJian.SetActive(true);
        //设置火箭固有属性信息
        Vector3 cameraForward = transform.parent.forward;
        Vector3 flatForward = new Vector3(cameraForward.x, 0f, cameraForward.z);
        m_HuoJian.transform.forward = flatForward;
        // Unlike the bomber, the rocket faces the flattened forward direction itself and sits 40
        // units out along it.
        m_HuoJian.transform.position = Vector3.Normalize(flatForward) * 40f;
    }

    IEnumerator CloneHuoJianDelay()
    {
        yield return new WaitForSeconds(0.1f);
        // The spawn position is overwritten below; the interaction component gets the camera and
        // the title anchor before the rocket is placed.
        m_HuoJian = Instantiate(huojianPrefab, transform.localPosition, Quaternion.identity) as GameObject;
        m_HuoJianInteract = m_HuoJian.GetComponent<HuoJianInteract>();
        if (m_HuoJianInteract != null)
        {
            m_HuoJianInteract.InitCam(_parentCam);
            m_HuoJianInteract.GetAnchor(m_TitlePanelAnchor);
        }
        //设置火箭固有属性信息
        Vector3 cameraForward = transform.parent.forward;
        Vector3 flatForward = new Vector3(cameraForward.x, 0f, cameraForward.z);
        m_HuoJian.transform.forward = flatForward;
        m_HuoJian.transform.position = Vector3.Normalize(flatForward) * 40f;
    }

    public void HideHuoJian()
    {
        if (m_HuoJianInteract != null)
        {
            // State is reset before deactivation so a later DisplayHuoJian starts the rocket from
            // its initial state.
            m_HuoJianInteract.InitHuoJianState();
        }
        m_HuoJian.SetActive(false);
    }

    public void FireHuoJian()
    {
        if (m_HuoJianInteract != null)
        {
            m_HuoJianInteract.FireHuoJianBegin();
        }
    }

    /// <summary>
    /// DPC
    /// </summary>
    public void CloneDPC() {
        StartCoroutine(CloneDPCDelay());
    }

    public void DisplayDPC()
    {
        m_DPC.SetActive(true);
        // The DPC interaction component, when present, shows its anchor every time the model is
        // displayed.
        if (m_DPCInteract != null)
        {
            m_DPCInteract.DisplayAnchor();
        }
    }

    IEnumerator CloneDPCDelay()
    {
        yield return new WaitForSeconds(0.1f);
        // Unlike the rocket, the DPC model stays at the world origin with no camera-based
        // placement.
        m_DPC = Instantiate(dpcPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        m_DPCInteract = m_DPC.GetComponent<DPCInteract>();
        if (m_DPCInteract != null)
        {
            m_DPCInteract.GetInteractCam( _parentCam);
        }
    }

    public void DistoryDPC()
    {
        if (m_DPCInteract != null)
        {
            // Resets interaction state so the deactivated instance can be shown again by
            // DisplayDPC.
            m_DPCInteract.InitState();
        }
        m_DPC.SetActive(false);
    }

}
