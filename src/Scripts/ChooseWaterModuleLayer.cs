/*
 * Lets the player pick a mold from a scroll view and shows a preview sprite of the chosen mold.
 * Each selection stores its index in GameDatas, moves the ok badge onto the chosen item and shows
 * the Btn_Next button. It also slides the previous preview out to the right, destroys it, and
 * slides a new one in from the right. OnStart subscribes to the game UI click event and OnEnd
 * unsubscribes, so the two calls must stay paired. Pressing Btn_Next turns off item clicks, hides
 * the list and moves on through OnNextStep.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ChooseWaterModuleLayer : BaseLayer
{
    public GameObject m_modelScrollView;
    public GameObject m_ok;
    GameObject m_model;
    /// <summary>
    /// Cleared on each selection and set again only when the new preview's slide-in tween
    /// completes, so taps during that 0.5 s are ignored.
    /// </summary>
    bool canTouch = true;
    protected override void Start()
    {
        base.Start();
        // Start only wires the selection callback and plays the voice line; showing the list and
        // enabling clicks happens in OnStart.
        m_modelScrollView.GetComponent<ScrollViewController>().onItemSelected = OnItemSelected;
        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_icecream_soda, 0.5f);
    }

    protected void Update()
    {

    }

    protected override void OnStart()
    {

        m_modelScrollView.SetActive(true);
        m_modelScrollView.GetComponent<UIEffect>().show();
        m_modelScrollView.GetComponent<ScrollViewController>().SetItemClickedEnable();
        (m_modelScrollView.GetComponent<ScrollRect>().viewport.GetComponent<Mask>()).enabled = true;
        m_gameUI.GetComponent<GameUIManager>().onClick += OnGameUIClick;
        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_slide_sight);
    }
    protected override void OnEnd()
    {
        m_ok.SetActive(false);
        // Undoes the += from OnStart; without it a later OnStart would add a second handler and
        // each click would run twice.
        m_gameUI.GetComponent<GameUIManager>().onClick -= OnGameUIClick;
    }

    void OnGameUIClick(GameObject go)
    {
        if (go.name == "Btn_Next")
        {

            m_modelScrollView.GetComponent<ScrollViewController>().SetItemClickedEnable(false);
            (m_modelScrollView.GetComponent<ScrollRect>().viewport.GetComponent<Mask>()).enabled = true;
            m_modelScrollView.GetComponent<UIEffect>().disAppear();
            OnNextStep();
        }


    }
    void OnItemSelected(int index, DecorationUtil util)
    {


        if (!canTouch)
        {
            return;
        }
        canTouch = false;

        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_slushy_cup);
        AudioManager.Instance.PlaySoundEffect(SoundConifgs.GreateChoice(), 0.5f);
        m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next");
        m_ok.SetActive(true);
        // Parenting with worldPositionStays false makes (10, -50, 0) an offset local to the
        // current item, so the badge scrolls with it.
        m_ok.transform.SetParent(m_modelScrollView.GetComponent<ScrollViewController>().curItem.transform, false);
        m_ok.transform.localPosition = new Vector3(10, -50, 0);
        GameDatas.Instance.m_shapeIndex = index;
        if (m_model)
        {
            // Copied to a local because m_model is replaced below before the tween ends, so the
            // closure must destroy the old object, not the new one.
            var oldModel = m_model;
            m_model.transform.DOMoveX(m_model.transform.position.x + 15, 0.5f).OnComplete(() =>
            {
                Destroy(oldModel);
            });
        }
        m_model = Instantiate(Resources.Load("soltevan/Prefab/SpriteDynamic") as GameObject);
        // Indices are zero-based and file names one-based, so index 0 loads mold/1.png.
        m_model.GetComponent<DynamicAsset>().url = "soltevan/tool/module/mold/" + (index + 1) + ".png";
        m_model.transform.SetParent(transform, false);
        // Starts at x = 15 and tweens to x = 0, the reverse of the +15 slide-out given to the
        // previous preview.
        m_model.transform.position = new Vector3(15, -2, 0);
        m_model.transform.DOMoveX(m_model.transform.position.x - 15, 0.5f).OnComplete(() =>
        {
            canTouch = true;
        });


    }
}
