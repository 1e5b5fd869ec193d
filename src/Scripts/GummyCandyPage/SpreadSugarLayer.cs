/*
 * Runs the gummy-candy sugar step. m_module starts filled with four items, and dragging m_module
 * or m_sugar onto its collision target starts a pour through PourIngredient callbacks. Pouring
 * m_module spawns four draggable candies on m_plate. Pouring sugar fills m_sieve and then arms it
 * for a tap or a phone shake, which dusts the plate and brings m_plate and m_module back. Rubbing
 * a candy through 51 drag events fades in a sugared overlay, swaps in the coated image and jumps
 * it into m_sugarBox. OnNextStep fires once every candy in m_candyList has landed, and the flavor
 * and shape indices from GameDatas pick every candy asset path.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

namespace GummyCandyPage
{
    public class SpreadSugarLayer : BaseLayer
    {
        public GameObject m_module;
        public GameObject m_plate;
        public GameObject m_sieve;
        public GameObject m_sugar;
        public GameObject m_sugarBox;

        /// <summary>
        /// Acceleration baseline, starting at zero. Update counts a swing each time the x axis
        /// moves more than 0.3 away from it, then rebases it to the new reading.
        /// </summary>
        private Vector3 m_startAcc = new Vector3();
        /// <summary>
        /// Candies spawned by the m_module pour. Its Count is the number of finished jumps needed
        /// before OnNextStep.
        /// </summary>
        private List<GameObject> m_candyList;
        private int m_flavorIndex;
        private int m_shapeIndex;
        private int m_sieveCount;
        /// <summary>
        /// Gates accelerometer sieving in Update. It is set true only after the sugar pour has
        /// moved the sieve into place, and SieveFlour clears it again.
        /// </summary>
        private bool m_accEnable;
        /// <summary>
        /// Count of qualifying x-axis swings; every 40th swing triggers SieveFlour and resets the
        /// count.
        /// </summary>
        private int m_accCount;
        /// <summary>
        /// Number of candies that have finished their jump into m_sugarBox.
        /// </summary>
        private int m_finishCount;

        /// <summary>
        /// Top-left placement of the first of the four m_module items, indexed by m_shapeIndex, so
        /// shape indices 0 to 5 are the usable range.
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
        /// Column (x) and row (y) spacing of the 2x2 grid for each shape, paired by index with
        /// m_syrupPos.
        /// </summary>
        private Vector2[] m_syrupOffset = new Vector2[]{
            new Vector2(1.31f, 1.26f),
            new Vector2(1.30f, 1.25f),
            new Vector2(1.30f, 1.25f),
            new Vector2(1.24f, 1.16f),
            new Vector2(1.22f, 1.16f),
            new Vector2(1.32f, 1.27f),
        };

        protected override void Start()
        {
            base.Start();
            m_candyList = new List<GameObject>();
            m_flavorIndex = GameDatas.Instance.m_flavorIndex;
            m_shapeIndex = GameDatas.Instance.m_shapeIndex;

            // m_module and m_sugar share the same trigger and drag handlers; OnDragActionTrigger
            // tells them apart by comparing GameObjects.
            m_module.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTrigger;
            m_module.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
            m_module.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
            m_sugar.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTrigger;
            m_sugar.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
            m_sugar.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;

            // Once each tool finishes its show effect, a guide points from the tool to the plate.
            m_module.GetComponent<UIEffect>().OnShowEnd += () => { GuideManager.Instance.ShowGuideMove(m_module.transform.position, m_plate.transform.position, true); };
            m_sugar.GetComponent<UIEffect>().OnShowEnd += () => { GuideManager.Instance.ShowGuideMove(m_sugar.transform.position, m_plate.transform.position, true); };

            m_module.GetComponent<DynamicAsset>().url = "soltevan/gummycandy/tool/module/" + (m_shapeIndex + 1) + ".png";
            // Fills m_module with a 2x2 grid: i % 2 picks the column and integer i / 2 the row.
            // For shape 0 this gives i=0 at (-0.66, 0.74), i=1 at (0.65, 0.74), i=2 at (-0.66,
            // -0.52) and i=3 at (0.65, -0.52).
            for(int i = 0; i < 4; i++)
            {
                string path = string.Empty;
                // Even shape indices put the candy/before image in m_module; odd ones use the
                // flavor syrup image.
                if (m_shapeIndex % 2 == 0) {
                    path = "soltevan/gummycandy/candy/before/" + (m_flavorIndex + 1) + "/" + (m_shapeIndex + 1) + ".png";
                }
                else {
                    path = "soltevan/gummycandy/flavor/syrup/" + (m_flavorIndex + 1) + "/" + (m_shapeIndex + 1) + ".png";
                }

                m_module.GetComponent<Container>().AddFood(path, null, false, 0, new Vector3(m_syrupPos[m_shapeIndex].x + ((i % 2) * m_syrupOffset[m_shapeIndex].x), m_syrupPos[m_shapeIndex].y - ((i / 2) * m_syrupOffset[m_shapeIndex].y)));
            }

            // Sieve tapping and shake detection stay off until sugar has been poured into the
            // sieve.
            m_sieve.GetComponent<SpriteTouch>().enabled = false;
            m_accEnable = false;
        }

        /// <summary>
        /// Polls the accelerometer only while sieving is armed.
        /// </summary>
        private void Update()
        {
            if (!m_accEnable)
                return;

            Vector3 acc = Input.acceleration;
            // Example: with a baseline x of 0, a reading of 0.35 counts one swing and becomes the
            // new baseline, while a reading of 0.2 is ignored.
            if (Mathf.Abs(acc.x - m_startAcc.x) > 0.3f) {
                m_startAcc = acc;
                m_accCount++;
                // Forty swings trigger one SieveFlour. That call clears m_accEnable, so any
                // further swings are ignored.
                if (m_accCount % 40 == 0) {
                    m_accCount = 0;
                    SieveFlour();
                }
            }
        }

        /// <summary>
        /// Moves the dragged sprite to the Tool sorting layer so it draws above the scene. If the
        /// sprite has a Container, its contained food moves there too.
        /// </summary>
        public void OnDragBegin(SpriteDrag go)
        {
            go.GetComponent<SpriteRenderer>().sortingLayerName = "Tool";
            Container container = go.GetComponent<Container>();
            if (container != null)
            {
                container.SetSortLayer("Tool");
            }
        }

        /// <summary>
        /// PrependInterval puts a wait of go.backDuring seconds ahead of the callback. Only after
        /// that wait do the sprite and its Container food return to the Default sorting layer. The
        /// liquid-mix sound is stopped straight away.
        /// </summary>
        public void OnDragEnd(SpriteDrag go)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.AppendCallback(delegate()
            {
                go.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
                Container container = go.GetComponent<Container>();
                if (container != null) {
                    container.SetSortLayer("Default");
                }
            });
            sequence.PrependInterval(go.backDuring);

            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
        }

        /// <summary>
        /// Handles a dragged tool reaching its target. Guides are cleared first, and each branch
        /// wires its pour callbacks before DoPourIngredient starts the pour.
        /// </summary>
        private void OnDragActionTrigger(SpriteDrag dragSprite, CollisionSpriteTool tool)
        {
            GuideManager.Instance.RemoveAllGuides();
            GameObject go = dragSprite.gameObject;

            if (go == m_module)
            {
                PourIngredient pourIngredient = go.GetComponent<PourIngredient>();
                pourIngredient.onPouring = delegate()
                {
                    Container container = m_module.GetComponent<Container>();
                    // Empties m_module's food over 0.1 seconds while four candies are spawned in
                    // its place.
                    container.PourFood(true, 0.1f);

                    for (int i = 0; i < 4; i++)
                    {
                        GameObject item = Instantiate(Resources.Load("soltevan/Prefab/SpriteDynamic") as GameObject);
                        m_candyList.Add(item);
                        // Staggered pour sounds: candies 0 and 3 play loading_3 with 0.5, candy 1
                        // plays loading_3 with 0.6, and candy 2 plays loading_1 with 0.7.
                        if(i == 0 || i == 3)
                            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_loading_3, 0.5f);
                        else if(i == 1)
                            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_loading_3, 0.6f);
                        else if(i == 2)
                            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_loading_1, 0.7f);

                        item.GetComponent<DynamicAsset>().url = "soltevan/gummycandy/candy/before/" + (m_flavorIndex + 1) + "/" + (m_shapeIndex + 1) + ".png";
                        Vector2 size = item.GetComponent<SpriteRenderer>().bounds.size;
                        // Collider radius is 30% of the sprite's shorter side, so a 2 by 1.5
                        // sprite gets a radius of 0.45.
                        float radius = Mathf.Min(size.x, size.y);
                        item.AddComponent<CircleCollider2D>().radius = radius * 0.3f;
                        item.transform.SetParent(m_plate.transform, false);
                        // Start offset from m_module: x is -0.5 plus i % 1.3, which gives 0, 1,
                        // 0.7 and 0.4 for i = 0 to 3. Integer division lowers y by 0.4 for i = 2
                        // and 3, and z is 100.
                        item.transform.position = m_module.transform.position + new Vector3(-0.5f + (i % 1.3f), 0.4f - ((i / 2) * 0.4f), 100);
                        item.transform.localScale = Vector3.one;
                        item.GetComponent<SpriteRenderer>().sortingOrder = 10;
                        item.GetComponent<SpriteRenderer>().sortingLayerName = "Tool";

                        Sequence sequence = DOTween.Sequence();
                        // Each candy flies to a random local x in [-0.7, 0.7] at row y = -0.6 +
                        // 0.6 i, turning a full circle plus up to 30 degrees. When the flight ends
                        // it drops to the MakeBack layer.
                        sequence.Append(item.transform.DOLocalMove(new Vector3(-0.7f + 1.4f * UnityEngine.Random.value, -0.6f + 0.6f * i), 0.8f, false));
                        sequence.Join(item.transform.DOLocalRotate(new Vector3(0, 0, 360 + 30 * UnityEngine.Random.value), 1f, RotateMode.Fast));
                        sequence.AppendCallback(delegate ()
                        {
                            item.GetComponent<SpriteRenderer>().sortingLayerName = "MakeBack";
                        });
                        // flag counts rub events in OnCandyDrag. Dragging stays disabled until
                        // onPourFinish.
                        item.AddComponent<BaseObject>().flag = 0;
                        SpriteDrag drag = item.AddComponent<SpriteDrag>();
                        drag.dragIgnoreTop = false;
                        drag.dropIgnoreBottom = false;
                        drag.OnDragAction += OnCandyDrag;
                        drag.OnEndDragAction += OnCandyDragEnd;
                        Debug.LogError("=======OnDragAction===");
                        drag.enabled = false;
                    }
                };
                // After the pour, m_sugarBox appears and a rub guide starts at the first spawned
                // candy. Every candy gets a BoxCollider2D and becomes draggable.
                pourIngredient.onPourFinish = delegate ()
                {
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_nice);
                    m_sugarBox.SetActive(true);
                    GuideManager.Instance.ShowGuideMove(m_candyList[0].transform.position, m_candyList[0].transform.position + new Vector3(0.5f, 0.5f), true);
                    foreach (var item in m_candyList)
                    {
                        item.AddComponent<BoxCollider2D>();
                        item.GetComponent<SpriteDrag>().enabled = true;
                    }
                };
                pourIngredient.DoPourIngredient();
            }
            else if (go == m_sugar)
            {
                // Sugar branch: the particle object is created once per trigger and reused on
                // every pour tick.
                go.GetComponent<DynamicAsset>().url = "soltevan/Ingredient/powdered_sugar1.png"; 
                PourIngredient pourIngredient = go.GetComponent<PourIngredient>();
                GameObject sugarPrefab = Resources.Load("soltevan/Prefab/PourSugar") as GameObject;
                GameObject particle = Instantiate(sugarPrefab);
                particle.transform.SetParent(m_sugar.transform.parent, false);
                particle.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";
               
                pourIngredient.onPouring = delegate ()
                {
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pour_flour);
                    // Each pour tick moves the particles to the pour trigger point, replays them,
                    // and adds a powdered-sugar layer to m_sieve.
                    particle.transform.position = m_sugar.GetComponent<PourIngredient>().triggle.transform.position;
                    particle.GetComponent<Particle2DSystem>().Play();
                    m_sieve.GetComponent<Container>().AddFood("soltevan/Ingredient/inbowl/powdered_sugar1.png", null, true, 3, new Vector3(0.00f, 1.25f, 0f));
                };
                pourIngredient.onPourFinish = delegate ()
                {
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_kids_laughing1);
                    particle.GetComponent<Particle2DSystem>().Stop();
                    GuideManager.Instance.ShowGuideDisplay("shake", m_sieve.transform.position + new Vector3(0, 1));

                    // The plate moves to the origin and the sieve to (0, -1) over 0.5 s. Only
                    // after that are sieve tapping and shake detection enabled.
                    Sequence sequence = DOTween.Sequence();
                    sequence.Append(m_plate.transform.DOMove(Vector3.zero, 0.5f, false));
                    sequence.Join(m_sieve.transform.DOMove(new Vector3(0f, -1f, 0f), 0.5f, false));
                    sequence.AppendCallback(delegate
                    {
                        m_sieve.GetComponent<SpriteTouch>().enabled = true;
                        m_accEnable = true; 
                    });
                };
                pourIngredient.DoPourIngredient();
            }
        }

        /// <summary>
        /// Called on each drag event of a candy. The rub count is the flag value before this call's
        /// increment, so the first event gives 0.
        /// </summary>
        private void OnCandyDrag(SpriteDrag drag)
        {
            BaseObject baseObj = drag.gameObject.GetComponent<BaseObject>();
            int count = baseObj.flag++;

            // Rub particles are created on the first event (count 0) and reused afterwards, so
            // particleTrans is already found by the time count reaches 50.
            Transform particleTrans = drag.transform.Find("particle");
            if (particleTrans == null)
            {
                GameObject particle = Instantiate(Resources.Load("soltevan/Prefab/TouchSugar") as GameObject);
                particle.name = "particle";
                particle.transform.SetParent(drag.transform, false);
                particle.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";
                particle.transform.position = drag.transform.position;
                particle.GetComponent<Particle2DSystem>().Play();
            }
            else
            {
                particleTrans.GetComponent<Particle2DSystem>().Play();
            }

            // On the first event a "sugar" child with the same candy image is created, fully
            // transparent.
            Transform sugar = drag.transform.Find("sugar");
            if (sugar == null)
            {
                GameObject sugarObj = Instantiate(Resources.Load("soltevan/Prefab/SpriteDynamic") as GameObject);
                sugarObj.name = "sugar";
                sugarObj.transform.SetParent(drag.transform, false);
                sugarObj.transform.localPosition = Vector3.zero;
                sugarObj.GetComponent<DynamicAsset>().url = "soltevan/gummycandy/candy/before/" + (m_flavorIndex + 1) + "/" + (m_shapeIndex + 1) + ".png";
                sugarObj.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
                sugar = sugarObj.transform;
            } 

            // Overlay alpha grows with the rub count: count 25 gives 0.5 and count 50 gives 1.
            sugar.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, count / 50f);
            Debug.LogError("=======m_moveCount===" + count);
            AudioManager.Instance.PlayMusic(SoundConifgs.Sound_rubbing,1f, true);
            // Reached on the 51st drag event. Dragging stops, the candy switches to the after
            // image and jumps into m_sugarBox at a random offset, x in [-0.8, 0.8] and y in [0,
            // 0.9], after a 0.3 s delay.
            if (count == 50)
            {
                drag.enabled = false;
                drag.canDrag = false;
                GuideManager.Instance.RemoveAllGuides();
                drag.gameObject.GetComponent<DynamicAsset>().url = "soltevan/gummycandy/candy/after/" + (m_flavorIndex + 1) + "/" + (m_shapeIndex + 1) + ".png"; 
                AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_rubbing);
                particleTrans.gameObject.GetComponent<Particle2DSystem>().Stop();
                drag.gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "Make";
                drag.transform.DOScale(Vector3.one, 1);
                drag.transform.DOJump(m_sugarBox.transform.position + new Vector3(UnityEngine.Random.value * 1.6f - 0.8f, UnityEngine.Random.value * 0.9f, 0.00f), 0.2f, 1, 1f).SetDelay(0.3f).OnComplete(delegate ()
                {
                    // When the finished count equals m_candyList.Count (4 after one pour), the
                    // layer advances.
                    m_finishCount++;
                    if (m_finishCount == m_candyList.Count)
                    {
                        OnNextStep();
                    }
                });
             }
        }

        /// <summary>
        /// Sends the candy back through BackPosition and stops its particles and the rubbing loop;
        /// OnCandyDrag restarts both on the next drag.
        /// </summary>
        private void OnCandyDragEnd(SpriteDrag drag)
        {
            drag.BackPosition();
            Transform particleTrans = drag.transform.Find("particle");
            if (particleTrans)
            {
                particleTrans.gameObject.GetComponent<Particle2DSystem>().Stop();
            }
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_rubbing);
        }

        /// <summary>
        /// Tap path for sieving, alongside the shake path in Update.
        /// </summary>
        public void OnSieveClick()
        {
            SieveFlour();
        }

        /// <summary>
        /// Shared by the tap and shake paths. Both triggers are disabled first, so another tap or
        /// shake cannot start it again. The sieve's last layer then empties over 1.6 s, and
        /// powdered sugar is added to m_plate.
        /// </summary>
        private void SieveFlour()
        {
            GuideManager.Instance.RemoveAllGuides();
            m_sieve.GetComponent<SpriteTouch>().enabled = false;
            m_accEnable = false;
            AudioManager.Instance.PlayMusic(SoundConifgs.Sound_shake);
            m_sieve.GetComponent<SpriteTouch>().enabled = false;
            m_sieve.GetComponent<Container>().PourFoodLastLayer(1.6f);
            m_plate.GetComponent<Container>().AddFood("soltevan/Ingredient/inbowl/powdered_sugar2.png", null, true);

            Sequence sequence = DOTween.Sequence();
            // The shake lasts 2 s and is followed by a 1 s pause. The callback then stops the
            // shake sound, hides the sieve and shows m_plate and m_module again.
            sequence.Append(m_sieve.transform.DOShakePosition(2, 0.5f, 5, 0, false, true));
            sequence.AppendInterval(1);
            sequence.AppendCallback(delegate
            {
                m_sieveCount++;
                AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_shake);
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_oh_yeah);
                m_sieve.GetComponent<UIEffect>().disAppear(true);
                m_plate.GetComponent<UIEffect>().show();
                m_module.GetComponent<UIEffect>().show();
            });
        }
    }
}
