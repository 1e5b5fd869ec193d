/*
 * Plays a pour with DOTween. The object moves to the target, or stays in place, plus targetOffset
 * in 0.5 s, then tilts by rotateAngle on z in 0.3 s and calls onPouring. After pourTime it clears
 * isPouring and calls onPourFinish, tilts back in 0.3 s, and returns to its start in 0.5 s unless
 * it was moved off the pour point. isPouring is static, so all instances share it.
 */
using UnityEngine;
using DG.Tweening;

public class PourIngredient : MonoBehaviour {

	public static bool isPouring = false;

	public delegate void VoidDelegate();

	public GameObject target;
	public GameObject triggle;
	public Vector3 targetOffset = Vector3.zero;
	public float rotateAngle = 30.0f;
	public float pourTime = 1.0f;

	public VoidDelegate onPouring;
	public VoidDelegate onPourFinish;

	public void DoPourIngredient() {
		isPouring = true;
		var orgion = this.gameObject.transform.position;
		var orgionAngles = this.gameObject.transform.eulerAngles;
		var pourPos = (target != null ? target.transform.position : orgion) + targetOffset;

		Sequence mySequence = DOTween.Sequence ();
		mySequence.Append (this.gameObject.transform.DOMove (pourPos, 0.5f, false));
		mySequence.Append (this.gameObject.transform.DORotate (orgionAngles + new Vector3 (0, 0, rotateAngle), 0.3f));
		mySequence.AppendCallback (() => {
			if (onPouring != null) {
				onPouring ();
			}
		});
		mySequence.AppendInterval (pourTime);
		mySequence.AppendCallback (() => {
			isPouring = false;
			if (onPourFinish != null) {
				onPourFinish ();
			}
		});
		mySequence.Append (this.gameObject.transform.DORotate (orgionAngles, 0.3f));
		mySequence.AppendCallback (() => {
			//倒完的回调没有把它移走时，回到倒之前的位置
			if (this.gameObject.transform.position == pourPos) {
				this.gameObject.transform.DOMove (orgion, 0.5f, false);
			}
		});
	}
}
