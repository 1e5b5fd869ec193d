/*
 * Sets up the home scene: it wires the UI click handler, plays the voice lines and home music,
 * enters the food1.0_home module, and schedules an ad and the home UI. A DOTween sequence runs the
 * ad check at 0.5 s and shows HomeUI at 4 s. Once shown, the logo bobs forever under tween id
 * "logo", which OnDestroy kills.
 */
using UnityEngine;
using DG.Tweening;
using Model;


public class HomeSceneController : GamePageManager
{

    public GameObject m_logo;
    protected override void Start()
    {
        m_showHomeBtn = false;
        base.Start();
        m_gameUI.GetComponent<GameUIManager>().onClick = OnUIButtonClick;
        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_home_them);
        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_let_play, 3.5f);

        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(0.5f);
        seq.AppendCallback(delegate()
        {
            // The ad shows only when the active build index is at least showBannerSceneIdx and ads
            // have not been removed by purchase.
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex > PluginManager.Instance.showBannerSceneIdx - 1 && !PluginManager.Instance.IsAdRemovedByIAP)
            {
                PluginManager.Instance.adsPlugin.ShowAd(2722);
            }
            
        });
        seq.AppendInterval(3.5f);
        seq.AppendCallback(delegate ()
        {
            m_gameUI.GetComponent<GameUIManager>().ShowUILayer(GameUIManager.GameUIType.HomeUI);
        });

        ModuleManager.Instance.EnterModule("food1.0_home");

        m_logo.GetComponent<UIEffect>().OnShowEnd += delegate()
        {
            Vector3 pos = m_logo.transform.position;
            Sequence logoSeq = DOTween.Sequence();
            logoSeq.Append(m_logo.transform.DOMoveY(pos.y + 0.2f, 1));
            logoSeq.Append(m_logo.transform.DOMoveY(pos.y, 1).SetEase(Ease.OutBounce));
            logoSeq.AppendInterval(0.3f);
            // Each loop rises 0.2 over 1 s, bounces back down over 1 s, then pauses 0.3 s.
            logoSeq.SetId("logo").SetLoops(-1); 
        };
         
        AudioManager.Instance.PlayBgMusic(SoundConifgs.Bgm_home, true);
        GameDatas.Instance.m_moduleBack = false;
    }

    void OnUIButtonClick(GameObject go)
    {
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        DOTween.Kill("logo");
    }
}
