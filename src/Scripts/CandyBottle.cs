/*
 * Updates a bottle's candy image: UpdateFlavor points the candy's DynamicAsset at the given path
 * and sizes its UI Image to native size.
 */
using UnityEngine;
using UnityEngine.UI;

public class CandyBottle : MonoBehaviour
{
    public GameObject m_candy;
    public GameObject m_bottle;
    public GameObject m_bottleFront;
    public GameObject m_lid;
    public GameObject m_triggle;
    void Start()
    {
    }
    void Update()
    {

    }

    public void UpdateFlavor(int flavor, string path)
    {
        m_candy.GetComponent<DynamicAsset>().url = path;
        m_candy.GetComponent<Image>().SetNativeSize();
    }

    public void OnTouchBegin()
    {
    }

    public void OnTouchEnd()
    {
    }
}
