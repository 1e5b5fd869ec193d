/*
 * Points the candy picture (m_candy, or this object when m_candy is empty) at a new url through
 * DynamicAsset. When the object has an Image, it is then resized to its sprite's native size.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 糖果栏里的一盒糖果
/// </summary>
public class CandyBox : MonoBehaviour
{
    public GameObject m_candy;//盒子里的糖果图片，为空时用自己

    public void UpdateFlavor(int flavor, string path)
    {
        GameObject candy = m_candy != null ? m_candy : gameObject;
        candy.GetComponent<DynamicAsset>().url = path;
        Image image = candy.GetComponent<Image>();
        if (image != null)
        {
            image.SetNativeSize();
        }
    }
}
