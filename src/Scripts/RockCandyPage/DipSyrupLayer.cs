/*
 * Runs the syrup-dipping step of the rock candy page as a chain of drags. When the stick's drag
 * trigger fires, the stick is parked above the bottle and the clamp appears. The clamp's trigger
 * brings in the sand clock. When the clock's 15 count ends, the clamp and clock leave and the tool
 * becomes available. Five counted tool hits build up a rock-sand layer in the bottle, after which
 * the stick swings back, the bottle leaves and OnNextStep moves on. The flavor and straw indexes
 * from GameDatas pick the stick, syrup and rock sprite paths.
 */
using DG.Tweening;
using UnityEngine;

namespace RockCandyPage
{
    public class DipSyrupLayer : BaseLayer
    {
        public GameObject m_bottle;
        public GameObject m_stick;
        public GameObject m_stickCandy;


        public GameObject m_stickCandy2;
        public GameObject m_clamp;
        public GameObject m_sandClock;
        public GameObject m_tool;
        public GameObject m_toolParticle;
        public GameObject m_drop;

        /// <summary>
        /// Separate material instance created in Start and passed to every AddFood call on the
        /// bottle.
        /// </summary>
        private Material m_matBottle;
        private int m_flavorIndex;

        /// <summary>
        /// Counted tool hits: 1 creates m_rockSandDown, 2 to 5 deepen it, and 5 ends the step.
        /// </summary>
        private int m_moveCount;
        /// <summary>
        /// Set when a hit is counted and cleared only on hover-out, so one stay inside the
        /// collision counts at most one hit.
        /// </summary>
        private bool hited;

        private GameObject m_rockSandUp;
        /// <summary>
        /// Settled rock-sand sprite in the bottle; it is created on the first hit and only faded
        /// afterwards, so later hits rely on that first hit having run.
        /// </summary>
        private GameObject m_rockSandDown;


        /// <summary>
        /// Values compared against BaseObject.tag to tell the three draggable objects apart inside
        /// the shared handlers.
        /// </summary>
        private enum IngredientTag
        {
            eStick = 0,
            eClamp =1,
            eTool = 2,
        }


        protected override void Start()
        {
            base.Start();
            m_flavorIndex = GameDatas.Instance.m_flavorIndex;
            m_stick.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTrigger;
            m_stick.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
            m_stick.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;

            m_clamp.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTrigger;
            m_clamp.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
            m_clamp.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;

            m_tool.GetComponent<CollisionSpriteTool>().m_onHoverCollisions = OnToolHoverCollision;
            m_tool.GetComponent<CollisionSpriteTool>().m_onHoverOutCollisions = OnToolHoverOutCollision;
            m_tool.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
	        m_tool.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;

            // Once each draggable finishes its show effect, a move guide points from it to the
            // bottle; OnDragActionTrigger and the tool's first hover remove these guides.
            m_stick.GetComponent<UIEffect>().OnShowEnd += () =>
            {
                GuideManager.Instance.ShowGuideMove(m_stick.transform.position, m_bottle.transform.position);
            };
            m_clamp.GetComponent<UIEffect>().OnShowEnd += () =>
            {
                GuideManager.Instance.ShowGuideMove(m_clamp.transform.position, m_bottle.transform.position);

            };
            m_tool.GetComponent<UIEffect>().OnShowEnd += () =>
            {
                GuideManager.Instance.ShowGuideMove(m_tool.transform.position, m_bottle.transform.position);
            };
            // The sand clock starts the waiting phase: the candy sprite fades in over 10 seconds
            // after a 4 second delay and a sparkle plays on the bottle. When the 15 count
            // finishes, the clamp and clock leave and the tool is activated.
            m_sandClock.GetComponent<UIEffect>().OnShowEnd += () =>
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_rockcandy_ready_soon, 0.5f, 1);
                m_stickCandy2.GetComponent<SpriteRenderer>().DOFade(1, 10).SetDelay(4);
                // The particle is captured by the countdown callback so that callback can stop it.
                GameObject particle = GameObject.Instantiate(Resources.Load("soltevan/Prefab/Bling") as GameObject);
                particle.transform.SetParent(transform, false);
                particle.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";
                particle.transform.position = m_bottle.transform.position;
                particle.GetComponent<Particle2DSystem>().Play();

                m_sandClock.GetComponent<SandClock>().StartCount(15, () =>
                {

                    m_clamp.GetComponent<UIEffect>().disAppear(true);
                    m_tool.SetActive(true);
                    m_sandClock.GetComponent<UIEffect>().disAppear(true);
                    particle.GetComponent<Particle2DSystem>().Stop(false);
                });
            };



            m_stick.GetComponent<DynamicAsset>().url = "soltevan/rockcandy/stick/stick" + (GameDatas.Instance.m_strawIndex +1)+ ".png";

            m_stickCandy2.GetComponent<DynamicAsset>().url = "soltevan/rockcandy/rock/" + (m_flavorIndex+1) + ".png";
            // Instantiate makes a separate material instance rather than using the loaded asset
            // directly.
            m_matBottle = Instantiate(Resources.Load("soltevan/Material/RockcandyBottleMask") as Material);
            // Indexes are zero-based while file names start at 1, so flavor index 0 loads
            // syrup/1.png.
            m_bottle.GetComponent<Container>().AddFood("soltevan/rockcandy/flavor/syrup/"+ (m_flavorIndex +1)+".png", m_matBottle, false, 3);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide, 0);
        }

        private void Update()
        {

        }

        private void DoRockCandy()
        {
        }

        /// <summary>
        /// Tool drags go to the Default layer and stick or clamp drags to Tool; the tool hover
        /// handlers switch the tool between these same two layers.
        /// </summary>
        public void OnDragBegin(SpriteDrag go)
        {
            BaseObject baseObj = go.gameObject.GetComponent<BaseObject>();
            if (baseObj.tag == (int)IngredientTag.eTool)
            {
                go.GetComponent<SortLayerManager>().SetSortLayer("Default");
            }
            else
            {
                go.GetComponent<SortLayerManager>().SetSortLayer("Tool");
            }

        }

	    /// <summary>
	    /// The tool only stops its particle here; the stick and clamp return to Default after
	    /// go.backDuring.
	    /// </summary>
	    public void OnDragEnd(SpriteDrag go)
        {
            BaseObject baseObj = go.gameObject.GetComponent<BaseObject>();
            if (baseObj.tag == (int)IngredientTag.eTool)
            {
                m_toolParticle.GetComponent<Particle2DSystem>().Stop(false);
            
            }else{
                Sequence seq = DOTween.Sequence();
                seq.AppendCallback(() =>
                {
                    go.GetComponent<SortLayerManager>().SetSortLayer("Default");
                });
                // PrependInterval puts the wait before the callback already appended, so the layer
                // drops to Default only after backDuring elapses, not at release.
                seq.PrependInterval(go.backDuring);

            }
          
        }

        /// <summary>
        /// Stick and clamp triggers both land here and the tag picks the animation. Each branch
        /// activates the next object only after its tweens end, which keeps the order stick, clamp,
        /// sand clock.
        /// </summary>
        private void OnDragActionTrigger(SpriteDrag dragSprite, CollisionSpriteTool tool)
        {
            GuideManager.Instance.RemoveAllGuides();
            BaseObject baseObj = dragSprite.gameObject.GetComponent<BaseObject>();
            if (baseObj.tag == (int)IngredientTag.eStick)
            {
				Sequence seq = DOTween.Sequence();
                // Rotation and the first move run together; the stick then switches to Default
                // before sliding to one unit above the bottle.
                seq.Append(dragSprite.transform.DOLocalRotate(new Vector3(0, 0, 180), 0.5f));
                seq.Join(dragSprite.transform.DOMove(new Vector3(0, 1, 0), 0.5f));
                seq.AppendCallback(() =>
                {
                    dragSprite.gameObject.GetComponent<SortLayerManager>().SetSortLayer("Default");
                });
                seq.Append(dragSprite.transform.DOMove(m_bottle.transform.position + new Vector3(0, 1, 0), 0.5f));

                seq.AppendCallback(() =>
                {
                    m_clamp.SetActive(true);
                });


            }
            else if (baseObj.tag == (int)IngredientTag.eClamp)
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_single_click,0.3f);
                Sequence seq = DOTween.Sequence();
                // FastBeyond360 makes the 360 degree target a full turn instead of resolving to no
                // rotation.
                seq.Append(dragSprite.transform.DOLocalRotate(new Vector3(0, 0, 360), 0.5f, RotateMode.FastBeyond360));
                seq.Join(dragSprite.transform.DOMove(m_bottle.transform.position + new Vector3(0, 1.3f, 0), 0.5f));
                seq.AppendCallback(() =>
                {
                    dragSprite.gameObject.GetComponent<SortLayerManager>().SetSortLayer("Default");
                    m_sandClock.SetActive(true);
                });
            }
              
        }

        /// <summary>
        /// A call with flag 0 only arms the tool by setting flag to 1. A later call with flag 1 and
        /// hited false counts a hit. Hover-out clears both, so after each hit the tool must leave
        /// the collision and re-arm before the next one.
        /// </summary>
        public void OnToolHoverCollision(Collider2D col, SpriteDrag drag)
        {
            if (hited) return;
            BaseObject baseObj = drag.gameObject.GetComponent<BaseObject>();
            if (baseObj.tag == (int)IngredientTag.eTool)
            {
              if(baseObj.flag == 0) {
                   baseObj.flag = 1;
                   drag.gameObject.GetComponent<SortLayerManager>().SetSortLayer("Default");
                   GuideManager.Instance.RemoveAllGuides();
                   AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_ice_hit);
                }else{
                   hited = true; 
                   m_moveCount++;
                
					// The drop sprite pops from zero to full scale and is then reset to zero,
					// ready for the next hit.
					m_drop.GetComponent<DynamicAsset>().url = "soltevan/rockcandy/flavor/rock/" + (m_flavorIndex + 1) + ".png";;
                    m_drop.transform.DOScale(Vector3.one, 0.3f).OnComplete(()=>{
                           m_drop.transform.localScale = Vector3.zero;
                     });
                   
                   if(m_moveCount == 1)
                   {
                      // Each hit drops a temporary chip sprite that slides down and is destroyed
                      // when its tween ends.
                      GameObject go =  m_bottle.GetComponent<Container>().AddFood("soltevan/rockcandy/flavor/rock/" + (m_flavorIndex + 1) + "_0.png", m_matBottle,true,0.3f, Vector2.zero);
                       go.transform.DOLocalMoveY(-0.8f,0.5f).OnComplete(()=>{
                           GameObject.Destroy(go);
                       });
                       m_rockSandDown = m_bottle.GetComponent<Container>().AddFood("soltevan/rockcandy/flavor/rock/" + (m_flavorIndex + 1) + "_1.png", m_matBottle,false,0.0f, new Vector2(0,-0.82f));
                       // Starts fully transparent; alpha then follows 0.2 per hit, e.g. the third
                       // hit fades it to 0.6 and the fifth to 1.0.
                       m_rockSandDown.GetComponent<SpriteRenderer>().color = new Color(1,1,1,0);
                       m_rockSandDown.GetComponent<SpriteRenderer>().DOFade(0.2f,0.2f);

                   }
                   else{
                      GameObject go =  m_bottle.GetComponent<Container>().AddFood("soltevan/rockcandy/flavor/rock/" + (m_flavorIndex + 1) + "_0.png", m_matBottle,true,0.3f, Vector2.zero);
                       go.transform.DOLocalMoveY(-1,0.5f).OnComplete(()=>{
                           GameObject.Destroy(go);
                       });
                      m_rockSandDown.GetComponent<SpriteRenderer>().DOFade(0.2f * m_moveCount,0.2f);
                       // On the fifth hit the tool is disabled and dismissed and the stick is
                       // lifted to (0,1,0). It is then rotated, moved and scaled back before the
                       // bottle leaves and OnNextStep is called with 2.0f.
                       if(m_moveCount ==5)
                       {
                           drag.enabled = false;
                           m_toolParticle.GetComponent<Particle2DSystem>().Stop(false);
                           drag.gameObject.GetComponent<UIEffect>().disAppear(true);
                           AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_cant_wait_try2, 0.5f);
                           Sequence seq = DOTween.Sequence();
                           seq.Append(m_stick.transform.DOMove(new Vector3(0,1,0),0.5f));
                           seq.AppendCallback(() =>
                           {
                               m_stick.GetComponent<SortLayerManager>().SetSortLayer("Tool");
                               m_sandClock.SetActive(true);
                           });
                           seq.Append(m_stick.transform.DOLocalRotate(Vector3.zero,0.5f));
                           seq.Join(m_stick.transform.DOMove(new Vector3(0,-1,0),0.5f));
                           seq.Join(m_stick.transform.DOScale(Vector3.one,0.5f));
                           seq.AppendCallback(() =>
                           {
                               m_bottle.GetComponent<UIEffect>().disAppear(true);
                               OnNextStep(2.0f);

                           });
                       }
                   }



                }
          
            }
        }

        /// <summary>
        /// Stops Sound_liquid_mix on every hover-out whatever the tag. Only an armed tool (flag 1)
        /// is disarmed, put back on the Tool layer, has its particle stopped and gets hited
        /// cleared.
        /// </summary>
        public void OnToolHoverOutCollision(Collider2D col, SpriteDrag drag)
        {
             AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
            BaseObject baseObj = drag.gameObject.GetComponent<BaseObject>();
            if (baseObj.tag == (int)IngredientTag.eTool)
            {
                if(baseObj.flag == 1) {
                     baseObj.flag = 0;
                    drag.gameObject.GetComponent<SortLayerManager>().SetSortLayer("Tool");
                    m_toolParticle.GetComponent<Particle2DSystem>().Stop(false);
                    hited = false;
                }
            }
        }
    }
}
