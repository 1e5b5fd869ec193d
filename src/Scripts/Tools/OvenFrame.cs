/*
 * Presents two dials, temperature and timer, that the player winds by sliding a finger across
 * them. ShowFrame brings the frame forward and subscribes to TouchManager. Each move over a dial's
 * colliders turns that dial 3 degrees toward its target. When a touch ends with both dials at
 * target, FinishRound unsubscribes, sends the frame back and raises onFrameOK. DoBakeAnimation
 * later turns both pointers back to their start angles.
 */
using UnityEngine;
using DG.Tweening;

public class OvenFrame : MonoBehaviour {
	//温度计
	public GameObject m_temp;
	//定时器
	public GameObject m_time;
	//温度转盘
	public GameObject m_tempPoint;
	//定时器转盘
	public GameObject m_timePoint;

	//温度定位遮罩
	public GameObject[] m_grayLayer;

	/// <summary>
	/// A dial is done when start minus count is at or below its target. With these defaults,
	/// temperature needs count &gt;= 172, reached at 174 after 58 steps of 3, and the timer needs
	/// 132, reached after exactly 44 steps.
	/// </summary>
	public float m_tempRotate = 115;
	public float m_tempTargetRotate = -57;

	public float m_timeRotate = 100;
	public float m_timeTargetRotate = -32;

	public VoidDelegate onFrameOK;

	/// <summary>
	/// Local pose read in Start, so ShowFrame(false) can return the frame to its laid-out place.
	/// </summary>
	private Vector2 m_framePos;
	private Vector2 m_frameScale;

	private Collider2D[] m_tempColliders;
	private Collider2D[] m_timeColliders;

	/// <summary>
	/// Degrees wound so far. The counts persist across touches, so the player can spread winding
	/// over several drags.
	/// </summary>
	private int m_tempCount = 0;
	private int m_timeCount = 0;

	public delegate void VoidDelegate();
	private bool m_tempReady = false;
	private bool m_timeReady = false;

	/// <summary>
	/// True during show and hide tweens; ShowFrame ignores calls while it is set.
	/// </summary>
	private bool m_frameIsAnimate = false;
	// Use this for initialization
	void Start () {
		m_tempPoint.transform.localRotation = Quaternion.Euler (0, 0, m_tempRotate);
		m_timePoint.transform.localRotation = Quaternion.Euler (0, 0, m_timeRotate);
		m_framePos = gameObject.transform.localPosition;
		m_frameScale = gameObject.transform.localScale;

		m_tempColliders = m_temp.GetComponentsInChildren<Collider2D> ();
		m_timeColliders = m_time.GetComponentsInChildren<Collider2D> ();

		// The masks start at angles derived from the temperature start; with 115 these are 22, 22
		// and -68.
		m_grayLayer [0].transform.localRotation = Quaternion.Euler (0, 0, m_tempRotate - 93);
		m_grayLayer [1].transform.localRotation = Quaternion.Euler (0, 0, m_tempRotate - 93);
		m_grayLayer [2].transform.localRotation = Quaternion.Euler (0, 0, m_tempRotate - 183);
	}

	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Called for each first-finger move while subscribed. Each event counts at most one collider
	/// per dial, and a dial stops once it reaches its target.
	/// </summary>
	void OnTouchMoved(TouchEventArgs args){
		int step = 3;
		//转动温度盘
		if (m_tempRotate - m_tempCount > m_tempTargetRotate) {
			foreach (var tmp in m_tempColliders) {
				if (tmp.bounds.Contains (args.touchedPos)) {
					m_tempCount += step;
					// On reaching the target the method returns, so this event's pointer update,
					// mask turn and timer check are skipped.
					if (m_tempRotate - m_tempCount <= m_tempTargetRotate) {
						m_tempReady = true;
						AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_clock_wind_up);
						GuideManager.Instance.RemoveGuideArrow (0, GuideManager.Direction.right);
						AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_ding);
						AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_ah_ha,0.3f);
						return;
					}
					AudioManager.Instance.PlayMusic(SoundConifgs.Sound_clock_wind_up,1f,true);
					m_tempPoint.transform.localRotation = Quaternion.Euler (0, 0, m_tempRotate - m_tempCount);

					// Only the first active mask turns with the dial. If that mask is 0 or 1, it
					// is hidden when the count is a multiple of 90 (for example, 90), which hands
					// turning to the next mask. Mask 2 is never hidden here.
					for (int i = 0; i < 3 ; i ++ ) {
						GameObject gray = m_grayLayer [i];
						if (gray.activeSelf) {
							
							Debug.Log ("================="+gray.transform.localEulerAngles.z);
							float rotate = gray.transform.localEulerAngles.z - step;
							gray.transform.localRotation = Quaternion.Euler (0, 0, rotate);
							if (i < 2) {
								if (m_tempCount % 90 == 0) {
									gray.SetActive (false);
								}
							}

							break;
						}
					} 
					break;
					
				}
			}
		}
		//转动定时器
		if (m_timeRotate - m_timeCount > m_timeTargetRotate) {
			if (m_timeRotate - m_timeCount > m_timeTargetRotate && m_timeRotate - m_timeCount < m_timeTargetRotate + step) {
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_kids_laughing1,0.3f);
			}
			foreach (var time in m_timeColliders) {
				if (time.bounds.Contains (args.touchedPos)) {
					
					m_timeCount += step;
					if (m_timeRotate - m_timeCount <= m_timeTargetRotate) {
						m_timeReady = true;
						AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_clock_wind_up);
						AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_sweet,0.3f);
						GuideManager.Instance.RemoveGuideArrow (1, GuideManager.Direction.right);
						AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_ding);
					}
					AudioManager.Instance.PlayMusic(SoundConifgs.Sound_clock_wind_up,1f,true);

					m_timePoint.transform.localRotation = Quaternion.Euler (0, 0, m_timeRotate - m_timeCount);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Completion is checked only when a touch ends, never during moves.
	/// </summary>
	public void OnTouchEnd(TouchEventArgs args){	
		AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_clock_wind_up);
		FinishRound ();
	}

	public void SetFrameTouchEnable(bool enable){
		if (enable) {
			TouchManager.Instance.onFirstTouchMoved += OnTouchMoved;
			TouchManager.Instance.onFirstTouchEnded += OnTouchEnd;

		} else {
			TouchManager.Instance.onFirstTouchMoved -= OnTouchMoved;
			TouchManager.Instance.onFirstTouchEnded -= OnTouchEnd;
		}
	}

	/// <summary>
	/// Showing waits 1 s, then moves to world origin at scale 1 over 1 s. It then places arrows 1.5
	/// units above each dial and enables touch. Hiding tweens back to the stored pose, and only
	/// then returns the sorting layers and hides the renderer.
	/// </summary>
	public void ShowFrame( bool show = true){
		if (m_frameIsAnimate)
			return;
		Debug.Log ("=========showFrame========0");
		if (show) {
			m_frameIsAnimate = true;
			gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "Make";
			m_temp.GetComponent<SpriteRenderer>().sortingLayerName = "MakeFront";
			m_time.GetComponent<SpriteRenderer>().sortingLayerName = "MakeFront";

			foreach (Transform tmp in m_temp.transform) {
				tmp.GetComponent<SpriteRenderer> ().sortingLayerName = "MakeFront";
			}
			foreach (Transform time in m_time.transform) {
				time.GetComponent<SpriteRenderer> ().sortingLayerName = "MakeFront";
			}

			Sequence seq = DOTween.Sequence ();
			gameObject.GetComponent<SpriteRenderer>().enabled = true;
			seq.Append (gameObject.transform.DOMove (new Vector3 (0f, 0f, 0f), 1f));
			seq.Join (gameObject.transform.DOScale (new Vector3 (1f, 1f, 1f), 1f));
			seq.AppendCallback (() => {
				GuideManager.Instance.ShowGuideArrow (m_temp.transform.position + new Vector3(0,1.5f,0), GuideManager.Direction.right);
				GuideManager.Instance.ShowGuideArrow (m_time.transform.position + new Vector3(0,1.5f,0), GuideManager.Direction.right);
				SetFrameTouchEnable (true);
				m_frameIsAnimate = false;
			});
			seq.PrependInterval (1f);
		} else {			
			m_frameIsAnimate = true;
			Sequence seq = DOTween.Sequence ();
			seq.Append (gameObject.transform.DOLocalMove (m_framePos, 1f));
			seq.Join (gameObject.transform.DOScale (m_frameScale, 1f));
			seq.AppendCallback (() => {
				gameObject.GetComponent<SpriteRenderer> ().sortingLayerName = "MakeBack";
				m_temp.GetComponent<SpriteRenderer> ().sortingLayerName = "MakeBack";
				m_time.GetComponent<SpriteRenderer> ().sortingLayerName = "MakeBack";

				foreach (Transform tmp in m_temp.transform) {
					tmp.GetComponent <SpriteRenderer>().sortingLayerName = "MakeBack";
				}
				foreach (Transform time in m_time.transform) {
					time.GetComponent <SpriteRenderer>().sortingLayerName = "MakeBack";
				}
				gameObject.GetComponent<SpriteRenderer>().enabled = false;
				m_frameIsAnimate = false;
			});
		}
	}

	/// <summary>
	/// Both pointers turn back to their start angles over dt in two sequences that run side by
	/// side.
	/// </summary>
	public void DoBakeAnimation(float dt){
		Sequence seq = DOTween.Sequence ();
		seq.Append (m_tempPoint.transform.DOLocalRotate (new Vector3 (0, 0, m_tempRotate), dt, RotateMode.Fast));

		Sequence seqTime = DOTween.Sequence ();
		seqTime.Append (m_timePoint.transform.DOLocalRotate (new Vector3 (0, 0, m_timeRotate), dt, RotateMode.Fast));

	}

	/// <summary>
	/// Unless both dials are ready nothing happens, and the counts stay for the next touch.
	/// </summary>
	void FinishRound(){
		if (m_tempReady && m_timeReady) {
			SetFrameTouchEnable (false);
			AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_clock_wind_up);
			ShowFrame (false);
			if (onFrameOK != null) {
				
				onFrameOK ();
			}
		} 
	}
}
