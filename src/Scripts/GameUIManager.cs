/*
 * Wires a set of named child buttons to one click handler and reacts to each click according to
 * the clicked object's name. Start looks up each name among the direct children and subscribes
 * OnClickCallback on every button except the more-games one. It also resets each button's scale
 * and turns off the press effect and common sound for the more-games button. OnClickCallback
 * checks the m_btnEnable gate and a half-second debounce, passes the button to onClick subscribers
 * and plays the click sound. It then switches on the name to change scene, open the shop, rating
 * or policy page, or ask for confirmation before going home. ShowButton and ShowUILayer toggle
 * buttons through their UIEffect animations.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class GameUIManager : MonoBehaviour {

	/// <summary>
	/// Each constant serves both as a child GameObject name that GetButton looks up and as a switch
	/// label in OnClickCallback, so renaming a button in the scene means changing it here as well.
	/// </summary>
	public const string sHomeStart = "Btn_Start";
	public const string sHomeShop = "Btn_Shop";
	public const string sHomeRate = "Btn_Rateus";
	public const string sHomePolicy = "Btn_Policy";

	public const string sNext = "Btn_Next";
	public const string sBack = "Btn_Back";

	public const string sReset = "Btn_Reset";
	public const string sHome = "Btn_Home";
	public const string sEat = "Btn_Eat";
	public const string sServe = "Btn_Serve";
	public const string sPhoto = "Btn_Photo";

	public const string sShareHome = "Btn_Share_Home";
	public const string sEatAgain = "Btn_EatAgain";
	public const string sDrinkAgain = "Btn_DrinkAgain";
	public const string sMore = "MoreGameButton";
    public enum GameUIType {
		HomeUI,
        NormalUI,
        ShareUI,
    }

	/// <summary>
	/// While false, OnClickCallback ignores every click. The start button sets it to false, and
	/// nothing in this class sets it back to true.
	/// </summary>
	public bool m_btnEnable = true;

	/// <summary>
	/// Receives the clicked button only when a click passes both gates; the built-in switch still
	/// runs afterwards whatever the subscribers do.
	/// </summary>
	public Action<GameObject> onClick;
	/// <summary>
	/// Debounce flag that stays true for 0.5 s after an accepted click.
	/// </summary>
	bool m_btnClick = false;

    private static Dictionary<string, int> kf;

	/// <summary>
	/// Chooses where the Home button leads and which confirmation text it shows: true returns to
	/// ChooseScene, false to HomeScene.
	/// </summary>
	public bool m_btnHomeMap = true;

	// Use this for initialization
	void Start () {

		// Buttons absent from the hierarchy are skipped, so a screen can carry only some of these
		// buttons.
		List<string> names = new List<string>();
		names.Add(sHomeStart);
		names.Add(sHomeShop);
		names.Add(sHomeRate);
		names.Add(sHomePolicy);
		names.Add(sNext);
		names.Add(sBack);
		names.Add(sReset);
		names.Add(sHome);
		names.Add(sEat);
		names.Add(sServe);
		names.Add(sPhoto);

		names.Add(sShareHome);
		names.Add(sEatAgain);
		names.Add(sDrinkAgain);
		names.Add(sMore);

		foreach (string name in names) {
			GameObject btnObj = GetButton(name);
			if (btnObj) {
				// MoreGameButton is not subscribed to OnClickCallback; further down it also has
				// its press effect and shared click sound switched off.
				if (name!=sMore)
					EventTriggerListener.Get(btnObj).OnClick += OnClickCallback;
				
				UIEffect effect = btnObj.GetComponent<UIEffect>();
				// Scale is forced to 1 now and again when the UIEffect show animation ends, so the
				// button finishes at normal size.
				btnObj.transform.localScale = Vector3.one;
				if (effect) {
					effect.OnShowEnd += ()=>{
						btnObj.transform.localScale = Vector3.one;
					};
				}

				if (name == sMore) {
					EventTriggerListener.Get (btnObj).showEffect = false;
					EventTriggerListener.Get (btnObj).playCommonSound = false;
				}
			}
		}
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}


	private void OnClickCallback (GameObject go, PointerEventData eventData)
	{
		if (!m_btnEnable)
			return;

		// The DOTween sequence clears m_btnClick after 0.5 s. With clicks at 0.0 s and 0.3 s only
		// the first is handled; a click at 0.6 s is handled again.
		if (m_btnClick)
			return;
		m_btnClick = true;
		Sequence s = DOTween.Sequence ();
		s.AppendInterval (0.5f);
		s.AppendCallback (() => {
			m_btnClick = false;
		});

		if(onClick!=null){
			Debug.Log("============="+go.name);
			onClick(go);
		}

		AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_click_button ,0f,1f);
        switch (go.name) {
		case sHomeStart:
			AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_shop_door_bell , 0f, 1f);
			// All buttons are disabled before the one-second scene change, so the start cannot
			// fire twice or mix with other clicks.
			m_btnEnable = false;
			// The Win particle is parented to the pressed button without keeping its world
			// position. It is placed on the UI sorting layer at order 5 and reset to local origin
			// and unit scale, so it plays centred on the button.
			GameObject winEffect = GameObject.Instantiate(Resources.Load("soltevan/Prefab/Win") as GameObject);
			winEffect.transform.SetParent (go.transform,false);
			winEffect.GetComponent<Particle2DSystem> ().sortingLayerName = "UI";
			winEffect.GetComponent<Particle2DSystem> ().sortingOrder = 5;
			winEffect.GetComponent<Particle2DSystem> ().Play ();
			winEffect.GetComponent<Particle2DSystem> ().transform.localScale=Vector3.one;
			winEffect.GetComponent<Particle2DSystem> ().transform.localPosition=Vector3.zero;

			MySceneManager.Instance.ReplaceScene ("ChooseScene",1,false);
			break;
		case sHomeShop:
			GameObject obj = GameObject.Instantiate (Resources.Load ("soltevan/Prefab/ShopLayer") as GameObject);
			// The shop layer goes under this manager's parent, making it a sibling of the button
			// container rather than a child of it.
			obj.transform.SetParent (this.transform.parent, false);
			break;
		case sHomeRate:

			RateUsPopUp.CreateAlert ();

			break;
		case sHomePolicy:
            Application.OpenURL("https://www.samplestudio.example/privacy-policy/");

			break;
        case sNext:

            break;
        case sBack:

            break;
        case sReset:

            break;
        case sHome:

            // popup confirm panel

            PopupLayer popup = PopupLayer.CreateAlert();
			if (m_btnHomeMap) {
				popup.UpdateTexte ("Are you sure you want to go back to the selection page? ");
			} else {
				popup.UpdateTexte ("Are you sure you want to go back to the home page？");
			}
			
			popup.UpdateSize(new Vector2 (500, 500));
            // The scene changes only when the popup reports ok; a cancel leaves the player where
            // they are.
            popup.OnCallBack += (bool ok) => {
                if (ok) {
					if (m_btnHomeMap) {
						MySceneManager.Instance.ReplaceScene ("ChooseScene", 0.3f, false);
					} else {
						MySceneManager.Instance.ReplaceScene ("HomeScene", 0.3f, false);
					}
                }
            };
            break;
        case sPhoto:

            break;
		case sShareHome:

			break;
		case sEatAgain:

			break;
		case sMore:

			break;
        default:

            break;
        }


	}

	/// <summary>
	/// Toggles only the click listener; the button's visibility is left unchanged.
	/// </summary>
	public void SetButtonTouchEnable(string name , bool enable = true){
		GameObject go = GetButton (name);
		EventTriggerListener.Get (go).enabled = enable;
	}

	/// <summary>
	/// Transform.Find with a plain name searches direct children only; the method returns null when
	/// no child has that exact name.
	/// </summary>
	public GameObject GetButton(string name){

		Transform child = this.transform.Find(name);

		return child ? child.gameObject : null;
	}

	/// <summary>
	/// Showing activates the object first and then plays the 0.3 s delayed show effect. Hiding
	/// plays the disappear effect and deactivates the object only when OnDisAppearEnd fires, so it
	/// stays visible during the animation. The listener is switched immediately in both cases, so a
	/// hiding button stops taking clicks at once.
	/// </summary>
	public void ShowButton(string name, bool show = true)
	{
		GameObject btnObj = GetButton(name);
		if (btnObj)
		{
			UIEffect effect = btnObj.GetComponent<UIEffect>();
			btnObj.transform.localScale = Vector3.one;
			if (effect)
			{
				if(show)
				{
					btnObj.SetActive(show);
					effect.delayShow(0.3f);
				}
				else
				{
					effect.disAppear(true);
					effect.OnDisAppearEnd += ()=>{
						btnObj.SetActive(show);
					};
				}
				
			} else {
				btnObj.SetActive(show);
			}

			EventTriggerListener.Get (btnObj).enabled = show;
		}
	}

	/// <summary>
	/// Only HomeUI has an effect: it shows the shop, rate, policy and start buttons.
	/// </summary>
	public void ShowUILayer(GameUIType type)
	{
		switch (type)
		{
		case GameUIType.HomeUI:
			ShowButton(sHomeShop, true);
	        ShowButton(sHomeRate, true);
	        ShowButton(sHomePolicy, true);
            ShowButton(sHomeStart, true);
			break;
		case GameUIType.NormalUI:

			break;
        case GameUIType.ShareUI:

                break;
		}
	}
}
