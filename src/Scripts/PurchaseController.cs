/*
 * Starts purchases of the four products and turns purchase or restore results into unlocks. Each
 * Buy method passes the current store's id from AppConfigs to PluginManager. In the macOS or
 * Windows editor it instead feeds that id straight to OnRestoreQuerySuccess and calls
 * OnClickClose, acting as a completed purchase. While enabled it subscribes to PluginManager's
 * purchase, restore and request start and end events. Each successful id goes through CheckIapId,
 * which records the unlock in UnlockManager and broadcasts a Messenger event that LockIcon listens
 * for.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 内购用户控件
/// </summary>
public class PurchaseController : SoundView
{

    public void BuyDecoration()
    {
        Debug.LogError("======BuyDecoration===");
        Debug.LogError("======platform==="+Application.platform);
		// The editor path mirrors OnPurchaseSuccess, except that no unlock sound is played.
		if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) {
            string[] st = new string[] { AppConfigs.Iapid_decoration };
            OnRestoreQuerySuccess(st);
            OnClickClose();
            return;
        }
        PluginManager.Instance.PurchaseById(AppConfigs.Iapid_decoration);
    }

    public void BuyAds()
    {
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) {
            string[] st = new string[] { AppConfigs.Iapid_ads };
            OnRestoreQuerySuccess(st);
            OnClickClose();
            return;
        }
        PluginManager.Instance.PurchaseById(AppConfigs.Iapid_ads);
    }


    public void BuyFoods()
    {
        Debug.LogError("======BuyFoods===");
        Debug.LogError("======platform==="+Application.platform);
		if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) {
            Debug.LogError("======Iapid_food==="+AppConfigs.Iapid_food);
            string[] st = new string[] { AppConfigs.Iapid_food };
            OnRestoreQuerySuccess(st);
            OnClickClose();
            return;
        }
        PluginManager.Instance.PurchaseById(AppConfigs.Iapid_food);
    }

    public void BuyAll()
    {
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) {
            string[] st = new string[] { AppConfigs.Iapid_unlockall };
            OnRestoreQuerySuccess(st);
            OnClickClose();
            return;
        }
        PluginManager.Instance.PurchaseById(AppConfigs.Iapid_unlockall);
    }

    /// <summary>
    /// Results arrive later through OnRestoreQuerySuccess or OnRestoreSuccess; if this object is
    /// disabled before then, they are not handled here.
    /// </summary>
    public void Restore()
    {
		PluginManager.Instance.RestoreAllPurchases ();
    }

    /// <summary>
    /// Subscribed here and removed in OnDisable with the same handlers, so an inactive panel
    /// receives no store callbacks.
    /// </summary>
    void OnEnable()
    {

        PluginManager.Instance.OnPurchaseSuccessEvent += OnPurchaseSuccess;
        PluginManager.Instance.OnRestoreQuerySuccessEvent += OnRestoreQuerySuccess;
        PluginManager.Instance.OnRestoreSuccessEvent += OnRestoreSuccess;

        PluginManager.Instance.OnStartIapEvent += OnProductRequestBegin;
        PluginManager.Instance.OnEndIapEvent += OnProductRequestEnd;
    }

    void OnDisable()
    {
        PluginManager.Instance.OnPurchaseSuccessEvent -= OnPurchaseSuccess;
        PluginManager.Instance.OnRestoreQuerySuccessEvent -= OnRestoreQuerySuccess;
        PluginManager.Instance.OnRestoreSuccessEvent -= OnRestoreSuccess;

        PluginManager.Instance.OnStartIapEvent -= OnProductRequestBegin;
        PluginManager.Instance.OnEndIapEvent -= OnProductRequestEnd;
    }

    /// <summary>
    /// Unlocks first, then closes and plays the sound. An id unknown to CheckIapId still closes the
    /// panel and plays the sound.
    /// </summary>
    void OnPurchaseSuccess(string iapId)
    {
		CheckIapId (iapId);
        OnClickClose();
        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_Unlock,1,0.2f);
    }

    void OnPurchaseFailed(string iapId)
    {

    }

    void OnPurchaseCancelled(string iapId)
    {

    }

    void OnRestoreFailed(string iapId)
    {

    }

    /// <summary>
    /// A null or empty array does nothing. Ids are checked in order, so a restore that returns food
    /// and decoration unlocks both, and a duplicate id repeats the same unlock.
    /// </summary>
    void OnRestoreQuerySuccess(string[] iapIds)
    {
        Debug.LogError("======OnRestoreQuerySuccess==="+iapIds);
        Debug.LogError("======OnRestoreQuerySuccess==="+(iapIds != null && iapIds.Length > 0 ? iapIds[0] : ""));
        if (iapIds != null && iapIds.Length > 0) 
		{
            for (int i = 0; i < iapIds.Length; i++) 
			{
                string iapId = iapIds[i];
				CheckIapId(iapId);
            }
            
        } else {
         
        }
    }

    void OnRestoreSuccess(string iapId)
    {
    }

    void OnRestoreCancelled(string iapId)
    {
     
    }

    void OnNoRestore()
    {
    }

    /// <summary>
    /// Blocks input while a store request is in progress; the end event removes the block, passing
    /// 2f.
    /// </summary>
    void OnProductRequestBegin()
    {
		 BlockLayer.Show();
    }

    void OnProductRequestEnd()
    {
		 BlockLayer.Remove(2f);
    }

    // 产品信息请求失败。
    void OnProductsNotReady()
    {
     
    }

    /// <summary>
    /// Ids are matched by exact string against the current store's Iapid_ values, so an id from
    /// another store's set matches nothing. Event values are 1 for decoration, 2 for food and 0 for
    /// unlock-all and no-ads; LockIcon compares the first two with its unlockContent and ignores
    /// the value for unlock-all.
    /// </summary>
    void CheckIapId(string iapId)
    {
        Debug.LogError("======CheckIapId==="+iapId);
        if (iapId == AppConfigs.Iapid_decoration)
        {
            UnlockManager.instance.setDecorationUnlocked(true);
            Messenger.DispatchEvent<int>("event_unlock_decoration", 1);
        }
        else if (iapId == AppConfigs.Iapid_food)
        {
            UnlockManager.instance.setFoodUnlocked(true);
            Messenger.DispatchEvent<int>("event_unlock_food", 2);
        }
        else if (iapId == AppConfigs.Iapid_unlockall)
        {
            // Unlock-all sets the same ad-removal flag as the no-ads product.
            PluginManager.Instance.IsAdRemovedByIAP = true;
            UnlockManager.instance.setAllUnlocked(true);
            Messenger.DispatchEvent<int>("event_unlock_all", 0);
        }
        else if (iapId == AppConfigs.Iapid_ads)
        {
            PluginManager.Instance.IsAdRemovedByIAP = true;
            UnlockManager.instance.setAdsUnlocked(true);
            // LockIcon does not subscribe to this event.
            Messenger.DispatchEvent<int>("event_unlock_ads", 0);
        }
    }

    /// <summary>
    /// Called after every successful purchase, including the editor shortcut; the base version does
    /// nothing, so any closing comes from an override.
    /// </summary>
    protected virtual void OnClickClose()
    {
        
    }

}
