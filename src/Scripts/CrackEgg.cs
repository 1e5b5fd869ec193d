/*
 * Moves this object to a target, hops on it twice, settles at an offset, then plays a frame
 * animation and optionally fades out and destroys itself. Start adds the AnimationHelp that
 * DoCrackEgg plays later. The static isCracking flag is true from the call until the hop ends,
 * when onCracking fires; onCrackFinish fires at the end.
 */
using UnityEngine;
using DG.Tweening;

public class CrackEgg : MonoBehaviour {

	public static bool isCracking = false;

	public Vector3 crackOffset = Vector3.zero;
	public Vector3 targetOffset = Vector3.zero;
	public delegate void VoidDelegate();

	public GameObject target;
	public GameObject triggle;

	public string crackAnimationPath;
	public int crackAnimationBegin = 1;
	public int crackAnimationEnd = 2;
	public float crackTime = 1.0f;
	public float tweenTimeDisappear = 1.0f;
	public bool disAppearAffterEffect = true;

	public VoidDelegate onCracking;
	public VoidDelegate onCrackFinish;

	// Use this for initialization
	void Start () {
		this.gameObject.AddComponent<AnimationHelp> ();
		this.gameObject.GetComponent<AnimationHelp> ().SetAnimationList (crackAnimationPath, crackAnimationBegin, crackAnimationEnd, true);
		// Per-step duration is crackTime divided by |end + 2 - begin|, so begin 1, end 2 and
		// crackTime 1 gives 1/3 s.
		this.gameObject.GetComponent<AnimationHelp> ().m_duration = (crackTime / Mathf.Abs(crackAnimationEnd + 2 - crackAnimationBegin));
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// The target position is read once, so later target movement is not followed. The interval of
	/// crackTime lets the animation play before the optional 0.2 s fade and the final callback.
	/// </summary>
	public void DoCrackEgg() {
		isCracking = true;
		Sequence mySequence = DOTween.Sequence ();
		var crackOrgion = target.transform.position;
		mySequence.Append (this.gameObject.transform.DOMove(crackOrgion + crackOffset , 0.5f , false));
		mySequence.Append (this.gameObject.transform.DOJump(crackOrgion + crackOffset , 1 , 2 , 1 , false));
		mySequence.Append (this.gameObject.transform.DOMove(crackOrgion + targetOffset , 0.5f , false));
		mySequence.AppendCallback (() => {
			isCracking = false;
			if(onCracking!=null) {
				onCracking();
			}
			this.gameObject.GetComponent<AnimationHelp> ().PlayAnimation();
		});
		mySequence.AppendInterval (crackTime);

		if (disAppearAffterEffect) {
			mySequence.Append (this.gameObject.GetComponent<SpriteRenderer> ().DOFade (0, 0.2f));
		}

		mySequence.AppendCallback (() => {
			if (disAppearAffterEffect) {
				Destroy (this.gameObject.gameObject);
			}
			if (onCrackFinish != null) {
				onCrackFinish ();
			}
		});
	}
}
