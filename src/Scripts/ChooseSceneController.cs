/*
 * Drives the dessert selection screen. Start resets the per-dessert choices, creates a reusable
 * particle effect and handles the interstitial ad and completed-level count on return visits. A
 * coroutine animates the item row and only afterwards attaches click handlers. OnClick records the
 * chosen index in GameDatas, locks every item and loads the matching make scene.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class ChooseSceneController : GamePageManager
{
    public GameObject m_scrollView;
    public GameObject m_content;
    public List<GameObject> m_chooseList;
    private GameObject m_particle;
    
    protected override void Start ()
    {
        base.Start ();
        // Clears the flavor and straw choices to -1 before a new dessert is chosen.
        GameDatas.Instance.m_flavorIndex = -1;
        GameDatas.Instance.m_strawIndex = -1;
        GameDatas.Instance.ClearCaptureDic();

        StartCoroutine("ShowScrollViewBg");
        AudioManager.Instance.PlaySoundEffect(SoundConifgs.choose_foods, 0.5f);
        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_make_desserts_together, 3.5f);
        AudioManager.Instance.PlayBgMusic(SoundConifgs.Bgm_home,true);
        ModuleManager.Instance.EnterModule ("food1.0_select",false);

        // Created once and reused by OnClick. It is parked at y = 10 until a choice moves it.
        m_particle = Instantiate(Resources.Load("ccats/Prefab/Win")as GameObject);
        m_particle.transform.SetParent(m_gameLayer.transform,false);
        m_particle.GetComponent<Particle2DSystem>().sortingLayerName = "UI";
        m_particle.GetComponent<Particle2DSystem>().sortingOrder = 1;
        m_particle.transform.position = new Vector3(0,10,0);

        // The ad needs a build index of at least showBannerSceneIdx, no ad-removal purchase and
        // m_moduleBack already true. An entry with m_moduleBack false skips both the ad and the
        // count save, and the flag is set true at the end for later entries.
        if (SceneManager.GetActiveScene ().buildIndex > PluginManager.Instance.showBannerSceneIdx - 1 && !PluginManager.Instance.IsAdRemovedByIAP && GameDatas.Instance.m_moduleBack == true)
        {
            PluginManager.Instance.adsPlugin.ShowAd(AdsType.INTERSTITIALBACK_END);
        }
        if(GameDatas.Instance.m_moduleBack == true)
        {
            UnlockManager.instance.SaveLvCompleteCount();
        }  
        GameDatas.Instance.m_moduleBack = true;
    }


    IEnumerator ShowScrollViewBg()
    {
        yield return new WaitForSeconds(0.1f);
        
        m_scrollView.SetActive(true);
        RectTransform rectTrans = m_content.GetComponent<RectTransform>();

        Sequence seq = DOTween.Sequence();
        seq.PrependInterval(0.3f);
        // The target x is the world x of the right screen edge times 200, minus the content width.
        // The row scrolls there over 4 s, then snaps back to 0 in 0.3 s.
        seq.Append(rectTrans.DOLocalMove (new Vector3 (Camera.main.ScreenToWorldPoint (new Vector3 (Screen.width, 0, 0)).x * 200 
                                                            - m_content.GetComponent<RectTransform> ().sizeDelta.x, 
                                                        m_content.transform.localPosition.y,0), 4));
        seq.Append(rectTrans.DOLocalMove (new Vector3 (0,m_content.transform.localPosition.y,0), 0.3f));
        // Handlers are attached only after the preview scroll, so items can't be picked during it.
        // Each tag is the item's list position, which OnClick maps to a scene.
        seq.AppendCallback (() => {
            int i = 0;
			foreach (GameObject go in m_chooseList) {
				go.AddComponent<BaseObject> ().tag = i++;
				PointerClickListener.Get (go).onClick += OnClick;
			}
		});
        // Runs right after the sequence is built, not when it ends. The popup appears when the
        // completed count is a positive multiple of 3 (3, 6, 9…) and rating is not yet used.
        int lvCompletCount = UnlockManager.instance.GetLvCompleteCount();
        if (lvCompletCount > 0 && lvCompletCount % 3 == 0)
        {
            if (!UnlockManager.instance.GetRateused())
            {
                RateUsPopUp.CreateAlert();
            }
        }
    }

    private void OnClick(GameObject go)
	{
        Sequence seq = DOTween.Sequence();
        // The chosen item hops in place three times, pulses, moves to x = 0 and grows to 1.2,
        // about 3.1 s in all.
        seq.Append (go.transform.DOJump (go.transform.position, 1, 3, 1, false));
		seq.Append (go.transform.DOScale (1.2f, 0.5f));
		seq.Append (go.transform.DOScale (1f, 0.5f));
		seq.Append (go.transform.DOMoveX  (0, 0.5f));
		seq.Append (go.transform.DOScale (1.2f, 0.6f));

		BaseObject obj = go.GetComponent<BaseObject> ();
		int index = obj.tag;
        Debug.Log("=======" + index);
        GameDatas.Instance.m_packageIndex = index;

        // Locks scrolling and disables every listener, so each visit accepts only one choice.
        m_scrollView.GetComponent<ScrollRect> ().horizontal = false;

		foreach (GameObject childGo in m_chooseList) {
			PointerClickListener.Get (childGo).enabled = false;
            if (childGo != go) {
				// The other items leave toward their own side: x below 0 goes to -6, anything else
				// to 6.
				if (childGo.transform.position.x < 0) {
					childGo.transform.DOMoveX(-6f,0.5f);
				} else {
					childGo.transform.DOMoveX(6f,0.5f);
				}
			}
		}
        m_particle.GetComponent<Particle2DSystem>().Play();
        m_particle.GetComponent<Particle2DSystem>().transform.position = go.transform.position + new Vector3(0,1f,0);
        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_magic_effect);
		// Index 0 loads the donut scene with 3.5f and the rest with 2.5f. An index outside 0–4
		// changes no scene but still switches the music.
		switch (index) {
		case 0:
			AudioManager.Instance.PlaySoundEffect (SoundConifgs.Vo_choose0, 0.5f);
			MySceneManager.Instance.ReplaceScene ("DonutMakeScene", 3.5f);
			break;
		case 1:
			AudioManager.Instance.PlaySoundEffect (SoundConifgs.Vo_choose1, 0.5f);
			MySceneManager.Instance.ReplaceScene ("CandyAppleMakeScene", 2.5f);
			break;
		case 2:
			AudioManager.Instance.PlaySoundEffect (SoundConifgs.Vo_choose2, 0.5f);
			MySceneManager.Instance.ReplaceScene ("RockCandyMakeScene", 2.5f);
			break;
		case 3:
			AudioManager.Instance.PlaySoundEffect (SoundConifgs.Vo_choose3, 0.5f);
			MySceneManager.Instance.ReplaceScene ("GummyCandyMakeScene", 2.5f);
			break;
		case 4:
			AudioManager.Instance.PlaySoundEffect (SoundConifgs.Vo_choose4, 0.5f);
			MySceneManager.Instance.ReplaceScene ("LolipopMakeScene", 2.5f);
			break;
		}
        AudioManager.Instance.PlayBgMusic(SoundConifgs.Bgm_make,true);

	}


}
