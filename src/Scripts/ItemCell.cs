/*
 * Toggles parts of a list item (its background, highlight and lock objects), skipping any that are
 * not assigned; Start turns the highlight off.
 */
using UnityEngine;

public class ItemCell : MonoBehaviour {

    public GameObject m_Bg;
    public GameObject m_Bg_h;
    public GameObject m_Btn;
    public GameObject m_Lock;

	// Use this for initialization
	void Start () {
        SetItemHighlight(false);
	}

    /// <summary>
    /// hide=true deactivates the background, the reverse of the other two setters.
    /// </summary>
    public void HideBg(bool hide = true)
    {
        if (m_Bg != null)
        {
            m_Bg.SetActive(!hide);
        }
    }

    public void SetItemHighlight(bool hightlight = true)
    {
        if (m_Bg_h != null)
        {
            m_Bg_h.SetActive(hightlight);
        }
    }

    public void SetItemLocked(bool locked = true)
    {
        if (m_Lock != null)
        {
            m_Lock.SetActive(locked);
        }
    }




    public void OnLoadAssert()
    {
        Debug.Log("+++++++++++++++++++++++++++++++");
    }
}
