using UnityEngine;
using DG.Tweening;

public class MixBowlCount : MonoBehaviour {
	public GameObject m_countNum;


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void UpdateCount(int count){

		// For example, a count of 3 loads mark_3.png.
		m_countNum.GetComponent<DynamicAsset>().url = "ccats/donut/tip/mark_"+count+".png";
		// Pulse to 1.2 and back over 0.6 seconds.
		Sequence setSeq = DOTween.Sequence();
		setSeq.Append(m_countNum.transform.DOScale (Vector3.one * 1.2f, 0.3f));
		setSeq.Append(m_countNum.transform.DOScale (Vector3.one * 1f, 0.3f));
	}
}
