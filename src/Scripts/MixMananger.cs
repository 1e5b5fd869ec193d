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

	public string m_mixPath = string.Empty;

	public int m_mixStartIndex;

	public int m_mixNumbs;

	public int m_mixSpeed = 100;

	public int m_mixRotateSpeed;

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

	public static MixMananger Instance
	{
		get
		{
			if (m_instance == null)
			{
				GameObject gameObject = new GameObject("[MixMananger]");
				return gameObject.AddComponent<MixMananger>();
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

	public GameObject ChangeImage(int index)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("soltevan/Prefab/SpriteDynamic") as GameObject);
		gameObject.name = "mixture";
		gameObject.AddComponent<SpriteRenderer>();
        Debug.Log("=========="+m_mixPath+(m_mixStartIndex + index)+".png");
		gameObject.GetComponent<DynamicAsset>().url = m_mixPath+(m_mixStartIndex + index)+".png";
		if (m_Type == AnimationType.None)
		{
			foreach (Transform item in m_mixture.transform)
			{
				UnityEngine.Object.Destroy(item.gameObject);
			}
		}
		else
		{
				foreach (Transform item2 in m_mixture.transform)
				{
					Transform trans = item2;
					if ((bool)trans.GetComponent<SpriteRenderer>())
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
				Color color = gameObject.GetComponent<SpriteRenderer>().color;
				color.a = 0f;
				gameObject.GetComponent<SpriteRenderer>().color = color;
				gameObject.GetComponent<SpriteRenderer>().DOFade(1f, 0.3f);
			}
		gameObject.transform.SetParent(m_mixture.transform, false);
		gameObject.transform.localPosition = m_mixPos;
		gameObject.transform.localScale = Vector3.one;
		gameObject.GetComponent<SpriteRenderer>().sortingLayerName = m_mixtureOrderLayer;
		gameObject.GetComponent<SpriteRenderer>().sortingOrder = m_mixtureOrder;
		if ((bool)m_material)
		{
			SpriteRenderer component = gameObject.GetComponent<SpriteRenderer>();
			component.material = m_material;
		}
		if ((bool)m_mixture.transform.parent.GetComponent<SpriteMask2>())
		{
			m_mixture.transform.parent.GetComponent<SpriteMask2>().maskRenderer.Clear();
			m_mixture.transform.parent.GetComponent<SpriteMask2>().maskRenderer.Add(gameObject.GetComponent<SpriteRenderer>());
		}
		return gameObject;
	}

	public void DoMix(bool changeImage = true)
	{
		if (!m_mixture && changeImage)
		{
			return;
		}
		m_count++;
		int num = m_count / m_mixSpeed;
		if (m_finish)
		{
			return;
		}
		if ((bool)m_mixture)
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
		if (m_count % m_mixSpeed != 0)
		{
			return;
		}
		if (onMixCallbackEvent != null)
		{
			onMixCallbackEvent(num);
		}
		if (changeImage && num <= m_mixNumbs)
		{
			ChangeImage(num);
		}
		if (num >= m_mixNumbs)
		{
			m_finish = true;
			if (changeImage)
			{
				m_mixture.transform.localScale = new Vector3(1f, 1f, 1f);
			}
			Debug.Log("========mixStep=====" + num);
			Debug.Log("========m_count=====" + m_count);
			if (onMixFinishEvent != null)
			{
				onMixFinishEvent();
			}
		}
	}
}
