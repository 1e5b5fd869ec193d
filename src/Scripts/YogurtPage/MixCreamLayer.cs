/*
 * Runs one page of a yogurt-making sequence: heavy cream and yogurt are poured into a bowl, fruit
 * is cut on a board and slid into the bowl, then the mix is stirred with a hand or electric mixer
 * until a progress bar fills. Drops of dragged objects arrive through CollisionSpriteTool events
 * in OnDragActionTrigger, which branches on the integer tag read from BaseObject. The shared
 * counter m_addCount links the stages: after two finished pours the cutting stage starts, and the
 * end of the cut animation chain offers the mixers. Choosing a mixer configures the MixMananger
 * singleton and the progress bar, and either of them finishing leads to OnFinish, which a flag
 * limits to one run before OnNextStep.
 */
using DG.Tweening;
using UnityEngine;

namespace YogurtPage
{
    public class MixCreamLayer : BaseLayer
    {
        public GameObject m_bowl;
        public GameObject m_haveCream;
        public GameObject m_yogurt;
        public GameObject m_yogurtSpoon;
        public GameObject m_board;
        public GameObject m_knife;
        public GameObject m_fruits;
        public GameObject m_mixToolElectric;
        public GameObject m_mixToolNormal;
        public GameObject m_mixToolElectricIcon;
        public GameObject m_mixToolNormalIcon;
        public GameObject m_mixTool;
        public GameObject m_mixCollider;
        public GameObject m_progress;

        /// <summary>
        /// Material passed to the bowl's Container.AddFood for every poured layer and to
        /// MixMananger for the stirred result, so poured and stirred frames share one material.
        /// </summary>
        public Material bowlMat;

        /// <summary>
        /// Counts finished pours; cream and yogurt together bring it to 2, which starts the cutting
        /// stage, and the board branch checks for 3.
        /// </summary>
        private int m_addCount = 0;
        /// <summary>
        /// Copied from GameDatas in OnStart; it chooses the fruit layout in ShowCutUtil and, plus
        /// one, forms the asset path prefixes for fruit and stir frames.
        /// </summary>
        private int m_flavorIndex;
        /// <summary>
        /// Set by the first OnFinish call so the second completion source (mix finish or progress
        /// finish) does nothing.
        /// </summary>
        private bool finished = false;

        /// <summary>
        /// Fruits waiting to be cut; the knife always works on element 0 and OnCutFinishCallback
        /// removes it, so the list acts as a queue.
        /// </summary>
        public System.Collections.Generic.List<GameObject> m_fruitsList = new System.Collections.Generic.List<GameObject>();

        /// <summary>
        /// Values compared against the int tag of BaseObject on each dragged object; the numbers
        /// run from 0 (eYogurt) to 5 (eMixTollElectric) in declaration order.
        /// </summary>
        private enum IngredientTag
        {
            eYogurt = 0,
            eHaveCream,
            eBoard,
            eKnife,
            eMixToolNormal,
            eMixTollElectric
        }

        /// <summary>
        /// Wires the drag and drop callbacks once; OnStart does the per-run visibility reset.
        /// </summary>
        protected override void Start ()
        {
            base.Start();
            m_haveCream.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent += OnDragActionTrigger;
            m_yogurtSpoon.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent += OnDragActionTrigger;
            m_knife.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent += OnDragActionTrigger;

            // The knife gets a begin-drag handler but no end-drag handler, so its sorting layer is
            // only changed back by code paths other than OnDragEnd.
            m_haveCream.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
            m_yogurtSpoon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
            m_knife.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;

            m_haveCream.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
            m_yogurtSpoon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;

            // Mixer icons start undraggable and are enabled only when their UIEffect show
            // animation ends, so they cannot be grabbed while still sliding in.
            m_mixToolNormalIcon.GetComponent<SpriteDrag>().enabled = false;
            m_mixToolElectricIcon.GetComponent<SpriteDrag>().enabled = false;
            m_mixToolNormalIcon.GetComponent<UIEffect>().OnShowEnd += delegate()
            {
                m_mixToolNormalIcon.GetComponent<SpriteDrag>().enabled = true;
            };
            m_mixToolElectricIcon.GetComponent<UIEffect>().OnShowEnd += delegate()
            {
                m_mixToolElectricIcon.GetComponent<SpriteDrag>().enabled = true;
            };
            // Plain assignment here replaces any handler already on the event, unlike the += used
            // for the other tools.
            m_mixToolElectricIcon.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTrigger;
            m_mixToolNormalIcon.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTrigger;
            m_mixToolElectricIcon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
            m_mixToolNormalIcon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
            m_mixToolElectricIcon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
            m_mixToolNormalIcon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
        }

        // Update is called once per frame
        void Update ()
        {

        }

        /// <summary>
        /// Hides both mixers, their icons, the stir collider and the progress bar; ShowMixTool and
        /// the mixer choice turn them back on later.
        /// </summary>
        protected override void OnStart()
        {
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide,0.1f, 1f);

            m_flavorIndex = GameDatas.Instance.m_creamIndex;

            m_mixToolElectric.SetActive(false);
            m_mixToolNormal.SetActive(false);
            m_mixToolElectricIcon.SetActive(false);
            m_mixToolNormalIcon.SetActive(false);

            m_mixCollider.SetActive(false);
            m_progress.SetActive(false);
        }


        /// <summary>
        /// Lifts the grabbed sprite, and its Container contents if it has one, to the "Tool"
        /// sorting layer so it draws above the scene while dragged.
        /// </summary>
        public void OnDragBegin(SpriteDrag go)
        {
            go.GetComponent<SpriteRenderer>().sortingLayerName = "Tool";
            Container container = go.GetComponent<Container>();
            if(container != null)
            {
                container.SetSortLayer("Tool");
            }

            int tag = go.GetComponent<BaseObject>().tag;
            if (tag == (int)IngredientTag.eMixToolNormal || tag == (int)IngredientTag.eMixTollElectric)
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_hit,0f,1f);
            }
        }

        /// <summary>
        /// The layer reset is delayed by backDuring via PrependInterval, so the sprite stays on
        /// "Tool" until its return-to-place animation has had time to finish; the mixing loop sound
        /// is stopped at once.
        /// </summary>
        public void OnDragEnd(SpriteDrag go)
        {
            Sequence seq = DOTween.Sequence();
            seq.AppendCallback(() =>
            {
                go.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
                Container container = go.GetComponent<Container>();
                if (container != null)
                {
                    container.SetSortLayer("Default");
                }
            });
            seq.PrependInterval(go.backDuring);

            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
        }

        private void OnDragActionTrigger(SpriteDrag dragSprite, CollisionSpriteTool tool)
        {
            GameObject go = dragSprite.gameObject;

            int tag = go.GetComponent<BaseObject>().tag;
            Debug.Log("==========tag==" + tag);
            // The knife is handled before the busy check and the layer change, so it can cut while
            // another ingredient is still pouring.
            if (tag == (int)IngredientTag.eKnife)
            {
                Sequence seq = DOTween.Sequence();
                // Targets the front fruit in m_fruitsList; the knife moves to 0.5 to the right of
                // the cut point, then down-left to (+0.3, -0.3), each in 0.5 s, before the cut
                // fires one second after the drop.
                Vector3 pos = m_fruitsList[0].GetComponent<CreamCutFruit>().GetNextCutWorldPos();
                seq.Append(m_knife.transform.DOMove(pos + new Vector3(0.5f, 0.0f), 0.5f));
                seq.Append(m_knife.transform.DOMove(pos + new Vector3(0.3f, -0.3f), 0.5f));
                seq.AppendCallback(() =>
                {
                    m_fruitsList[0].GetComponent<CreamCutFruit>().DoCut();
                    // Stops the knife from being re-enabled when the list is empty after the cut,
                    // leaving it disabled while the finish animation runs.
                    if(m_fruitsList.Count == 0)
                    {
                        return;
                    }
                    m_knife.GetComponent<SpriteDrag>().enabled = true;
                    m_knife.GetComponent<SpriteDrag>().canDrag = true;
                });

                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_cut_food,0f,1f);
                return;
            }

            //如果正在加材料，返回 
            if (PourIngredient.isPouring || CrackEgg.isCracking)
            {
                dragSprite.BackPosition(true);
                Sequence seqq = DOTween.Sequence();
                seqq.AppendInterval(dragSprite.backDuring + 0.1f);
                seqq.AppendCallback(() =>
                {
                    dragSprite.enabled = true;
                });
                return;
            }

            // Moves the dropped item to the "Make" layer for its pour animation; OnDragEnd later
            // moves it back to "Default".
            go.GetComponent<SpriteRenderer>().sortingLayerName = "Make";
            Container container = go.GetComponent<Container>();
            if (container != null)
            {
                container.SetSortLayer("Make");
            }

            if (tag == (int)IngredientTag.eHaveCream)
            {
                // Particle object is created per drop and parented next to the cream carton with
                // worldPositionStays false, then sorted on "MakeFront" so the stream draws over
                // the bowl.
                GameObject particle = GameObject.Instantiate(Resources.Load("ccats/Prefab/PourMilk") as GameObject);
                particle.transform.SetParent(go.transform.parent, false);
                particle.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";
                PourIngredient pourIngredient = go.GetComponent<PourIngredient>();
                pourIngredient.onPouring = delegate ()
                {
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pour_cereal, 0, 1f);
                    // Each pouring tick adds another heavy-cream layer to the bowl and moves the
                    // particle to the carton's trigger point, so the stream follows the tilted
                    // carton.
                    m_bowl.GetComponent<Container>().AddFood("ccats/Ingredient/inbowl/heavy_cream1.png", bowlMat, true, 3f);
                    particle.transform.position = go.GetComponent<PourIngredient>().triggle.transform.position;
                    particle.GetComponent<Particle2DSystem>().Play();
                };
                pourIngredient.onPourFinish = delegate ()
                {
                    particle.GetComponent<Particle2DSystem>().Stop(false);
                    m_addCount++;
                    // Cream and yogurt each add one, so whichever pour finishes second reaches 2
                    // and opens the cutting stage; for example cream then yogurt gives 1 then 2.
                    if (m_addCount == 2)
                    {
                        FinishAddIngredient(0);
                    }

                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_good, 0f, 1f);
                };
                pourIngredient.DoPourIngredient();
            }
            else if (tag == (int)IngredientTag.eYogurt)
            {
                Debug.Log("==================++++++++++++++++");
                //yogurt
                PourIngredient pourIngredient = go.GetComponent<PourIngredient>();
                pourIngredient.onPouring = delegate ()
                {
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_liquid_hit, 0f, 1f);
                    // Yogurt layer is added with a small leftward offset of (-0.2, 0) so it does
                    // not sit exactly on the cream.
                    m_bowl.GetComponent<Container>().AddFood("ccats/Ingredient/inbowl/yogurt2.png", bowlMat, true, 1f, new Vector2(-0.2f, 0));
                    Sequence seq = DOTween.Sequence();
                    seq.AppendCallback(() =>
                    {
                        m_yogurtSpoon.GetComponent<DynamicAsset>().url = "ccats/Ingredient/yogurt_spoon0.png";
                    });
                    // Switches the spoon to its empty image 0.2 s before the pour time ends, so it
                    // looks empty as the pour finishes.
                    seq.PrependInterval(m_yogurtSpoon.GetComponent<PourIngredient>().pourTime - 0.2f);
                };
                pourIngredient.onPourFinish = delegate ()
                {
                    m_addCount++;
                    Debug.Log("===m_addCount=====" + m_addCount);
                    if (m_addCount == 2)
                    {
                        FinishAddIngredient(0);
                    }
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_great, 0f, 1f);

                    // Both the spoon and the yogurt container are hidden once the yogurt is in.
                    m_yogurtSpoon.GetComponent<UIEffect>().disAppear(true);
                    m_yogurt.GetComponent<UIEffect>().disAppear(true);
                };
                pourIngredient.DoPourIngredient();
            }
            else if (tag == (int)IngredientTag.eMixToolNormal)
            {
                //normal
                m_mixToolElectricIcon.GetComponent<UIEffect>().disAppear(true);
                m_mixToolNormal.SetActive(true);

                m_mixTool = m_mixToolNormal;
                m_mixTool.transform.localPosition = go.transform.localPosition + new Vector3(1f, 1f);
                go.SetActive(false);
                Destroy(go);
            }
            else if (tag == (int)IngredientTag.eMixTollElectric)
            {
                //electirc mix 
                m_mixToolNormalIcon.GetComponent<UIEffect>().disAppear(true);
                m_mixToolElectric.SetActive(true);

                m_mixTool = m_mixToolElectric;
                m_mixTool.transform.localPosition = go.transform.localPosition + new Vector3(1f, 1f);
                go.SetActive(false);
                Destroy(go);
            }
            else if (tag == (int)IngredientTag.eBoard)
            {
                // Board pour slides the fruit group into the bowl over 1 s and hides it; the
                // finish only advances when the count reaches 3.
                PourIngredient pourIngredient = go.GetComponent<PourIngredient>();
                pourIngredient.onPouring = delegate ()
                {
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_fall_down,0f,1f);
                    m_fruits.transform.DOMove(m_bowl.transform.position, 1f).OnComplete(delegate ()
                    {
                        m_fruits.SetActive(false);
                    });
                };
                pourIngredient.onPourFinish = delegate ()
                {
                    m_addCount++;
                    Debug.Log("===m_addCount=====" + m_addCount);
                    if (m_addCount == 3)
                    {
                        FinishAddIngredient(1);
                    }
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_great,0f,1f);

                    m_yogurtSpoon.GetComponent<UIEffect>().disAppear(true);
                    m_yogurt.GetComponent<UIEffect>().disAppear(true);
                };
                pourIngredient.DoPourIngredient();
            }

            // Runs after the mixer branches above have set m_mixTool, so the hover and drag-end
            // handlers and the mix settings go onto the chosen tool.
            if (tag == (int)IngredientTag.eMixToolNormal || tag == (int)IngredientTag.eMixTollElectric)
            {
                CollisionSpriteTool collisionSpriteTool = m_mixTool.GetComponent<CollisionSpriteTool>();
                collisionSpriteTool.m_onHoverCollisions += OnToolHoverCollision;
                collisionSpriteTool.m_onHoverOutCollisions += OnToolHoverOutCollision;
                m_mixTool.GetComponent<SpriteDrag>().OnEndDragAction += OnSpriteDragToolEnd;

                AudioManager.Instance.PlaySoundEffect(SoundConifgs.GreateChoice());

                MixMananger.Instance.Reset();
                MixMananger.Instance.m_mixture = m_bowl.GetComponent<Container>().foodRoot;
                MixMananger.Instance.m_mixStartIndex = 0;
                // With 3 mix steps at speed 200 the full stir is 600 counts, the total used for
                // the progress percentage in OnToolHoverCollision.
                MixMananger.Instance.m_mixNumbs = 3;
                MixMananger.Instance.m_mixSpeed = 200;
                MixMananger.Instance.m_mixRotateSpeed = 0;
                // Stir frame path is built from the flavor, e.g. index 0 gives
                // "ccats/make_cream/stir/1_".
                MixMananger.Instance.m_mixPath = "ccats/make_cream/stir/" + (m_flavorIndex + 1) + "_";
                MixMananger.Instance.m_material = bowlMat;

                // Mix completion and progress-bar completion both call OnFinish; the finished flag
                // makes whichever comes second a no-op.
                MixMananger.Instance.onMixFinishEvent = delegate ()
                {
                    Debug.Log("========mix finished =======");
                    OnFinish();

                };

                MixMananger.Instance.onMixCallbackEvent = delegate (int step)
                {
                    // Step 1 of the mix callback triggers the voice line asking the player to keep
                    // stirring.
                    if (step == 1)
                    {
                        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_keep_stir_smooth, 0, 1);
                    }
                };

                m_progress.GetComponent<Progress>().onProgressFinishCallback = delegate ()
                {
                    Debug.Log("========mix finished =======");
                    OnFinish();
                };

                m_progress.SetActive(true);
                m_progress.GetComponent<UIEffect>().show();
            }
        }

        /// <summary>
        /// Called while the mixer overlaps the stir collider: it advances the mix and sets the bar
        /// to 100 × mixCurrentCount / 600 with the settings above, e.g. 150 counts gives 25
        /// percent; totalCount is float so the division is not truncated.
        /// </summary>
        public void OnToolHoverCollision(Collider2D col, SpriteDrag drag)
        {
            AudioManager.Instance.PlayMusic(SoundConifgs.Sound_liquid_mix,1f,true,false);

            MixMananger.Instance.DoMix(true);
            float totalCount = MixMananger.Instance.m_mixNumbs * MixMananger.Instance.m_mixSpeed ;
            m_progress.GetComponent<Progress>().UpdateManualPercent(100f * MixMananger.Instance.mixCurrentCount / totalCount);
        }

        /// <summary>
        /// Leaving the bowl stops the looping stir sound; mixing progress is kept.
        /// </summary>
        public void OnToolHoverOutCollision(Collider2D col, SpriteDrag drag)
        {
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
        }

        public void OnSpriteDragToolEnd(SpriteDrag drag)
        {
            Debug.Log("========OnSpriteDragToolEnd =======");
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
            GameObject go = drag.gameObject;
            int tag = go.GetComponent<BaseObject>().tag;
            // Only the electric mixer has an Agitator whose stick animation must be stopped when
            // it is released.
            if (tag == (int)IngredientTag.eMixTollElectric)
            {
                m_mixTool.GetComponent<Agitator>().StopStickAnimation();
            }
        }

        /// <summary>
        /// Step 0 opens the cutting stage and step 1 offers the mixers; any other value does
        /// nothing.
        /// </summary>
        private void FinishAddIngredient(int step)
        {
            Debug.Log("============FinishAddIngredient==" + step);
            if (step == 0)
            {
                ShowCutUtil();
            }
            else if (step == 1)
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide);
                ShowMixTool();
            }
        }
     
        /// <summary>
        /// Hides the bowl and shows board, knife and fruit group, then fills m_fruitsList according
        /// to the flavor.
        /// </summary>
        private void ShowCutUtil()
        {
            m_bowl.GetComponent<UIEffect>().disAppear(true);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide, 0f, 1f);
            m_board.SetActive(true);
            m_knife.SetActive(true);
            m_fruits.SetActive(true);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_cut_fruits_first, 0.5f, 1f);


            int numFruit = 1;
            // Flavor 9 gets one Mint-type fruit needing 3 cuts.
            if (m_flavorIndex == 9)
            {
                numFruit = 1;
                for (int i = 0; i < numFruit; i++)
                {
                    GameObject go = new GameObject("Fruit" + i);
                    go.AddComponent<CreamCutFruit>();
                    go.transform.SetParent(m_fruits.transform, false);
                    go.transform.localPosition = new Vector3(0, 0, 0);
                    CreamCutFruit creamCutFruit = go.GetComponent<CreamCutFruit>();
                    creamCutFruit.m_cutStep = 3;
                    creamCutFruit.m_flavorIndex = m_flavorIndex;
                    creamCutFruit.m_fruitType = CreamCutFruit.FruitType.Mint;
                    creamCutFruit.m_pathPre = "make_cream/fruit/" + (m_flavorIndex + 1) + "_";
                    creamCutFruit.m_colSize = m_fruits.GetComponent<BoxCollider2D>().size;
                    creamCutFruit.onCutFinishCallback = OnCutFinishCallback;
                    m_fruitsList.Add(go);
                }
            }
            else if (m_flavorIndex == 1 || m_flavorIndex == 2 || m_flavorIndex == 4 || m_flavorIndex == 7)
            {
                numFruit = 2;
                for (int i = 0; i < numFruit; i++)
                {
                    GameObject go = new GameObject("Fruit" + i);
                    go.AddComponent<CreamCutFruit>();
                    go.transform.SetParent(m_fruits.transform, false);
                    go.transform.localPosition = new Vector3(0.6f - i * 1.5f, 0, 0);
                    CreamCutFruit creamCutFruit = go.GetComponent<CreamCutFruit>();
                    creamCutFruit.m_cutStep = 1;
                    creamCutFruit.m_flavorIndex = m_flavorIndex;
                    creamCutFruit.m_fruitType = CreamCutFruit.FruitType.Single;
                    creamCutFruit.m_pathPre = "make_cream/fruit/" + (m_flavorIndex + 1) + "_";
                    creamCutFruit.m_colSize = m_fruits.GetComponent<BoxCollider2D>().size;
                    creamCutFruit.onCutFinishCallback = OnCutFinishCallback;
                    m_fruitsList.Add(go);
                }
            }
            else
            {
                // Every other flavor gets one Normal-type fruit needing 3 cuts at the group's
                // origin.
                GameObject go = new GameObject("Fruit");
                go.AddComponent<CreamCutFruit>();
                go.transform.SetParent(m_fruits.transform, false);
                go.transform.localPosition = new Vector3(0, 0, 0);
                CreamCutFruit creamCutFruit = go.GetComponent<CreamCutFruit>();
                creamCutFruit.m_pathPre = "make_cream/fruit/" + (m_flavorIndex + 1) + "_";
                // Each fruit takes the fruit group's collider size and reports back through
                // OnCutFinishCallback.
                creamCutFruit.m_colSize = m_fruits.GetComponent<BoxCollider2D>().size;
                creamCutFruit.onCutFinishCallback = OnCutFinishCallback;
                m_fruitsList.Add(go);
                creamCutFruit.m_fruitType = CreamCutFruit.FruitType.Normal;
                creamCutFruit.m_flavorIndex = m_flavorIndex;
                creamCutFruit.m_cutStep = 3;
            }
        }

        /// <summary>
        /// Removes the finished front fruit so the next knife drop targets the next one; when none
        /// remain the cut stage ends, otherwise the knife is made draggable again.
        /// </summary>
        private void OnCutFinishCallback()
        {
            Debug.Log("=========OnCutFinishCallback=");

            m_fruitsList.RemoveAt(0);
            if (m_fruitsList.Count == 0)
            {
                OnFinishCut();

                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_fabulous);
            }
            else
            {
                m_knife.GetComponent<SpriteDrag>().enabled = true;
                m_knife.GetComponent<SpriteDrag>().canDrag = true;
            }
        }

        /// <summary>
        /// Shows the bowl again and plays the chained animation that tips the fruit from the board
        /// into it, ending with FinishAddIngredient(1).
        /// </summary>
        private void OnFinishCut()
        {
            m_knife.GetComponent<UIEffect>().disAppear(true);

            m_bowl.SetActive(true);
            m_bowl.GetComponent<UIEffect>().Restart();
            Sequence seq = DOTween.Sequence();
            seq.AppendCallback(() =>
            {
                // At the start, each fruit piece drifts to a random local spot over 1 s; the
                // integer Random.Range(1, 10) gives 1 to 9, so x runs 0.1 to 0.9 and y 0.1 to 0.4.
                foreach(Transform deco in m_fruits.transform)
                {
                    deco.DOLocalMove(new Vector3(UnityEngine.Random.Range(1, 10) * 0.1f, UnityEngine.Random.Range(1, 5) * 0.1f), 1.0f);
                }
            });
            // Board lifts to (1, 2.5) and tilts 60 degrees while the fruit group moves and tilts
            // with it; this step lasts 1 s, the longest joined tween.
            seq.Append(m_board.transform.DOLocalMove(new Vector3(1, 2.5f, 0), 0.5f));
            seq.Join(m_board.transform.DORotate(new Vector3(0, 0, 60), 0.5f));

            seq.Join(m_fruits.transform.DOLocalMove(new Vector3(0.5f, 2.5f, 0), 1.0f));
            seq.Join(m_fruits.transform.DORotate(new Vector3(0, 0, 60), 0.5f));

            // Fruit group then drops to (-0.3, 0) and straightens, ending after the scatter tweens
            // have finished.
            seq.Append(m_fruits.transform.DOLocalMove(new Vector3(-0.3f,0f, 0), 1.0f));
            seq.Join(m_fruits.transform.DORotate(new Vector3(0,0f,0), 0.5f));
            seq.AppendCallback(() =>
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_fall_down,0f,1f);
                // Reparents the fruit under the bowl's food root with worldPositionStays false so
                // it keeps its local position in its new parent, then zeroes each piece so all
                // pieces sit at the group's origin.
                m_fruits.transform.SetParent(m_bowl.GetComponent<Container>().foodRoot.transform, false);
                m_bowl.GetComponent<Container>().SetSortLayer("Default");

                foreach (Transform deco in m_fruits.transform)
                {
                    deco.localPosition = Vector3.zero;
                }
            });
            // Board rotates back and fades out, then the bowl moves to (0, -1) before the mixers
            // are offered.
            seq.Append(m_board.transform.DORotate(new Vector3(0, 0, 0), 0.5f));
            seq.AppendCallback(() =>
            {
                m_board.GetComponent<UIEffect>().disAppear(true);
            });

            seq.Append(m_bowl.transform.DOLocalMove(new Vector3(0, -1, 0), 0.5f));
            seq.AppendCallback(() =>
            {
                FinishAddIngredient(1);
            });
        }

        /// <summary>
        /// Turns on the stir collider and slides in both mixer icons; their dragging is enabled by
        /// the OnShowEnd handlers set in Start.
        /// </summary>
        private void ShowMixTool()
        {
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide, 0.0f, 1f);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_try_automatic_mixer, 0.4f, 1f);
            m_mixCollider.SetActive(true);
            m_mixToolElectricIcon.SetActive(true);
            m_mixToolNormalIcon.SetActive(true);
            m_mixToolElectricIcon.GetComponent<UIEffect>().show();
            m_mixToolNormalIcon.GetComponent<UIEffect>().show();
        }

        //到达配料目标
        private void OnFinish()
        {
            // Guards against the second completion source; the first call disables and hides the
            // mixer, stops the stir loop, hides the progress bar and moves on with OnNextStep.
            if (finished) return;

            finished = true;
            m_mixTool.GetComponent<SpriteDrag>().enabled = false;
            m_mixTool.GetComponent<UIEffect>().disAppear(true);
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);

            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_ding);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_well_done, 0.2f);
            m_progress.GetComponent<UIEffect>().disAppear(true);
            OnNextStep();
        }
    }
}
