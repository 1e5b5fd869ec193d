/*
 * Drives a dispensing machine built from body, handle, handle-down, new-button and stream sprites.
 * UpdateFlavor swaps sprite images by a one-based flavor file number. DoStartAddCream uses the
 * same flavor to load a stream image, drop it with a tween sequence, then clear and reset it.
 * Handle presses and new-button clicks are passed to the owner through delegates that receive this
 * machine's GameObject. SetMachineEnable switches between a touchable handle and a visible new
 * button.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
public class CreamMachine : MonoBehaviour
{
    public GameObject m_handleButton;
    public GameObject m_handleDown;
    public GameObject m_newButton;
    public GameObject m_Body;
    public GameObject m_particle;
    public GameObject m_stream;

    public string m_pathPre;
    public string m_streamPathPre;
    public delegate void VoidDelegate(GameObject go);
    public VoidDelegate OnJuiceHandleDown;
    public VoidDelegate OnJuiceHandleUp;
    public VoidDelegate OnJuiceNewClick;
    public float m_streamMoveDelt;
    public string m_particlePathPre="cream";
    bool m_machineEnable = true;
    /// <summary>
    /// -1 means no flavor applied yet. The flavorIndex setter writes this field without loading
    /// sprites, so a later UpdateFlavor with the same index returns early and leaves the old
    /// images.
    /// </summary>
    int m_flavorIndex = -1;
    public int flavorIndex
    {
        get
        {
            return m_flavorIndex;
        }
        set
        {
            m_flavorIndex = value;
        }
    }

    void Start()
    {
    }

    void Update()
    {
    }
    public void UpdateFlavor(int index)
    {
        if (m_flavorIndex == index)
        {
            return;
        }
        m_flavorIndex = index;
        // Index 0 loads pathPre + "1.png" for the body and pathPre + "1_0.png" for both handle
        // states.
        m_Body.GetComponent<DynamicAsset>().url = m_pathPre + (index + 1) + ".png";
        m_handleDown.GetComponent<DynamicAsset>().url = m_pathPre + (index + 1) + "_0.png";
        m_handleButton.GetComponent<DynamicAsset>().url = m_pathPre + (index + 1) + "_0.png";
    }
    public void SetMachineEnable(bool enable = true)
    {
        m_machineEnable = enable;
        if (m_machineEnable == true)
        {
            m_newButton.SetActive(false);
            // Enabled means the machine's own sprite is hidden and the handle is touchable;
            // disabled reverses both and shows the new button.
            gameObject.GetComponent<SpriteRenderer>().enabled = false;
            m_handleButton.GetComponent<SpriteTouch>().enabled = true;
        }
        else
        {
            m_newButton.SetActive(true);
            gameObject.GetComponent<SpriteRenderer>().enabled = true;
            m_handleButton.GetComponent<SpriteTouch>().enabled = false;
        }
    }
    public void SetHandleEnable(bool enable = true)
    {
        m_handleButton.GetComponent<SpriteTouch>().enabled = enable;
    }
    public void OnHandleDown()
    {
        Debug.Log("=========OnHandleDown======");
        if (OnJuiceHandleDown != null)
        {
            OnJuiceHandleDown(gameObject);
        }
    }
    public void OnNewButtonClick()
    {
        Debug.Log("=========OnNewButtonClick======");
        if (OnJuiceNewClick != null)
        {
            OnJuiceNewClick(gameObject);
        }
    }
    public void DoStartAddCream()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pouring_sauce);
        m_handleDown.SetActive(true);
        m_handleButton.SetActive(false);
        // Saved so the final callback can return the stream to its starting spot for the next
        // pour.
        Vector3 tmpPos = m_stream.transform.localPosition;
        StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, m_streamPathPre + "stream" +( m_flavorIndex + 1 )+ ".png", m_stream, null));
        Sequence tmpSequence = DOTween.Sequence();
        tmpSequence.AppendInterval(0.2f);
        // Drops by 2 - m_streamMoveDelt over 1 - 0.1 * m_streamMoveDelt seconds. For example, a
        // delt of 0.5 moves 1.5 units in 0.95 s after a 0.2 s delay.
        tmpSequence.Append(m_stream.transform.DOLocalMoveY(tmpPos.y - 2 + m_streamMoveDelt , 1f- m_streamMoveDelt *0.1f));
        tmpSequence.AppendInterval(0.3f);
        tmpSequence.AppendCallback(() =>
        {
            // Clearing the sprite hides the stream; the position reset lets the next pour start
            // from the same place.
            m_stream.GetComponent<SpriteRenderer>().sprite = null;

            m_stream.transform.localPosition = tmpPos;
        });
    }
    /// <summary>
    /// Only restores the handle visuals; a stream sequence already running is left to finish.
    /// </summary>
    public void StopAddCream()
    {
        m_handleButton.SetActive(true);
        m_handleDown.SetActive(false);
    }

}
