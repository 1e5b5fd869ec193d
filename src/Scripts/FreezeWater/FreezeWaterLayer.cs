/*
 * Runs the freezing step: it loads the mold sprite picked in GameDatas, fills a Container with
 * water layers and reacts to the Freezer's door and freeze callbacks. FreezeStart shows the
 * progress bar, pours the water and adds ice layers. FreezeOk lets the switch be pressed for
 * m_freezeOKDuration seconds before the ice spoils. FreezeStop ends the run and calls OnNextStep.
 * FreezeBad hides freezer, mold and progress, and the freezer's disappear handler then refills the
 * water and shows both again for another try. m_modelIndex and waterTotal are shared by every
 * refill.
 */
using UnityEngine;
using DG.Tweening;

public class FreezeWaterLayer : BaseLayer
{
    public GameObject m_freezer;
    public GameObject m_model;
    public GameObject m_progress;
    
    private int m_flavorIndex;
    private int m_modelIndex;

    /// <summary>
    /// Number of water and ice layer sprites per mold; Start raises it to 5 when m_modelIndex is 5.
    /// </summary>
    private int waterTotal = 4;

    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        // setup
        m_modelIndex = GameDatas.Instance.m_shapeIndex;
        // Sprite paths are one-based, so m_modelIndex 0 loads mold/1.png.
        m_model.GetComponent<DynamicAsset>().url = "ccats/tool/module/mold/" + (m_modelIndex+1) + ".png";
        if(m_modelIndex == 5)
        {
            waterTotal = 5;
        }
        for (int i = 0; i < waterTotal; i++)
        {
            // Layers load as water1 to waterN from the mold's numbered folder; for example, index
            // 2 with waterTotal 4 gives folder 3 with water1 to water4.
            m_model.GetComponent<Container>().AddFood("ccats/tool/module/"+(m_modelIndex + 1)+"/water" + (i + 1) + ".png");
        }
        Freezer freezer = m_freezer.GetComponent<Freezer>();
        // Called without animation, so the door jumps up by m_doorDelt at once and onDoorState is
        // not raised.
        freezer.OpenDoor(true);
        // Only the closing case acts: once the door has shut, the guide moves to the switch and
        // the switch accepts touches.
        freezer.onDoorState = (bool open) =>
        {
            if (open)
            {

            }
            else
            {
                GuideManager.Instance.RemoveAllGuides();
                GuideManager.Instance.ShowGuideTouch(freezer.m_switch.transform.position,true);
                freezer.SetSwitchEnable();
            }
        };

        // Once the freezer has shown, a touch guide is placed 2 units above it to point at the
        // door.
        m_freezer.GetComponent<UIEffect>().OnShowEnd += ()=>
        {
            GuideManager.Instance.ShowGuideTouch(m_freezer.transform.position+new Vector3(0,2f,0),true);;
        };
        // Retry path after FreezeBad: the mold is emptied and refilled with the same water layers,
        // the freezer is reset, its door is opened instantly and made touchable, and both objects
        // are shown again.
        m_freezer.GetComponent<UIEffect>().OnDisAppearEnd += () =>
        {
            Container container = m_model.GetComponent<Container>();
            container.Reset();
            for (int i = 0; i < waterTotal; i++)
            {
                m_model.GetComponent<Container>().AddFood("ccats/tool/module/"+(m_modelIndex + 1)+"/water" + (i + 1) + ".png");
            }
            
            m_freezer.GetComponent<Freezer>().Reset();
            m_freezer.GetComponent<Freezer>().OpenDoor();
            m_freezer.GetComponent<Freezer>().SetDoorEnable();
            
            m_freezer.GetComponent<UIEffect>().show();
            m_model.GetComponent<UIEffect>().show();

           
        };
        // The bar is cleared only once its fade-out has ended, ready for the next run.
        m_progress.GetComponent<UIEffect>().OnDisAppearEnd += () =>
        {
            m_progress.GetComponent<Progress>().Reset();
        };
        freezer.onFreezeState = (Freezer.FreezeState state) =>
        {
            if (state == Freezer.FreezeState.FreezeStart)
            {
                GuideManager.Instance.RemoveAllGuides();
                m_progress.SetActive(true);
                m_progress.GetComponent<UIEffect>().show();
                // progress
                Progress progress = m_progress.GetComponent<Progress>();
                // The bar fills to 70 over the same m_freezeDuration that the Freezer uses for its
                // glass fade, so both finish together.
                progress.UpdatePercent(70,freezer.m_freezeDuration);

                // water fall down
                Container container = m_model.GetComponent<Container>();
                container.PourFood();

                // add ice
                for (int i = 0; i < waterTotal; i++)
                {
                    // Ice layers match the water layers one for one, with the same numbering.
                    m_model.GetComponent<Container>().AddFood("ccats/tool/module/"+(m_modelIndex + 1)+"/ice" + (i + 1) + ".png",null,true,4f);
                }

            }
            else if(state == Freezer.FreezeState.FreezeOk)
            {
                Progress progress = m_progress.GetComponent<Progress>();
                // The last 30 percent spans the OK window plus the spoil time, 4 + 5 = 9 seconds
                // with the defaults, which is when DoFreezeBad raises FreezeBad.
                progress.UpdatePercent(100, freezer.m_freezeBadDuration+freezer.m_freezeOKDuration);
                
                // The spoil timers start right away; the switch is the only way out before they
                // finish.
                freezer.DoFreezeBad();

                GuideManager.Instance.RemoveAllGuides();
                GuideManager.Instance.ShowGuideTouch(freezer.m_switch.transform.position,true);
                freezer.SetSwitchEnable();

                // After m_freezeOKDuration the switch is locked again and the guide is removed, so
                // a late press is impossible and the run goes on to FreezeBad.
                Sequence s = DOTween.Sequence();
                s.PrependInterval(freezer.m_freezeOKDuration);
                s.AppendCallback(() =>
                {
                     freezer.SetSwitchEnable(false);
                     GuideManager.Instance.RemoveAllGuides();
                });
            }
            else if(state == Freezer.FreezeState.FreezeStop)
            {
                Debug.Log("=============FreezeStop======");
                GuideManager.Instance.RemoveAllGuides();
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_well_done,0);

                //process
                Progress progress = m_progress.GetComponent<Progress>();
                // The bar stops where it is, and StopFreeze pauses the spoil tweens, so the ice
                // keeps whatever spoil state it has reached.
                progress.StopUpdate();

                freezer.StopFreeze();

                // Timeline: after 0.5 s the bar fades and the door opens with animation, 1 s later
                // the mold moves to y -3.2 and scales to 1 over 0.5 s, and then the next step is
                // requested.
                Sequence s = DOTween.Sequence();
                s.PrependInterval(0.5f);
                s.AppendCallback(() =>
                {
                    m_progress.GetComponent<UIEffect>().disAppear();
                    m_freezer.GetComponent<Freezer>().OpenDoor(true,true);
                });
                s.AppendInterval(1.0f);
               s.Append(m_model.transform.DOLocalMove(new Vector3(0,-3.2f,0),0.5f));
               s.Join(m_model.transform.DOScale(new Vector3(1,1,1),0.5f));
               s.AppendCallback(() =>
               {
                   m_progress.GetComponent<UIEffect>().disAppear();
                   OnNextStep(0.5f);
                   
               });
            }
            else if (state == Freezer.FreezeState.FreezeBad)
            {
                // When the freezer's fade-out ends, its OnDisAppearEnd handler above restarts the
                // attempt.
                m_freezer.GetComponent<UIEffect>().disAppear();
                m_model.GetComponent<UIEffect>().disAppear();
                m_progress.GetComponent<UIEffect>().disAppear();
            }

            
           
        };
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
