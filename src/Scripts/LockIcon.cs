/*
 * Puts a lock over an item and runs the unlock flow chosen in the Inspector. On Start it asks
 * UnlockManager whether the item, identified by content, type, time and id, is still locked. If it
 * is not, the whole GameObject is destroyed; if it is and isLocked is set, SetLocked draws a lock
 * image. Requeset, called from outside, dispatches on unlockType to the coin, rewarded video,
 * interstitial, IAP or mini shop flow. Ad rewards, the mini shop callback and the Messenger unlock
 * events sent by PurchaseController all end in SetUnlocked. That method saves the unlock, removes
 * the image, clears isLocked and raises UnlockedAction.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/**
 * @用于绑定解锁锁的显示
 * @用于绑定解锁锁的状态的设置
 * @锁的清除显示以及解锁状态的清除
 */

public class LockIcon : MonoBehaviour {

	/// <summary>
	/// The Islocked query uses unlockContent, unlockType, unlockTime and id, while SaveToolUnlock
	/// in SetUnlocked uses only type, time and id.
	/// </summary>
	[Header ("Unlock Settting")]
	public string id;
	/// <summary>
	/// When lockSprite is null SetLocked draws nothing, but isLocked still governs Requeset.
	/// </summary>
	public Sprite lockSprite;
	public UnlockManager.UnLockType unlockType;
    public UnlockManager.UnLockTime unlockTime;
    public UnlockManager.UnlockContent unlockContent;

	/// <summary>
	/// Local offset of the lock image; lockImgScale below is its uniform local scale.
	/// </summary>
	public Vector2 lockImgPos;

	/// <summary>
	/// Lock image created by SetLocked. It is null before drawing and after unlocking, and
	/// SetLocked relies on that null to avoid creating a second one.
	/// </summary>
	protected GameObject m_lockImg;
    /// <summary>
    /// Must be true for Start to draw the lock and for Requeset to start a flow.
    /// </summary>
    public bool isLocked;
	public float lockImgScale = 1;
	public int unlockCoins = 200;


    /// <summary>
    /// Raised with this instance at the end of SetUnlocked.
    /// </summary>
    public event System.Action<LockIcon> UnlockedAction;

	public GameObject  lockImg{
		get{
			return this.m_lockImg;
		}
		set{
			this.m_lockImg = value;
		}
	}


#region  解锁接口
    /// <summary>
    /// Subscribes only while enabled; OnDisable removes the same three handlers.
    /// </summary>
    private void OnEnable()
    {
        Messenger.AddListener<int>("event_unlock_decoration", UnlockDecoration);
        Messenger.AddListener<int>("event_unlock_food", UnlockFood);
        Messenger.AddListener<int>("event_unlock_all", UnlockAll);
    }


    private void OnDisable()
    {
        Messenger.RemoveListener<int>("event_unlock_decoration", UnlockDecoration);
        Messenger.RemoveListener<int>("event_unlock_food", UnlockFood);
        Messenger.RemoveListener<int>("event_unlock_all", UnlockAll);
    }
#endregion


#region  自身状态的设定
    // Use this for initialization
    private void Start() {
		// Destroying this.gameObject also removes every other component on that object, not just
		// the lock.
		if (UnlockManager.instance.Islocked (unlockContent , unlockType , unlockTime , id)) {
            if (isLocked)
            {
                SetLocked();
            }
		} else {
			Destroy (this.gameObject);
		}
    }

    /// <summary>
    /// Returns true once a flow has been started for a locked item with a matched unlockType, not
    /// once the unlock has succeeded. It returns false when the item is not locked or the type
    /// matches none of the branches.
    /// </summary>
    public bool Requeset()
    {
        if (isLocked)
        {
            if (unlockType == UnlockManager.UnLockType.UnLockCoin)
            {
                clickUnlockByCoin();
                return true;
            }
            else if (unlockType == UnlockManager.UnLockType.UnLockVideo)
            {
                unlockByVideo();
                return true;
            }
            else if (unlockType == UnlockManager.UnLockType.UnLockInterstitial)
            {
                unlockByInterstitial();
                return true;
            }
            else if (unlockType == UnlockManager.UnLockType.UnLockIap)
            {
                unlockByIap();
                return true;
            }
            else if (unlockType == UnlockManager.UnLockType.FreeUnlock)
            {
				MiniShopPop();

                return true;
            }
        }
        return false;
    }

	/// <summary>
	/// Looks for a root named Canvas in the scene at the highest index, falling back to
	/// GameObject.Find. It spawns MiniShopLayer there and subscribes unlockCallBack, and IsDec
	/// tells the layer whether this lock covers decoration content. If the prefab does not load,
	/// nothing is shown, yet Requeset still returns true.
	/// </summary>
	void MiniShopPop(){
		RectTransform layer = Resources.Load<RectTransform> ("soltevan/Prefab/MiniShopLayer");
		if (layer) {
			int sceneCount = SceneManager.sceneCount;
			UnityEngine.SceneManagement.Scene scene = SceneManager.GetSceneAt (sceneCount - 1);
			GameObject root = null;
			foreach (GameObject ga in scene.GetRootGameObjects()) {
				if (ga.name == "Canvas") {
					root = ga;
					break;
				}
			}
			if (root == null) {
				root = GameObject.Find ("Canvas");
			}
			Transform layerTf = (Instantiate (layer) as RectTransform);
			layerTf.SetParent (root.transform, false);

			MiniShopLayer mSLayer = layerTf.GetComponent<MiniShopLayer> ();
			mSLayer.unlockAction += unlockCallBack;
			mSLayer.IsDec = unlockContent == UnlockManager.UnlockContent.UnlockDecoration ? true : false;
		}
	}

	/// <summary>
	/// Called by MiniShopLayer and by the editor interstitial path. Each call spawns the Good
	/// particle on the UI layer at order 10, plays the bling sound and unlocks.
	/// </summary>
	void unlockCallBack(bool success){
		GameObject obj = (GameObject.Instantiate (Resources.Load ("soltevan/Prefab/Good") as GameObject) )as GameObject;
		obj.transform.SetParent (GameObject.Find("/GameLayer").transform,false);
		// Position is set in world space after parenting, so the particle sits over the icon
		// whatever GameLayer's transform is.
		obj.transform.position = this.transform.position;
		obj.GetComponent<Particle2DSystem> ().sortingLayerName = "UI";
		obj.GetComponent<Particle2DSystem> ().sortingOrder = 10;
		AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_bling, 0, 1);
		SetUnlocked ();
	}

    void clickUnlockByCoin()
    {
    }


    void unlockByCoin() {
		
    }

    void showCoinsNotEnough(int coins)
    {
    }


    /// <summary>
    /// Spawns RewardAds under /Canvas; the unlock itself happens later in OnAdsRewardHandler.
    /// </summary>
    void unlockByVideo()
    {
        Debug.Log("unlock by video---------->");
        RectTransform layer = Resources.Load<RectTransform>( "soltevan/Prefab/RewardAds");
        if (layer)
        {
            Transform t = Instantiate(layer) as Transform;
            RewardAds reward = t.GetComponent<RewardAds>();
            reward.OnReward += OnAdsRewardHandler;
            t.SetParent(GameObject.Find("/Canvas").transform, false);

        }

    }



	void unlockByInterstitial(){

		Debug.Log("unlock by Interstitial---------->");

        // In the editor the ad is skipped: the item unlocks at once and this lock object is
        // destroyed.
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) {
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_Unlock,1,0.1f);
            unlockCallBack(true);
            GameObject.Destroy(this.gameObject);
            return;
        }


        RectTransform layer = Resources.Load<RectTransform>( "soltevan/Prefab/InterstitialAds");
        if (layer)
        {
            Transform t = Instantiate(layer) as Transform;
            InterstitialAds reward = t.GetComponent<InterstitialAds>();
            reward.OnReward += OnAdsRewardHandler;
            reward.OnFailed += OnAdsFailedHandler;
            t.SetParent(GameObject.Find("/Canvas").transform, false);

        }
    }
    void unlockByIap()
    {
		Debug.Log("unlock by iap---------->");
    }

    /// <summary>
    /// A skipped ad leaves the item locked; itemName and amount are not read.
    /// </summary>
    void OnAdsRewardHandler(string itemName, int amount, bool isSkipped)
    {
        if (!isSkipped)
        {
			GameObject obj = (GameObject.Instantiate (Resources.Load ("soltevan/Prefab/Good") as GameObject) )as GameObject;
			obj.transform.SetParent (GameObject.Find("/GameLayer").transform,false);
			obj.transform.position = this.transform.position;
			obj.GetComponent<Particle2DSystem> ().sortingLayerName = "UI";
			obj.GetComponent<Particle2DSystem> ().sortingOrder = 10;
			AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_bling, 0, 1);
            SetUnlocked();
        }
    }

    void OnAdsFailedHandler(AdType adType)
    {
    }
    public void UnlockDecoration(int type) {
		Debug.Log ("==========UnlockDecoration====="+type);
		Debug.Log("==========unlockType====="+unlockType);
		// PurchaseController sends 1 on this event, so only icons whose unlockContent has integer
		// value 1 unlock.
		if (type == (int)unlockContent) {
			SetUnlocked();
		}
	}
	public void UnlockFood(int type) {
        // PurchaseController sends 2 on this event, which is compared in the same way.
        if (type == (int)unlockContent) {
			SetUnlocked();
		}
	}
    /// <summary>
    /// Every listening icon unlocks whatever value arrives.
    /// </summary>
    public void UnlockAll(int type) {
        SetUnlocked();
    }
#endregion


#region  父类调控

	/// <summary>
	/// Persists the unlock before touching the visuals. Afterwards isLocked is false, so Requeset
	/// returns false from then on.
	/// </summary>
	public void SetUnlocked() {
        UnlockManager.instance.SaveToolUnlock(unlockType, unlockTime, id);
		if (m_lockImg) {
            Destroy(m_lockImg.gameObject);
            m_lockImg = null;
		}
		this.isLocked = false;
        if(UnlockedAction!=null) {
            this.UnlockedAction(this);
        }
    }


	public void SetLocked() {
		// Does nothing if a lock image already exists or no sprite is set. A parent with a
		// RectTransform gets a UI Image; otherwise a SpriteRenderer on the UI sorting layer and
		// layer is used.
		if (m_lockImg == null && lockSprite != null) {
			GameObject lockimgGo = new GameObject ("lockImg");
			m_lockImg = lockimgGo;
			if (this.transform.parent.GetComponent<RectTransform> () != null) {
				Image lockimg = lockimgGo.AddComponent<Image> ();
				// With raycastTarget false, clicks pass through the lock to the item underneath.
				lockimg.raycastTarget = false;
				lockimg.sprite = this.lockSprite;
				lockimg.rectTransform.SetParent (this.transform, false);
				lockimg.transform.localPosition = this.lockImgPos;
				lockimg.transform.localScale = Vector3.one * this.lockImgScale;
				// SetNativeSize sizes the rect to the sprite's pixels, and lockImgScale multiplies
				// on top of that through localScale.
				lockimg.SetNativeSize ();
			} else {
				SpriteRenderer lockimg = lockimgGo.AddComponent<SpriteRenderer> ();
				lockimg.sprite = this.lockSprite;
				lockimg.transform.SetParent (this.transform, false);
				lockimg.transform.localPosition = this.lockImgPos;
				lockimg.transform.localScale = Vector3.one * this.lockImgScale;
				lockimg.sortingLayerName = "UI";
				lockimgGo.layer = LayerMask.NameToLayer ("UI");
			}

		}
	}
#endregion
}
