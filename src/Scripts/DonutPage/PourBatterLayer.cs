/*
 * Runs the donut step where batter from five small bowls is spooned into the five sections of a
 * shaped mold. Start reads the chosen shape and the per-bowl flavors from GameDatas, makes
 * per-bowl and per-section material copies, dresses the mold and wires the spoon's hover and drag
 * callbacks. The spoon's BaseObject.flag drives a cycle: 0 means empty and waiting to touch the
 * current bowl, -1 means an animation is running, and 1 means loaded and aimed at a mold section.
 * Each pour marks a section, writes its flavor back to GameDatas by section index, and moves
 * m_pourCount on to the next bowl. After five pours, ShakeModule ends the step.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
namespace DonutPage
{
    public class PourBatterLayer : BaseLayer
    {
        public GameObject m_smallBowls;
        public GameObject m_module;
        public GameObject m_spoon;
        public GameObject m_guides;
        public GameObject m_colorGuid;
        private GameObject m_curBowl;
        public Material m_spoonMat;
        public Material m_bowlSmallMat;
        /// <summary>
        /// One filled flag per mold section, indexed by the section collider's BaseObject.tag (0 to
        /// 4); a section already set here can be neither poured into nor highlighted again.
        /// </summary>
        private bool[] m_add = new bool[5];
        private List<Material> m_bowlSmallMats;
        private Material m_moduleMat;
        private List<Material> m_moduleMatList;
        /// <summary>
        /// Counts completed pours; it also picks the next bowl in ShowSmallBowl and the flavor
        /// scooped from m_flavorsIndex, so it runs from 0 to 5.
        /// </summary>
        private int m_pourCount = 0;
        /// <summary>
        /// Counts finished mixes in ShowSpoon's callback; reaching five moves to the next step.
        /// </summary>
        private int m_mixCount = 0;
        private int m_shapeIndex;
        private int m_flavorIndex;
        /// <summary>
        /// Local copy of the per-bowl flavors, needed because OnDragEnd overwrites
        /// GameDatas.Instance.m_flavorsIndex by section index, which would otherwise change which
        /// flavor a later bowl scoops.
        /// </summary>
        private int[] m_flavorsIndex;
        /// <summary>
        /// Mold section collider the loaded spoon is hovering; cleared on hover-out, and a drop
        /// only pours when it is set.
        /// </summary>
        private GameObject m_curCol;
        protected override void Start()
        {
			base.Start();
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_slide_sight, 0);
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_add_colored_mold,0.5f);
            m_shapeIndex = GameDatas.Instance.m_shapeIndex;
            m_flavorsIndex = new int[5];
            for (int i = 0; i < 5; i++)
            {
                m_flavorsIndex[i] = GameDatas.Instance.m_flavorsIndex[i];
            }
            m_bowlSmallMats = new List<Material>();
            m_moduleMatList = new List<Material>();
            // Each small bowl gets its own material copy, so changing one bowl's material leaves
            // the shared asset and the other bowls untouched.
            for (int i = 0; i < m_smallBowls.transform.childCount; i++)
            {
                m_bowlSmallMats.Add(Instantiate(m_bowlSmallMat));
            }
            Material material =  Resources.Load("soltevan/Material/SpriteMaskRender2") as Material;
            // One masked material per mold section; the mask texture is assigned in LoadAsset's
            // callback rather than here, so the material lacks its section mask until that
            // callback runs.
            for (int i = 0; i < 5; i++)
            {
                Material mat =  Instantiate(material);
                mat.EnableKeyword("_MaskTex");
                ResManager.Instance.LoadAsset(new ResManager.Asset("soltevan/donut/module/" + (m_shapeIndex+1) + "/" + (i + 1) + ".png", ResManager.AssetType.Sprite,ResManager.AssetPath.StreamingAssets), (asset) =>
                {
                    mat.EnableKeyword("_MaskTex");
                    mat.SetTexture("_MaskTex", asset.sprite.texture);
                });
                m_moduleMatList.Add(mat);
            }
            // The guides are reparented under this layer, and the section colliders are nested
            // under them, so deactivating m_guides later also turns off the colliders. The prefab
            // name uses m_shapeIndex directly, while the asset folders use m_shapeIndex + 1.
            m_guidesTrans = m_guides.transform;
            m_guidesTrans.SetParent(this.transform);
            m_moduleCols = (GameObject)Instantiate(Resources.Load("soltevan/Prefab/Module" + m_shapeIndex));
            m_moduleCols.transform.SetParent(m_guidesTrans, false);
            // The spoon's collision tool reports either bowl or mold-section colliders, depending
            // on which collidersContainer is set; the handlers below switch it between the two.
            m_spoon.GetComponent<CollisionSpriteTool>().m_onHoverCollisions = OnToolHoverCollision;
            m_spoon.GetComponent<CollisionSpriteTool>().m_onHoverOutCollisions = OnToolHoverOutCollision;
            m_spoon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
            m_spoon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
            GameObject prefab = (GameObject)Resources.Load("soltevan/Prefab/SpriteDynamic");
            // Once the mold finishes showing, five dotted outline sprites are created, one per
            // section, tagged 0 to 4 and named line0 to line4 so OnDragEnd can find and hide the
            // one just poured.
            m_module.GetComponent<UIEffect>().OnShowEnd += () =>
            {
                GuideManager.Instance.ShowGuideMove(m_module.transform.position, m_smallBowls.transform.GetChild(0).position);
                for (int i = 0; i < 5; i++)
                {
                    GameObject go = Instantiate(prefab);
                    go.transform.SetParent(m_guidesTrans, false);
                    go.AddComponent<BaseObject>().tag = i;
                    go.GetComponent<DynamicAsset>().url = "soltevan/donut/tip/mould" + (m_shapeIndex+1) + "_dotline"+(i+1)+".png";
                    go.GetComponent<SpriteRenderer>().sortingLayerName = "MakeFront";
                    go.transform.position = m_module.transform.position + new Vector3(0, 0.3f, 0);
                    go.transform.localScale = Vector3.one;
                    go.name = "line" + i;
                }
                m_moduleCols.transform.position = m_module.transform.position;
                m_colorGuid.transform.position = m_module.transform.position + new Vector3(0, 0.3f, 0);
                m_module.GetComponent<Container>().m_foodMaskSize = m_module.GetComponent<SpriteRenderer>().size;
            };
            m_moduleMat = Instantiate(Resources.Load("soltevan/Material/ModuleMask" + m_shapeIndex)) as Material;
            m_module.GetComponent<DynamicAsset>().url = "soltevan/donut/module/" + (m_shapeIndex + 1) + "/module_down.png";
            m_module.GetComponent<Container>().AddFront("soltevan/donut/module/" + (m_shapeIndex + 1) + "/module_on.png", "front", Vector2.zero);
            m_module.GetComponent<Container>().AddShadow("soltevan/donut/module/" + (m_shapeIndex + 1) + "/module_shadow.png", Vector2.zero);
            // Only shapes 0 to 2 get the extra module_on2 overlay.
            if (m_shapeIndex<3)
                m_module.GetComponent<Container>().AddOther("soltevan/donut/module/" + (m_shapeIndex + 1) + "/module_on2.png", "other", 100, Vector3.zero);
            for (int i = 0; i < m_smallBowls.transform.childCount; i++)
            {
			    Transform bowl = m_smallBowls.transform.GetChild(i);
			    
				// Bowl i shows the batter of flavor m_flavorsIndex[i], the same flavor the spoon
				// will scoop on pour i.
				bowl.GetComponent<Container>().AddFood("soltevan/donut/flavor/batter/" + (m_flavorsIndex[i] + 1) + "_4.png", m_bowlSmallMats[i], false);
            }
            // Bowl 0 becomes current only after the bowl row has finished showing, and the spoon
            // is pointed at that bowl's colliders for its first scoop.
            m_smallBowls.GetComponent<UIEffect>().OnShowEnd += () =>
            {
                GuideManager.Instance.ShowGuideMove(m_spoon.transform.position, m_smallBowls.transform.GetChild(0).position);
                ShowSmallBowl(0);
				m_spoon.GetComponent<CollisionSpriteTool>().collidersContainer = m_curBowl.transform;
				m_spoon.GetComponent<CollisionSpriteTool>().updateContainer();
            };
            m_spoon.SetActive(true);
            // Dragging stays off until the spoon's own show animation ends.
            m_spoon.GetComponent<SpriteDrag>().enabled = false;
            m_spoon.GetComponent<UIEffect>().OnShowEnd += () =>
            {
                m_spoon.GetComponent<SpriteDrag>().enabled = true;
            };
            m_spoon.GetComponent<UIEffect>().show();
        }

        void Update()
        {
            
        }
        /// <summary>
        /// Raises the spoon to the Tool sort layer while it is being dragged.
        /// </summary>
        public void OnDragBegin(SpriteDrag drag)
        {
            drag.gameObject.GetComponent<SortLayerManager>().SetSortLayer("Tool");
        }
        /// <summary>
        /// Handles releasing the spoon: when empty (flag 0) it is sent back with BackPosition; when
        /// loaded (flag 1) it pours only if a section is hovered and that section is still
        /// unfilled.
        /// </summary>
        public void OnDragEnd(SpriteDrag drag)
        {
            GameObject go = drag.gameObject;
            BaseObject baseObj = drag.gameObject.GetComponent<BaseObject>();
            int flag = baseObj.flag;
            if (drag.gameObject == m_spoon)
            {
                if (flag == 0)
                {
                    drag.BackPosition();
                }
                else if (flag == 1)
                {
                    if (m_curCol == null)
                        return;
                    int posIndex = m_curCol.GetComponent<BaseObject>().tag;
                    if (m_add[posIndex])
                        return;
                    // The section is marked and the flag set to -1 before the tween starts, so a
                    // second drop cannot begin another pour until this one finishes.
                    m_add[posIndex] = true;
                    baseObj.flag = -1;
                    m_spoon.GetComponent<SpriteDrag>().enabled = false;
                    // Guides are removed only on the first pour.
                    if (m_pourCount == 0)
                    {
                        GuideManager.Instance.RemoveAllGuides();
                    }
                    drag.enabled = false;
                    m_colorGuid.SetActive(false);
                    Sequence seq = DOTween.Sequence();
                    seq.Append(m_spoon.transform.DORotate(new Vector3(0, 0, 10), 0.5f));
                    seq.AppendCallback(() =>
                    {
                        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_liquid_hit, 0);
                        m_spoon.GetComponent<Container>().PourFood();
                        // Offset chosen by section index and passed to AddFood: 0 gives (-0.5,
                        // -0.3), 1 gives (0.5, -0.3), 2 gives (0.5, 0.3), 3 gives (0, 0.7) and 4
                        // gives (-0.5, 0.3).
                        Vector2 posRate = Vector3.zero;
                        if (posIndex > 0 && posIndex < 3)
                        {
                            posRate.x = 0.5f;
                        }
                        else if (posIndex != 3)
                        {
							posRate.x = -0.5f;
                        }
                        if (posIndex == 3)
                        {
                            posRate.y = 0.7f;
                        }
                        else if (posIndex > 1)
                        {
                            posRate.y = 0.3f;
                        }
                        else {
                            posRate.y = -0.3f;
                        }
						m_module.GetComponent<Container>().AddFood("soltevan/donut/flavor/batter/batter" + (m_flavorIndex + 1) + ".png", m_moduleMat, true,2, posRate);
                        // Stores the poured flavor under the section index rather than the bowl
                        // index, which is the order ShakeModule reads.
                        GameDatas.Instance.m_flavorsIndex[posIndex] = m_flavorIndex;
                    });
                    // The spoon stays tilted for two seconds while the batter is added, then
                    // rotates back before the pour is counted.
                    seq.AppendInterval(2);
                    seq.Append(m_spoon.transform.DORotate(new Vector3(0, 0, 0), 0.5f));
                    seq.AppendCallback(() =>
                    {
                        m_guidesTrans.Find("line"+posIndex).gameObject.SetActive(false);
                        m_pourCount++;
						AudioManager.Instance.PlaySoundEffect(SoundConifgs.GoodJob(), 0);
						// Stops the looping bounce that ShowSmallBowl started under the id bowl.
						DOTween.Kill("bowl");
                        // After the fifth pour the spoon leaves, the last bowl slides out to x =
                        // -5, the guides and section colliders are hidden, and ShakeModule
                        // finishes the step.
                        if (m_pourCount >= 5)
                        {
                            m_spoon.GetComponent<UIEffect>().disAppear();
							AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide, 0);
							Transform bowl = m_smallBowls.transform.GetChild(m_smallBowls.transform.childCount-1);
                            bowl.DOMoveX(-5, 0.5f);
                            m_guides.SetActive(false);
							
                            ShakeModule();

                        }
                        else
                        {
							baseObj.flag = 0;
                            // The move target is computed from m_curBowl before ShowSmallBowl
                            // below replaces it, but OnComplete runs later and reads the new bowl,
                            // so the spoon's colliders end up on the next bowl.
                            m_spoon.transform.DOMove(m_curBowl.transform.position + new Vector3(0.5f, 1.5f),1).SetDelay(0.5f).OnComplete(() =>
                            {
								m_spoon.GetComponent<CollisionSpriteTool>().collidersContainer = m_curBowl.transform;
					            m_spoon.GetComponent<CollisionSpriteTool>().updateContainer();
                                m_spoon.GetComponent<SpriteDrag>().enabled = true;
                            });
                            ShowSmallBowl(m_pourCount);
                        }
                    });
                }
            }
        }
        /// <summary>
        /// Handles the spoon touching a collider: when empty (flag 0) it scoops from the current
        /// bowl; otherwise the collider is read as a mold section and highlighted if it is still
        /// unfilled.
        /// </summary>
        public void OnToolHoverCollision(Collider2D col, SpriteDrag drag)
        {
            GameObject go = col.gameObject;
            BaseObject baseObj = drag.gameObject.GetComponent<BaseObject>();
            int flag = baseObj.flag;
            if (drag.gameObject == m_spoon)
            {
                if (flag == 0)
                {
                    baseObj.flag = -1;
                    m_spoon.GetComponent<SpriteDrag>().enabled = false;
					// Flavor follows bowl order, so pour n scoops m_flavorsIndex[n].
					m_flavorIndex = m_flavorsIndex[m_pourCount];
					// Scoop animation: move to the bowl in 0.5 s, tilt to 10 and then -5 degrees,
					// add the batter sprite, then level out over 0.2 s.
					Sequence seq = DOTween.Sequence();
                    seq.Append(m_spoon.transform.DOMove(m_curBowl.transform.position + new Vector3(0.8f, 1.2f, 0),0.5f));
                    seq.Append(m_spoon.transform.DORotate(new Vector3(0, 0, 10), 0.5f));
                    seq.Append(m_spoon.transform.DORotate(new Vector3(0, 0, -5), 0.5f));
					seq.AppendCallback(() =>
					{
						AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_spoon_icecream, 0);
						GameObject batter = m_spoon.GetComponent<Container>().AddFood("soltevan/donut/flavor/batter/" + (m_flavorIndex+1) + "_4.png", m_spoonMat, true,2, new Vector3(-0.39f, -0.76f));
                        batter.transform.localScale = Vector3.one * 0.3f;
                    });
                    seq.Append(m_spoon.transform.DORotate(new Vector3(0, 0, 0), 0.2f));
                    // The spoon only becomes loaded once the scoop ends: flag 1, colliders
                    // switched from the bowl to the mold sections, and dragging enabled again.
                    seq.AppendCallback(() =>
                    {
                        baseObj.flag = 1;
                        m_spoon.GetComponent<SortLayerManager>().SetSortLayer("Tool");
						m_spoon.GetComponent<CollisionSpriteTool>().colliders = null;
						m_spoon.GetComponent<CollisionSpriteTool>().collidersContainer = m_moduleCols.transform;
						m_spoon.GetComponent<CollisionSpriteTool>().updateContainer();
						m_spoon.GetComponent<SpriteDrag>().enabled = true;
                        // A move hint from spoon to mold is shown only for the first pour.
                        if (m_pourCount == 0)
                        {
                            GuideManager.Instance.ShowGuideMove(m_spoon.transform.position, m_module.transform.position);
                        }
                    });
                }
                else
                {
                    if (m_add[col.GetComponent<BaseObject>().tag])
                    {
                        m_colorGuid.SetActive(false);
                    }
                    else
                    {
						int posIndex = col.gameObject.GetComponent<BaseObject>().tag;
						// Remembers the section so OnDragEnd knows where to pour, and swaps the
						// highlight to that section's brighten image.
						m_curCol = col.gameObject;

						m_colorGuid.SetActive(true);
						m_colorGuid.GetComponent<DynamicAsset>().url = "soltevan/donut/tip/mould" + (m_shapeIndex + 1) + "_brighten"+(posIndex+1)+".png";
					}
				}
			}
		}
		/// <summary>
		/// Leaving any collider clears the remembered section, so a drop outside a section pours
		/// nothing.
		/// </summary>
		public void OnToolHoverOutCollision(Collider2D col, SpriteDrag drag)
		{
			if (drag.gameObject == m_spoon)
			{
				m_curCol = null;
				m_colorGuid.SetActive(false);
			}
		}
		/// <summary>
		/// Section colliders instantiated from the Module prefab; each one's BaseObject.tag is read
		/// as its section index.
		/// </summary>
		GameObject m_moduleCols;
		Transform m_guidesTrans;
		/// <summary>
		/// Replaces the batter poured into the mold with five flavor sprites, one per section, each
		/// drawn through that section's masked material using the flavor GameDatas recorded for it,
		/// then shakes the mold for 3 s.
		/// </summary>
		private void ShakeModule()
        {
            Sequence seq = DOTween.Sequence();
            seq.AppendCallback(() =>
            {
                m_module.GetComponent<Container>().PourFood();
                for (int i = 0; i < 5; i++)
                {
					GameObject batter = m_module.GetComponent<Container>().AddFood("soltevan/donut/flavor/module/" + (GameDatas.Instance.m_flavorsIndex[i]+1) + ".png", m_moduleMatList[i], true, 3, new Vector2(0, 0.1f));
                    batter.transform.localScale = Vector3.one * 1.5f;
                }
            });
            seq.Append(m_module.transform.DOShakePosition(3, 1f, 5, 10));
            // OnNextStep is called as soon as the sequence is built, not after the shake ends.
            OnNextStep(5);
        }
        /// <summary>
        /// Aims the mold's PourIngredient at toBowl; each pouring callback passes m_pourCount * 10
        /// + 10 to PourFoodPercent (30 when m_pourCount is 2) and adds batter to the bowl with the
        /// material at index m_pourCount.
        /// </summary>
        private void PourBatter(GameObject toBowl)
        {
            PourIngredient pour = m_module.GetComponent<PourIngredient>();
            pour.target = toBowl;
            pour.onPouring = () =>
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pouring_sauce);
				m_module.GetComponent<Container>().PourFoodPercent(m_pourCount * 10+10,0,true);
				toBowl.GetComponent<Container>().AddFood("soltevan/donut/batter/batter1.png", m_bowlSmallMats[m_pourCount], true, 3);
            };
            pour.onPourFinish = () => { };
            pour.DoPourIngredient();
        }
        /// <summary>
        /// Shows the spoon and points MixMananger at the current bowl's food root, using images
        /// under the current flavor's batter path prefix and the bowl's sorting layer.
        /// </summary>
        private void ShowSpoon()
        {
            m_spoon.GetComponent<UIEffect>().show();
            MixMananger.Instance.Reset();
			MixMananger.Instance.m_mixture = m_curBowl.GetComponent<Container>().foodRoot;
            MixMananger.Instance.m_mixStartIndex = 0;
            MixMananger.Instance.m_mixNumbs = 4;
            MixMananger.Instance.m_mixSpeed = 300;
            MixMananger.Instance.m_mixRotateSpeed = 0;
			MixMananger.Instance.m_mixPath = "soltevan/donut/flavor/batter/"+(m_flavorIndex+1)+"_";
			MixMananger.Instance.m_mixtureOrderLayer = m_curBowl.GetComponent<Container>().m_sortingLayerName;
			// Each finished mix hides the spoon; the fifth ends the step, and earlier ones bring
			// up the bowl at index m_mixCount.
			MixMananger.Instance.onMixFinishEvent = () =>
            {
                m_mixCount++;
                m_spoon.GetComponent<SpriteDrag>().enabled = false;
                m_spoon.GetComponent<UIEffect>().disAppear();
                if (m_mixCount >= 5)
                {
                    OnNextStep();
                }
                else
                {
                    ShowSmallBowl(m_mixCount);
                }

            };
        }
        /// <summary>
        /// Makes bowl index current. Indices past the last bowl are ignored; for any index above 0,
        /// earlier bowls slide out to world x = -5 and the rest shift 2 local units left.
        /// </summary>
        private void ShowSmallBowl(int index)
        {
            if (index >= m_smallBowls.transform.childCount)
                return;
            if (index > 0)
            {
                for (int i = 0; i < m_smallBowls.transform.childCount; i++)
                {
                    Transform bowl = m_smallBowls.transform.GetChild(i);
                    if (i < index)
                    {
                        bowl.DOMoveX(-5, 0.5f);
                    }
                    else
                    {
                        bowl.DOLocalMoveX(bowl.localPosition.x - 2, 0.5f);
                    }
                }
            }
            Transform bowlTrans = m_smallBowls.transform.GetChild(index);
            m_curBowl = bowlTrans.gameObject;
            // After a 0.6 s delay the bowl starts an endless 2 s bounce: a 0.5 s pause, a 1 s
            // double hop of height 0.1 while scaling to 0.7, then 0.5 s easing back to scale 0.6.
            Sequence seq = DOTween.Sequence();
            seq.AppendCallback(() =>
            {
                Vector3 posz = bowlTrans.localPosition;
                Sequence bounce = DOTween.Sequence();
                bounce.Append(bowlTrans.DOLocalJump(posz, 0.1f, 2, 1));
                bounce.Join(bowlTrans.DOScale(Vector3.one * 0.7f, 1));
                bounce.Append(bowlTrans.DOScale(Vector3.one * 0.6f, 0.5f));
                bounce.PrependInterval(0.5f);
                bounce.SetId("bowl");
                bounce.SetLoops(-1);
            });
            seq.PrependInterval(0.6f);
        }
	}
}
