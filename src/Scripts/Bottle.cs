/*
 * Changes a bottle's pictures by path through DynamicAsset: the body goes on m_bottle, or on this
 * object when it is null, and the optional content picture is hidden when its path is null or
 * empty.
 */
using UnityEngine;

/// <summary>
/// 瓶子（糖浆瓶、撒糖瓶、巧克力盘）：瓶身图片和瓶内食材图片
/// </summary>
public class Bottle : MonoBehaviour {

	public GameObject m_bottle;		//瓶身，为空时用自身
	public GameObject m_content;	//瓶内的食材
	public GameObject m_lid;		//盖子
	public int flag;				//0 糖浆瓶 1 巧克力盘/果酱

	public void UpdateFlavor(int index, string bottlePath){
		GameObject bottle = m_bottle != null ? m_bottle : gameObject;
		bottle.GetComponent<DynamicAsset>().url = bottlePath;
	}

	public void UpdateFlavor(int index, string bottlePath, string contentPath){
		UpdateFlavor(index, bottlePath);
		// With no content object, only the body picture changes.
		if (m_content == null)
			return;
		//空路径表示瓶内没有食材
		m_content.SetActive(!string.IsNullOrEmpty(contentPath));
		if (!string.IsNullOrEmpty(contentPath))
			m_content.GetComponent<DynamicAsset>().url = contentPath;
	}
}
