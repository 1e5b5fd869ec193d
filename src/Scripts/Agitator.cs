/*
 * Spins a whisk head while it is being dragged. A SpriteDrag drag start resets a timer, and Update
 * mirrors the head's x scale every m_interval seconds. This keeps going until StopStickAnimation
 * is called, which restores the scale saved in Start.
 */
using UnityEngine;

/// <summary>
/// 电动打蛋器：拖动时搅拌头转动
/// </summary>
public class Agitator : MonoBehaviour {

	public GameObject m_stick;			//搅拌头
	public float m_interval = 0.05f;	//搅拌头翻转的间隔

	bool m_animating = false;
	float m_time = 0;
	Vector3 m_stickScale;

	void Start () {
		// The scale is saved once here so that StopStickAnimation always restores the head to its
		// unflipped state.
		m_stickScale = m_stick.transform.localScale;
		GetComponent<SpriteDrag>().OnBeginDragAction += (SpriteDrag drag) => {
			m_animating = true;
			m_time = 0;
		};
	}

	void Update () {
		if (!m_animating)
			return;
		m_time += Time.deltaTime;
		if (m_time >= m_interval) {
			m_time = 0;
			//左右翻转，看起来在转动
			Vector3 scale = m_stick.transform.localScale;
			m_stick.transform.localScale = new Vector3(-scale.x, scale.y, scale.z);
		}
	}

	public void StopStickAnimation(){
		m_animating = false;
		m_stick.transform.localScale = m_stickScale;
	}
}
