/*
 * Cross-fades this sprite to a new image: a copy fades out over the given seconds and is
 * destroyed, while the original hides, switches its DynamicAsset url to m_pathPre plus
 * m_backedName, and fades back in after 0.3 s.
 */
using UnityEngine;
using DG.Tweening;

public class BakeUtil : MonoBehaviour {
	public string m_pathPre;
	public string m_backedName;
	// Use this for initialization
	void Start () {
	 
	}
	
	// Update is called once per frame
	void Update () {
	 
	}
	public void Bake(int duration){

		var temp = Instantiate<GameObject>(gameObject);
		temp.transform.SetParent(gameObject.transform.parent,false);
		temp.name = "temp";

		temp.GetComponent<SpriteRenderer>().DOFade(0,duration).OnComplete(()=>{
			Destroy(temp);
		});

		gameObject.GetComponent<SpriteRenderer>().DOFade(0,0.01f);
		gameObject.GetComponent<DynamicAsset>().url = m_pathPre + m_backedName;
		gameObject.GetComponent<SpriteRenderer>().DOFade(1,duration).SetDelay(0.3f).OnComplete(()=>{
		});
	}

}
