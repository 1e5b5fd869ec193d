/*
 * Loops a falling-flour sprite while playing. Update moves the sprite down m_speed units per
 * second and snaps it back to its Awake position once it has fallen more than m_distance.
 */
using UnityEngine;

/// <summary>
/// 筛子下落的面粉
/// </summary>
public class FlourFall : MonoBehaviour {

	public GameObject m_flour;		//下落的面粉
	public float m_distance = 1f;	//一次下落的距离
	public float m_speed = 2f;

	bool m_playing = false;
	Vector3 m_startPos;

	void Awake () {
		m_startPos = m_flour.transform.localPosition;
		m_flour.SetActive(false);
	}

	void Update () {
		if (!m_playing)
			return;
		Vector3 pos = m_flour.transform.localPosition + Vector3.down * m_speed * Time.deltaTime;
		//落到底后从筛子重新落下
		if (m_startPos.y - pos.y > m_distance)
			pos = m_startPos;
		m_flour.transform.localPosition = pos;
	}

	public void ShowAnimation(){
		m_playing = true;
		m_flour.transform.localPosition = m_startPos;
		m_flour.SetActive(true);
	}

	public void StopAnimation(){
		m_playing = false;
		m_flour.SetActive(false);
		m_flour.transform.localPosition = m_startPos;
	}
}
