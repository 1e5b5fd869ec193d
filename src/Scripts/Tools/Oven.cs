/*
 * Drives an oven whose door animates open or shut on click. Its OvenFrame child handles dial
 * setup, and the oven forwards that completion through onFrameOK. DoBake runs a timed bake ending
 * in onBakeOK.
 */
using UnityEngine;
using DG.Tweening;

public class Oven : MonoBehaviour {

	//烘培箱本体
	public GameObject m_body;
	//烘培箱门
	public GameObject m_door;
	//架子框架
	public GameObject m_frame;

	/// <summary>
	/// 调整架子
	/// </summary>
	public VoidDelegate onFrameOK;
	/// <summary>
	/// 烘培完成
	/// </summary>
	public VoidDelegate onBakeOK;

	/// <summary>
	/// 开门关门完成
	/// </summary>
	public VoidDelegateDoor onDoorState;

	public delegate void VoidDelegate();
	public delegate void VoidDelegateDoor(bool open);
	/// <summary>
	/// The door starts open, so the first OnOvenClick closes it.
	/// </summary>
	private bool m_doorOpen = true;

	void Start () {
		m_frame.GetComponent<OvenFrame> ().onFrameOK = () => {
			if(onFrameOK!=null)
				onFrameOK();
		};
		SetOvenTouchEnable (false);
	}

	// Update is called once per frame
	void Update () {
	
	}

	public void ShowFrame(bool show = true){		
		m_frame.GetComponent<OvenFrame> ().ShowFrame (show);
	}

	/// <summary>
	/// Opening plays door frames 1 to 4 and closing plays 4 to 1. Closing raises the door to order
	/// 10 at once, while opening drops it to 0 only when the animation ends.
	/// </summary>
	public void OpenDoor(bool open = true){
		m_doorOpen = open;
		Debug.Log("======set door state ==="+open);
		AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_open_close_door);
		var anim = m_door.GetComponent<AnimationHelp> ();
		if (open) {
			anim.SetAnimationList ("ccats/tool/oven/door", 1, 4,true);
			anim.PlayAnimation ();

		} else {
			m_door.GetComponentInChildren<SpriteRenderer>().sortingOrder = 10;
			anim.SetAnimationList ("ccats/tool/oven/door", 4, 1,true);
			anim.PlayAnimation ();
		}
		anim.finishCallback = () => {
			if(open)
				m_door.GetComponentInChildren<SpriteRenderer>().sortingOrder = 0;
			if(onDoorState!=null)
				onDoorState(open);
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_great);
		};
	}

	/// <summary>
	/// Loops the running sound and shows oven1 for dt seconds while the dials unwind, then stops
	/// the sound, shows oven2 and fires onBakeOK.
	/// </summary>
	public void DoBake(float dt){
		AudioManager.Instance.PlayMusic(SoundConifgs.Sound_freezer_running,1f,true);
		gameObject.GetComponent<DynamicAsset> ().url = "ccats/tool/oven/oven1.png";
		m_frame.GetComponent<OvenFrame> ().DoBakeAnimation (dt);
		Sequence seq = DOTween.Sequence ();
		seq.AppendInterval (dt);
		seq.AppendCallback(()=>{
		AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_freezer_running);
		AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_ding);
			gameObject.GetComponent<DynamicAsset> ().url = "ccats/tool/oven/oven2.png";
			if(onBakeOK!=null)
				onBakeOK();
		});
	}
	/// <summary>
	/// 点击窗体开关门
	/// </summary>
	public void OnOvenClick(){
		// Touch goes off before toggling so a second tap cannot start another door animation;
		// nothing here turns it back on.
		SetOvenTouchEnable (false);
		OpenDoor (!m_doorOpen);
	}

	public void SetOvenTouchEnable(bool enable=true){
		gameObject.GetComponentInChildren<SpriteTouch> ().enabled = enable;
	}
}
