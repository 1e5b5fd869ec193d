/*
 * Runs the eating stage: a candy box slides in, the player drags it to tear it open, and the
 * candies inside become tappable so each tap eats one. Start records each slice's resting
 * transform, rewires every candy under the box's food root with a fresh SpriteDrag, and sets the
 * box's end-drag handler that tears it open and then calls ShowCandies. OnStart and OnEnd
 * subscribe and unsubscribe the game UI click handler and bring the box into place or reset it.
 * OnCandyClick hides the eaten candy and shows the end buttons once none is left. ResetBox puts
 * the box and all candies back so the stage can be played again.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using DG.Tweening;

namespace GummyCandyPage
{
    public class EatLayer : BaseLayer
    {
        /// <summary>
        /// Box whose Container food root holds the candies; it also has children "Slice1" to
        /// "Slice4", "front" and "Col", and its own SpriteDrag end-drag tears it open.
        /// </summary>
        public GameObject m_box;
        /// <summary>
        /// Tap prompt shown in OnStart, hidden after the first candy is eaten, and restarted in
        /// OnEnd.
        /// </summary>
        public GameObject m_tapEat;

        private int m_totalCount;
        private int m_eatCount;

        private bool m_canTouch = false;

        /// <summary>
        /// Every candy child of the food root, captured once in Start; ResetBox and ShowCandies
        /// walk it, and OnCandyClick reads the active flags to tell when all are eaten.
        /// </summary>
        private List<GameObject> m_candyList;
        /// <summary>
        /// Resting local position of each slice, with sliceScaleList holding the scale. Both are
        /// recorded here before any tween moves the slices, so ResetBox can put them back after
        /// they fly off.
        /// </summary>
        private List<Vector3> slicePosList;
        private List<Vector3> sliceScaleList;

        protected override void Start()
        {
            base.Start();

            m_candyList = new List<GameObject>();
            slicePosList = new List<Vector3>();
            sliceScaleList = new List<Vector3>();
            for (int i = 0; i < 4; i++)
            {
                var slice = m_box.transform.Find("Slice" + (i + 1));
                // Only slices that are found get recorded, so the lists hold one entry per
                // existing slice.
                if (slice)
                {
                    slicePosList.Add(slice.localPosition);
                    sliceScaleList.Add(slice.localScale);
                }
            }

            GuideManager.Instance.LoadTexute("ccats/gummycandy/tool/indicate", SpriteLoader.ResourceType.StreamingAssets);

            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_cant_wait_try, 0.5f, 1);

            m_totalCount = m_box.GetComponent<Container>().foodRoot.transform.childCount;

            foreach (Transform trans in m_box.GetComponent<Container>().foodRoot.transform)
            {
                // The old drag component is removed and a new one added so that OnCandyClick is
                // its end-drag handler; it stays disabled until ShowCandies lets candies be
                // tapped.
                if (trans.gameObject.GetComponent<SpriteDrag>())
                {
                    UnityEngine.Object.Destroy(trans.gameObject.GetComponent<SpriteDrag>());
                }
                var drag = trans.gameObject.AddComponent<SpriteDrag>();
                drag.OnEndDragAction += OnCandyClick;

                trans.gameObject.GetComponent<SpriteDrag>().enabled = false;

                // This assignment runs on every pass of the loop, and each pass replaces the
                // handler with the same code. As a result, the box gets its tear-open handler only
                // when the food root has at least one child.
                m_box.GetComponent<SpriteDrag>().OnEndDragAction = (obj) =>
                {
                    GuideManager.Instance.RemoveAllGuides();

                    var front = m_box.transform.Find("front");
                    if (front)
                    {
                        front.gameObject.SetActive(false);
                    }
                    m_box.GetComponent<SpriteRenderer>().enabled = false;

                    // Even-index slices fly right and odd-index slices fly left. With Random.value
                    // 0.5, an even slice moves to x = 0.5*2+1 = 2 and y = -5-0.5 = -5.5 over 1 s,
                    // and turns to z = -100-25 = -125 in 0.5 s. An odd slice mirrors this to x =
                    // -2 and z = 125.
                    for (int i = 0; i < 4; i++)
                    {
                        var slice = m_box.transform.Find("Slice" + (i + 1));
                        if (slice)
                        {
                            slice.gameObject.SetActive(true);
                            if (i % 2 == 0)
                            {
                                slice.DOMove(new Vector3(UnityEngine.Random.value * 2f + 1f, -5f - UnityEngine.Random.value, 0), 1f);
                                slice.DORotate(new Vector3(0f, 0f, -100f - UnityEngine.Random.value * 50f), 0.5f);
                            }
                            else
                            {
                                slice.DOMove(new Vector3(-UnityEngine.Random.value * 2f - 1f, -5f - UnityEngine.Random.value, 0), 1f);
                                slice.DORotate(new Vector3(0f, 0f, 100f + UnityEngine.Random.value * 50f), 0.5f);
                            }
                        }
                    }

                    // Disabling the box's drag stops it from being torn open a second time;
                    // ResetBox turns it back on.
                    obj.enabled = false;

                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_paper_tear, 0, 1);

                    // The 1 s wait matches the slice move tween, so the box is hidden and the
                    // candies are released only after the pieces have left.
                    var sequence = DOTween.Sequence();
                    sequence.AppendInterval(1);
                    sequence.AppendCallback(() =>
                    {
                        m_box.SetActive(false);
                        ShowCandies();
                    });
                };

                m_candyList.Add(trans.gameObject);
            }
        }

        private void Update()
        {

        }

        /// <summary>
        /// Starts the stage each time the layer begins. OnEnd removes the click subscription made
        /// here.
        /// </summary>
        protected override void OnStart()
        {
            m_gameUI.GetComponent<GameUIManager>().onClick += OnGameUIClick;

            m_eatCount = 0;

            m_tapEat.SetActive(true);
            m_tapEat.GetComponent<UIEffect>().delayShow(0.5f);

            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_claps, 0, 1);

            m_gameUI.ShowButton("Btn_Back",true);

            m_box.transform.SetParent(transform);
            // The box slides to (0, -0.5), the same spot ResetBox uses. Its drag is enabled only
            // once it arrives, so the player cannot open it while it is moving.
            m_box.transform.DOMove(new Vector3(0f, -0.5f, 0), 0.5f).OnComplete(()=> {
                m_box.GetComponent<SpriteDrag>().enabled = true;

                GuideManager.Instance.ShowGuideDisplay("ccats/gummycandy/tool/indicate", m_box.transform.position);
            });
        }

        protected override void OnEnd()
        {
            m_gameUI.GetComponent<GameUIManager>().onClick -= OnGameUIClick;
            m_tapEat.GetComponent<UIEffect>().Restart();
            // ResetBox turns the box drag on, so the next line turns it off again for the inactive
            // layer.
            ResetBox();

            m_box.GetComponent<SpriteDrag>().enabled = false;
        }

        /// <summary>
        /// Puts the box and all candies back in their unopened state. It runs from OnEnd and from
        /// the "Eat Again" button, and it also zeroes the eaten count so the first tap hides the
        /// prompt again.
        /// </summary>
        void ResetBox()
        {
            m_eatCount = 0;

            m_box.SetActive(true);
            m_box.GetComponent<SpriteDrag>().enabled = true;
            var front = m_box.transform.Find("front");
            if (front)
            {
                front.gameObject.SetActive(true);
            }
            m_box.transform.position = new Vector3(0, -0.5f, 0);
            for (int i = 0; i < 4; i++)
            {
                var slice = m_box.transform.Find("Slice" + (i + 1));
                slice.transform.localPosition = slicePosList[i];
                slice.transform.localScale = sliceScaleList[i];
                slice.transform.localEulerAngles = Vector3.zero;
            }

            foreach (var item in m_candyList)
            {
                // The body is made Static while the candy is reparented and placed at the food
                // root's origin, then made Dynamic again, so it starts simulating from the new
                // spot.
                item.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
                item.transform.SetParent(m_box.GetComponent<Container>().foodRoot.transform);
                item.transform.localPosition = Vector3.zero;
                item.SetActive(true);
                item.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;

                // Candies are not tappable again until the box is torn open once more.
                item.GetComponent<SpriteDrag>().enabled = false;
            }

            // This undoes what the tear-open handler and ShowCandies changed on the box's renderer
            // and colliders, so the box is visible and holds the candies again.
            m_box.GetComponent<SpriteRenderer>().enabled = true;
            m_box.GetComponent<BoxCollider2D>().isTrigger = false;
            m_box.transform.Find("Col").GetComponent<PolygonCollider2D>().isTrigger = false;
        }

        /// <summary>
        /// Releases the candies once the box has opened.
        /// </summary>
        void ShowCandies()
        {
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_fall_down, 0.5f, 1);
            // With its box collider set as a trigger, the box no longer blocks the candies'
            // bodies.
            m_box.GetComponent<BoxCollider2D>().isTrigger = true;
            foreach (var item in m_candyList)
            {
                // Each candy is reparented to this layer, so the box sliding off to x = 6 after
                // 0.5 s does not take the candies with it.
                item.transform.SetParent(transform);
                item.GetComponent<SpriteDrag>().enabled = true;
            }
            m_box.transform.DOMoveX(6, 0.5f).SetDelay(0.5f);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_tap_enjoy_food, 1, 1);
        }

        /// <summary>
        /// Eats the tapped candy with a particle burst and a sound. A single "eat_particle" object
        /// is reused; it is instantiated from Resources only on the first eat.
        /// </summary>
        void OnCandyClick(SpriteDrag drag)
        {
            GameObject particleObj;
            var particleTrans = transform.Find("eat_particle");
            if (particleTrans != null)
            {
                particleObj = particleTrans.gameObject;
            }
            else
            {
                particleObj = GameObject.Instantiate(Resources.Load("ccats/Prefab/Bit") as GameObject);
                particleObj.name = "eat_particle";
                particleObj.transform.SetParent(transform, false);
            }

            particleObj.transform.position = drag.gameObject.transform.position;
            particleObj.GetComponent<Particle2DSystem>().sortingLayerName = "UI";
            particleObj.GetComponent<Particle2DSystem>().Play();

            AudioManager.Instance.PlayEatEffect(SoundConifgs.Sound_monster_eat, 1.5f);



            drag.gameObject.SetActive(false);

            m_eatCount++;

            Debug.LogError("=========m_eatCount==="+ m_eatCount);

            // The stage ends when no candy in the list is still active. For example, with five
            // candies the end buttons appear on the fifth tap, because that candy was hidden just
            // above.
            var isEnd = true;
            for (int i = 0; i < m_candyList.Count; i++)
            {
                var item = m_candyList[i];
                if (item.activeSelf == true)
                {
                    isEnd = false;
                    break;
                }
            }

            if(isEnd)
            {
                m_gameUI.ShowButton("Btn_EatAgain", true);
                m_gameUI.ShowButton("Btn_Next", true);
            }

            if (m_eatCount == 1)
            {
                m_tapEat.GetComponent<UIEffect>().disAppear(true);
            }
        }

        /// <summary>
        /// Dispatches the game UI buttons by object name; any other name is ignored.
        /// </summary>
        void OnGameUIClick(GameObject go)
        {
            string name = go.name;
            if (name == "Btn_Next") {

                // The touch callbacks are cleared before the scene is replaced by "ChooseScene".
                TouchManager.Instance.onFirstTouchBegan = null;
                TouchManager.Instance.onFirstTouchEnded = null;

                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_EatAgain",false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Back", false);

                MySceneManager.Instance.ReplaceScene("ChooseScene");

            }else if(name == "Btn_Back") {

                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_EatAgain",false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Back",false);
                GuideManager.Instance.RemoveAllGuides();
                GoBack();

            }else if (name == "Btn_EatAgain"){
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button, 0, 1);
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_burp, 0.3f, 1);

                m_gameUI.ShowButton("Btn_EatAgain", false);

                // Replays the stage in place: the box returns with its candies and can be torn
                // open again.
                ResetBox();
            }

        }
    }
}
