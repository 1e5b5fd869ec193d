/*
 * Runs the syrup-dipping step. On start it reads the flavor, sauce and stick choices from
 * GameDatas, hangs fruit sprites on the draggable stick and fills the pan with the chosen syrup
 * image. Dragging raises the stick to the "Tool" sort layer, and dropping it restores "Default"
 * after its back tween. When the collision tool fires OnDragActionTrigger, a DOTween sequence
 * carries the stick into the pan and masks and fades out the bare fruit while a coated sprite
 * fades in. The stick then bobs four times with a splash sound each, returns to its origin and
 * advances the layer.
 */
using UnityEngine;
using DG.Tweening;

namespace CandyApplePage
{
    public class DipSyrupLayer : BaseLayer
    {
        public GameObject m_pan;
        public GameObject m_stickFood;
        public GameObject m_stick;
        public GameObject m_plate;
        public Material m_mat;
        /// <summary>
        /// Copied from GameDatas in Start. Above 0, Start builds three pieces named "fruit0" to
        /// "fruit2"; otherwise it builds one named "fruit". The dip callback finds the pieces by
        /// those names.
        /// </summary>
        int m_flavorIndex;
        int m_sauceIndex;

        protected override void Start()
        {
            base.Start();
            m_flavorIndex = GameDatas.Instance.m_flavorIndex;
            m_sauceIndex = GameDatas.Instance.m_sauceIndex;
            // The drag and collision callbacks are wired here, before any drag can start. The
            // trigger event is assigned rather than added to, so it replaces any earlier handler.
            m_stickFood.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTrigger;
            m_stickFood.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
            m_stickFood.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
            // Both the draggable stick and the separate stick load the same image. m_strawIndex is
            // shifted by one, so index 0 loads stick/1.png.
            m_stickFood.GetComponent<DynamicAsset>().url = "ccats/candyapple/dec/stick/" + (GameDatas.Instance.m_strawIndex + 1) + ".png";
            m_stick.GetComponent<DynamicAsset>().url = "ccats/candyapple/dec/stick/" + (GameDatas.Instance.m_strawIndex + 1) + ".png";
            // The guide hand showing a drag from the stick to the pan appears only after the
            // plate's show effect ends.
            m_plate.GetComponent<UIEffect>().OnShowEnd += () => {
                GuideManager.Instance.ShowGuideMove(m_stickFood.transform.position, m_pan.transform.position, true, 0f);
            };
            if (m_flavorIndex > 0)
            {
                // Three pieces are stacked down the stick at local y 0, -0.7 and -1.4 for i = 0,
                // 1, 2, each at sorting order 10, and the separate stick sprite is hidden.
                for (int i = 0; i < 3; i++)
                {
                    Vector3 startPos = m_stickFood.GetComponent<SpriteDrag>().triggerPos.position;
                    GameObject go = GameObject.Instantiate(Resources.Load("ccats/Prefab/SpriteDynamic") as GameObject);
                    go.name = "fruit" + i;
                    go.GetComponent<DynamicAsset>().url = "ccats/candyapple/fruit/stick/" + m_flavorIndex + "_" + i + ".png";
                    go.transform.SetParent(m_stickFood.transform, false);
                    go.transform.position = startPos;
                    go.transform.localScale = Vector3.one;
                    go.GetComponent<SpriteRenderer>().sortingOrder = 10;
                    go.transform.localPosition = new Vector3(0, -0.7f * i, 0);
                    m_stick.SetActive(false);
                }
            }
            else
            {
                // A single whole fruit named "fruit" hangs at local y -0.68 under a stick reset to
                // upright at local y 1.1. m_stick gets its own instantiated copy of the
                // AppleStickMask material, so the shared asset is left untouched.
                Vector3 startPos = m_stickFood.GetComponent<SpriteDrag>().triggerPos.position;
                GameObject go = GameObject.Instantiate(Resources.Load("ccats/Prefab/SpriteDynamic") as GameObject);
                go.name = "fruit";
                go.GetComponent<DynamicAsset>().url = "ccats/candyapple/fruit/stick/" + 0 + ".png";
                go.transform.SetParent(m_stickFood.transform, false);
                go.transform.position = startPos;
                m_stick.GetComponent<SpriteRenderer>().material = GameObject.Instantiate(Resources.Load("ccats/Material/AppleStickMask") as Material);
                m_stickFood.transform.localEulerAngles = new Vector3(0, 0, 0);
                m_stickFood.transform.localPosition = new Vector3(0, 1.1f, 0);
                go.transform.localPosition = new Vector3(0, -0.68f, 0);
                go.transform.localScale = Vector3.one;
                go.GetComponent<SpriteRenderer>().sortingOrder = 10;
            }
            // A flavor type of 0 uses the plain syrup image; any other value uses the chocolate
            // one. m_sauceIndex is shifted by one, so sauce 2 loads flavor/3.png or
            // chocolate3.png.
            if (GameDatas.Instance.m_flavorType == 0)
            {
                m_pan.GetComponent<Container>().AddFood("ccats/candyapple/flavor/flavor/" + (m_sauceIndex + 1) + ".png", null, false, 3f, new Vector2());
            }
            else
            {
                m_pan.GetComponent<Container>().AddFood("ccats/candyapple/flavor/flavor/chocolate" + (m_sauceIndex + 1) + ".png", null, false, 3f, new Vector2());
            }
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide);
        }
        void Update()
        {

        }

        /// <summary>
        /// Moves the held sprite to the "Tool" sorting layer; OnDragEnd puts it back on "Default".
        /// </summary>
        public void OnDragBegin(SpriteDrag go)
        {
            var base_go = go.gameObject.GetComponent<BaseObject>();
            go.GetComponent<SortLayerManager>().SetSortLayer("Tool");
        }

        public void OnDragEnd(SpriteDrag go)
        {
            var base_go = go.gameObject.GetComponent<BaseObject>();
            // PrependInterval places a wait of backDuring ahead of the callback. The sprite
            // therefore returns to "Default" only after its return tween has had that long to run.
            Sequence seq = DOTween.Sequence();
            seq.AppendCallback(() =>
            {
                go.GetComponent<SortLayerManager>().SetSortLayer("Default");
            });
            seq.PrependInterval(go.backDuring);
        }

        /// <summary>
        /// Fires when the stick meets the pan. Guides are cleared and dragging is switched off so
        /// the dip sequence runs without a second drag.
        /// </summary>
        void OnDragActionTrigger(SpriteDrag dragSprite, CollisionSpriteTool tool)
        {
            GuideManager.Instance.RemoveAllGuides();
            dragSprite.canDrag = false;
            var base_go = dragSprite.gameObject.GetComponent<BaseObject>();
            m_stickFood.GetComponent<SortLayerManager>().SetSortLayer("Default");
            Sequence seq = DOTween.Sequence();
            // The stick swings to (0.8, 2) above the pan while rotating to -80 degrees over 0.5 s,
            // then lowers to (0.5, 0.6) in another 0.5 s. Only then does the callback swap the
            // fruit art.
            seq.Append(m_stickFood.transform.DOMove(m_pan.transform.position + new Vector3(0.8f, 2f, 0f), 0.5f));
            seq.Join(m_stickFood.transform.DORotate(new Vector3(0, 0, -80f), 0.5f));
            seq.Append(m_stickFood.transform.DOMove(m_pan.transform.position + new Vector3(0.5f, 0.6f, 0f), 0.5f));
            seq.AppendCallback(() =>
            {
                // Each bare piece is added to the pan's SpriteMask2 renderer list and fades out
                // over 3 s after a 2 s delay.
                if (m_flavorIndex == 0)
                {
                    var fruit = m_stickFood.transform.Find("fruit");
                    m_pan.GetComponent<SpriteMask2>().maskRenderer.Add(fruit.GetComponent<SpriteRenderer>());
                    fruit.GetComponent<SpriteRenderer>().DOFade(0f, 3f).SetDelay(2f);
                }
                else
                {
                    for (int i = 0; i < 3; i++)
                    {
                        var fruit = m_stickFood.transform.Find("fruit" + i);
                        m_pan.GetComponent<SpriteMask2>().maskRenderer.Add(fruit.GetComponent<SpriteRenderer>());
                        fruit.GetComponent<SpriteRenderer>().DOFade(0f, 3f).SetDelay(2f);
                    }
                }

                // The coated sprite sits at sorting order 12, above the bare pieces at 10. It
                // starts at alpha 0 and fades in over 3 s while they fade out.
                GameObject go = GameObject.Instantiate(Resources.Load("ccats/Prefab/SpriteDynamic") as GameObject);
                go.name = "fruit";
                if (GameDatas.Instance.m_flavorType == 0)
                {
                    // Both the flavor folder and the sauce file are shifted by one. For example,
                    // flavor 0 with sauce 1 loads flavor/fruit/1/2.png, or 1/chocolate2.png when
                    // the flavor type is not 0.
                    go.GetComponent<DynamicAsset>().url = "ccats/candyapple/flavor/fruit/" + (m_flavorIndex + 1) + "/" + (m_sauceIndex + 1) + ".png";
                }
                else
                {
                    go.GetComponent<DynamicAsset>().url = "ccats/candyapple/flavor/fruit/" + (m_flavorIndex + 1) + "/chocolate" + (m_sauceIndex + 1) + ".png";
                }
                go.transform.SetParent(m_stickFood.transform, false);
                go.transform.localPosition = new Vector3(0, -0.8f);
                go.transform.localScale = Vector3.one;
                go.GetComponent<SpriteRenderer>().sortingOrder = 12;
                go.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
                go.GetComponent<SpriteRenderer>().DOFade(1f, 3f);

            });
            // The stick bobs four times between offsets (0.6, 0.7) and (0.7, 0.6), 0.6 s per bob,
            // with a liquid-hit sound after each.
            seq.Append(m_stickFood.transform.DOMove(m_pan.transform.position + new Vector3(0.6f, 0.7f, 0f), 0.3f));
            seq.Append(m_stickFood.transform.DOMove(m_pan.transform.position + new Vector3(0.7f, 0.6f, 0f), 0.3f));
            seq.AppendCallback(()=> {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_liquid_hit);
            });
            seq.Append(m_stickFood.transform.DOMove(m_pan.transform.position + new Vector3(0.6f, 0.7f, 0f), 0.3f));
            seq.Append(m_stickFood.transform.DOMove(m_pan.transform.position + new Vector3(0.7f, 0.6f, 0f), 0.3f));
            seq.AppendCallback(() => {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_liquid_hit);
            });
            seq.Append(m_stickFood.transform.DOMove(m_pan.transform.position + new Vector3(0.6f, 0.7f, 0f), 0.3f));
            seq.Append(m_stickFood.transform.DOMove(m_pan.transform.position + new Vector3(0.7f, 0.6f, 0f), 0.3f));
            seq.AppendCallback(() => {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_liquid_hit);
            });
            seq.Append(m_stickFood.transform.DOMove(m_pan.transform.position + new Vector3(0.6f, 0.7f, 0f), 0.3f));
            seq.Append(m_stickFood.transform.DOMove(m_pan.transform.position + new Vector3(0.7f, 0.6f, 0f), 0.3f));
            seq.AppendCallback(() => {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_liquid_hit);
            });
            // After a 1 s pause the stick returns to its drag origin, and after another 1 s the
            // layer calls OnNextStep(1f, -1).
            seq.AppendInterval(1f);
            seq.AppendCallback(() =>
            {
                dragSprite.BackPosition();
            });
            seq.AppendInterval(1f);
            seq.AppendCallback(() =>
            {
                OnNextStep(1f, -1);
            });
        }
    }
}
