/*
 * Drives the drink in the cup: pouring juice layers, the straw, drinking the level down, and the
 * cup sprite. AddJuice builds a "back" layer under m_juice and, for each new flavor, a front layer
 * on top. It then runs UpdateJuice, which raises "back" toward y 0 until full and calls
 * onAddJuiceFinish. DoDrink runs UpdateDrinkJuice, which lowers m_juice and m_top, shrinks the ice
 * children and calls onDrinkJuiceFinish. DrinkAgain undoes that lowering and shrinking. Both
 * coroutines are started and stopped by name, so StopAddJuice and StopDrink can end them.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class Drink : MonoBehaviour {
    public GameObject m_shadow;
	public UICup m_cup;
    public GameObject m_juice;
    public GameObject m_top;
	public GameObject m_straw;
	public Material m_cupMat;

    public float m_minY;
    public float m_maxY;
	/// <summary>
	/// Distance moved per tick, both when pouring and when drinking.
	/// </summary>
	public float m_drainV = 0.01f;
	public string m_pathPre;
	public delegate void VoidDelegate();
	public VoidDelegate onAddJuiceFinish;
	public VoidDelegate onDrinkJuiceFinish;

	public string m_pathStrawPre; //吸管路径前缀

	/// <summary>
	/// Number of pour layers, which sets each new layer's sort order.
	/// </summary>
	private int m_juiceCount;
    private int m_cupIndex;

	/// <summary>
	/// Straw resting spot, saved at Start; the straw animation returns to it.
	/// </summary>
	private Vector3 m_stickPosition;
	private int m_flavorIndex = -1;
	private int m_strawIndex = -1;
	/// <summary>
	/// DoDrink and StopDrink do nothing while this is false.
	/// </summary>
	private bool m_drinkEnable;

	private GameObject m_curentJuice;


	public bool drinkEnable
	{
		get{return m_drinkEnable;}
		set{m_drinkEnable = value;}
	}
	
	// Use this for initialization
	void Start () {
		if(m_straw){
			m_stickPosition = m_straw.transform.localPosition;
		}
		// An empty straw prefix falls back to the juice prefix.
		if(m_pathStrawPre == string.Empty)
			m_pathStrawPre = m_pathPre;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	public void ResetAddJuice(){
		foreach(Transform item in m_juice.transform)
		{
			Destroy(item.gameObject);
		}
		m_juiceCount = 0;
		m_flavorIndex = -1;
		m_strawIndex = -1;
	}
	
	/// <summary>
	/// Skips repeat indices; because m_cupIndex starts at 0, a first call with 0 is skipped too.
	/// </summary>
	public void UpdateCup(int index){
		if(m_cupIndex == index)
			return;
		m_cupIndex = index;
		m_cup.UpdateCup(index);
	}
	public void UpdateStraw(int index,bool animation = false){
		// With animation, the old straw flies off as a copy and the new one drops in from (-1,5),
		// even if the index is unchanged.
		if(animation){	//需要播放动画
			removeStraw();
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_liquid_hit, 0);
			m_straw.transform.localRotation = Quaternion.Euler(new Vector3(0,0,-20));
			m_straw.transform.localPosition = new Vector3(-1,5,0);
			m_straw.transform.DOLocalMove(m_stickPosition,0.6f).SetEase(Ease.InExpo);
			m_straw.transform.DOLocalRotate(new Vector3(0,0,0),1);
		}else{
			if(m_strawIndex == index)
		       return;
		}
		// Files are numbered from 1, so index 0 loads "<prefix>1.png".
		m_straw.GetComponent<DynamicAsset>().url = m_pathStrawPre+(index+1)+".png";
		m_straw.GetComponent<BoxCollider2D>().size = m_straw.GetComponent<SpriteRenderer>().size; //根据吸管的尺寸   调整碰撞检测的范围
		
		// The index is saved so removeStraw can rebuild the old straw's path.
		m_strawIndex = index;
	}

    public void AddJuiceFinish() {
		// Rebuilds a full cup from the captured "milkshake" texture: an opaque back and a
		// half-transparent front, both at m_maxY.
		GameObject back  = Instantiate(Resources.Load("ccats/Prefab/SpriteDynamic")as GameObject);
		back.name = "back";
		back.GetComponent<SpriteRenderer>().material = m_cupMat;
		back.transform.SetParent(m_juice.transform, false);
		back.transform.localPosition = new Vector3(0, m_maxY, 0);

		GameObject juice = Instantiate(Resources.Load("ccats/Prefab/SpriteDynamic")as GameObject);
		juice.name = "front";
		juice.GetComponent<SpriteRenderer>().material = m_cupMat;
		juice.transform.SetParent(m_juice.transform, false);
		juice.transform.localPosition = new Vector3(0, m_maxY, 0);
        Color juiceColor = juice.GetComponent<SpriteRenderer>().color;
        juiceColor.a = 0.5f;
        juice.GetComponent<SpriteRenderer>().color = juiceColor;
        juice.GetComponent<SpriteRenderer>().sortingOrder = 99 - m_juiceCount;

		Texture2D texture = GameDatas.Instance.m_captureDic["milkshake"];
		// The pivot is at the sprite's center, with 100 pixels per world unit.
		back.GetComponent<SpriteRenderer>().sprite =  Sprite.Create(texture,new Rect(0,0,texture.width,texture.height),Vector2.one * 0.5f,100);
		juice.GetComponent<SpriteRenderer>().sprite =  Sprite.Create(texture,new Rect(0,0,texture.width,texture.height),Vector2.one * 0.5f,100);

    }
	/// <summary>
	/// Shows one flavor as a single back layer already at full height m_maxY.
	/// </summary>
	public void ShowJuice(int flavor){

		GameObject back  = Instantiate(Resources.Load("ccats/Prefab/SpriteDynamic")as GameObject);
		back.name = "back";
		back.GetComponent<SpriteRenderer>().material = m_cupMat;
		back.transform.SetParent(m_juice.transform, false);
		back.transform.localPosition = new Vector3(0, m_maxY, 0);
		string path = m_pathPre +"juice"+(flavor+1) +".png";
		back.GetComponent<DynamicAsset>().url = path;
	}
    public void AddJuice(int flavorIndex,float delt = 0.01f) {
		//唯一一种液体  或者第一次倒入液体
		AudioManager.Instance.PlayMusic(SoundConifgs.Sound_pouring_juice,1,true);
	    // A new flavor adds a layer; pouring the same flavor again only resumes the rise.
	    if(flavorIndex != m_flavorIndex){
			if(m_juiceCount == 0){
				GameObject back  = Instantiate(Resources.Load("ccats/Prefab/SpriteDynamic")as GameObject);
				back.name = "back";
				back.GetComponent<SpriteRenderer>().material = m_cupMat;
				back.transform.SetParent(m_juice.transform, false);
				// The first layer starts at m_minY and UpdateJuice raises it toward 0.
				back.transform.localPosition = new Vector3(0, m_minY, 0);

				ResManager.Instance.LoadAsset(new ResManager.Asset(m_pathPre +"juice"+(flavorIndex+1) +".png",
			                                                       ResManager.AssetType.Sprite,
			                                                       ResManager.AssetPath.StreamingAssets,
			                                                       false
			                                                       ), 
			                              (ResManager.Asset asset) => {
													back.GetComponent<DynamicAsset>().url = m_pathPre +"juice"+(flavorIndex+1) +".png";
													StartCoroutine("UpdateJuice");
			                                        });
			}else{
				//把上一层记录的item拿出来  然后添加新的图片

				Transform backTrans = m_juice.transform.Find("back");
				
				GameObject front  = Instantiate(Resources.Load("ccats/Prefab/SpriteDynamic")as GameObject);
				front.name = "juice"+m_juiceCount;
				front.GetComponent<SpriteRenderer>().material = m_cupMat;
				front.transform.SetParent(m_juice.transform, false);
				front.transform.localPosition = backTrans.localPosition;
                // Later layers sort lower: the first added front gets 98, the next 97.
                front.GetComponent<SpriteRenderer>().sortingOrder = 99 - m_juiceCount;

                ResManager.Instance.LoadAsset(new ResManager.Asset(m_pathPre + "juice" + (flavorIndex + 1) + ".png",
			                                                       ResManager.AssetType.Sprite,
			                                                       ResManager.AssetPath.StreamingAssets,
			                                                       false
			                                                       ), 
			                              (ResManager.Asset asset) => {
													// This callback reads the field m_flavorIndex when
													// it runs, not the flavorIndex argument.
													front.GetComponent<DynamicAsset>().url = m_pathPre +"juice"+(m_flavorIndex+1) +"_h.png";
													StartCoroutine("UpdateJuice");
			                                        });
				// The single back layer takes the new flavor, and the front layers stack over it.
				backTrans.GetComponent<DynamicAsset>().url = m_pathPre +"juice"+(flavorIndex+1) +".png";//变换唯一一个底  然后开始叠加

			}
			m_juiceCount ++;
			// Recorded after the layer is built, so the next call with this flavor takes the
			// resume branch.
			m_flavorIndex = flavorIndex;
		}else{
			StartCoroutine("UpdateJuice");
		}

    }
	public void StopAddJuice(){ 
		AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_pouring_juice);
		StopCoroutine("UpdateJuice");
	}

	public void DoDrink(){
		Debug.Log("================dodrink "+ m_drinkEnable);
		if(!m_drinkEnable)
			return;
		AudioManager.Instance.PlayMusic(SoundConifgs.Sound_Drink,1,true);

		StartCoroutine("UpdateDrinkJuice");
	}
	public void StopDrink(){
		if(!m_drinkEnable)
			return;
		AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_Drink);
		StopCoroutine("UpdateDrinkJuice");
	}
	
	public void DrinkAgain(){

		m_juice.transform.localPosition = Vector3.zero;
		m_top.transform.localPosition = Vector3.zero;
		// Restores full size to each ice child "ice0" to "ice4" that exists.
		for(int i = 0; i < 5; i ++){
			Transform iceTrans = transform.Find("ice"+i);
			if(iceTrans){
				iceTrans.localScale = Vector3.one;
			}
		}
	}

	
	public void ClearJuice(){
		foreach(Transform item in m_juice.transform)
		{
			Destroy(item.gameObject);
		}
	}

	 
	private void removeStraw(){
		// No straw has been set yet, so there is nothing to animate away.
		if(m_strawIndex < 0)
			return ;
		GameObject objTemp = Instantiate(Resources.Load("ccats/Prefab/SpriteDynamic")as GameObject);
		objTemp.name = "temp";
		objTemp.transform.SetParent(transform,false);
		objTemp.transform.localPosition = m_stickPosition;
		objTemp.GetComponent<SpriteRenderer>().sortingOrder = m_straw.GetComponent<SpriteRenderer>().sortingOrder;
		objTemp.GetComponent<DynamicAsset>().url = m_pathStrawPre+(m_strawIndex+1)+".png";
		
		Sequence zoomPackSeq = DOTween.Sequence();
		// The copy tilts -20 degrees while it rises to y 5, then moves to x 10 and is destroyed.
		objTemp.transform.DOLocalRotate(new Vector3(0,0,-20),1);
		zoomPackSeq.Append(objTemp.transform.DOLocalMoveY(5,0.3f,false));
		zoomPackSeq.Append(objTemp.transform.DOLocalMoveX(10,1,false));
		zoomPackSeq.AppendCallback(()=>{
			Destroy(objTemp);
		});

	}

	
    private IEnumerator UpdateJuice()
    {
		while (true) {
			Transform back = m_juice.transform.Find ("back");
			
			// Adds m_drainV every 0.1 seconds; with 0.01 a layer starting at -1 fills in about 100
			// ticks, or 10 seconds. At the top it snaps to 0 and StopAddJuice ends this coroutine.
			if (back.localPosition.y + m_drainV >= 0) {
				back.localPosition = new Vector3 (0, 0, 0);
				StopAddJuice();
				Debug.Log("=============finish AddJuice "+ onAddJuiceFinish);
				if(onAddJuiceFinish!= null)
					onAddJuiceFinish();
			} else {
				back.localPosition = back.localPosition + new Vector3 (0, m_drainV, 0);
			}

			yield return new WaitForSeconds(0.1f);
		}
    }
	
	private IEnumerator UpdateDrinkJuice()
	{
		while (true) {
			// Each 0.3-second tick lowers juice and top together by m_drainV.
			m_juice.transform.localPosition = m_juice.transform.localPosition + new Vector3 (0, - m_drainV, 0);
			m_top.transform.localPosition = m_top.transform.localPosition + new Vector3 (0, - m_drainV, 0);
			// The coroutine does not stop itself here; it keeps calling onDrinkJuiceFinish on each
			// tick until StopDrink ends it.
			if(m_juice.transform.localPosition.y <= m_minY){
				if(onDrinkJuiceFinish != null)
					onDrinkJuiceFinish();
			}
			//每组冰块的倒计数
			for(int i = 0; i < 5; i ++){
				Transform iceTrans = transform.Find("ice"+i);
				if(iceTrans){
					// Ice shrinks by 0.001 per axis each tick, so full size would take 1000 ticks.
					iceTrans.localScale =iceTrans.localScale - (Vector3.one * 0.001f);
				}
			}
			yield return new WaitForSeconds(0.3f);
		}
	}
}
