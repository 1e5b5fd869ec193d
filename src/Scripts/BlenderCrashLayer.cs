/*
 * Builds the blender crushing screen from choices stored in GameDatas. It loads the blender prefab
 * picked by m_blenderIndex and configures its Blender for three stages over 15 seconds. It then
 * fills the cup's food root with ice and fruit objects. The Blender callbacks drive the progress
 * bar and call OnNextStep when crushing finishes, and the switch is enabled once the blender
 * node's show effect ends.
 */
using UnityEngine;

public class BlenderCrashLayer : BaseLayer {
	public GameObject m_blenderNode;
	private Blender m_blender;
	private GameObject m_cup;
	public GameObject m_progress;
	private int m_modelIndex;
	private int m_flavorIndex;	
	private int m_cupIndex;
	// Use this for initialization
	protected override void Start () {
		base.Start();
		// m_blender is assigned in OnStart, which also adds this same handler again.
		m_blenderNode.GetComponent<UIEffect>().OnShowEnd+=()=>{
			m_blender.GetComponent<Blender>().SetSwitchEnable();
		};
	}
	
	// Update is called once per frame
	void Update () {
	 
	}
	private int m_group;
	protected override void OnStart () {
		m_group = GameDatas.Instance.m_juiceMachineGroup;
		m_cupIndex = GameDatas.Instance.m_blenderIndex;
		var flavorIndex = GameDatas.Instance.m_flavorIndex;
		m_modelIndex =GameDatas.Instance.m_shapeIndex;
		// Prefab path is "ccats/Prefab/Blender" plus the chosen index; index 0 is drawn at 0.9
		// scale.
		var blenderObj = Instantiate<GameObject>(Resources.Load("ccats/Prefab/Blender"+ m_cupIndex) as GameObject);
		blenderObj.transform.SetParent(m_blenderNode.transform,false);
		blenderObj.transform.position = new Vector3(0,-1.7f,0);
		if (m_cupIndex == 0)
		{
			blenderObj.transform.localScale = Vector3.one*0.9f;
		}
		m_progress.GetComponent<Progress>().Reset();
		m_progress.GetComponent<Progress>().m_type = Progress.ProgressType.Normal;
		 m_blender = blenderObj.GetComponent<Blender>();
		// Three stages over 15 s gives a 5 s tick in auto mode, and 3 × m_speed moves in manual
		// mode.
		m_blender.m_crushNum = 3;
		m_blender.m_crushDuration = 15;
		m_blender.m_blenderType = 0;
		m_blender.m_flavorIndex = flavorIndex;
		if (m_group == 1)
		{
			m_blender.m_pathPre = "juice_machine/blender2/";
		}else if (m_group == 0){
			m_blender.m_pathPre = "juice_machine/blender/";
		}
		// The bar fills to 100 over 14.8 s, finishing just before the 15 s auto run ends.
		m_blender.onCrashBeginCallback = ()=>{
			m_progress.SetActive(true);
			m_progress.GetComponent<UIEffect>().show();
			m_progress.GetComponent<Progress>().UpdatePercent(100,m_blender.GetComponent<Blender>().m_crushDuration-0.2f);
		};
	m_blender.GetComponent<Blender>().onCrashFinishCallback = ()=>{
		m_progress.GetComponent<UIEffect>().disAppear();
		OnNextStep(1f,-1);
	};
	// For blender index 1, progress follows moves: percent = 100 × count / (m_crushNum × m_speed),
	// e.g. 150 / 300 gives 50.
	if(m_cupIndex ==1)
	{
		 m_progress.SetActive(true);
		m_progress.GetComponent<UIEffect>().show();
		m_blender.onCrashingCallback =  (crashCount)=>{
			float totalCount = m_blender.m_crushNum*m_blender.m_speed;
			m_progress.GetComponent<Progress>().UpdateManualPercent(100f*crashCount/totalCount);
		};
	}


		m_cup = m_blender.GetComponent<Blender>().m_cup;
		

		m_cup.GetComponent<SpriteDrag>().enabled = false;
		m_cup.AddComponent<Container>();
		var container = m_cup.GetComponent<Container>();


		// Four ice pieces are added; the sprite loads asynchronously, so each collider is sized in
		// the callback at 30% of the sprite's smaller side.
		for (int i = 0; i < 4; i++) {
			var iceObj = Instantiate<GameObject>(Resources.Load("ccats/Prefab/ice") as GameObject);
			ResManager.Instance.LoadAsset(new ResManager.Asset("ccats/tool/module/ice"+(m_modelIndex+1)+".png",ResManager.AssetType.Sprite),(ResManager.Asset asset) =>{
				iceObj.GetComponent<DynamicAsset>().url= "ccats/tool/module/ice"+(m_modelIndex+1)+".png";
				var size = iceObj.GetComponent<SpriteRenderer>().bounds.size;
				iceObj.AddComponent<CircleCollider2D>().radius = Mathf.Min(size.x,size.y)*0.3f;
			});

			iceObj.transform.localScale = Vector3.one*1.2f;
			iceObj.transform.SetParent(container.foodRoot.transform,false);
			iceObj.transform.localPosition =new Vector3(0,0,0);
			iceObj.GetComponent<SpriteRenderer>().sortingOrder = 5;
			iceObj.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
		}
		// 15 fruit by default, 8 for flavor 8, 10 for flavors 5, 6 and 9, and 1 for group 1 with
		// flavor 2.
		var fruitNum = 15;
		if(flavorIndex == 8){
			fruitNum = 8;
		}else if(flavorIndex == 9||flavorIndex == 6||flavorIndex == 5){
			fruitNum =10;
		}

		if(m_group == 1&&flavorIndex==2){
			fruitNum = 1;
		}
		// Variant alternates 0 and 1 only for group 1 flavor 1 and group 0 flavors 4 and 10; group
		// 1 prefabs use the "2fruit" prefix.
		for (int i = 0; i < (fruitNum); i++) {
			var variant =0;
			if(m_group ==1){
				if(flavorIndex == 1)
				{
					 variant = i % 2;
				}
			}else if(m_group ==0)
			{
				if (flavorIndex == 4||flavorIndex == 10)
				{
					 variant = i %2;
				}
			}


			var fruitPath=string.Empty;
			if (m_group == 1)
			{
				fruitPath = "ccats/Prefab/2fruit"+(flavorIndex+1) +"_"+variant;
			}else if(m_group == 0)
			{
				fruitPath = "ccats/Prefab/fruit"+(flavorIndex+1) +"_"+variant;
			}
			Debug.Log(fruitPath);
			var obj = Instantiate<GameObject>(Resources.Load(fruitPath) as GameObject);
			obj.transform.SetParent(container.foodRoot.transform,false);
			obj.transform.localPosition =new Vector3(0,0,0);
			// Random.Range(5,10) on ints yields 5 to 9, so the tilt is -10 to -2 degrees in steps
			// of 2.
			obj.transform.localRotation =Quaternion.Euler(new Vector3(0,0,Random.Range(5,10)*2-20));
			obj.GetComponent<SpriteRenderer>().sortingOrder = 5;
		}
		m_blenderNode.GetComponent<UIEffect>().OnShowEnd+=()=>{
			m_blender.GetComponent<Blender>().SetSwitchEnable();
		};
	}
	protected override void OnEnd () {

	}


}
