/*
 * Drives a blender's visuals. It sets the juice picture by flavor, the juice height between m_minY
 * (empty) and m_maxY (full), a gray tint when locked, and the lid, which opens by rising one unit
 * above its Awake position.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 冰沙机：机身、盖子和罐里的果汁（果汁用遮罩材质，只显示罐内部分）
/// </summary>
public class JuiceMachine : MonoBehaviour {
	public GameObject m_juice;
	public GameObject m_lid;
	public string m_pathPre = string.Empty;
	public float m_minY;	//空罐时果汁的高度
	public float m_maxY;	//满罐时果汁的高度
	private int m_flavorIndex = -1;
	private Vector3 m_lidPosition;

	void Awake () {
		m_lidPosition = m_lid.transform.localPosition;
	}

	public void UpdateFlavor(int flavor){
		// The index starts at -1, so the first call always loads; repeating the same flavor does
		// nothing.
		if (m_flavorIndex == flavor)
			return;
		m_flavorIndex = flavor;
		// Flavor 0 loads m_pathPre + "1.png".
		m_juice.GetComponent<DynamicAsset>().url = m_pathPre + (flavor + 1) + ".png";
	}

	public void setJuiceEmpty(bool empty){
		// The juice's x and z are reset to 0; only the height is configurable.
		m_juice.transform.localPosition = new Vector3(0, empty ? m_minY : m_maxY, 0);
	}

	//锁住的机器变灰
	public void SetMachineEnable(bool enable){
		foreach (SpriteRenderer sprite in GetComponentsInChildren<SpriteRenderer>(true)) {
			sprite.color = enable ? Color.white : Color.gray;
		}
	}

	public void OpenMachine(bool open, bool animation){
		Vector3 pos = open ? m_lidPosition + new Vector3(0, 1, 0) : m_lidPosition;
		if (animation) {
			m_lid.transform.DOLocalMove(pos, 1);
		} else {
			m_lid.transform.localPosition = pos;
		}
	}

	public void AddJuice(float dt){
		// Tweens from the current height up to full over dt seconds, again with x and z at 0.
		m_juice.transform.DOLocalMove(new Vector3(0, m_maxY, 0), dt);
	}
}
