/*
 * Runs a blender's crushing step in one of two modes chosen by m_autoWork. In manual mode, a touch
 * that begins on the switch's colliders starts a looping shake of the cup's food. Each move event
 * then turns the switch and adds to a counter, and every m_speed moves swaps the food image. In
 * auto mode, OnSwitchClick calls DoCrash, which runs a similar loop plus a knife animation and
 * starts the DoMakeJuice coroutine to swap images on a timer. Both modes share m_crashCount and
 * the tween id "makejuice", and report progress through the delegate fields.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class Blender : MonoBehaviour {

	public GameObject m_body;
	public GameObject m_switch;
	public GameObject m_cup;
	public string m_pathPre;
	/// <summary>
	/// Image names use m_flavorIndex+1, so the default 4 selects files ending in "5.png".
	/// </summary>
	public int m_flavorIndex=4;
	public int m_blenderType;
	/// <summary>
	/// Number of stages; the run finishes when the stage count reaches this value.
	/// </summary>
	public int m_crushNum = 2;

	/// <summary>
	/// Counts move events in manual mode and timer ticks in auto mode; nothing shown resets it.
	/// </summary>
	private int m_crashCount;
	public delegate void VoidDelegate(int step);
	public bool m_autoWork=true;
	public float m_crushDuration = 5;
	/// <summary>
	/// Move events per stage in manual mode, e.g. 100 moves per image swap.
	/// </summary>
	public int m_speed = 100;
	/// <summary>
	/// Filled from the switch's children in manual mode; ContainWorldPos tests hits against this
	/// array.
	/// </summary>
	public Collider2D[] colliders;
	private bool m_switchOn;

	public VoidDelegate onCrashingCallback;
	public VoidDelegate onCrashStepCallback;
	public System.Action onCrashFinishCallback;
    public System.Action onCrashBeginCallback;
	// Use this for initialization
	void Start () {
		m_cup.GetComponent<Container>().m_pourAnimationType = Container.PourAnimationType.Fade;
		// Manual mode subscribes to first-touch events; DoCrashManule unsubscribes them once the
		// last stage is reached.
		if(!m_autoWork){
			Debug.LogWarning("=========m_autoWork"+m_autoWork);
			TouchManager.Instance.onFirstTouchBegan += OnTouchStart;
			TouchManager.Instance.onFirstTouchMoved += OnTouchMoved;
			TouchManager.Instance.onFirstTouchEnded += OnTouchEnd;
			colliders = m_switch.GetComponentsInChildren<Collider2D>();

			GuideManager.Instance.ShowGuideArrow(m_switch.transform.position,GuideManager.Direction.left);

		}else{
			GuideManager.Instance.ShowGuideTouch(m_switch.transform.position);
		}
	 
	}

	void Update () {
	 
	}
	/// <summary>
	/// Remembers whether the current touch began on the switch, so only moves from such a touch
	/// count.
	/// </summary>
	private bool m_contain;
	void OnTouchStart(TouchEventArgs args) {
		m_contain = ContainWorldPos(args.touchedPos);
		if(m_contain){
			StartCrashManule();
		}
	}
	void OnTouchMoved(TouchEventArgs args) {
		if(m_contain){
			// Each move event turns the switch a further 5 degrees clockwise.
			m_switch.transform.localEulerAngles = new Vector3(0,0,m_switch.transform.localEulerAngles.z-5f);
			DoCrashManule();
		}
	}
	void OnTouchEnd(TouchEventArgs args) {
		StopCrashManule();
	}
	/// <summary>
	/// A zero-length ray with mask -1 (all layers) returns every collider at the point; returns
	/// true if any of them belongs to the switch's colliders, and false when nothing is hit.
	/// </summary>
	public bool ContainWorldPos(Vector3 pos){
		LayerMask mask=-1;
		RaycastHit2D[] hits =Physics2D.RaycastAll(pos, Vector2.zero, 0f, mask);
		if(hits != null && hits.Length>0){
			foreach (var item in hits) {
				foreach (var col in colliders) {
					if (col.gameObject ==item.collider.gameObject)
					{
						return true;
					}
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Depth-first search of go and all its descendants for col.
	/// </summary>
	bool Contain(GameObject go,GameObject col){
		if(go == col){
			return true;
		}
		foreach (Transform child in go.transform) {
			if(Contain(child.gameObject,col)){
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Killing by id stops the looping sequence; the food root is then eased back to its local
	/// origin over 2 s and its scale reset.
	/// </summary>
	void StopCrashManule(){
			Debug.LogWarning("=========stop manule");
		AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_handeled_ice_crusher);
		DOTween.Kill("makejuice");
		var container = m_cup.GetComponent<Container>();
		container.foodRoot.transform.DOLocalMove(Vector3.zero,2);
		container.foodRoot.transform.localScale = new Vector3(1,1,1);
	}
	/// <summary>
	/// The sequence's callback starts a 1.8 s shake and a 2 s move back to origin, then the food
	/// squashes to 1.1 and back in 0.2 s; SetLoops(-1) repeats it, so the callback fires on every
	/// loop until the "makejuice" id is killed.
	/// </summary>
	void StartCrashManule(){

		AudioManager.Instance.PlayMusic(SoundConifgs.Sound_handeled_ice_crusher,1,true);
		GuideManager.Instance.RemoveAllGuides();
		var container = m_cup.GetComponent<Container>();
		var pos =container.foodRoot.transform.position;
		Sequence s = DOTween.Sequence();
		s.AppendCallback(()=>{
			container.foodRoot.transform.DOShakePosition(1.8f,0.2f,1,0.1f);
			container.foodRoot.transform.DOLocalMove(Vector3.zero,2);
		});
		s.Append(container.foodRoot.transform.DOScaleX(1.1f,0.1f));

		s.Append(container.foodRoot.transform.DOScaleX(1f,0.1f));
		s.SetLoops(-1);
		s.SetId("makejuice");
	}
	/// <summary>
	/// Stage = count / m_speed, and an image change happens only when the remainder is 0. With
	/// m_speed 100, move 100 swaps in the crushed fruit and move 200 the slushy. With m_crushNum 3,
	/// move 300 finishes with no further image change.
	/// </summary>
	void DoCrashManule(){
		var container = m_cup.GetComponent<Container>();
		 m_crashCount++;
		 var speed = m_speed;
		 var step = m_crashCount/speed;
		 var remain = m_crashCount%speed;
		if (onCrashingCallback!=null)
		{
			onCrashingCallback(m_crashCount);
		}
		if (remain == 0)
		{
            float overTime = 1;
            if (step == 1)
            {
                // Stage one pours out the old food over 2 s and stage two over 1 s; the new image
                // is added over 0.5 s, with its material loaded by m_blenderType.
                container.PourFood(true, overTime*2);

                if (m_blenderType == 1)
                {
                    container.AddFood(m_pathPre+"crushed_fruit"+(m_flavorIndex+1)+".png",(Resources.Load("ccats/Material/BlenderCup"+m_blenderType) as Material),true,overTime/2);
                }else{
                    container.AddFood(m_pathPre+"crushed_fruit"+(m_flavorIndex+1)+".png",(Resources.Load("ccats/Material/BlenderCup"+m_blenderType) as Material),true,overTime/2);
                }
            }
            else if(step == 2)
            {
                container.PourFood(true, overTime);

                if (m_blenderType == 1)
                {
                    container.AddFood(m_pathPre+"blender_slushy"+(m_flavorIndex+1)+".png",(Resources.Load("ccats/Material/BlenderCup"+m_blenderType) as Material),true,overTime/2);
                }else{
                    container.AddFood(m_pathPre+"blender_slushy"+(m_flavorIndex+1)+".png",(Resources.Load("ccats/Material/BlenderCup"+m_blenderType) as Material),true,overTime/2);
                }
            }
            
            Debug.Log("==========m_crashCount====="+m_crashCount);
            Debug.Log("==========m_crushNum====="+m_crushNum);
			// Finishing unsubscribes the touch handlers first so later moves cannot count, fires
			// the step and finish callbacks, then calls StopCrashManule directly.
			if(step == m_crushNum){
				TouchManager.Instance.onFirstTouchBegan -= OnTouchStart;
				TouchManager.Instance.onFirstTouchMoved -= OnTouchMoved;
				TouchManager.Instance.onFirstTouchEnded -= OnTouchEnd;
				if (onCrashStepCallback!=null){
					onCrashStepCallback(m_crashCount);
				}
				if (onCrashFinishCallback!=null)
				{
					onCrashFinishCallback();
				}
				StopCrashManule();
			}
		}
	}
	/// <summary>
	/// Ticks every m_crushDuration / m_crushNum seconds. With 15 and 3, that is every 5 s: tick 1
	/// swaps in the crushed fruit (pour over 10 s), tick 2 the slushy, and tick 3 finishes at 15 s.
	/// </summary>
	IEnumerator DoMakeJuice(){

		while(true){

			var dt = 1*m_crushDuration/m_crushNum;
			yield return new WaitForSeconds(dt);
			var container = m_cup.GetComponent<Container>();
			m_crashCount++;

			if (m_crashCount == 1)
			{
				AudioManager.Instance.StopMusicByPath( SoundConifgs.Vo_slushy_ready_soon);
				container.PourFood(true, dt*2);
				if (m_blenderType == 1)
				{
					container.AddFood(m_pathPre+"crushed_fruit"+(m_flavorIndex+1)+".png",(Resources.Load("ccats/Material/BlenderCup"+m_blenderType) as Material),true,dt/2);
				}else{
					container.AddFood(m_pathPre+"crushed_fruit"+(m_flavorIndex+1)+".png",(Resources.Load("ccats/Material/BlenderCup"+m_blenderType) as Material),true,dt/2);
				}
			}else if(m_crashCount == 2){
				container.PourFood(true, dt);
				if (m_blenderType == 1)
				{
					container.AddFood(m_pathPre+"blender_slushy"+(m_flavorIndex+1)+".png",(Resources.Load("ccats/Material/BlenderCup"+m_blenderType) as Material),true,dt/2);
				}else{
					container.AddFood(m_pathPre+"blender_slushy"+(m_flavorIndex+1)+".png",(Resources.Load("ccats/Material/BlenderCup"+m_blenderType) as Material),true,dt/2);
				}
			}

          
            Debug.Log("==========m_crashCount====="+m_crashCount);
            Debug.Log("==========m_crushNum====="+m_crushNum);
			// On the last tick it reports, stops the shake loop and machine sounds, plays
			// completion sounds, and ends the endless while loop.
			if(m_crashCount == m_crushNum){
				if (onCrashStepCallback!=null){
					onCrashStepCallback(m_crashCount);
				}
				if (onCrashFinishCallback!=null)
				{
					onCrashFinishCallback();
				}
 				DOTween.Kill("makejuice");
				 container.foodRoot.transform.DOLocalMove(Vector3.zero,2);
				 container.foodRoot.transform.localScale = new Vector3(1,1,1);
				 AudioManager.Instance.StopMusicByPath( SoundConifgs.Sound_pouring_juice);
            	AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_ding,0,1);
            	AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_well_done,0.5f,1);
				AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_freezer_running);
				// DoCrash starts this coroutine by its name string, which is what allows it to be
				// stopped by name here.
				StopCoroutine("DoMakeJuice");
			}
      }
	}
	/// <summary>
	/// Toggles m_switchOn and disables the switch's SpriteTouch, so further clicks are ignored
	/// until SetSwitchEnable re-enables it; only the off-to-on transition starts crushing.
	/// </summary>
	public void OnSwitchClick(){
		Debug.Log("==========OnSwitchClick======");
		AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_press_keyboard,0,1);
		AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_good_job,0.5f,1);

		m_switchOn = !m_switchOn;
		SetSwitchEnable(false);
		if(m_switchOn){
			DoCrash();
		}else{

		}
	}
	public void SetSwitchEnable(bool enable =true){
		m_switch.GetComponent<SpriteTouch>().enabled = enable;
	}
	/// <summary>
	/// Like StartCrashManule, it starts a looping squash sequence, but each loop also jolts the
	/// knife 0.5 right and 1.3 up and then back. Offsets are relative to posKnife, captured once
	/// here. The timed coroutine drives stages, and onCrashBeginCallback fires last.
	/// </summary>
	public void DoCrash(){
		GuideManager.Instance.RemoveAllGuides();
		 AudioManager.Instance.PlayMusic(SoundConifgs.Sound_freezer_running,1,true);
		StartCoroutine("DoMakeJuice");
		var container = m_cup.GetComponent<Container>();
		var pos =container.foodRoot.transform.position;
		var posKnife = m_cup.GetComponent<BlenderCup>().m_knife.transform.localPosition;
		Sequence s = DOTween.Sequence();
		s.AppendCallback(()=>{
			container.foodRoot.transform.DOShakePosition(1.8f,0.2f,1,0.1f);
			container.foodRoot.transform.DOLocalMove(Vector3.zero,2);
			m_cup.GetComponent<BlenderCup>().m_knife.transform.DOLocalMoveX(posKnife.x+0.5f,0.05f);
			m_cup.GetComponent<BlenderCup>().m_knife.transform.DOLocalMoveY(posKnife.y+1.3f,0.05f).SetDelay(0.03f);
		});
		s.Append(container.foodRoot.transform.DOScaleX(1.1f,0.1f));

		s.AppendCallback(()=>{
			m_cup.GetComponent<BlenderCup>().m_knife.transform.DOLocalMoveX(posKnife.x-0.5f,0.05f);
			m_cup.GetComponent<BlenderCup>().m_knife.transform.DOLocalMoveY(posKnife.y,0.05f).SetDelay(0.03f);			
		});

		s.Append(container.foodRoot.transform.DOScaleX(1f,0.1f));
		s.SetLoops(-1);
		s.SetId("makejuice");
		if(onCrashBeginCallback != null){
			onCrashBeginCallback();
		}
	}
}
