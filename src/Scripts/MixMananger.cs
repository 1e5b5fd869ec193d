/*
 * Drives a counter-based mixing animation on m_mixture. Each DoMix call advances a counter and
 * flips or spins the target, and every m_mixSpeed calls it swaps in the next numbered image built
 * from m_mixPath. Callers set the public fields and hook the three delegates, then call DoMix
 * repeatedly until onMixFinishEvent fires. Progress callbacks fire m_scheduleSegment times over a
 * full run, and Reset restores the defaults before reuse. The singleton survives scene loads and
 * destroys duplicates.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MixMananger : MonoBehaviour
{
	public enum AnimationType
	{
		None,
		Fade
	}

	public delegate void onMixFinish();

	public delegate void onMixCallback(int step);

	public delegate void onScheduleCallback(int step);

	/// <summary>
	/// Prefix of image URLs: ChangeImage appends (m_mixStartIndex + step) and ".png", so prefix
	/// "mix/" with start index 1 and step 2 gives "mix/3.png".
	/// </summary>
	public string m_mixPath = string.Empty;

	public int m_mixStartIndex;

	public int m_mixNumbs;

	/// <summary>
	/// Number of DoMix calls per image step. It must be nonzero, because DoMix divides by it and
	/// takes remainders by it.
	/// </summary>
	public int m_mixSpeed = 100;

	/// <summary>
	/// Zero flips m_mixture horizontally every 10 calls, and a positive value adds that many
	/// degrees of Z rotation per call. A negative value does neither.
	/// </summary>
	public int m_mixRotateSpeed;

	/// <summary>
	/// Schedule callbacks fire every m_mixSpeed * m_mixNumbs / m_scheduleSegment calls, using
	/// integer division, so that interval must be nonzero. For example, speed 100, 4 images and 4
	/// segments give a callback every 100 calls.
	/// </summary>
	public int m_scheduleSegment = 4;

	public GameObject m_mixture;

	public int m_mixtureOrder = 5;

	public string m_mixtureOrderLayer = "Default";

	public Vector2 m_mixPos = Vector2.zero;

	public AnimationType m_Type = AnimationType.Fade;

	public Material m_material;

	public onMixFinish onMixFinishEvent;

	public onMixCallback onMixCallbackEvent;

	public onScheduleCallback onScheduleCallbackEvent;

	private int m_count;

	private bool m_finish;

	private static MixMananger m_instance;

	public int mixCurrentCount => m_count;

	/// <summary>
	/// Adding the component runs Awake at once, which stores m_instance, so later reads return the
	/// same object.
	/// </summary>
	public static MixMananger Instance
	{
		get
		{
			if (m_instance == null)
			{
				GameObject go = new GameObject("[MixMananger]");
				return go.AddComponent<MixMananger>();
			}
			return m_instance;
		}
	}

	private void Awake()
	{
		if (m_instance != null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		m_instance = this;
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void Reset()
	{
		m_mixture = null;
		m_mixPath = string.Empty;
		m_mixStartIndex = 0;
		m_mixNumbs = 0;
		m_mixSpeed = 100;
		m_mixRotateSpeed = 0;
		m_scheduleSegment = 4;
		m_mixtureOrder = 5;
		m_mixPos = Vector2.zero;
		m_count = 0;
		m_finish = false;
		Instance.m_mixtureOrderLayer = "Default";
		onMixFinishEvent = null;
		onMixCallbackEvent = null;
		onScheduleCallbackEvent = null;
		m_Type = AnimationType.Fade;
		m_material = null;
	}

	/// <summary>
	/// Loads the image for the given step through DynamicAsset and replaces m_mixture's existing
	/// children. With None the old children are destroyed at once. With Fade, old sprites fade out
	/// over 0.5 s before being destroyed, while the new sprite fades in from transparent over 0.3
	/// s. Requires m_mixture and its parent to exist.
	/// </summary>
	public GameObject ChangeImage(int index)
	{
		GameObject mixtureImage = UnityEngine.Object.Instantiate(Resources.Load("soltevan/Prefab/SpriteDynamic") as GameObject);
		mixtureImage.name = "mixture";
		mixtureImage.AddComponent<SpriteRenderer>();
        Debug.Log("=========="+m_mixPath+(m_mixStartIndex + index)+".png");
		mixtureImage.GetComponent<DynamicAsset>().url = m_mixPath+(m_mixStartIndex + index)+".png";
		if (m_Type == AnimationType.None)
		{
			foreach (Transform item in m_mixture.transform)
			{
				UnityEngine.Object.Destroy(item.gameObject);
			}
		}
		else
		{
				foreach (Transform trans in m_mixture.transform)
				{
					if (trans.GetComponent<SpriteRenderer>())
					{
						trans.GetComponent<SpriteRenderer>().DOFade(0f, 0.5f).OnComplete(
							() =>
                        {
							UnityEngine.Object.Destroy(trans.gameObject);
						});
					}
					else
					{
						UnityEngine.Object.Destroy(trans.gameObject);
					}
				}
				Color color = mixtureImage.GetComponent<SpriteRenderer>().color;
				color.a = 0f;
				mixtureImage.GetComponent<SpriteRenderer>().color = color;
				mixtureImage.GetComponent<SpriteRenderer>().DOFade(1f, 0.3f);
			}
		mixtureImage.transform.SetParent(m_mixture.transform, false);
		mixtureImage.transform.localPosition = m_mixPos;
		mixtureImage.transform.localScale = Vector3.one;
		mixtureImage.GetComponent<SpriteRenderer>().sortingLayerName = m_mixtureOrderLayer;
		mixtureImage.GetComponent<SpriteRenderer>().sortingOrder = m_mixtureOrder;
		if (m_material)
		{
			SpriteRenderer sprite = mixtureImage.GetComponent<SpriteRenderer>();
			sprite.material = m_material;
		}
		// When the parent carries a SpriteMask2, its mask list is reset to contain only the new
		// sprite.
		if (m_mixture.transform.parent.GetComponent<SpriteMask2>())
		{
			m_mixture.transform.parent.GetComponent<SpriteMask2>().maskRenderer.Clear();
			m_mixture.transform.parent.GetComponent<SpriteMask2>().maskRenderer.Add(mixtureImage.GetComponent<SpriteRenderer>());
		}
		return mixtureImage;
	}

	/// <summary>
	/// Called once per tick. With changeImage false it still counts and fires callbacks without
	/// touching images, so m_mixture may be absent.
	/// </summary>
	public void DoMix(bool changeImage = true)
	{
		if (!m_mixture && changeImage)
		{
			return;
		}
		// The counter advances before the finish check, so mixCurrentCount keeps rising after the
		// run ends.
		m_count++;
		int mixStep = m_count / m_mixSpeed;
		if (m_finish)
		{
			return;
		}
		if (m_mixture)
		{
			if (m_mixRotateSpeed == 0)
			{
				if (m_count % 10 == 0)
				{
					m_mixture.transform.localScale = new Vector3(0f - m_mixture.transform.localScale.x, 1f, 1f);
				}
			}
			else if (m_mixRotateSpeed > 0)
			{
				m_mixture.transform.localRotation = Quaternion.Euler(0f, 0f, m_mixture.transform.localEulerAngles.z + m_mixRotateSpeed);
			}
		}
		if (m_count % (m_mixSpeed * m_mixNumbs / m_scheduleSegment) == 0 && onScheduleCallbackEvent != null)
		{
			onScheduleCallbackEvent(m_count / (m_mixSpeed * m_mixNumbs / m_scheduleSegment));
		}
		// From here on only every m_mixSpeed-th call continues; with speed 100, steps happen at
		// counts 100, 200 and so on.
		if (m_count % m_mixSpeed != 0)
		{
			return;
		}
		if (onMixCallbackEvent != null)
		{
			onMixCallbackEvent(mixStep);
		}
		// mixStep is at least 1 here because m_count has reached m_mixSpeed, so images
		// m_mixStartIndex+1 through m_mixStartIndex+m_mixNumbs are loaded.
		if (changeImage && mixStep <= m_mixNumbs)
		{
			ChangeImage(mixStep);
		}
		// Finishing restores unflipped scale so the last image isn't left mirrored. m_finish then
		// stops all further work until Reset.
		if (mixStep >= m_mixNumbs)
		{
			m_finish = true;
			if (changeImage)
			{
				m_mixture.transform.localScale = new Vector3(1f, 1f, 1f);
			}
			Debug.Log("========mixStep=====" + mixStep);
			Debug.Log("========m_count=====" + m_count);
			if (onMixFinishEvent != null)
			{
				onMixFinishEvent();
			}
		}
	}
}
