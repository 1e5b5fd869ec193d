/*
 * Runs the fruit-cutting step of the candy apple page. On start it reads the juice machine group
 * and flavor from GameDatas and builds one or three CutFruit children under m_fruits, queued in
 * m_fruitsList. Each knife drag sends the knife to the front fruit's next cut position and then
 * calls that fruit's DoCut. When a fruit reports its last cut it is dequeued, and an empty queue
 * starts OnFinishCut, which tips the board into the bowl, spawns bowl pieces from Resources
 * prefabs and calls OnNextStep. OnEnd hides the objects, resets rotations and destroys the created
 * fruits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace CandyApplePage
{
    public class CutFruitLayer : BaseLayer
    {
        public GameObject m_board;
        public GameObject m_knife;
        public GameObject m_fruits;
        public GameObject m_bowl;

        /// <summary>
        /// Group 0 path prefix: Init appends flavor index + 1 and "_", so flavor 4 gives
        /// m_fruitPath + "5_", and CutFruit then adds the frame number and ".png".
        /// </summary>
        public string m_fruitPath;

        /// <summary>
        /// Queue with the front at index 0: the drag handler always cuts element 0 and
        /// OnCutFinishCallback removes it, so in three-fruit setups the fruit at x = 1.2 is cut
        /// first. Removed fruits stay under m_fruits until OnEnd.
        /// </summary>
        private List<GameObject> m_fruitsList = new List<GameObject>(); 

        private GameObject m_fruit;

        /// <summary>
        /// Copied from GameDatas in OnStart; they choose the fruit setup in Init and the bowl
        /// prefabs in OnFinishCut.
        /// </summary>
        private int m_flavorIndex;
        private int m_group;
        // Use this for initialization
        protected override void Start()
        {
            base.Start();
            // Every knife drag that fires the tool event runs one cut animation on the front
            // fruit.
            m_knife.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTriggerEvent;
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide);
        }

     

        // Update is called once per frame
        protected void Update()
        {

        }

        protected override void OnStart()
        {
            m_group = GameDatas.Instance.m_juiceMachineGroup;

            m_flavorIndex = GameDatas.Instance.m_flavorIndex;

            m_board.SetActive(true);
            m_knife.SetActive(true);
            m_fruits.SetActive(true);
            Init();
        }

        protected override void OnEnd()
        {
            m_bowl.GetComponent<Container>().ResetFood();

            m_bowl.GetComponent<UIEffect>().disAppear(false);

            m_board.GetComponent<UIEffect>().disAppear(false);
            m_board.transform.eulerAngles = Vector3.zero;
            m_knife.GetComponent<UIEffect>().disAppear(false);
            m_fruits.GetComponent<UIEffect>().disAppear(false);
            m_fruits.transform.eulerAngles = Vector3.zero;

            // Only queued fruits are in the list, so the children loop below also removes fruits
            // that were already cut. Unity defers destruction to the end of the frame, so that
            // loop still visits every child.
            foreach (GameObject fruit in m_fruitsList)
            {
                UnityEngine.Object.DestroyObject(fruit);
            }
            m_fruitsList.Clear();

            foreach (Transform item in m_fruits.transform) {
                UnityEngine.Object.DestroyObject(item.gameObject);
            }

        }

        private void Init()
        {
            int pieceCount = 1;

            // Group 0 covers every flavor; group 1 handles only flavors 1 and 2, and any other
            // group or group 1 flavor adds no fruit, leaving the queue empty.
            if (m_group == 0)
            {
                if (m_flavorIndex == 4 || m_flavorIndex == 10)
                {
                    pieceCount = 3;
                    for (int i = 0; i < pieceCount; i++)
                    {
                        GameObject fruit = new GameObject("Fruit" + i);
                        fruit.AddComponent<CutFruit>();
                        fruit.transform.SetParent(m_fruits.transform, false);
                        // Places the three fruits at local x = 1.2, 0 and -1.2.
                        fruit.transform.localPosition = new Vector3(1.2f - 1.2f * i, 0, 0);
                        CutFruit cutFruit = fruit.GetComponent<CutFruit>();
                        cutFruit.m_cutStep = 1;
                        cutFruit.m_fruitType = CutFruit.FruitType.Single;
                        cutFruit.m_pathPre = m_fruitPath + (m_flavorIndex + 1) + "_";
                        // CutFruit compares this collider width with its sprite width to shift
                        // pieces right.
                        cutFruit.m_colSize = m_fruits.GetComponent<BoxCollider2D>().size;
                        cutFruit.onCutFinishCallback = OnCutFinishCallback;
                        m_fruitsList.Add(fruit);
                    }

                }
                else
                {
                    GameObject fruit = new GameObject("Fruit");
                    fruit.AddComponent<CutFruit>();
                    fruit.transform.SetParent(m_fruits.transform, false);
                    fruit.transform.localPosition = new Vector3(0, 0, 0);
                    CutFruit cutFruit = fruit.GetComponent<CutFruit>();
                    cutFruit.m_pathPre = m_fruitPath + (m_flavorIndex + 1) + "_";
                    cutFruit.m_colSize = m_fruits.GetComponent<BoxCollider2D>().size;
                    cutFruit.onCutFinishCallback = OnCutFinishCallback;
                    m_fruitsList.Add(fruit);
                    // The fields below can be set after AddComponent because CutFruit reads its
                    // settings only later, from Start and DoCut.
                    if (m_flavorIndex == 6)
                    {
                        cutFruit.m_cutStep = 3;
                        cutFruit.m_fruitType = CutFruit.FruitType.Halve;
                    }
                    else if (m_flavorIndex == 7)
                    {
                        cutFruit.m_cutStep = 4;
                        cutFruit.m_fruitType = CutFruit.FruitType.Pit;
                    }
                    else if (m_flavorIndex == 8)
                    {
                        cutFruit.m_cutStep = 3;
                        cutFruit.m_fruitType = CutFruit.FruitType.Peel;
                    }
                    else
                    {
                        // Flavor 5: three cuts, two pieces per cut; other flavors: five cuts, one
                        // piece.
                        if (m_flavorIndex == 5)
                        {
                            cutFruit.m_cutStep = 3;
                            cutFruit.m_pieceCount = 2;
                        }
                        else {
                            cutFruit.m_cutStep = 5;
                        }
                        cutFruit.m_fruitType = CutFruit.FruitType.Normal;
                    }
                }

            }else if (m_group == 1) {
                string fruitPath = "juice_machine/fruits2/fruit";
                if (m_flavorIndex == 1)
                {
                    pieceCount = 3;
                    for (int i = 0; i < pieceCount; i++)
                    {
                        GameObject fruit = new GameObject("Fruit" + i);
                        fruit.AddComponent<CutFruit>();
                        fruit.transform.SetParent(m_fruits.transform, false);
                        fruit.transform.localPosition = new Vector3(1.2f - 1.2f * i, 0, 0);
                        CutFruit cutFruit = fruit.GetComponent<CutFruit>();
                        cutFruit.m_cutStep = 1;
                        cutFruit.m_fruitType = CutFruit.FruitType.Single;
                        cutFruit.m_pathPre = fruitPath + (m_flavorIndex + 1) + "_";
                        cutFruit.m_colSize = m_fruits.GetComponent<BoxCollider2D>().size;
                        cutFruit.onCutFinishCallback = OnCutFinishCallback;
                        m_fruitsList.Add(fruit);
                    }
                }else if (m_flavorIndex == 2)
                {
                    GameObject fruit = new GameObject("Fruit");
                    fruit.AddComponent<CutFruit>();
                    fruit.transform.SetParent(m_fruits.transform, false);
                    fruit.transform.localPosition = new Vector3(0, 0, 0);
                    CutFruit cutFruit = fruit.GetComponent<CutFruit>();
                    cutFruit.m_pathPre = fruitPath + (m_flavorIndex + 1) + "_";
                    cutFruit.m_cutStep = 3;
                    cutFruit.m_fruitType = CutFruit.FruitType.HalveSingle;
                    cutFruit.m_colSize = m_fruits.GetComponent<BoxCollider2D>().size;
                    cutFruit.onCutFinishCallback = OnCutFinishCallback;
                    m_fruitsList.Add(fruit);
                }
            }

            

           
        }

        private void OnDragActionTriggerEvent(SpriteDrag go, CollisionSpriteTool tool)
        {
            Sequence mySequence = DOTween.Sequence();
            // Needs a fruit at index 0. The position depends on that fruit's cut count, so it is
            // read before DoCut advances it.
            Vector3 cutpos = m_fruitsList[0].GetComponent<CutFruit>().GetNextCutWorldPos();
            // Two half-second moves, to 0.5 right of the cut line and then to (0.3, -0.3) from it,
            // before the cut lands.
            mySequence.Append(m_knife.transform.DOMove(cutpos + new Vector3(0.5f, 0, 0), 0.5f));
            mySequence.Append(m_knife.transform.DOMove(cutpos + new Vector3(0.3f, -0.3f, 0), 0.5f));
            mySequence.AppendCallback(() =>
            {

                // DoCut can call OnCutFinishCallback synchronously, dequeuing this fruit and
                // possibly starting OnFinishCut; the count check below sees the new count, so
                // dragging resumes only while fruits remain.
                m_fruitsList[0].GetComponent<CutFruit>().DoCut();

                if (m_fruitsList.Count < 1) {
                }
                else {
                    m_knife.GetComponent<SpriteDrag>().enabled = true;
                    m_knife.GetComponent<SpriteDrag>().canDrag = true;
                }
            });

            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_cut_food);
        }

        private void OnCutFinishCallback()
        {
            Debug.Log("=========OnCutFinishCallback=");
            // Advances the queue to the next fruit.
            m_fruitsList.RemoveAt(0);
            if (m_fruitsList.Count < 1)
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

        private void OnFinishCut()
        {
            m_knife.GetComponent<UIEffect>().disAppear(true);
            m_bowl.SetActive(true);
            Sequence mySequence = DOTween.Sequence();
            // This callback only starts the scatter tweens: each child drifts over one second to a
            // random local point with x 0.1 to 0.9 and y 0.1 to 0.4 (integer Random.Range excludes
            // its upper bound), and the sequence does not wait for them.
            mySequence.AppendCallback(() =>
            {
                foreach (Transform fruit in m_fruits.transform)
                {
                    fruit.DOLocalMove(new Vector3(UnityEngine.Random.Range(1,10) * 0.1f, UnityEngine.Random.Range(1, 5) * 0.1f), 1);
                }

            });
            // The Join calls below run with this move, so board and fruit tilt 60 degrees
            // together; the next Append waits for the longest, the one-second fruit move.
            mySequence.Append(m_board.transform.DOLocalMove(new Vector3(1f, 2.5f), 0.5f));
            mySequence.Join(m_board.transform.DORotate(new Vector3(0, 0, 60), 0.5f));

            mySequence.Join(m_fruits.transform.DOLocalMove(new Vector3(0.5f, 2.5f), 1));
            mySequence.Join(m_fruits.transform.DORotate(new Vector3(0, 0, 60), 0.5f));
            mySequence.Append(m_fruits.transform.DOLocalMove(new Vector3(-0.1f, -0.5f), 1));
            mySequence.AppendCallback(() =>
            {

                // Eight bowl pieces, or two for group 1 flavor 2.
                int pieceCount = 8;
                if (m_group == 1 && m_flavorIndex == 2)
                {
                    pieceCount = 2;
                }
                for (int i = 0; i < pieceCount; i++)
                {
                    // Variant alternates 0 and 1 only for the three-fruit flavors: group 0 flavor
                    // 4 loads soltevan/Prefab/fruit5_0, then fruit5_1, and so on.
                    int variant = 0;
                    string fruitPath = "soltevan/Prefab/fruit";
                    if (m_group == 1)
                    {
                        fruitPath = "soltevan/Prefab/2fruit";
                        if (m_flavorIndex == 1)
                        {
                            variant = i % 2;
                        }
                    }
                    else if (m_group == 0)
                    {
                        if (m_flavorIndex == 4 || m_flavorIndex == 10)
                        {
                            variant = i % 2;
                        }
                    }
                    Debug.Log(fruitPath + (m_flavorIndex + 1) + "_" + variant);
                    GameObject piece = UnityEngine.Object.Instantiate(Resources.Load(fruitPath + (m_flavorIndex + 1) + "_" + variant)) as GameObject;
                    piece.transform.SetParent(m_bowl.transform, false);
                    // Each piece sits 0.05 right of and above the previous one: i = 0 at (0.5, 2),
                    // i = 7 at (0.85, 2.35). Sorting order 5 draws above the CutFruit sprites at
                    // 2.
                    piece.transform.localPosition = new Vector3(0.5f + i * 0.05f, 2f + i * 0.05f);
                    piece.GetComponent<SpriteRenderer>().sortingOrder = 5;
                }

                m_fruits.SetActive(false);
            });

            mySequence.AppendInterval(1);

            mySequence.Append(m_board.transform.DORotate(new Vector3(0, 0, 0), 0.5f));


            mySequence.AppendCallback(() =>
            {
                m_board.GetComponent<UIEffect>().disAppear(true);
            });

            // Bowl move and scale run together; OnNextStep runs once both finish.
            mySequence.Append(m_bowl.transform.DOLocalMove(new Vector3(0, -1, 0), 0.5f));
            mySequence.Join(m_bowl.transform.DOScale(new Vector3(1.3f, 1.3f, 1.3f), 0.5f));

            mySequence.AppendCallback(() =>
            {
                OnNextStep(1.0f, -1);
            });
        }
    }
}
