/*
 * Runs the step where the player drags a spoon to scoop candies from a horizontal candy list and
 * tip them into a box. Start records the current shape and flavor as a new STGummyCandy in
 * GameDatas. It then creates one candy item per recorded candy and inserts each into the
 * CandyBoxScrollViewController after a short delay. The spoon's hover callback switches between
 * two states held in its BaseObject.flag: 0 scoops three physics-driven pieces from the hovered
 * item, and 1 dumps them into m_box. Each state ends by pointing the spoon's collision container
 * at the other target, so the next hover is tested against it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace GummyCandyPage
{
    public class AddCandyLayer : BaseLayer
    {
        public GameObject m_box;
        public GameObject m_spoon;
        public GameObject m_candyScrollView;
        public GameObject m_ground;
        public GameObject m_candyPrefab;
        private int m_flavorIndex;
        private int m_shapeIndex;
        /// <summary>
        /// Tag of the item last scooped from. For candies created in Start it packs the flavor plus
        /// 1000 times the shape.
        /// </summary>
        private int m_curIndex;

     
        protected override void Start()
        {
             base.Start();
            m_flavorIndex = GameDatas.Instance.m_flavorIndex;
            m_shapeIndex = GameDatas.Instance.m_shapeIndex;
            // The current choice is appended each time this layer starts, so the list holds every
            // candy made so far and the loop below creates one item for each.
            GameDatas.Instance.m_gunmmyCandy.Add(new STGummyCandy(m_shapeIndex, m_flavorIndex));
            m_spoon.GetComponent<CollisionSpriteTool>().m_onHoverCollisions = OnHoverCollisions;
            m_spoon.GetComponent<CollisionSpriteTool>().m_onHoverOutCollisions = OnHoverOutCollisions;
            m_spoon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
            m_spoon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
            // When the spoon's show effect ends, its collision targets are refreshed and a guide
            // points from the spoon to the candy list.
            m_spoon.GetComponent<UIEffect>().OnShowEnd += delegate ()
            {
                m_spoon.GetComponent<CollisionSpriteTool>().updateContainer();
                GuideManager.Instance.ShowGuideMove(m_spoon.transform.position, m_candyScrollView.transform.position, true, 0);
            };
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_spoon_candies, 0.5f, 1f);
            for (int i = 0; i < GameDatas.Instance.m_gunmmyCandy.Count; i++)
            {
                GameObject candy = GameObject.Instantiate(m_candyPrefab);
                candy.GetComponent<CandyBox>().UpdateFlavor(
                    GameDatas.Instance.m_gunmmyCandy[i].flavor,
                    "ccats/gummycandy/candy/after/" + (GameDatas.Instance.m_gunmmyCandy[i].flavor + 1) + "/" +
                    (GameDatas.Instance.m_gunmmyCandy[i].shape + 1) + ".png");
                BaseObject prop = candy.AddComponent<BaseObject>();
                // flag -1 marks items made from recorded candies. The hover code uses it to choose
                // the after-image path and a smaller piece scale.
                prop.flag = -1;
                // Packs both indices into one tag: flavor 2 and shape 3 give 2 + 3000 = 3002. The
                // pick callback splits it back with % 1000 and / 1000, which holds only while the
                // flavor stays below 1000.
                prop.tag = GameDatas.Instance.m_gunmmyCandy[i].flavor +
                                         1000 * GameDatas.Instance.m_gunmmyCandy[i].shape;
                //动画
                StartCoroutine(AddBox(candy));
            }
        }
        /// <summary>
        /// Waits 0.3 seconds, then hands the item to the scroll view controller, which makes it the
        /// first cell and enlarges the content.
        /// </summary>
        IEnumerator AddBox(GameObject obj)
        {
          yield return new WaitForSeconds(0.3f);
          m_candyScrollView.GetComponent<CandyBoxScrollViewController>().AddBox(obj);
        }

        void Update()
        {

        }
        protected override void OnStart()
        {
            base.OnStart();
            m_candyScrollView.SetActive(true);
            m_gameUI.onClick += OnGameUIClick;
            m_box.transform.SetParent(this.transform);
            m_ground.GetComponent<Ground>().OnCollisionGround += OnCollisionGround;
            
            m_gameUI.ShowButton("Btn_Back",false);
            // If the box has a SpriteDrag, it is disabled so the box can't be dragged during this
            // step.
            if(m_box.GetComponent<SpriteDrag>()) m_box.GetComponent<SpriteDrag>().enabled = false;
            // Clears any food left in the spoon's container before scooping starts.
            m_spoon.GetComponent<Container>().ResetFood();
        }
        protected override void OnEnd()
        {
            base.OnEnd();
            m_candyScrollView.SetActive(false);
            m_gameUI.onClick -= OnGameUIClick;
            m_ground.GetComponent<Ground>().OnCollisionGround -= OnCollisionGround;
        }
        /// <summary>
        /// UI点击事件
        /// </summary>
        /// <param name="go">Go.</param>
        void OnGameUIClick(GameObject go)
        {
            string name = go.name;
            switch (name)
            {
                case "Btn_Next":
                    OnNextStep(1,-1);
                    break;
            }
        }
        /// <summary>
        /// 开始拖动物品
        /// </summary>
        /// <param name="go">Go.</param>
        public void OnDragBegin(SpriteDrag go)
        {
            SortLayerManager manager = go.GetComponent<SortLayerManager>();
            if (manager != null)
            {
                // Moves the dragged sprite to the UI sorting layer while it is held.
                manager.SetSortLayer("UI");
            }
        }
        /// <summary>
        /// 不能与其他容器交互时调用
        /// </summary>
        /// <param name="go">Go.</param>
        public void OnDragEnd(SpriteDrag go)
        {
            Sequence sequencrAction = DOTween.Sequence();
            sequencrAction.AppendCallback(() =>
            {
                SortLayerManager manager = go.GetComponent<SortLayerManager>();
                if (manager != null)
                {
                    manager.SetSortLayer("Tool");
                }
            });
            // PrependInterval puts go.backDuring seconds in front of the callback, so the sprite
            // returns to the Tool layer only after that delay.
            sequencrAction.PrependInterval(go.backDuring);
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
        }
        /// <summary>
        /// 拖动状态中调用
        /// </summary>
        /// <param name="col">Collider.</param>
        void OnHoverCollisions(Collider2D col, SpriteDrag drag)
        {
            GameObject go = drag.gameObject;
            GuideManager.Instance.RemoveAllGuides();
            // Only the spoon reacts here; for any other dragged object the only effect is that
            // guides are cleared.
            if (go == m_spoon)
            {
                // Dragging is off for the whole animation and is turned back on in the last
                // callback of each branch.
                drag.enabled = false;
                drag.canDrag = false;
                BaseObject baseObj = go.GetComponent<BaseObject>();
                if (baseObj.flag == 0)
                {
                    RewardManager rewardManager = m_candyScrollView.GetComponent<RewardManager>();
                    if (rewardManager != null)
                    {
                        // If Requeset returns true for the hovered item, the spoon goes back,
                        // dragging is restored, and nothing is scooped.
                        bool isreward = rewardManager.Requeset(col.gameObject, col.gameObject.GetComponent<BaseObject>().tag);
                        if (isreward)
                        {
                            drag.BackPosition(true);
                            drag.enabled = true;
                            drag.canDrag = true;
                            return;
                        }
                    }
                    // Horizontal scrolling is frozen during the scoop so the list stays still
                    // under the spoon. Next stays hidden until the pieces are dumped.
                    m_candyScrollView.GetComponent<ScrollRect>().horizontal = false;
                    m_gameUI.ShowButton("Btn_Next", false);
                    GameObject box = col.gameObject;
                    Debug.Log("==============box==="+box.ToString());
                    m_curIndex = box.GetComponent<BaseObject>().tag;
                    Debug.Log("==============m_curIndex==="+ m_curIndex);
                    Sequence pickAction = DOTween.Sequence();
                    // Scoop order: move above and right of the item, tilt to 30 degrees, create
                    // the pieces, tilt to -30, then lift to 2 units above the box.
                    pickAction.Append(m_spoon.transform.DOMove(box.transform.position + new Vector3(0.5f, 0.5f, 0), 0.5f));
                    pickAction.Append(m_spoon.transform.DORotate(new Vector3(0, 0, 30), 0.3f));
                    pickAction.AppendCallback(delegate ()
                    {
                        string path = string.Empty;
                        // Candies from Start (flag -1) load the after-image from the decoded tag,
                        // so 3002 gives folder 3 and file 4.png. Other items load from the other
                        // folder, named by the tag.
                        if (box.GetComponent<BaseObject>().flag == -1)
                        {
                            int curFlavor = m_curIndex % 1000;
                            int curShape = m_curIndex / 1000;
                            Debug.Log("==============m_curIndex===" + m_curIndex);
                            Debug.Log("==============flavor===" + curFlavor);
                            Debug.Log("==============shape===" + curShape);
                            path = "gummycandy/candy/after/" + (curFlavor + 1) + "/" + (curShape + 1) + ".png";
                        }
                        else
                        {
                            path = "gummycandy/candy/other/" + m_curIndex + ".png";
                        }
                        // Three pieces go into the spoon's container. Each gets a dynamic
                        // Rigidbody2D and a 0.15 circle collider so physics moves it, a disabled
                        // SpriteDrag, and 0.6 scale when it comes from a flag -1 candy.
                        for (int i = 0; i < 3; i++)
                        {
                            GameObject food = m_spoon.GetComponent<Container>().AddFood(path, null, false, 3);
                            food.AddComponent<Rigidbody2D>();
                            food.AddComponent<CircleCollider2D>().radius = 0.15f;
                            food.AddComponent<SpriteDrag>().enabled = false;
                            food.GetComponent<SpriteDrag>().dropIgnoreBottom = false;
                            food.GetComponent<SpriteDrag>().dragIgnoreTop = false;
                            Rigidbody2D rigidbody = food.GetComponent<Rigidbody2D>();
                            rigidbody.bodyType = RigidbodyType2D.Dynamic;
                            rigidbody.angularDrag = 0.5f;
                            if (box.GetComponent<BaseObject>().flag == -1)
                            {
                                food.transform.localScale = Vector3.one * 0.6f;
                            }
                            food.tag = "Enemy";
                        }
                    });
                    pickAction.Append(m_spoon.transform.DORotate(new Vector3(0, 0, -30), 0.3f));
                    pickAction.Append(m_spoon.transform.DOMove(m_box.transform.position + new Vector3(0, 2, 0), 0.5f));
                    pickAction.AppendCallback(delegate ()
                    {
                        // Setting flag 1 and making the box's BoxCol child the collision container
                        // turns the next hover into a dump into the box.
                        baseObj.flag = 1;
                        go.GetComponent<CollisionSpriteTool>().collidersContainer = m_box.transform.Find("BoxCol");
                        go.GetComponent<CollisionSpriteTool>().updateContainer();
                        drag.enabled = true;
                        drag.canDrag = true;
                        m_candyScrollView.GetComponent<ScrollRect>().horizontal = true;
                    });
                    
                }
                else if (baseObj.flag == 1)
                {
                    // Dump order: move beside the box, switch the spoon to the MakeBack sorting
                    // layer, tilt to 60 degrees, wait 1 second, move the pieces into the box, then
                    // level the spoon.
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_fall_down);
                    Sequence dumpAction = DOTween.Sequence();
                    dumpAction.Append(m_spoon.transform.DOMove(m_box.transform.position + new Vector3(0.5f, 1.5f, 0), 0.5f));
                    dumpAction.AppendCallback(()=> {
                        m_spoon.GetComponent<SortLayerManager>().SetSortLayer("MakeBack");
                    });
                    dumpAction.Append(m_spoon.transform.DORotate(new Vector3(0, 0, 60), 0.3f));
                    dumpAction.AppendInterval(1f);
                    dumpAction.AppendCallback(()=> {
                        Transform foodRoot = m_spoon.GetComponent<Container>().foodRoot.transform;
                        // Loops once per child present at the start. Each reparent removes the
                        // last child from foodRoot, so GetChild(childCount - 1) steps down until
                        // every piece is in the box's foodRoot.
                        for (int i = foodRoot.childCount-1 ; i >= 0 ; i--)
                        {
                            Transform child = foodRoot.GetChild(foodRoot.childCount - 1);
                            child.SetParent(m_box.GetComponent<Container>().foodRoot.transform);
                        }
                        // ResetFood then runs on the emptied spoon container.
                        m_spoon.GetComponent<Container>().ResetFood();
                    });
                    dumpAction.Append(m_spoon.transform.DORotate(Vector3.zero, 0.3f));
                    dumpAction.AppendCallback(delegate ()
                    {
                        // Back to flag 0 with the scroll content as the collision container, so
                        // the next hover scoops again. Next is shown once a load has been dumped.
                        baseObj.flag = 0;
                        go.GetComponent<CollisionSpriteTool>().collidersContainer = m_candyScrollView.GetComponent<CandyBoxScrollViewController>().m_content.transform;
                        go.GetComponent<CollisionSpriteTool>().updateContainer();
                        drag.enabled = true;
                        drag.canDrag = true;
                        m_gameUI.ShowButton("Btn_Next", true);
                    });
                }
            }
        }

        /// <summary>
        /// 不在容器交互了
        /// </summary>
        /// <param name="col"></param>
        /// <param name="drag"></param>
        void OnHoverOutCollisions(Collider2D col, SpriteDrag drag)
        {
        }
        /// <summary>
        /// 结束拖动回调
        /// </summary>
        /// <param name="dragSprite"></param>
        /// <param name="tool"></param>
        void OnDragActionTrigger(SpriteDrag dragSprite, CollisionSpriteTool tool)
        {
            GuideManager.Instance.RemoveAllGuides();
            GameObject go = dragSprite.gameObject;
            if (go == m_spoon)
            {
            }
        }

        void OnCollisionGround(GameObject go)
        {
            // Any object Ground reports touching it is destroyed, such as pieces that fall outside
            // the box.
            GameObject.Destroy(go);
        }
    }
}
