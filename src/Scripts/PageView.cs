/*
 * Lets the player drag content sideways by the pointer's movement in world space. On release, it
 * tweens content so that the child named Page{n} closest to this object's x lines up with it.
 * GotoPage does the same move for a given page, animated or at once.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// 翻页视图：content 下的 Page1..PageN 横向滑动，松手后停在最近的一页
/// </summary>
public class PageView : MonoBehaviour, IDragHandler, IEndDragHandler {
	public RectTransform content;
	public bool horizontal = true;	//能否滑动
	public float m_duration = 0.3f;

	public void OnDrag(PointerEventData eventData){
		if (!horizontal)
			return;
		Vector3 pos = Camera.main.ScreenToWorldPoint(eventData.position);
		// The previous pointer position is rebuilt from delta, so content follows the finger by
		// world-space distance.
		Vector3 last = Camera.main.ScreenToWorldPoint(eventData.position - eventData.delta);
		content.position += new Vector3(pos.x - last.x, 0, 0);
	}

	public void OnEndDrag(PointerEventData eventData){
		if (!horizontal)
			return;
		//找离中间最近的一页
		int nearest = 0;
		float distance = float.MaxValue;
		for (int i = 0; i < content.childCount; i++) {
			// Pages are looked up as Page1 to PageN for i below childCount. Missing names are
			// skipped, and page 0 is the fallback.
			Transform page = content.Find("Page" + (i + 1));
			if (page != null && Mathf.Abs(page.position.x - transform.position.x) < distance) {
				distance = Mathf.Abs(page.position.x - transform.position.x);
				nearest = i;
			}
		}
		GotoPage(nearest, true);
	}

	public void GotoPage(int index, bool animation){
		Transform page = content.Find("Page" + (index + 1));
		// For example, with content at x 5, this view at 0 and the page at 3, x = 5 + 0 - 3 = 2,
		// which moves the page onto 0. Page{index+1} must exist.
		float x = content.position.x + transform.position.x - page.position.x;
		if (animation) {
			content.DOMoveX(x, m_duration);
		} else {
			content.position = new Vector3(x, content.position.y, content.position.z);
		}
	}
}
