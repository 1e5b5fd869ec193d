/*
 * Shows one fruit through a child sprite whose DynamicAsset url is m_pathPre + frame + ".png", and
 * takes it through m_cutStep cuts. Each DoCut swaps images and spawns or moves pieces according to
 * m_fruitType, then increments m_cutCount and calls onCutFinishCallback when the count reaches
 * m_cutStep. GetNextCutWorldPos works from the same count, so reading it before DoCut gives the
 * position of the cut that call makes.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class CutFruit : MonoBehaviour
{
    public enum FruitType
    {
        Normal, Single, Halve, HalveSingle, Pit, Peel
    }

    public FruitType m_fruitType = FruitType.Normal;


    public delegate void VoidDelegate();


    /// <summary>
    /// When unassigned, Start creates it as a child named "main" showing frame 0.
    /// </summary>
    public GameObject m_cutTargetFruit;

    public string m_pathPre;

    /// <summary>
    /// DoCut calls until the finish callback; for Normal and Peel it also sets the slice width,
    /// size.x / (m_cutStep + 1).
    /// </summary>
    public int m_cutStep = 1;
    public int m_pieceCount = 1;
    /// <summary>
    /// Only the width is used, to push pieces right when the sprite is narrower.
    /// </summary>
    public Vector2 m_colSize;
    public VoidDelegate onCutFinishCallback;

    private int m_cutCount;

    // Use this for initialization
    void Start()
    {
        // Start runs before the first frame update rather than on AddComponent, so m_pathPre set
        // by the creator right after AddComponent is in place here.
        if (m_cutTargetFruit == null)
        {
            m_cutTargetFruit = new GameObject("main");
            m_cutTargetFruit.AddComponent<SpriteRenderer>();
            m_cutTargetFruit.AddComponent<DynamicAsset>();
            m_cutTargetFruit.transform.SetParent(transform, false);
            Debug.Log("========" + m_pathPre + "0.png");
            m_cutTargetFruit.GetComponent<SpriteRenderer>().sortingOrder = 2;
            m_cutTargetFruit.GetComponent<DynamicAsset>().url = m_pathPre + "0.png";
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void updateFruit(String path) {
        m_cutTargetFruit.GetComponent<DynamicAsset>().url = path;
    }

    public void DoCut()
    {
        Debug.Log("============do cut===");
        if (m_fruitType == FruitType.Normal || m_fruitType == FruitType.Peel)
        {
            Vector2 size = m_cutTargetFruit.GetComponent<SpriteRenderer>().size;
            // Half the amount by which the collider is wider than the sprite, never below zero:
            // width 4 against sprite 3 gives 0.5.
            float addV = (m_colSize.x - size.x) * 0.5f;
            addV = Mathf.Max(addV, 0);

            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_dont_cut_fingers);

            m_cutTargetFruit.GetComponent<DynamicAsset>().url = m_pathPre + (m_cutCount + 1) + ".png";

            // Last cut only: the main sprite moves size.x / (m_cutStep + 2) + addV right of the
            // final cut line, and the pieces below are placed from this moved position, since
            // GetNextCutWorldPos reads the main transform.
            if (m_cutCount >= m_cutStep - 1)
            {
                m_cutTargetFruit.transform.position = GetNextCutWorldPos() + new Vector3(size.x / (m_cutStep + 2) + addV, 0, 0);

                if (m_fruitType == FruitType.Peel)
                {
                    GameObject piece = new GameObject("piece" + (m_cutCount + 1));
                    piece.AddComponent<SpriteRenderer>();
                    piece.AddComponent<DynamicAsset>();
                    piece.transform.SetParent(transform, false);
                    piece.transform.localPosition = new Vector3(-0.5f, 0, 0);

                    piece.transform.rotation = Quaternion.Euler(new Vector3(0, 0, UnityEngine.Random.Range(-60, 60)));
                    piece.GetComponent<SpriteRenderer>().sortingOrder = 2;
                    piece.GetComponent<DynamicAsset>().url = m_pathPre + (m_cutStep + 1) + ".png";
                    m_cutTargetFruit.transform.DOMove(new Vector3(10,3,0),2f);
                }
            }

            // Example, m_cutStep 3 and size.x 2: each piece goes 0.5 + addV right of the current
            // cut line; with m_pieceCount 2 the y offsets are -0.2 and 0.1. Rotation is a whole
            // degree from -60 to 59.
            for (int i = 0; i < m_pieceCount; i++)
            {
                GameObject piece = new GameObject("piece" + m_cutCount);
                piece.AddComponent<SpriteRenderer>();
                piece.AddComponent<DynamicAsset>();
                piece.transform.SetParent(transform, false);
                piece.transform.position = GetNextCutWorldPos() + new Vector3(size.x / (m_cutStep + 1) + addV, -0.2f + i * 0.3f, 0);

                piece.transform.rotation = Quaternion.Euler(new Vector3(0, 0, UnityEngine.Random.Range(-60, 60)));
                piece.GetComponent<SpriteRenderer>().sortingOrder = 2;

                if (m_fruitType == FruitType.Peel)
                {
                    piece.GetComponent<DynamicAsset>().url = m_pathPre + (m_cutStep + 1) + ".png";
                }
                else {
                    piece.GetComponent<DynamicAsset>().url = m_pathPre + m_cutStep + ".png";
                }
            }
        }
        else if (m_fruitType == FruitType.Single)
        {
            // Single only swaps to frame m_cutCount + 1.
            m_cutTargetFruit.GetComponent<DynamicAsset>().url = m_pathPre + (m_cutCount + 1) + ".png";
        }
        else if (m_fruitType == FruitType.Halve)
        {
            // Halve: cut one splits off a mirrored "piece" 1.2 right with frame 1, cut two gives
            // that piece frame 2, and cut three gives the main sprite frame 2.
            if (m_cutCount == 0)
            {
                m_cutTargetFruit.GetComponent<DynamicAsset>().url = m_pathPre + (m_cutCount + 1) + ".png";
                GameObject piece = new GameObject("piece");
                piece.AddComponent<SpriteRenderer>();
                piece.AddComponent<DynamicAsset>();
                piece.transform.SetParent(transform, false);
                piece.transform.position = GetNextCutWorldPos() + new Vector3(1.2f, 0, 0); ;
                piece.transform.localScale = new Vector3(-1, 1, 1);
                piece.GetComponent<SpriteRenderer>().sortingOrder = 2;
                piece.GetComponent<DynamicAsset>().url = m_pathPre + (m_cutCount + 1) + ".png";

            }
            else if (m_cutCount == 1)
            {
                // Find searches direct children by name, so this needs the "piece" made by the
                // first cut.
                transform.Find("piece").gameObject.GetComponent<DynamicAsset>().url = m_pathPre + (m_cutCount + 1) + ".png";
            }
            else if (m_cutCount == 2)
            {
                m_cutTargetFruit.GetComponent<DynamicAsset>().url = m_pathPre + (m_cutCount) + ".png";
            }
        }

        else if (m_fruitType == FruitType.HalveSingle)
        {
            // As Halve, but the main sprite shifts 0.5 left and the unmirrored piece sits 1.5
            // right of it, taking frames 2 then 3; the main sprite ends on frame 3.
            if (m_cutCount == 0)
            {
                m_cutTargetFruit.GetComponent<DynamicAsset>().url = m_pathPre + (m_cutCount + 1) + ".png";
                m_cutTargetFruit.transform.position = m_cutTargetFruit.transform.position + new Vector3(-0.5f, 0, 0);
                GameObject piece = new GameObject("piece");
                piece.AddComponent<SpriteRenderer>();
                piece.AddComponent<DynamicAsset>();
                piece.transform.SetParent(transform, false);
                piece.transform.position = GetNextCutWorldPos() + new Vector3(1.5f, 0, 0); ;
                piece.transform.localScale = new Vector3(1f, 1, 1);
                piece.GetComponent<SpriteRenderer>().sortingOrder = 2;
                piece.GetComponent<DynamicAsset>().url = m_pathPre + (m_cutCount + 2) + ".png";

            }
            else if (m_cutCount == 1)
            {
                transform.Find("piece").gameObject.GetComponent<DynamicAsset>().url = m_pathPre + (m_cutCount + 2) + ".png";
            }
            else if (m_cutCount == 2)
            {
                m_cutTargetFruit.GetComponent<DynamicAsset>().url = m_pathPre + (m_cutCount + 1) + ".png";
            }
        }
        else if (m_fruitType == FruitType.Pit)
        {
            // Pit, four cuts: mirrored piece with frame 3; main frame 3 while a "core" with frame
            // 2 flies toward world (10, 3); piece frame 4; main frame 4.
            if (m_cutCount == 0)
            {
                m_cutTargetFruit.GetComponent<DynamicAsset>().url = m_pathPre + (m_cutCount + 1) + ".png";
                GameObject piece = new GameObject("piece");
                piece.AddComponent<SpriteRenderer>();
                piece.AddComponent<DynamicAsset>();
                piece.transform.SetParent(transform, false);
                piece.transform.position = GetNextCutWorldPos() + new Vector3(1.2f, 0, 0); ;
                piece.transform.localScale = new Vector3(-1, 1, 1);
                piece.GetComponent<SpriteRenderer>().sortingOrder = 2;
                piece.GetComponent<DynamicAsset>().url = m_pathPre + (m_cutCount + 3) + ".png";
            }
            else if (m_cutCount == 1)
            {
                m_cutTargetFruit.GetComponent<DynamicAsset>().url = m_pathPre + (m_cutCount + 2) + ".png";
                GameObject piece = new GameObject("core");
                piece.AddComponent<SpriteRenderer>();
                piece.AddComponent<DynamicAsset>();
                piece.transform.SetParent(transform, false);
                piece.transform.localPosition = new Vector3(0, 0, 0); ;
                piece.GetComponent<SpriteRenderer>().sortingOrder = 2;
                piece.GetComponent<DynamicAsset>().url = m_pathPre + (m_cutCount + 1) + ".png";
                piece.transform.DOMove(new Vector3(10, 3, 0), 2f);
            }
            else if (m_cutCount == 2)
            {
                transform.Find("piece").gameObject.GetComponent<DynamicAsset>().url = m_pathPre + (m_cutCount + 2) + ".png";
            }
            else if (m_cutCount == 3)
            {
                m_cutTargetFruit.GetComponent<DynamicAsset>().url = m_pathPre + (m_cutCount + 1) + ".png";
            }
        }

        m_cutCount++;

        // Equality fires the callback once, synchronously inside DoCut; later calls do not fire it
        // again.
        if (m_cutCount == m_cutStep)
        {
            if (onCutFinishCallback != null)
            {
                onCutFinishCallback();
            }
        }
    }

    /// <summary>
    /// Normal and Peel step leftward by slices of size.x / (m_cutStep + 1): size.x 3 and m_cutStep
    /// 5 give +1.0 for cut 0 and -1.0 for cut 4. Halve and HalveSingle add 1.2 only at count 1, Pit
    /// only at count 2.
    /// </summary>
    public Vector3 GetNextCutWorldPos()
    {
        Vector2 size = m_cutTargetFruit.GetComponent<SpriteRenderer>().size;
        Vector3 pos = m_cutTargetFruit.transform.position;
        if (m_fruitType == FruitType.Normal)
        {
            pos.x = pos.x + size.x / 2 - size.x / (m_cutStep + 1) * (m_cutCount + 1);
        }
        else if(m_fruitType == FruitType.Single)
        {
            //no work
        }
        else if (m_fruitType == FruitType.Halve || m_fruitType == FruitType.HalveSingle)
        {
            if (m_cutCount > 0 && m_cutCount < 2)
            {
                pos.x = pos.x + 1.2f;
            }
        }
        else if (m_fruitType == FruitType.Pit)
        {
            if (m_cutCount == 2)
            {
                pos.x = pos.x + 1.2f;
            }
        }
        else if (m_fruitType == FruitType.Peel)
        {
            pos.x = pos.x + size.x / 2 - size.x / (m_cutStep + 1) * (m_cutCount + 1);
        }
         
       

        return pos;
    }
}
