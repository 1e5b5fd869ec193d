/*
 * Animates a fruit being cut over m_cutStep strokes, one stroke per DoCut call. Each call reads
 * m_cutCount and, depending on m_fruitType, either tweens child pieces of the target fruit apart
 * or swaps sprite URLs and spawns extra piece sprites. Child pieces are found by names "0", "1"
 * and so on. Then the call increments the counter, and when it equals m_cutStep it invokes
 * onCutFinishCallback. GetNextCutWorldPos derives the next cut position from the same counter, and
 * DoCut calls it before incrementing, so positions refer to the cut in progress. If no target
 * fruit is assigned, Start instantiates one from a prefab chosen by m_flavorIndex.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
public class CreamCutFruit : MonoBehaviour
{
    public enum FruitType
    {
        Normal,
        Single,
        Vallian,
        Mint,
        Leaf

    }
    public FruitType m_fruitType;
    public GameObject m_cutTargetFruit;
    /// <summary>
    /// Number of cuts needed to finish; in Normal mode it is also the highest child name looked up,
    /// so pieces "0" through m_cutStep are expected.
    /// </summary>
    public int m_cutStep = 1;
    public int m_pieceCount = 1;
    public int m_flavorIndex;
    public string m_pathPre;
    public Vector2 m_colSize;
    /// <summary>
    /// Reverses the order of Normal pieces: the first cut moves piece m_cutStep, the next m_cutStep
    /// - 1, and so on, instead of counting up from 0.
    /// </summary>
    public bool m_invert;
    public bool m_sameSzie;
    public delegate void VoidDelegate();
    public VoidDelegate onCutFinishCallback;
    /// <summary>
    /// Only ever incremented, at the end of DoCut, so a fruit can be cut through once per instance.
    /// </summary>
    int m_cutCount = 0;
    void Start()
    {
        if (m_cutTargetFruit == null)
        {
            // For example, m_flavorIndex 2 loads CreamFruit2; the instance is named "main".
            m_cutTargetFruit = Instantiate(Resources.Load("soltevan/Prefab/CreamFruit" + m_flavorIndex) as GameObject);
            m_cutTargetFruit.name = "main";
            m_cutTargetFruit.transform.SetParent(transform, false);
        }
    }

    void Update()
    {
    }

    public void updateFruit(string path)
    {
        m_cutTargetFruit.GetComponent<DynamicAsset>().url = path;
    }

    public void DoCut()
    {
        Debug.Log("============do cut===");
        if (m_fruitType == FruitType.Normal)
        {
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_dont_cut_fingers);
            Transform tmpTargetTrans;
            if (m_invert)
            {
                tmpTargetTrans = m_cutTargetFruit.transform.Find((m_cutStep - m_cutCount).ToString());
            }
            else
            {
                tmpTargetTrans = m_cutTargetFruit.transform.Find(m_cutCount.ToString());
            }
            float delt = 0.15f;
            if (tmpTargetTrans)
            {
                if (m_sameSzie)
                {
                    // Same-size offset is delt * (m_cutStep - m_cutCount). With m_cutStep 3 the
                    // pieces move 0.45, 0.30 and 0.15, so earlier-cut pieces travel further; the
                    // other formula gives 0.5, 0.35 and 0.2.
                    tmpTargetTrans.DOMoveX(tmpTargetTrans.position.x + delt * m_cutStep - m_cutCount * delt, 0.3f);
                }
                else
                    tmpTargetTrans.DOMoveX(tmpTargetTrans.position.x + 0.5f - m_cutCount * delt, 0.3f);
                tmpTargetTrans.DOLocalRotate(new Vector3(0, 0, -20 + UnityEngine.Random.value * 10), 0.3f, RotateMode.Fast);
            }
            // On the last cut the piece at the far end is also moved, so all m_cutStep + 1 pieces
            // end up separated. That is piece 0 when inverted and piece m_cutStep otherwise.
            if (m_cutCount == m_cutStep - 1)
            {
                Transform tmpTargetTrans3;
                if (m_invert)
                {
                    tmpTargetTrans3 = m_cutTargetFruit.transform.Find(0.ToString());
                }
                else
                {
                    tmpTargetTrans3 = m_cutTargetFruit.transform.Find(m_cutStep.ToString());
                }
                if (tmpTargetTrans3)
                {
                    if (m_sameSzie)
                    {
                        // This offset is delt * m_cutStep - m_cutStep * delt = 0, so in same-size
                        // mode the end piece stays in place and only rotates.
                        tmpTargetTrans3.DOMoveX(tmpTargetTrans3.position.x + delt * m_cutStep - m_cutStep * delt, 0.3f);
                    }
                    else
                        tmpTargetTrans3.DOMoveX(tmpTargetTrans3.position.x + 0.5f - m_cutStep * delt, 0.3f);
                    tmpTargetTrans3.DOLocalRotate(new Vector3(0, 0, 10 + UnityEngine.Random.value * 10), 0.3f, RotateMode.Fast);
                }

            }

        }
        else if (m_fruitType == FruitType.Single)
        {
            Transform tmpTargetTrans;
            Transform tmpTargetTrans2;
            // A single cut splits two pieces in opposite directions; m_invert swaps which child
            // moves left by 0.1 and which moves right by 0.2.
            if (m_invert)
            {
                tmpTargetTrans = m_cutTargetFruit.transform.Find("0");
                tmpTargetTrans2 = m_cutTargetFruit.transform.Find("1");
            }
            else
            {
                tmpTargetTrans = m_cutTargetFruit.transform.Find("1");
                tmpTargetTrans2 = m_cutTargetFruit.transform.Find("0");
            }

            if (tmpTargetTrans)
            {
                tmpTargetTrans.DOMoveX(tmpTargetTrans.position.x - 0.1f, 0.3f);
                tmpTargetTrans.DOLocalRotate(new Vector3(0, 0, 10), 0.3f, RotateMode.Fast);
            }
            if (tmpTargetTrans2)
            {
                tmpTargetTrans2.DOMoveX(tmpTargetTrans2.position.x + 0.2f, 0.3f);
                tmpTargetTrans2.DOLocalRotate(new Vector3(0, 0, -10), 0.3f, RotateMode.Fast);
            }
        }
        else if (m_fruitType == FruitType.Vallian)
        {
            // Only the first two cuts change anything here. Count 0 sets the main sprite to
            // pathPre + "0.png" and spawns a mirrored piece showing "1.png" at 0.6 width. Count 1
            // sets the main sprite to "2.png" and spawns a piece showing "2.png" at 0.3 width.
            // Sort orders 12 and 11 keep the first piece drawn above the second.
            if (m_cutCount == 0)
            {
                m_cutTargetFruit.GetComponent<DynamicAsset>().url = m_pathPre + (m_cutCount) + ".png";
                GameObject tmp = Instantiate(Resources.Load("soltevan/Prefab/SpriteDynamic") as GameObject);
                tmp.name = "piece";
                tmp.transform.SetParent(transform, false);
                tmp.transform.position = GetNextCutWorldPos() + new Vector3(1.2f, 0);
                // A negative x scale mirrors the sprite horizontally while 0.6 narrows it.
                tmp.transform.localScale = new Vector3(-0.6f, 1);
                tmp.GetComponent<SpriteRenderer>().sortingOrder = 12;
                tmp.GetComponent<DynamicAsset>().url = m_pathPre + (m_cutCount + 1) + ".png";
            }
            else if (m_cutCount == 1)
            {
                m_cutTargetFruit.GetComponent<DynamicAsset>().url = m_pathPre + (m_cutCount + 1) + ".png";
                GameObject tmp = Instantiate(Resources.Load("soltevan/Prefab/SpriteDynamic") as GameObject);
                tmp.name = "piece";
                tmp.transform.SetParent(transform, false);
                tmp.transform.position = GetNextCutWorldPos() + new Vector3(1.2f, 0);
                tmp.transform.localScale = new Vector3(-0.3f, 1);
                tmp.GetComponent<SpriteRenderer>().sortingOrder = 11;
                tmp.GetComponent<DynamicAsset>().url = m_pathPre + (m_cutCount + 1) + ".png";
            }

        }
        else if (m_fruitType == FruitType.Mint)
        {
            if (m_cutCount == 0)
            {
                // m_cutCount - 1 + 1 equals m_cutCount, so count 0 loads pathPre + "0.png". It is
                // shown mirrored on both the main fruit, shifted 0.6 left, and a new "piece0"
                // shifted 0.6 right.
                m_cutTargetFruit.GetComponent<DynamicAsset>().url = m_pathPre + (m_cutCount - 1 + 1) + ".png";
                m_cutTargetFruit.transform.localScale = new Vector3(-1, 1);
                m_cutTargetFruit.transform.position = GetNextCutWorldPos() + new Vector3(-0.6f, 0);
                GameObject tmp = Instantiate(Resources.Load("soltevan/Prefab/SpriteDynamic") as GameObject);
                tmp.name = "piece0";
                tmp.transform.SetParent(transform, false);
                tmp.transform.position = GetNextCutWorldPos() + new Vector3(0.6f, 0);
                tmp.transform.localScale = new Vector3(-1, 1);
                tmp.GetComponent<SpriteRenderer>().sortingOrder = 2;
                tmp.GetComponent<DynamicAsset>().url = m_pathPre + (m_cutCount - 1 + 1) + ".png";

            }
            else if (m_cutCount == 1)
            {

                // Needs the "piece0" object created on the previous cut, so this branch depends on
                // count 0 having run first.
                transform.Find("piece0").gameObject.GetComponent<DynamicAsset>().url = m_pathPre + (m_cutCount - 1 + 1) + ".png";
                GameObject tmp = Instantiate(Resources.Load("soltevan/Prefab/SpriteDynamic") as GameObject);
                tmp.name = "piece";
                tmp.transform.SetParent(transform, false);
                tmp.transform.position = GetNextCutWorldPos() + new Vector3(0.3f, 0);
                tmp.transform.localScale = new Vector3(-1, 1);
                tmp.GetComponent<SpriteRenderer>().sortingOrder = 2;
                tmp.GetComponent<DynamicAsset>().url = m_pathPre + (m_cutCount - 1 + 1) + ".png";
                tmp.transform.DOLocalRotate(new Vector3(0, 0, -60), 0.3f, RotateMode.Fast);

            }
            else if (m_cutCount == 2)
            {
                // The main fruit takes pathPre + "1.png" (count - 1), while the new piece shows
                // "2.png" and tilts 70 degrees the other way from the previous piece.
                m_cutTargetFruit.GetComponent<DynamicAsset>().url = m_pathPre + (m_cutCount - 1) + ".png";
                GameObject tmp = Instantiate(Resources.Load("soltevan/Prefab/SpriteDynamic") as GameObject);
                tmp.name = "piece";
                tmp.transform.SetParent(transform, false);
                tmp.transform.position = GetNextCutWorldPos() + new Vector3(0.3f, 0);
                tmp.transform.localScale = new Vector3(-1, 1);
                tmp.GetComponent<SpriteRenderer>().sortingOrder = 2;
                tmp.GetComponent<DynamicAsset>().url = m_pathPre + (m_cutCount - 1 + 1) + ".png";
                tmp.transform.DOLocalRotate(new Vector3(0, 0, 70), 0.3f, RotateMode.Fast);
            }


        }
        else if (m_fruitType == FruitType.Leaf)
        {
            Transform tmpTargetTrans2;
            tmpTargetTrans2 = m_cutTargetFruit.transform.Find("1");

            if (tmpTargetTrans2)
            {
                // Leaf has a single child "1" that slides 8 units right, clearing it away from the
                // fruit.
                tmpTargetTrans2.DOMoveX(tmpTargetTrans2.position.x + 8, 0.5f);
            }
        }
        m_cutCount++;
        // Checked after the increment, so with m_cutStep 3 the callback fires on the third call.
        if (m_cutCount == m_cutStep && onCutFinishCallback != null)
        {
            onCutFinishCallback();
        }
    }
    /// <summary>
    /// Returns the world point for the cut about to be made, based on the current m_cutCount.
    /// </summary>
    public Vector3 GetNextCutWorldPos()
    {
        Vector3 tmpVec = m_cutTargetFruit.transform.position;
        if (m_fruitType == FruitType.Mint)
        {
            // For Mint only count 1 is shifted 1.2 right; counts 0 and 2 use the fruit's own
            // position.
            if (m_cutCount > 0 && m_cutCount < 2)
            {
                tmpVec.x = tmpVec.x + 1.2f;

            }
        }
        else if (m_fruitType == FruitType.Leaf)
        {
            tmpVec.y = tmpVec.y + 0.5f;
        }
        else
        {
            string tmpName;
            if (m_invert)
            {
                tmpName = (m_cutStep - m_cutCount).ToString();
            }
            else
            {
                tmpName = m_cutCount.ToString();
            }
            Transform tmpTargetTrans = m_cutTargetFruit.transform.Find(tmpName);
            Debug.Log("===================trans========="+ tmpName);
            if (tmpTargetTrans)
            {
                float width = tmpTargetTrans.GetComponent<SpriteRenderer>().size.x;
                // Places cuts evenly across the current piece's SpriteRenderer width w, from its
                // right edge. The offset is w/2 - w/(m_cutStep + 1) * (m_cutCount + 1). With w 4
                // and m_cutStep 3 this gives +1, 0 and -1 from each piece's centre.
                tmpVec = tmpTargetTrans.position + new Vector3(width / 2 - width / (m_cutStep + 1) * (m_cutCount + 1), 0);
            }
        }
        return tmpVec;
    }
}
