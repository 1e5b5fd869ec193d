/*
 * Puts lock icons on a range of m_utils objects while the IAP content for m_lockKey is still
 * locked. Each item's lock state is looked up under the id m_lockKey + m_lockSufKey + index. An
 * existing child named "rewardIcon" is reused; otherwise a prefab chosen by m_adsType is created.
 * In Insert mode every second position in the range is skipped, and Requeset forwards a request to
 * the icon on a given object.
 */
using System.Collections.Generic;
using UnityEngine;

public class RewardManager : MonoBehaviour
{
	public enum LockType
	{
		Order,
		Insert
	}

	public enum AdsType
	{
		RewardAds,
		InterstitialAds
	}

	public int m_beginIndex = 1;

	/// <summary>
	/// -1, or any index past the list, means the range runs to the last element. AddLock overwrites
	/// this field with the clamped value.
	/// </summary>
	public int m_endIndex = -1;

	public List<GameObject> m_utils;

	public string m_lockKey;

	public string m_lockSufKey;

	public Vector2 m_lockOffset;

	public float m_lockScale = 1f;

	public LockType m_lockType = LockType.Insert;

	public AdsType m_adsType;

	public UnlockManager.UnlockContent m_lockContent;

	private List<LockIcon> m_rewardList = new List<LockIcon>();

	private void Start()
	{
		AddLock();
	}

	private void OnEnable()
	{
	}

	private void Update()
	{
	}

	public void AddLock()
	{
		if (UnlockManager.instance.Islocked(m_lockContent, UnlockManager.UnLockType.UnLockIap, UnlockManager.UnLockTime.UnLockInTime, m_lockKey))
		{
			int count = m_utils.Count;
			if (m_endIndex == -1 || m_endIndex >= count)
			{
				m_endIndex = count - 1;
			}
			m_rewardList.Clear();
			int num=0;
			// num counts positions within the range. With m_beginIndex 1 and Insert, index 1 gets
			// an icon, index 2 a null placeholder, index 3 an icon, and so on.
			for (int i = m_beginIndex; i <= m_endIndex; i++,num++)
			{
				if(num == 9)
					Debug.Log("====");
				if (m_lockType == LockType.Insert && num % 2 == 1)
				{
					m_rewardList.Add(null);
					continue;
				}
				// The per-item check uses UnLockInTime, so an item saved that way stays unlocked
				// for 24 hours.
				if (UnlockManager.instance.Islocked(UnlockManager.UnlockContent.None, UnlockManager.UnLockType.UnLockVideo, UnlockManager.UnLockTime.UnLockInTime, m_lockKey + m_lockSufKey + i))
				{
					GameObject gameObject = m_utils[i];
					if (gameObject == null)
					{
						continue;
					}
					GameObject gameObject2 = null;
					if (gameObject.transform.Find("rewardIcon") != null)
					{
						gameObject2 = gameObject.transform.Find("rewardIcon").gameObject;
					}
					else
					{
						if (m_adsType == AdsType.RewardAds)
						{
							gameObject2 = Object.Instantiate(Resources.Load("soltevan/Prefab/RewardLock") as GameObject);
						}
						else
						{
							gameObject2 = Object.Instantiate(Resources.Load("soltevan/Prefab/InterstitialLock") as GameObject);
						}
						gameObject2.transform.SetParent(gameObject.transform, false);
					}
					Debug.Log("==========reward managet m_lockContent "+m_lockContent);
					Debug.Log("==========rewardIcon " +gameObject2);
					// The fixed name lets a later AddLock or Requeset find the same icon.
					gameObject2.name = "rewardIcon";
					LockIcon component = gameObject2.GetComponent<LockIcon>();
					if ((bool)component)
					{
						component.unlockContent = m_lockContent;
						component.id = m_lockKey + m_lockSufKey + i;
						component.lockImgPos = m_lockOffset;
						component.lockImgScale = m_lockScale;
						gameObject2.transform.localPosition = default(Vector3);
						component.SetLocked();
						m_rewardList.Add(component);
					}
				}
			}
		}
		else
		{
			Debug.Log("==========iap purchased =="+m_lockKey);
		}
	}

	/// <summary>
	/// Returns false when the object carries no icon; index is not used.
	/// </summary>
	public bool Requeset(GameObject go, int index = 0)
	{
		Transform transform = go.transform.Find("rewardIcon");
		if (transform != null)
		{
			return transform.GetComponent<LockIcon>().Requeset();
		}
		return false;
	}
}
