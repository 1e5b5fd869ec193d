/*
 * Controls a blender cup's visuals: the juice image per flavor, the juice level between m_minY and
 * m_maxY, raising and lowering the lid, and a sideways pour. Start records the lid's local
 * position, which OpenLid then offsets by 10 units upward.
 */
using UnityEngine;
using DG.Tweening;
public class BlenderCup : MonoBehaviour {
	public GameObject m_cupBack;
	public GameObject m_cupFront;
	public GameObject m_juice;
	public GameObject m_triggle;
	public GameObject m_lid;
	public GameObject m_knife;
	public string m_pathPre=string.Empty;
	public float m_minY;
	public float m_maxY;
	public int m_cupTypeTag;
	 private int m_flavorIndex;
	private Vector3 m_lidPosition;
	// Use this for initialization
	void Start () {
		if(m_lid != null){
			m_lidPosition = m_lid.transform.localPosition;
		}
	}
	
	// Update is called once per frame
	void Update () {

	}
	/// <summary>
	/// Does nothing when the flavor is unchanged; since m_flavorIndex starts at 0, UpdateFlavor(0)
	/// on a new cup sets no url. Flavor 2 loads m_pathPre + "3.png".
	/// </summary>
	public void UpdateFlavor(int flavor){
		if (m_flavorIndex!= flavor)
		{
			m_flavorIndex = flavor;
			if (m_cupTypeTag ==0)
			{
				m_juice.GetComponent<DynamicAsset>().url = m_pathPre+(flavor+1)+".png";
			}else{
				m_juice.GetComponent<DynamicAsset>().url = m_pathPre+(flavor+1)+".png";
			}
			
		}
	}
	public void SetJuiceEmpty(bool empty =true){
		if (empty) {
			m_juice.transform.localPosition = new Vector3(0,m_minY,0);
		}else{
			m_juice.transform.localPosition = new Vector3(0,m_maxY,0);
		}
	}
	public void AddJuice(float dt = 3){
		m_juice.transform.DOLocalMove(new Vector3(0,0,0),dt);
	}
	public void OpenLid(bool open =true,bool animation = true){
		if(open){
			if(animation){
			m_lid.transform.DOLocalMove(m_lidPosition + new Vector3(0,10,0),1);
			}else
			{
				m_lid.transform.localPosition = m_lidPosition + new Vector3(0,10,0);
			}
		}else{
			if(animation){
				m_lid.transform.DOLocalMove(m_lidPosition,1);
			}else{
				 m_lid.transform.localPosition = m_lidPosition ;
			}
		}
	}
	
	/// <summary>
	/// Loads a material named after the mask's with "_h" appended and swaps the mask's width and
	/// height, centred, to match a 90° turn; e.g. 2×4 becomes Rect(-2,-1,4,2). After the delay, the
	/// juice slides left by 95% of the mask width over dt, then the cup turns back over 0.5 s.
	/// </summary>
	public void PourJuice(float dt,float delay=0)
	{
		var mask = gameObject.GetComponent<SpriteMask>();
		var size =mask.maskSize.size;
		string targetMatName = mask.maskMaterials[0].name;
		Debug.Log("=======matName=="+targetMatName);
		var mat = Resources.Load("ccats/Material/"+targetMatName+"_h") as Material;
		mask.maskSize = new Rect(-size.y/2f,-size.x/2f,size.y,size.x);
		mask.maskMaterials = new Material[]{mat};
		var sprite = m_juice.GetComponent<SpriteRenderer>();
		sprite.material = mat;
		transform.localRotation = Quaternion.Euler(new Vector3(0,0,90));
		Sequence s = DOTween.Sequence();
		s.AppendInterval(delay);
		s.Append(m_juice.transform.DOLocalMove(new Vector3(-gameObject.GetComponent<SpriteMask>().maskSize.width*0.95f,m_juice.transform.localPosition.y,0),dt));
		s.Append(transform.DOLocalRotate(new Vector3(0,0,0),0.5f));
	}
}
