/*
 * Runs the decorating step: the player picks a decoration type, then an item, then taps the drink
 * to place it. Start wires the two scroll lists to OnTypeButtonClick and OnDecorationItemClick.
 * OnStart and OnEnd add and remove the touch and UI handlers as a pair. Item selection sets
 * m_curUtil, m_curIndex and m_canTouchDec, which OnFirtTouchBegin reads to build the sprite path
 * and decide placement. ContainWorldPos tests each tap against m_foodShapCol: taps on the drink
 * stick under m_decorations, and other taps drop away and are destroyed.
 */
using UnityEngine;
using DG.Tweening;

public class DecorateBaseLayer : BaseLayer {
	
	public GameObject m_typeScrollView;
	public GameObject m_decorateionScrollView;
	public GameObject m_banner;

	public GameObject m_food;
	public GameObject m_foodShapCol;
	public GameObject m_spoon;

	public Transform m_decorations;

	public ScreenCaptureRect m_capture;
	public GameObject m_recipy;

	private DecorationUtil m_curUtil;
	/// <summary>
	/// Index within the current type's item list; -1 means no item is selected yet.
	/// </summary>
	private int m_curIndex = -1;
	/// <summary>
	/// Gate for tap placement; only candy, sprinkle and fruit items turn it on.
	/// </summary>
	private bool m_canTouchDec;
	/// <summary>
	/// One flag per type so each touch guide shows only once until Reset replaces the array.
	/// </summary>
	private bool[] m_guidesShow = new bool[6];

    protected override void Start()
    {
        base.Start();
		AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_time_decorate, 1);
		
		m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next",true);
		
		m_typeScrollView.GetComponent<TypeScrollViewController>().allowScroll = false;
		
		m_typeScrollView.GetComponent<TypeScrollViewController>().onItemSelected = OnTypeButtonClick;
		m_decorateionScrollView.GetComponent<ScrollViewController>().onItemSelected = OnDecorationItemClick;
		// ContainWorldPos needs a 2D collider on this object for its raycast to hit.
		if(m_foodShapCol.GetComponent<PolygonCollider2D>() == null)
		{
			m_foodShapCol.AddComponent<PolygonCollider2D>();
		}

		m_food.GetComponent<Drink>().UpdateCup(GameDatas.Instance.m_cupIndex);

    }
	void Update () {
		
		
	}

	protected override void OnStart(){
		m_gameUI.GetComponent<GameUIManager>().onClick +=  OnGameUIClick;

		m_typeScrollView.SetActive(true);
		m_banner.gameObject.SetActive(true);

		m_decorateionScrollView.SetActive(true);

		m_food.SetActive(true);

		m_typeScrollView.GetComponent<UIEffect>().show();
		m_decorations.gameObject.SetActive(true);

		TouchManager.Instance.onFirstTouchBegan += OnFirtTouchBegin;
		AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bar_in, 0.5f,1);

		if(m_food.GetComponent<Drink>().m_top)
			m_food.GetComponent<Drink>().m_top.SetActive(true);
		if(m_food.GetComponent<Drink>().m_juice)
			m_food.GetComponent<Drink>().m_juice.SetActive(true);
		
		// A negative spoon index means no spoon was picked, so the spoon cannot be dragged and
		// drops to order 0 on the Default layer.
		if(GameDatas.Instance.m_spoonIndex < 0)
		{
			m_spoon.GetComponent<SpriteDrag>().enabled = false;
			m_spoon.GetComponent<SpriteRenderer>().sortingOrder = 0;
			m_spoon.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
		}
		m_food.GetComponent<Drink>().m_juice.SetActive(true);
		
		// Restores tap placement when the layer is re-entered with an item still selected.
		if(m_curIndex >= 0)
			m_canTouchDec = true;

	}
	protected override void OnEnd(){
		
		
		// Removes exactly the handlers that OnStart added, so entering the layer again does not
		// register them twice.
		TouchManager.Instance.onFirstTouchBegan -= OnFirtTouchBegin;
		m_gameUI.GetComponent<GameUIManager>().onClick -= OnGameUIClick;
		
		m_decorations.gameObject.SetActive(false);
		
		m_typeScrollView.SetActive(false);
		m_banner.gameObject.SetActive(false);
		
		m_decorateionScrollView.gameObject.SetActive(false);

		if(m_food.GetComponent<Drink>().m_top)
			m_food.GetComponent<Drink>().m_top.SetActive(false);
		if(m_food.GetComponent<Drink>().m_juice)
			m_food.GetComponent<Drink>().m_juice.SetActive(false);

	}
	private void OnFirtTouchBegin(TouchEventArgs args)
	{
		Vector3 touchPos = args.touchedPos;
		if(!m_canTouchDec)
			return;

		// File name is beginIndex plus the selected index, e.g. beginIndex 10 and index 3 give
		// "decoration/<typePath>/13.png".
		string path = "decoration/" + m_curUtil.typePath +"/"+ (m_curUtil.beginIndex + m_curIndex) +".png";
		Debug.Log("==========path==="+path);
		GameObject obj = Instantiate(Resources.Load("ccats/Prefab/SpriteDynamic")as GameObject);
		obj.name = m_curUtil.typeName;
		obj.GetComponent<DynamicAsset>().url = path;

		// Only a tap that lands on the drink's collider keeps the decoration.
		if(ContainWorldPos(touchPos)){
			GuideManager.Instance.RemoveAllGuides();

			obj.transform.SetParent(m_decorations.transform,false);
			obj.GetComponent<SpriteRenderer>().sortingOrder = 10;

			if(m_curUtil.typeName == "sprinkle"){
				int count = 0;
				// These sprinkle indices each add two scattered pieces named "<n>_1.png" and
				// "<n>_2.png"; every other index adds none.
				if(m_curIndex >= 5 && m_curIndex <= 7 || m_curIndex == 9  || m_curIndex == 10){
					count = 2;
				}
				for(int i = 0; i < count;i ++){
					string pathC = "decoration/" + m_curUtil.typePath +"/"+ ((m_curUtil.beginIndex + m_curIndex))+"_"+(i+1)+".png";

						GameObject objC = Instantiate(Resources.Load("ccats/Prefab/SpriteDynamic")as GameObject);
						objC.name = m_curUtil.typeName;
						// Random.Range with ints returns 1 to 19, so the angle runs from -18 to 18
						// degrees in steps of 2.
						objC.transform.localRotation = Quaternion.Euler(new Vector3(0,0,-20 + Random.Range(1,20) * 2));
						objC.GetComponent<DynamicAsset>().url = pathC;
						objC.transform.SetParent(m_decorations.transform,false);
						// Pieces sit left and right of the tap: x is -0.3 or 0.2 plus 0.02 to
						// 0.18, and y is -0.3 plus 0.05 to 0.45.
						objC.transform.position = touchPos + new Vector3(i*0.5f - 0.3f +  Random.Range(1,10) * 0.02f,-0.3f +  Random.Range(1,10) * 0.05f,0);
						objC.GetComponent<SpriteRenderer>().sortingOrder = 10;
				}
			}else{
				// Non-sprinkle items draw at order 12, above sprinkles at 10.
				obj.GetComponent<SpriteRenderer>().sortingOrder = 12;
			}
			m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Reset",true);
		}else{
			// A miss is parented to this layer on the UI sorting layer, then slides 15 units down
			// over 2 seconds and is destroyed.
			obj.transform.SetParent(transform,false);
			obj.GetComponent<SpriteRenderer>().sortingLayerName = "UI";

			Sequence seq = DOTween.Sequence();
			seq.Append(obj.transform.DOLocalMove(touchPos + new Vector3(0,-15,0),2,false));
			seq.AppendCallback(()=>{
				Destroy(obj);
			});
		}
		obj.transform.position = touchPos;
		obj.transform.localRotation = Quaternion.Euler(new Vector3(0,0,-20 + Random.Range(1,20) * 2));
	}
	private void OnGameUIClick(GameObject go){
		Debug.Log("============="+go.name);
		if(go.name == "Btn_Next"){
			GuideManager.Instance.RemoveAllGuides();

			m_decorateionScrollView.SetActive(false);
			m_typeScrollView.SetActive(false);
			m_banner.SetActive(false);

			m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Back",true);
			m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Reset",false);
			m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next",false);

			m_canTouchDec = false;
			// Captures the decorated drink before the layer moves on after 0.5 seconds.
			m_capture.Capture(true);
			OnNextStep(0.5f);

			m_recipy.GetComponent<RecipeLayer>().UpdateRecipe(GameDatas.Instance.m_packageIndex);
		}
		else if(go.name == "Btn_Reset"){
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_reset,0);
			// A fresh array lets every guide show again after a reset.
			m_guidesShow = new bool[6];
			foreach(Transform item in m_decorations){
				DestroyObject(item.gameObject);
			}
			if(m_spoon != null)
			{
				m_spoon.GetComponent<SpriteRenderer>().sprite = null;
				m_spoon.GetComponent<UIEffect>().Restart();
				// Resetting to -1 makes OnStart disable the spoon's drag the next time the layer
				// starts.
				GameDatas.Instance.m_spoonIndex = -1;
			}
			GuideManager.Instance.RemoveAllGuides();
		}
	}
	
	private void OnTypeButtonClick(int index,DecorationTypeUtil unit){
		Debug.Log("==========OnTypeButtonClick==="+index); 
		m_decorateionScrollView.SetActive(true);
		m_banner.SetActive(true);
		m_banner.GetComponent<UIEffect>().show();
		m_decorateionScrollView.GetComponent<UIEffect>().show();
		ScrollViewController scrollView = m_decorateionScrollView.GetComponent<ScrollViewController>();
		scrollView.m_decType = unit.typeName;
		scrollView.LoadItem();
		
		// Clears the selection so a tap cannot place an item from the previous type.
		m_canTouchDec = false;
		m_curIndex = -1;
	}
	
	private void OnDecorationItemClick(int index,DecorationUtil util){
		
		Debug.Log("==========OnDecorationItemClick==="+index);
		m_curUtil = util;
		m_curIndex = index;
		
		string curType = util.typeName;

		Debug.Log("==========curType==="+curType);

		AudioManager.Instance.PlaySoundEffect(SoundConifgs.GreateChoice(),0);

		// Tap-placed types return early; the Reset button appears only when a tap actually places
		// something.
		if(curType == "candy" || curType == "sprinkle" || curType == "fruit"){
				m_canTouchDec = true;
			if(curType == "candy"){
				if(!m_guidesShow[0]){
					m_guidesShow[0] = true; 
					GuideManager.Instance.ShowGuideTouch(new Vector3(0,0,0),true);
				}
			}else if(curType == "sprinkle"){
				if(!m_guidesShow[1]){
					m_guidesShow[1] = true;
					GuideManager.Instance.ShowGuideTouch(new Vector3(0,0,0),true);
				}
			}else if(curType == "fruit"){
				if(!m_guidesShow[2]){
					m_guidesShow[2] = true;
					GuideManager.Instance.ShowGuideTouch(new Vector3(0,0,0),true);
				}
			}
			return;
		}else if(curType == "spoon"){
			if(m_spoon == null)
				return; 
			string path = "decoration/" + m_curUtil.typePath +"/"+ ((m_curUtil.beginIndex + m_curIndex))+".png";
			m_spoon.GetComponent<DynamicAsset>().url =  path;
			// Plays the spoon's show effect only the first time a spoon sprite is assigned.
			if(m_spoon.GetComponent<SpriteRenderer>().sprite == null){
				m_spoon.GetComponent<UIEffect>().show();
			}

			GameDatas.Instance.m_spoonIndex = index;
		}

		m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Reset",true);

		// Spoon and other types are applied straight away, so taps must not place anything.
		m_canTouchDec = false;
		
	}
	public bool ContainWorldPos(Vector3 pos){
		LayerMask layer = -1;
		// A zero direction and zero distance turn RaycastAll into a point test at pos, and mask -1
		// covers all layers.
		RaycastHit2D[] hits = Physics2D.RaycastAll(pos, Vector2.zero, 0, layer);
		if (hits != null && hits.Length > 0){ //有碰撞
			for (int i = 0; i < hits.Length; i++){
				if(Contain(m_foodShapCol,hits[i].collider.gameObject))
					return true;
			}
			return false;
		}
		return false;
	}
	/// <summary>
	/// Depth-first search that is true when col is go itself or any descendant of go.
	/// </summary>
	private bool Contain(GameObject go,GameObject col){
		if(go == col){
			return true;
		}
		foreach(Transform item in go.transform){
			if(Contain(item.gameObject,col))
				return true;
		}
		return false;
	}
}
