/*
 * Runs the freezing stage: a mold holding four syrup pieces goes into a freezer, and a switch
 * controls the timing. Start reads the chosen flavor and shape, picks the mold sprite and lays the
 * syrup out in a 2×2 grid. It then wires freezer callbacks: closing the door enables the switch,
 * and freeze state changes drive a progress bar and guide hints. Stopping in time advances to the
 * next step. If the freeze goes bad, the freezer, mold and progress bar disappear, and the
 * freezer's disappear-end handler rebuilds the syrup and reopens the door so the player can retry.
 */
using UnityEngine;
using System;
using DG.Tweening;

namespace GummyCandyPage
{
    public class FreezeLayer : BaseLayer
    {
        public GameObject m_freezer;
        /// <summary>
        /// Mold that holds the syrup pieces through its Container; its sprite is chosen by the
        /// shape index.
        /// </summary>
        public GameObject m_module;
        public GameObject m_progress;

        Material m_matModule;

        private int m_flavorIndex;
        private int m_shapeIndex;
        /// <summary>
        /// Position of the top-left syrup piece for each shape. There are six entries, so
        /// m_shapeIndex must lie between 0 and 5.
        /// </summary>
        private Vector2[] m_syrupPos = new Vector2[]{
            new Vector2(-0.66f, 0.74f),
		    new Vector2(-0.69f, 0.7f),
		    new Vector2(-0.68f, 0.73f),
		    new Vector2(-0.65f, 0.58f),
		    new Vector2(-0.59f, 0.71f),
		    new Vector2(-0.68f, 0.72f),
	    };
        /// <summary>
        /// Column (x) and row (y) spacing of the syrup grid for each shape, indexed the same way as
        /// m_syrupPos.
        /// </summary>
        Vector2[] m_syrupOffset = new Vector2[]{
            new Vector2(1.31f, 1.26f),
		    new Vector2(1.3f, 1.25f),
		    new Vector2(1.3f, 1.25f),
		    new Vector2(1.24f, 1.16f),
		    new Vector2(1.22f, 1.16f),
		    new Vector2(1.32f, 1.27f),
	    };

        protected override void Start()
        {
            base.Start();

            m_flavorIndex = GameDatas.Instance.m_flavorIndex;
            m_shapeIndex = GameDatas.Instance.m_shapeIndex;

            m_module.GetComponent<DynamicAsset>().url = "ccats/gummycandy/tool/module/" + (m_shapeIndex + 1) + ".png";

            // 添加食物
            for (int i = 0; i < 4; ++i)
            {
                // i % 2 picks the column and i / 2 picks the row. For shape 0 with i = 3, the
                // piece sits at x = -0.66+1.31 = 0.65 and y = 0.74-1.26 = -0.52.
                m_module.GetComponent<Container>().AddFood("ccats/gummycandy/flavor/syrup/" + (m_flavorIndex + 1) + 
                    "/graph" + (m_shapeIndex + 1) + ".png", m_matModule, false, 0,
                    new Vector3(m_syrupPos[m_shapeIndex].x + (i % 2) * m_syrupOffset[m_shapeIndex].x,
                    m_syrupPos[m_shapeIndex].y - (i / 2) * m_syrupOffset[m_shapeIndex].y, 0));
            }

            var freezer = m_freezer.GetComponent<Freezer>();
            freezer.OpenDoor(true, false);
            // Once the door is closed, the hint moves to the switch and the switch becomes usable.
            freezer.onDoorState = (open) =>
            {
                if (!open)
                {
                    GuideManager.Instance.RemoveAllGuides();

                    GuideManager.Instance.ShowGuideTouch(freezer.m_switch.transform.position);

                    freezer.SetSwitchEnable(true);
                }
            };

            // When the freezer has finished appearing, the hint points 2 units above it.
            m_freezer.GetComponent<UIEffect>().OnShowEnd += () =>
              {
                  GuideManager.Instance.ShowGuideTouch(m_freezer.transform.position + new Vector3(0,2,0));
              };

            // This is the retry path after FreezeBad, which makes the freezer disappear. The syrup
            // is cleared and re-added, the freezer is reset with an open, usable door, and the
            // freezer and mold are shown again.
            m_freezer.GetComponent<UIEffect>().OnDisAppearEnd += () =>
            {
                var container = m_module.GetComponent<Container>();
                container.ResetFood();
                for (int i = 0; i < 4; ++i)
                {
                    m_module.GetComponent<Container>().AddFood("ccats/gummycandy/flavor/syrup/" + (m_flavorIndex + 1) +
                        "/graph" + (m_shapeIndex + 1) + ".png", m_matModule, false, 0,
                        new Vector3(m_syrupPos[m_shapeIndex].x + (i % 2) * m_syrupOffset[m_shapeIndex].x,
                        m_syrupPos[m_shapeIndex].y - (i / 2) * m_syrupOffset[m_shapeIndex].y, 0));
                }
                m_freezer.GetComponent<Freezer>().Reset();

                m_freezer.GetComponent<Freezer>().OpenDoor(true, false);
                m_freezer.GetComponent<Freezer>().SetDoorEnable(true);

                m_freezer.GetComponent<UIEffect>().show();

                m_module.GetComponent<UIEffect>().show();
            };

            m_progress.GetComponent<Progress>().Reset();
            m_progress.GetComponent<Progress>().m_type = Progress.ProgressType.BadTime;
            // The progress bar resets each time it disappears, so it starts from zero on the next
            // freeze.
            m_progress.GetComponent<UIEffect>().OnDisAppearEnd += () =>
            {
                m_progress.GetComponent<Progress>().Reset();
            };

            // Reacts to each freezer state change.
            freezer.onFreezeState = (Freezer.FreezeState state) =>
            {

                if (state == Freezer.FreezeState.FreezeStart)
                {
                    GuideManager.Instance.RemoveAllGuides();

                    m_progress.SetActive(true);
                    m_progress.GetComponent<UIEffect>().show();
                    var _progress = m_progress.GetComponent<Progress>();
                    // The bar fills to 70 over the freeze duration.
                    _progress.UpdatePercent(70, freezer.m_freezeDuration);
                    for (int i = 0; i < 4; ++i)
                    {
                        string url = string.Empty;
                        // Even shape indexes load the "candy/before" image and odd ones load a
                        // syrup image. The pieces are added to the mold in the same grid as the
                        // initial syrup.
                        if (m_shapeIndex % 2 == 0)
                        {
                            url = "ccats/gummycandy/candy/before/" + (m_flavorIndex + 1) + "/" + (m_shapeIndex + 1) + ".png";
                        }
                        else
                        {
                            url = "ccats/gummycandy/flavor/syrup/" + (m_flavorIndex + 1) + "/" + (m_shapeIndex + 1) + ".png";
                        }
                        m_module.GetComponent<Container>().AddFood(url, 
                            m_matModule, true, 4,
                            new Vector3(m_syrupPos[m_shapeIndex].x + (i % 2) * m_syrupOffset[m_shapeIndex].x,
                            m_syrupPos[m_shapeIndex].y - (i / 2) * m_syrupOffset[m_shapeIndex].y, 0));
                    }
                }
                else if (state == Freezer.FreezeState.FreezeOk)
                {
                    var _progress = m_progress.GetComponent<Progress>();
                    // The bar then fills to 100 over the combined OK and bad durations while the
                    // freezer goes on toward FreezeBad.
                    _progress.UpdatePercent(100, freezer.m_freezeBadDuration + freezer.m_freezeOKDuration);
                    freezer.DoFreezeBad();

                    GuideManager.Instance.RemoveAllGuides();

                    GuideManager.Instance.ShowGuideTouch(freezer.m_switch.transform.position);
                    freezer.SetSwitchEnable(true);

                    // The switch stays usable only during the OK window; after m_freezeOKDuration,
                    // both the switch and the hint are turned off.
                    var sequence = DOTween.Sequence();
                    sequence.PrependInterval(freezer.m_freezeOKDuration);
                    sequence.AppendCallback(() =>
                        {
                            freezer.SetSwitchEnable(false);
                            GuideManager.Instance.RemoveAllGuides();
                        }
                    );

                }
                else if (state == Freezer.FreezeState.FreezeStop)
                {
					Debug.Log("=============FreezeStop======");
                    GuideManager.Instance.RemoveAllGuides();

                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_well_done, 0, 1);

                    var _progress = m_progress.GetComponent<Progress>();
                    _progress.StopUpdate();
                    freezer.StopFreeze();

                    // Timeline: after 0.5 s the bar hides and the door opens. One second later the
                    // mold moves to (0, -3.2) and scales to 1 over 0.5 s, and then step 2 starts.
                    var sequence = DOTween.Sequence();
                    sequence.PrependInterval(0.5f);
                    sequence.AppendCallback(() =>
                    {
                        m_progress.GetComponent<UIEffect>().disAppear(true);
                        m_freezer.GetComponent<Freezer>().OpenDoor(true, true);
                    });
                    sequence.AppendInterval(1f);
                    sequence.Append(m_module.transform.DOLocalMove(new Vector3(0, -3.2f, 0), 0.5f));
                    sequence.Join(m_module.transform.DOScale(new Vector3(1, 1, 1), 0.5f));
                    sequence.AppendCallback(() =>
                    {
                        m_progress.GetComponent<UIEffect>().disAppear(true);
                        OnNextStep(2);
                    });

                }
                else if (state == Freezer.FreezeState.FreezeBad)
                {

                    // Once the freezer has disappeared, its disappear-end handler above sets up
                    // the retry.
                    m_freezer.GetComponent<UIEffect>().disAppear(true);
                    m_module.GetComponent<UIEffect>().disAppear(true);
                    m_progress.GetComponent<UIEffect>().disAppear(true);
                }
            };
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
