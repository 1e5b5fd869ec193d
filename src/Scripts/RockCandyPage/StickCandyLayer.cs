/*
 * Coats a stick with candy. Every hover frame of the stick over its target raises m_moveCount and
 * makes the candy more opaque. When the count reaches 510, the stick is straightened, enlarged and
 * moved into view. The plate is hidden, and the page advances after 2 seconds. The stick image
 * comes from the straw index chosen earlier, with asset names 1-based.
 */
using UnityEngine;
using DG.Tweening;

namespace RockCandyPage
{
    public class StickCandyLayer : BaseLayer
    {
        public GameObject m_plate;
        public GameObject m_stick;
        public GameObject m_candy;
        Material m_matBottle;
        private int m_flavorIndex;
        private int m_moveCount;

        protected override void Start()
        {
            base.Start();
            m_flavorIndex = GameDatas.Instance.m_flavorIndex;
            CollisionSpriteTool c = m_stick.GetComponent<CollisionSpriteTool>();
            c.m_onHoverCollisions += OnToolHoverCollision;
            c.m_onHoverOutCollisions += OnToolHoverOutCollision;

            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide);
            m_stick.GetComponent<DynamicAsset>().url = "soltevan/rockcandy/stick/stick" + (GameDatas.Instance.m_strawIndex + 1) + ".png";
            m_stick.GetComponent<UIEffect>().OnShowEnd += () => {
                GuideManager.Instance.ShowGuideMove(m_stick.transform.position, m_plate.transform.position);
            };
        }

        private void Update()
        {

        }

        public void OnDragBegin(SpriteDrag go)
        {
        }

        public void OnDragEnd(SpriteDrag go)
        {
        }

        public void OnToolHoverCollision(Collider2D col, SpriteDrag drag)
        {
            m_moveCount++;
            GuideManager.Instance.RemoveAllGuides();
            // Alpha is 0.2 + m_moveCount / 510 in float, because 1f comes first. For example, 255
            // frames give 0.7, and 510 frames give 1.2, which is above full opacity.
            m_candy.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.2f + 1f * m_moveCount / 510);
            // The exact match fires the finish once. Disabling drag stops further movement.
            if (m_moveCount == 510)
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.GoodJob());
                drag.enabled = false;
                Sequence seq = DOTween.Sequence();
                seq.Append(m_stick.transform.DORotate(Vector3.zero, 0.5f));
                seq.Join(m_stick.transform.DOScale(Vector3.one * 1.1f, 0.5f));
                seq.Join(m_stick.transform.DOMove(new Vector3(0, -2), 0.5f));
                seq.AppendCallback(() =>
                    {
                        m_plate.GetComponent<UIEffect>().disAppear(true);
                        OnNextStep(2f);
                    });
            }

        }

        public void OnToolHoverOutCollision(Collider2D col, SpriteDrag drag)
        {
            // Only stops the liquid-mix sound.
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
        }
    }
}
