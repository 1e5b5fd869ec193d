/*
 * Runs the fruit-cutting step. It builds one or two CreamCutFruit objects according to
 * GameDatas.m_flavorIndex and queues them in m_fruitsList. Each knife drag animates the knife to
 * the front fruit's next cut point and calls DoCut. When a fruit reports it is finished,
 * OnCutFinishCallback drops it from the front of the queue and re-enables the knife. Once the
 * queue is empty, OnFinishCut either moves straight on (index 0) or slides the board and pieces
 * onto the plate before advancing.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections.Generic;
public class CutFruitLayer : BaseLayer
{

    public GameObject m_board;
    public GameObject m_knife;
    public GameObject m_fruits;
    public GameObject m_plate;
    private int m_flavorIndex;

    /// <summary>
    /// Queue of fruits still to cut. Only index 0 is ever cut, and finished fruits are removed from
    /// the front.
    /// </summary>
    List<GameObject> m_fruitsList = new List<GameObject>();
    private GameObject m_fruit;
    protected override void Start()
    {
        base.Start();
        m_flavorIndex = GameDatas.Instance.m_flavorIndex;
        m_knife.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTriggerEvent;
        // The drag guide from knife to board starts only after the knife's show effect ends.
        m_knife.GetComponent<UIEffect>().OnShowEnd += delegate
        {
            GuideManager.Instance.ShowGuideMove(m_knife.transform.position, m_board.transform.position, true);
        };
        ShowCutUtil();
    }


    void Update()
    {

    }

    /// <summary>
    /// Fires when the dragged knife triggers on the board. The knife moves 0.5 units right of the
    /// next cut point, then down-left to it, taking 0.5 seconds per move. The cut runs at the end.
    /// </summary>
    void OnDragActionTriggerEvent(SpriteDrag go, CollisionSpriteTool tool)
    {
        GuideManager.Instance.RemoveAllGuides();
        Sequence sequence = DOTween.Sequence();
        Vector3 pos = m_fruitsList[0].GetComponent<CreamCutFruit>().GetNextCutWorldPos();
        sequence.Append(m_knife.transform.DOMove(pos + new Vector3(0.5f, 0, 0), 0.5f));
        sequence.Append(m_knife.transform.DOMove(pos + new Vector3(0.3f, -0.3f, 0), 0.5f));
        sequence.AppendCallback(delegate ()
        {
            m_fruitsList[0].GetComponent<CreamCutFruit>().DoCut();
            // Knife dragging is re-enabled only while fruits remain in the list after DoCut. With
            // an empty list the knife stays as it is.
            if (m_fruitsList.Count == 0)
            {

            }
            else
            {
                m_knife.GetComponent<SpriteDrag>().enabled = true;
                m_knife.GetComponent<SpriteDrag>().canDrag = true;
            }
        });

        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_cut_food);
    }

    void ShowCutUtil()
    {

        // The plate is hidden while cutting and comes back in OnFinishCut.
        m_plate.GetComponent<UIEffect>().disAppear(true);
        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide);
        m_board.SetActive(true);
        m_knife.SetActive(true);
        m_fruits.SetActive(true);
        // Index 0 makes one Leaf fruit with one cut. Index 3 makes two Single fruits at x = 0.5 -
        // 1.0*i, which gives 0.5 and -0.5. Every other index makes one Normal fruit with three
        // same-size cuts.
        int count = 1;
        if (m_flavorIndex == 0)
        {
            for (int i = 0; i < count; i++)
            {
                GameObject fruit = new GameObject("Fruit" + i);
                fruit.AddComponent<CreamCutFruit>();
                fruit.transform.SetParent(m_fruits.transform, false);
                fruit.transform.localPosition = new Vector3(0, 0, 0);
                CreamCutFruit fruitScript = fruit.GetComponent<CreamCutFruit>();
                fruitScript.m_cutStep = 1;
                fruitScript.m_flavorIndex = m_flavorIndex;
                fruitScript.m_fruitType = CreamCutFruit.FruitType.Leaf;
                // Sprite paths share the prefix with the 1-based index. For example, index 3 gives
                // "candyapple/fruit/cut/4_".
                fruitScript.m_pathPre = "candyapple/fruit/cut/" + (m_flavorIndex + 1) + "_";
                // Each fruit takes its collider size from the BoxCollider2D on m_fruits, so that
                // component must be present.
                fruitScript.m_colSize = m_fruits.GetComponent<BoxCollider2D>().size;
                fruitScript.onCutFinishCallback = OnCutFinishCallback;
                m_fruitsList.Add(fruit);
            }
        }
        else if (m_flavorIndex == 3)
        {
            count = 2;
            for (int i = 0; i < count; i++)
            {
                GameObject fruit = new GameObject("Fruit" + i);
                fruit.AddComponent<CreamCutFruit>();
                fruit.transform.SetParent(m_fruits.transform, false);
                fruit.transform.localPosition = new Vector3(0.5f - 1.0f * i, 0, 0);
                CreamCutFruit fruitScript = fruit.GetComponent<CreamCutFruit>();
                fruitScript.m_cutStep = 1;
                fruitScript.m_flavorIndex = m_flavorIndex;
                fruitScript.m_fruitType = CreamCutFruit.FruitType.Single;
                fruitScript.m_pathPre = "candyapple/fruit/cut/" + (m_flavorIndex + 1) + "_";
                fruitScript.m_colSize = m_fruits.GetComponent<BoxCollider2D>().size;
                fruitScript.onCutFinishCallback = OnCutFinishCallback;
                m_fruitsList.Add(fruit);
            }
        }
        else
        {
            GameObject fruit = new GameObject("Fruit");
            fruit.AddComponent<CreamCutFruit>();
            fruit.transform.SetParent(m_fruits.transform, false);
            fruit.transform.localPosition = new Vector3(0, 0, 0);
            CreamCutFruit fruitScript = fruit.GetComponent<CreamCutFruit>();
            fruitScript.m_pathPre = "candyapple/fruit/cut/" + (m_flavorIndex + 1) + "_";
            fruitScript.m_colSize = m_fruits.GetComponent<BoxCollider2D>().size;
            fruitScript.onCutFinishCallback = OnCutFinishCallback;
            m_fruitsList.Add(fruit);
            fruitScript.m_sameSzie = true;
            fruitScript.m_fruitType = CreamCutFruit.FruitType.Normal;
            fruitScript.m_flavorIndex = m_flavorIndex;
            fruitScript.m_cutStep = 3;
        }
    }
    /// <summary>
    /// Called by each fruit when its last cut is done. It removes the front fruit, then either
    /// finishes the step with a voice line or re-enables the knife for the next fruit.
    /// </summary>
    void OnCutFinishCallback()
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
    /// Index 0 skips the plate transfer and advances after 2 seconds. Other indices play a sequence
    /// before advancing after 1 second. The board and fruits tilt 60 degrees and rise to y = 2.5,
    /// then the fruits slide to x = -0.3 and straighten over 1 second.
    /// </summary>
    private void OnFinishCut()
    {
        m_knife.GetComponent<UIEffect>().disAppear(true);
        if (m_flavorIndex == 0)
        {
            OnNextStep(2f, -1);
            return;
        }
        m_plate.SetActive(true);
        m_plate.GetComponent<UIEffect>().Restart();
        Sequence sequence = DOTween.Sequence();
        sequence.AppendInterval(0.5f);
        sequence.Append(m_board.transform.DOLocalMove(new Vector3(1, 2.5f, 0), 0.5f));
        sequence.Join(m_board.transform.DORotate(new Vector3(0, 0, 60), 0.5f));
        sequence.Join(m_fruits.transform.DOLocalMove(new Vector3(1.0f / 2, 2.5f, 0), 0.5f));
        sequence.Join(m_fruits.transform.DORotate(new Vector3(0, 0, 60), 0.5f));
        sequence.Append(m_fruits.transform.DOLocalMove(new Vector3(0.5f - 0.8f, 0, 0), 1.0f));
        sequence.Join(m_fruits.transform.DORotate(new Vector3(0, 0, 0), 1.0f));
        sequence.AppendCallback(delegate ()
       {
           // The fruits are re-parented under the plate's foodRoot and settle at (0, 0.2). The
           // plate's sort layer is switched to Default.
           m_fruits.transform.SetParent(m_plate.GetComponent<Container>().foodRoot.transform);
           m_plate.GetComponent<Container>().SetSortLayer("Default");
           m_fruits.transform.DOLocalMove(new Vector3(0f, 0.2f, 0f), 0.3f);
           m_fruits.transform.localScale = Vector3.one;
           // Index 2 hides the cut fruit and adds five "3.png" pieces instead. They go at random
           // offsets, with x from -0.6 to 0.7 and y from -0.1 to 0.5, and random tilts from -20 to
           // 20 degrees.
           if (m_flavorIndex == 2)
           {
               m_fruits.SetActive(false);
               for (int i = 0; i < 5; i++)
               {
                   GameObject piece = m_plate.GetComponent<Container>().AddFood("ccats/candyapple/fruit/cut/3.png", null, false, 0, new Vector2(0.7f - UnityEngine.Random.value * 1.3f, 0.5f - UnityEngine.Random.value * 0.6f));
                   piece.transform.DOLocalRotate(new Vector3(0, 0, -20 + 40 * UnityEngine.Random.value), 0.3f);
               }
           }
        });
        sequence.Append(m_board.transform.DORotate(new Vector3(0, 0, 0), 0.5f));
        sequence.AppendCallback(delegate ()
        {
            m_board.GetComponent<UIEffect>().disAppear(true);
        });
        // After the board straightens and disappears, the plate moves to (0, -2) and grows to 1.3
        // scale over 0.5 seconds before the next step starts.
        sequence.Append(m_plate.transform.DOLocalMove(new Vector3(0, -2f, 0), 0.5f));
        sequence.Join(m_plate.transform.DOScale(new Vector3(1.3f, 1.3f, 1.3f), 0.5f));

        sequence.AppendCallback(delegate ()
        {
            OnNextStep(1f, -1);
        });
    }
}
