/*
 * Keeps purchase and lock state in PlayerPrefs behind a lazily created singleton. Four IAP flags
 * are cached in memory by loadData and written through by their setters. Islocked combines those
 * flags with per-item keys: UnLockOnce stores 1, and UnLockInTime stores a tick timestamp that
 * keeps the item unlocked for 24 hours. SaveToolUnlock writes the per-item keys, and the remaining
 * methods track a rate-us flag and a level completion counter. Until Init or loadData runs, the
 * cached flags read false.
 */
using System;
using UnityEngine;

public class UnlockManager
{
	public enum UnLockTime
	{
		None,
		UnLockOnce,
		UnLockInTime
	}

	public enum UnLockType
	{
		None,
		UnLockCoin,
		UnLockVideo,
		UnLockInterstitial,
		UnLockIap,
		FreeUnlock
	}

	public enum UnlockContent
	{
		None,
		UnlockDecoration,
		UnlockFood
	}

	public const string EVENT_UNLOCK_DECORATION = "event_unlock_decoration";

	public const string EVENT_UNLOCK_FOOD = "event_unlock_food";

	public const string EVENT_UNLOCK_ADS = "event_unlock_ads";

	public const string EVENT_UNLOCK_ALL = "event_unlock_all";

	public static string full_version = "full_version";

	public static string all_content = "all_content";

	public static string all_level = "all_level";

	public static string no_ads = "no_ads";

	private bool m_isDecorationUnlocked;

	private bool m_isFoodUnlocked;

	private bool m_isAdsUnlocked;

	private bool m_isAllUnlocked;

	private static UnlockManager m_instance;

	public bool isDecorationUnlocked => m_isDecorationUnlocked;

	public bool isFoodUnlocked => m_isFoodUnlocked;

	public bool isAdsUnlocked => m_isAdsUnlocked;

	public bool isAllUnlocked => m_isAllUnlocked;

	/// <summary>
	/// A plain class, created with new on first access and then reused.
	/// </summary>
	public static UnlockManager instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = new UnlockManager();
			}
			return m_instance;
		}
	}

	private UnlockManager()
	{
	}

	public void Init()
	{
		loadData();
	}

	public void loadData()
	{
		// A stored 1 means purchased; a missing key defaults to 0, which reads as not purchased.
		m_isDecorationUnlocked = (PlayerPrefs.GetInt(AppConfigs.Iapid_decoration, 0) == 1);
		m_isFoodUnlocked = (PlayerPrefs.GetInt(AppConfigs.Iapid_food, 0) == 1);
		m_isAdsUnlocked = (PlayerPrefs.GetInt(AppConfigs.Iapid_ads, 0) == 1);
		m_isAllUnlocked = (PlayerPrefs.GetInt(AppConfigs.Iapid_unlockall, 0) == 1);
		Debug.Log("==========iap loadData == "+ m_isFoodUnlocked);
	}

	public void setDecorationUnlocked(bool unlock)
	{
		m_isDecorationUnlocked = unlock;
		if (unlock)
		{
			PlayerPrefs.SetInt(AppConfigs.Iapid_decoration, 1);
		}
		else
		{
			PlayerPrefs.SetInt(AppConfigs.Iapid_decoration, 0);
		}
		PlayerPrefs.Save();
	}

	public void setFoodUnlocked(bool unlock)
	{
		m_isFoodUnlocked = unlock;
		if (unlock)
		{
			PlayerPrefs.SetInt(AppConfigs.Iapid_food, 1);
		}
		else
		{
			PlayerPrefs.SetInt(AppConfigs.Iapid_food, 0);
		}
		PlayerPrefs.Save();
	}

	public void setAdsUnlocked(bool unlock)
	{
		m_isAdsUnlocked = unlock;
		if (unlock)
		{
			PlayerPrefs.SetInt(AppConfigs.Iapid_ads, 1);
		}
		else
		{
			PlayerPrefs.SetInt(AppConfigs.Iapid_ads, 0);
		}
		PlayerPrefs.Save();
	}

	public void setAllUnlocked(bool unlock)
	{
		m_isAllUnlocked = unlock;
		if (unlock)
		{
			PlayerPrefs.SetInt(AppConfigs.Iapid_unlockall, 1);
		}
		else
		{
			PlayerPrefs.SetInt(AppConfigs.Iapid_unlockall, 0);
		}
		PlayerPrefs.Save();
	}

	/// <summary>
	/// unlockType is not consulted. The content flags are checked first, then the all-unlock flag,
	/// then the per-item key. An empty lockId counts as unlocked.
	/// </summary>
	public bool Islocked(UnlockContent unlockContent, UnLockType unlockType, UnLockTime unlockTime, string lockId)
	{
		if (unlockContent == UnlockContent.UnlockDecoration && 
		    (m_isDecorationUnlocked || m_isAllUnlocked))
		{
			return false;
		}
		if (unlockContent == UnlockContent.UnlockFood && 
		    (m_isFoodUnlocked || m_isAllUnlocked))
		{
			return false;
		}
		if (m_isAllUnlocked)
		{
			return false;
		}
		if (string.IsNullOrEmpty(lockId))
		{
			return false;
		}
		if (unlockTime == UnLockTime.UnLockOnce)
		{
			if (PlayerPrefs.GetInt(lockId, 0) == 1)
			{
				return false;
			}
		}
		else if (unlockTime == UnLockTime.UnLockInTime && PlayerPrefs.HasKey(lockId))
		{
			// The stored value is DateTime ticks in 100 ns units; multiplying by 1e-7 gives
			// seconds, and dividing by 3600 gives hours. A key saved 10 hours ago gives 10 < 24,
			// so the item reads as unlocked.
			long ticks = long.Parse(PlayerPrefs.GetString(lockId));
			float f = (float)(DateTime.Now.Ticks - ticks) * 1E-07f / 3600f;
			if (f < 24f)
			{
				return false;
			}
		}
		// Reached when no saved record applies, including UnLockTime.None and an expired
		// timestamp.
		return true;
	}

	/// <summary>
	/// unlockType is ignored, and UnLockTime.None writes nothing.
	/// </summary>
	public void SaveToolUnlock(UnLockType unlockType, UnLockTime unlockTime, string lockId)
	{
		if (string.IsNullOrEmpty(lockId))
		{
			return;
		}
		Debug.Log("SaveToolUnlock---------->" + lockId);
		if (unlockTime == UnLockTime.UnLockOnce)
		{
			PlayerPrefs.SetInt(lockId, 1);
			PlayerPrefs.Save();
		}
		else if (unlockTime == UnLockTime.UnLockInTime)
		{
			PlayerPrefs.SetString(lockId, DateTime.Now.Ticks.ToString());
			PlayerPrefs.Save();
		}
	}

	public void SaveRateused()
	{
		PlayerPrefs.SetInt("rate_us", 1);
		PlayerPrefs.Save();
	}

	public bool GetRateused()
	{
		return PlayerPrefs.GetInt("rate_us", 0) == 1;
	}

	/// <summary>
	/// Reads the stored counter and writes it back incremented by one, starting from 0 when absent.
	/// </summary>
	public void SaveLvCompleteCount()
	{
		PlayerPrefs.SetInt("lv_complete_count", GetLvCompleteCount() + 1);
		PlayerPrefs.Save();
	}

	public void ResetLvCompleteCount()
	{
		PlayerPrefs.SetInt("lv_complete_count", 0);
		PlayerPrefs.Save();
	}

	public int GetLvCompleteCount()
	{
		return PlayerPrefs.GetInt("lv_complete_count", 0);
	}
}
