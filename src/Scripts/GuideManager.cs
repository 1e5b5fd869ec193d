/*
 * Shows looping on-screen hint sprites (a moving or tapping hand, pulsing arrows, a fading image)
 * as children of one persistent singleton object, and removes them again by name. Awake preloads
 * textures through SpriteLoader into a name-keyed sprite cache. Each Show method reads its sprite
 * from that cache, builds a SpriteRenderer object on the "Guide" sorting layer, and drives it with
 * an endlessly looping DOTween Sequence. Each hint is filed under one key in one of two object
 * maps and in the shared sequence map, so the Remove methods can kill the sequence and destroy the
 * object together. With clean=true a hint replaces earlier hints of its kind under its bare name;
 * with clean=false it is added beside them under the name plus a counter.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class GuideManager : MonoBehaviour {
    /// <summary>
    /// Set by the first Awake to run; any later instance destroys itself.
    /// </summary>
    private static GuideManager m_instance;
    /// <summary>
    /// Hints shown with clean=false, keyed by kind name plus a number from GetGuideCount, e.g.
    /// "finger_move0", "finger_move1".
    /// </summary>
    private Dictionary<string,GameObject> m_guidesListCommon = new Dictionary<string, GameObject>();
    /// <summary>
    /// Hints shown with clean=true, keyed by the bare kind name, so there is at most one per kind.
    /// </summary>
    private Dictionary<string, GameObject> m_guidesList = new Dictionary<string, GameObject>();
    /// <summary>
    /// Looping sequence of every hint in either map, stored under the same key as its object; that
    /// key is also set as the sequence's DOTween id.
    /// </summary>
    private Dictionary<string, Sequence> m_sequenceList = new Dictionary<string, Sequence>();
    /// <summary>
    /// Keyed by the name passed to LoadTexute, not the full path, so loading the same name from
    /// another folder replaces the entry.
    /// </summary>
    private Dictionary<string, Texture2D> cacheTexture2D = new Dictionary<string, Texture2D>();
    private Dictionary<string, Sprite> cacheSprite = new Dictionary<string, Sprite>();
    /// <summary>
    /// Indexed by (int)Direction, so its order must match the Direction enum.
    /// </summary>
    private string[] suf = { "left", "right", "up", "down" };

    public enum Direction
    {
        left,
        right,
        up,
        down
    }
   

    public static GuideManager Instance
    {
        get
        {
            // AddComponent runs Awake at once, which stores the new component in m_instance, so
            // the returned component is the singleton.
            if (m_instance == null)
            {
                GameObject guide = new GameObject("[Guide]");
                return guide.AddComponent<GuideManager>();
            }
            return m_instance;
        }
    }
   
    void Awake()
    {
        // A second manager, for example one that is already in a reloaded scene, is destroyed, so
        // only the first one keeps the caches and hints.
        if (m_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        m_instance = this;
        // Kept across scene loads, so hints and caches survive a scene change until
        // RemoveAllGuides or Destroy is called.
        DontDestroyOnLoad(gameObject);
        // The Show methods look these names up in cacheSprite; any other name, such as "finger3_1"
        // used by ShowGuideClick, must be loaded with LoadTexute before that Show call.
        string pathPre = "ccats/public/guide/";
        LoadTexute(pathPre,"hand", SpriteLoader.ResourceType.Resources);
        LoadTexute(pathPre, "click", SpriteLoader.ResourceType.Resources);
        LoadTexute(pathPre, "click1", SpriteLoader.ResourceType.Resources);
        LoadTexute(pathPre, "click2", SpriteLoader.ResourceType.Resources);
        LoadTexute(pathPre, "click3", SpriteLoader.ResourceType.Resources);
        LoadTexute(pathPre, "arrow1", SpriteLoader.ResourceType.Resources);
        LoadTexute(pathPre, "arrow2", SpriteLoader.ResourceType.Resources);
        LoadTexute(pathPre, "shake", SpriteLoader.ResourceType.Resources);
        LoadTexute(pathPre, "tilt", SpriteLoader.ResourceType.Resources);
    }


    void Start () {
	}
	
	void Update () {
    }

    public void LoadTexute(string name, SpriteLoader.ResourceType type = SpriteLoader.ResourceType.Resources)
    {
        // With no prefix, the path is the name itself.
        LoadTexute(string.Empty, name, type);
    }
    public void LoadTexute(string pathPre,string name, SpriteLoader.ResourceType type = SpriteLoader.ResourceType.Resources)
    {
        // Resources paths carry no extension; StreamingAssets paths need the file's ".png"
        // extension.
        string path = pathPre + name;
        if (type == SpriteLoader.ResourceType.StreamingAssets)
        {
            path = pathPre + name + ".png";
        }
        Debug.Log("==========load texture " + path);
        // The caches are filled only in this callback, so a Show call that reads the sprite before
        // it has run finds no dictionary key and throws.
        StartCoroutine(SpriteLoader.LoadTexture(type, path, (Texture2D txt) =>
        {
            if (cacheTexture2D.ContainsKey(name))
            {
                cacheTexture2D[name] = txt;
            }
            else
            {
                cacheTexture2D.Add(name, txt);
            }

            // Loading a name again replaces both the texture and the sprite built from it.
            if (cacheSprite.ContainsKey(name))
            {
                // The pivot is at the texture centre, so a hint's position is the middle of its
                // image.
                cacheSprite[name] = Sprite.Create(txt, new Rect(0, 0, txt.width, txt.height), Vector2.one * 0.5f);
            }
            else
            {
                cacheSprite.Add(name, Sprite.Create(txt, new Rect(0, 0, txt.width, txt.height), Vector2.one * 0.5f));
            }
            Debug.Log("==========load texture " + path + "   ==finished");
        }
        ));
    }






    /// <summary>
    /// Returns the first free number for a clean=false key. It starts from the count of keys that
    /// contain name anywhere, then steps past taken keys. With "finger_move0" and "finger_move2"
    /// stored, the count is 2; "finger_move2" exists, so it returns 3.
    /// </summary>
    private int GetGuideCount(string name)
    {
        int count = 0;

        foreach (string key in m_guidesListCommon.Keys)
        {
            if (key.IndexOf(name) >= 0)
            {
                count++;
            }
        }
        while (m_guidesListCommon.ContainsKey(name + count))
            count++;
        return count;
    }

    /// <summary>
    /// 清除辅助
    /// </summary>
    /// <param name="name"></param>
    public void RemoveGuide(string name,int index = -1)
    {
        // With an index, only the clean=false hint stored as name+index is removed; clean=true
        // hints are left alone.
        if (index >= 0)
        {
            string key = name + index;
            if (m_guidesListCommon.ContainsKey(key))
            {
                if (m_sequenceList.ContainsKey(key))
                {
                    Sequence s = m_sequenceList[key];
                    // Kills the sequence, then any tween that still carries the key as its DOTween
                    // id.
                    s.Pause().Kill(false);
                    DOTween.Kill(key);
                    m_sequenceList.Remove(key);
                    Debug.Log("=======Remove sequenece======" + key);
                }
                Debug.Log("=======RemoveGuide======" + key);
                GameObject guide = m_guidesListCommon[key];
                Destroy(m_guidesListCommon[key]);
                m_guidesListCommon.Remove(key);
            }
        }
        else
        {
            // Without an index, the clean=true hint of this kind is removed first, then
            // clean=false hints whose key contains name.
            if (m_guidesList.ContainsKey(name))
            {
                if (m_sequenceList.ContainsKey(name))
                {
                    Sequence s = m_sequenceList[name];
                    s.Kill(false);
                    m_sequenceList.Remove(name);
                }
                Debug.Log("=======RemoveGuide======" + name);
                GameObject guide = m_guidesList[name];
                Destroy(guide);
                m_guidesList.Remove(name);
            }
            // Keys are collected here and removed after the loop because a Dictionary can't be
            // changed while it is being enumerated.
            List<string> removenames = new List<string>();
            foreach (KeyValuePair<string, GameObject> kv in m_guidesListCommon)
            {
                string key = kv.Key;
                // This is a substring match, so name also matches any longer key that contains it.
                if (key.IndexOf(name) >= 0)
                {
                    if (m_sequenceList.ContainsKey(key))
                    {
                        Sequence s = m_sequenceList[key];
                        s.Kill(false);
                        removenames.Add(key);
                    }
                    m_sequenceList.Remove(key);
                    GameObject guide = m_guidesListCommon[key];
                    Destroy(guide);
                }
            }
            foreach (string key in removenames)
            {
                Debug.Log("=======RemoveGuide======" + name);
                m_guidesListCommon.Remove(key);
            }
        }
        
    }
    /// <summary>
    /// Each wrapper passes the same key name its Show method uses, so the two must stay in step.
    /// </summary>
    public void RemoveGuideMove(int index = -1)
    {
        string name = "finger_move";
        RemoveGuide(name, index);
    }
    public void RemoveGuideDisplay(int index = -1)
    {
        string name = "display";
        RemoveGuide(name, index);
    }
    public void RemoveGuideArrow(int index = -1, Direction direction = Direction.left)
    {
        // Only arrows of the given direction are removed, e.g. Direction.up gives "arrow_up".
        string name = "arrow_" + suf[(int)direction];
        RemoveGuide(name, index);
    }
    public void RemoveGuideTouch(int index = -1)
    {
        string name = "finger_touch";
        RemoveGuide(name, index);
    }
    public void RemoveGuideClick(int index = -1)
    {
        string name = "finger_click";
        RemoveGuide(name, index);
    }



    /// <summary>
    /// 手指移动辅助
    /// </summary>
    /// <param name="path"></param>
    /// <param name="begin"></param>
    /// <param name="end"></param>
    /// <param name="clean"></param>
    /// <param name="delay"></param>
    public void ShowGuideMove(string path, Vector3 begin, Vector3 end,bool clean = true, float delay = 0, float alpha = 1,float scale = 1,Vector2 delt = default(Vector2))
    {
        // Loops a sprite from begin to end. path must be an already loaded cacheSprite key, alpha
        // sets opacity, scale sets uniform scale, and delt shifts both points by that fraction of
        // the renderer's size.
        Debug.Log("========ShowGuideMove===" + delt);
        string name = "finger_move";
        if (clean)
        {
            // Destroys the earlier clean=true move hint and every clean=false move hint, which
            // frees the bare key for the Add below.
            RemoveGuideMove();
        }
        // Counted after the removal, so numbering continues from the keys still present.
        int count = GetGuideCount(name);
        GameObject guide = new GameObject(name);
        SpriteRenderer sp = guide.AddComponent<SpriteRenderer>();
        sp.sortingLayerName = "Guide";
        guide.transform.SetParent(transform, false);
        guide.GetComponent<SpriteRenderer>().sprite = cacheSprite[path];
        Color color = guide.GetComponent<SpriteRenderer>().color;
        color.a = alpha;
        guide.GetComponent<SpriteRenderer>().color = color;
        guide.transform.localScale = new Vector3(scale, scale, scale);
        Vector2 size = guide.GetComponent<SpriteRenderer>().size;
        
        // With delt (0.4, -0.41) and a size of (2, 2), both points move by (0.8, -0.82).
        begin += new Vector3(delt.x * size.x, delt.y * size.y);
        end += new Vector3(delt.x*size.x, delt.y * size.y);
        if (clean)
        {
            m_guidesList.Add(name, guide);
        }
        else
        {
            m_guidesListCommon.Add(name + count, guide);
        }
        guide.transform.position = begin;
        // One loop is a 0.5 s pause, a 1 s move, a 0.5 s pause, then hidden for 2.5 s and shown
        // again back at begin: 4.5 s before the next pass.
        Sequence sq = DOTween.Sequence();
        sq.AppendInterval(0.5f);
        sq.Append(guide.transform.DOMove(end, 1.0f));
        sq.AppendInterval(0.5f);
        sq.AppendCallback(() =>
        {
            guide.GetComponent<SpriteRenderer>().enabled = false;
        });
        sq.AppendInterval(2.5f);
        sq.AppendCallback(() =>
        {
            guide.GetComponent<SpriteRenderer>().enabled = true;
            // Moved back to begin because the move tween left it at end.
            guide.transform.position = begin;
        });
        if (delay > 0)
        {
            // The delay is prepended inside the sequence, so it is repeated on every loop, not
            // only the first.
            sq.PrependInterval(delay);
        }
        // -1 loops forever; the hint stays until a Remove method kills its sequence.
        sq.SetLoops(-1);
        
        if (clean)
        {
            // The id matches the map key, so DOTween.Kill(key) in RemoveGuide reaches this
            // sequence.
            sq.SetId(name);
            m_sequenceList.Add(name, sq);
        }
        else
        {
            sq.SetId(name + count);
            m_sequenceList.Add(name + count, sq);
        }
        

    }
    public void ShowGuideMove(Vector3 begin, Vector3 end, bool clean = true, float delay = 0)
    {
        // Uses the preloaded "hand" sprite, shifted by 0.4 of its width to the right and 0.41 of
        // its height down.
        ShowGuideMove("hand", begin, end, clean, delay,1,1,new Vector2(0.4f,-0.41f));
    }


    /// <summary>
    /// 左/右箭头提示
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="direction"></param>
    /// <param name="clean">是否和其他guide共存</param>
    /// <param name="delay"></param>
    public void ShowGuideArrow(Vector3 pos, Direction direction = Direction.left, bool clean = true, float delay = 0)
    {
        string name = "arrow_" + suf[(int)direction];
        if (clean)
        {
            RemoveGuideArrow(-1, direction);
        }
        int count = GetGuideCount(name);
        GameObject guide = new GameObject(name);
        SpriteRenderer sp = guide.AddComponent<SpriteRenderer>();
        sp.sortingLayerName = "Guide";
        guide.transform.SetParent(transform, false);
        // Horizontal arrows use "arrow1" and vertical ones use "arrow2"; right and down reuse the
        // same image mirrored by flipX.
        if (direction == Direction.left)
        {
            guide.GetComponent<SpriteRenderer>().sprite = cacheSprite["arrow1"];
        }
        else if (direction == Direction.right)
        {
            guide.GetComponent<SpriteRenderer>().sprite = cacheSprite["arrow1"];
            guide.GetComponent<SpriteRenderer>().flipX = true;
        }
        else if (direction == Direction.up)
        {
            guide.GetComponent<SpriteRenderer>().sprite = cacheSprite["arrow2"];
        }
        else if (direction == Direction.down)
        {
            guide.GetComponent<SpriteRenderer>().sprite = cacheSprite["arrow2"];
            guide.GetComponent<SpriteRenderer>().flipX = true;
        }
        if (clean)
        {
            m_guidesList.Add(name, guide);
        }
        else
        {
            m_guidesListCommon.Add(name + count, guide);
        }
        
        guide.transform.position = pos;
        Sequence seq = DOTween.Sequence();
        // This sets DOTween's global safe mode, which affects every tween, not just this one.
        DOTween.useSafeMode = true;
        // Two pulses to 1.1 and back at 1 s per step, then 2.5 s hidden: 6.5 s per loop.
        seq.Append(guide.transform.DOScale(1.1f, 1.0f).SetEase(Ease.InOutBack));
        seq.Append(guide.transform.DOScale(1.0f, 1.0f));
        seq.Append(guide.transform.DOScale(1.1f, 1.0f).SetEase(Ease.InOutBack));
        seq.Append(guide.transform.DOScale(1.0f, 1.0f));
        seq.AppendCallback(() =>
        {
            guide.GetComponent<SpriteRenderer>().enabled = false;
        });
        seq.AppendInterval(2.5f);
        seq.AppendCallback(() =>
        {
            guide.GetComponent<SpriteRenderer>().enabled = true;
            Debug.Log("===========ShowGuideTouch======" + seq.id);
        });
        if (delay > 0)
        {
            seq.PrependInterval(delay);
        }
        seq.SetLoops(-1);
        
        if (clean)
        {
            seq.SetId(name);
            m_sequenceList.Add(name, seq);
        }
        else
        {
            seq.SetId(name + count);
            m_sequenceList.Add(name + count, seq);
        }
       
    }


    /// <summary>
    ///     物体展示辅助 
    /// </summary>
    /// <param name="path"></param>
    /// <param name="pos"></param>
    /// <param name="clean"></param>
    /// <param name="delay"></param>
    public void ShowGuideDisplay(string path, Vector3 pos, bool clean = true, float delay = 0,Vector2 delt = default(Vector2),Vector3 rotation = default(Vector3))
    {
        // rotation is applied as Euler angles; the object starts fully transparent and fades in
        // and out.
        Debug.Log("========ShowGuideShake===" + delt);
        string name = "display";
        if (clean)
        {
            RemoveGuideDisplay();
        }
        int count = GetGuideCount(name);
        GameObject guide = new GameObject(name);
        SpriteRenderer sp = guide.AddComponent<SpriteRenderer>();
        sp.sortingLayerName = "Guide";
        guide.transform.SetParent(transform, false);
        guide.GetComponent<SpriteRenderer>().sprite = cacheSprite[path];
        guide.transform.eulerAngles = rotation; 
        Color color = guide.GetComponent<SpriteRenderer>().color;
        color.a = 0;
        guide.GetComponent<SpriteRenderer>().color = color;
        Vector2 size = guide.GetComponent<SpriteRenderer>().size;
        // Same offset as ShowGuideMove: delt times the renderer size on each axis.
        pos += new Vector3(delt.x * size.x, delt.y * size.y);
        if (clean)
        {
            m_guidesList.Add(name, guide);
        }
        else
        {
            m_guidesListCommon.Add(name + count, guide);
        }
        guide.transform.position = pos;
        Sequence sequence = DOTween.Sequence();
        // One loop is a 0.3 s fade-in, a 3 s hold, a 0.3 s fade-out and 3 s unseen: 6.6 s.
        sequence.Append(guide.GetComponent<SpriteRenderer>().DOFade(1, 0.3f));
        sequence.AppendInterval(3.0f);
        sequence.Append(guide.GetComponent<SpriteRenderer>().DOFade(0, 0.3f));
        sequence.AppendInterval(3.0f);
        if (delay > 0)
        {
            sequence.PrependInterval(delay);
        }
        sequence.SetLoops(-1);
        if (clean)
        {
            sequence.SetId(name);
            m_sequenceList.Add(name, sequence);
        }
        else
        {
            sequence.SetId(name + count);
            m_sequenceList.Add(name + count, sequence);
        }
    }

    /// <summary>
    /// 辅助点击
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="clean">是否和其他guide共存</param>
    /// <param name="delay"></param>
    public void ShowGuideTouch(Vector3 pos, bool clean = true, float delay = 0)
    {
        // Shows the "hand" sprite tapping at pos, with a pulsing "click" circle under the
        // fingertip.
        string name = "finger_touch";
        if (clean)
        {
            RemoveGuideTouch();
        }
        int count = GetGuideCount(name);
        GameObject guide = new GameObject(name);
        SpriteRenderer sp = guide.AddComponent<SpriteRenderer>();
        sp.sortingLayerName = "Guide";
        guide.transform.SetParent(transform, false);
        guide.GetComponent<SpriteRenderer>().sprite = cacheSprite["hand"];

        if (clean)
        {
            m_guidesList.Add(name, guide);
        }
        else
        {
            m_guidesListCommon.Add(name + count, guide);
        }
        Vector2 size = guide.GetComponent<SpriteRenderer>().size;
        // Subtracting (-0.4w, 0.41h) places the hand 0.4 of its width right of pos and 0.41 of its
        // height below it, matching ShowGuideMove's default offset.
        guide.transform.position = pos-new Vector3(-0.4f*size.x,0.41000003f*size.y);

        GameObject cirlce = new GameObject("circle_click");
        SpriteRenderer circleSp = cirlce.AddComponent<SpriteRenderer>();
        circleSp.sortingLayerName = "Guide";
        // Drawn behind the hand on the same sorting layer.
        circleSp.sortingOrder = -1;
        // The circle is a child of the hand, so destroying the hand also removes it.
        cirlce.transform.SetParent(guide.transform, false);
        // Undoes the hand's offset, so with the hand at scale 1 the circle sits on pos itself.
        cirlce.transform.localPosition = new Vector3(-0.4f * size.x, 0.41000003f * size.y);
        cirlce.GetComponent<SpriteRenderer>().sprite = cacheSprite["click"];

        Sequence sequence = DOTween.Sequence();
        DOTween.useSafeMode = true;
        // Two 1.3× pulses of the circle take 4 s; both are then hidden for 2.5 s and shown, still,
        // for 2.5 s more: 9 s per loop.
        sequence.Append(cirlce.transform.DOScale(1.3f, 1.0f).SetEase(Ease.InOutBack));
        sequence.Append(cirlce.transform.DOScale(1.0f, 1.0f));
        sequence.Append(cirlce.transform.DOScale(1.3f, 1.0f).SetEase(Ease.InOutBack));
        sequence.Append(cirlce.transform.DOScale(1.0f, 1.0f));
        sequence.AppendCallback(() =>
        {
            guide.GetComponent<SpriteRenderer>().enabled = false;
            cirlce.GetComponent<SpriteRenderer>().enabled = false;
        });
        sequence.AppendInterval(2.5f);
        sequence.AppendCallback(() =>
        {
            guide.GetComponent<SpriteRenderer>().enabled = true;
            cirlce.GetComponent<SpriteRenderer>().enabled = true;
        });
        sequence.AppendInterval(2.5f);
        if (delay > 0)
        {
            sequence.PrependInterval(delay);
        }
        sequence.SetLoops(-1);
        if (clean)
        {
            sequence.SetId(name);
            m_sequenceList.Add(name, sequence);
        }
        else
        {
            sequence.SetId(name + count);
            m_sequenceList.Add(name + count, sequence);
        }
    }



   
    /// <summary>
    /// Plays a two-frame finger press at pos and then grows a "click" circle. Awake does not
    /// preload "finger3_1", so it must already be in cacheSprite.
    /// </summary>
    public void ShowGuideClick(Vector3 pos, bool clean = true, float delay = 0)
    {
        string name = "finger_click";
        if (clean)
        {
            RemoveGuideClick();
        }
        int count = GetGuideCount(name);
        GameObject guide = new GameObject(name);
        SpriteRenderer sp = guide.AddComponent<SpriteRenderer>();
        sp.sortingLayerName = "Guide";
        guide.transform.SetParent(transform, false);
        guide.GetComponent<SpriteRenderer>().sprite = cacheSprite["finger3_1"];

        GameObject cirlce = new GameObject("circle");
        SpriteRenderer circleSp = cirlce.AddComponent<SpriteRenderer>();
        circleSp.sortingLayerName = "Guide";
        circleSp.sortingOrder = -1;
        cirlce.transform.SetParent(guide.transform, false);
        // A fixed local offset, not scaled by sprite size as in ShowGuideTouch.
        cirlce.transform.localPosition = new Vector3(-0.2f, -0.5f);
        cirlce.GetComponent<SpriteRenderer>().sprite = cacheSprite["click"];

        if (clean)
        {
            m_guidesList.Add(name, guide);
        }
        else
        {
            m_guidesListCommon.Add(name + count, guide);
        }
        guide.transform.position = pos;
        AnimationHelp animation = guide.AddComponent<AnimationHelp>();
        string[] paths = { "finger3_1", "finger3_2" };
        animation.SetDatas(paths, AnimationHelp.ResourceType.Resources, 0.3f, false, false);

        // The circle starts invisible at one tenth of its size; color is captured by the callback
        // below and reused to reset it each loop.
        Color color = cirlce.GetComponent<SpriteRenderer>().color;
        color.a = 0;
        cirlce.GetComponent<SpriteRenderer>().color = color;
        cirlce.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        Sequence sequence = DOTween.Sequence();
        DOTween.useSafeMode = true;
        // One loop starts the press animation; 0.6 s later the circle fades in and grows to full
        // size together over 0.2 s (Join). It stays for 2 s, then the finger is hidden and the
        // circle reset, followed by a 2.5 s gap before the finger shows again: 5.3 s in all.
        sequence.AppendCallback(() =>
        {
            animation.PlayAnimation();
        });
        sequence.AppendInterval(0.6f);
        sequence.Append(cirlce.GetComponent<SpriteRenderer>().DOFade(1, 0.2f));
        sequence.Join(cirlce.transform.DOScale(1, 0.2f));
        sequence.AppendInterval(2.0f);
        sequence.AppendCallback(() =>
        {
            guide.GetComponent<SpriteRenderer>().enabled = false;
            color.a = 0;
            cirlce.GetComponent<SpriteRenderer>().color = color;
            cirlce.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        });
        sequence.AppendInterval(2.5f);
        sequence.AppendCallback(() =>
        {
            guide.GetComponent<SpriteRenderer>().enabled = true;
            guide.transform.position = pos;
        });
        if (delay > 0)
        {
            sequence.PrependInterval(delay);
        }
        sequence.SetLoops(-1);
        if (clean)
        {
            sequence.SetId(name);
            m_sequenceList.Add(name, sequence);
        }
        else
        {
            sequence.SetId(name + count);
            m_sequenceList.Add(name + count, sequence);
        }

    }


    /// <summary>
    /// 清除所有guide
    /// </summary>
    public void RemoveAllGuides()
    {
        
        // Kills every sequence, then destroys every child of this object. That covers all hints,
        // since each Show method parents its object here.
        if (m_sequenceList.Keys.Count > 0)
        {
            foreach (KeyValuePair<string, Sequence> kv in m_sequenceList)
            {
                string name = kv.Key;
                Debug.Log("=====Kill======" + name);
                Sequence s = kv.Value;
                s.Kill(false);
            }
        }
        m_sequenceList.Clear();
        Debug.Log("========RemoveAllGuides===");
        // Destroy is deferred to the end of the frame, so the children stay in place while they
        // are being iterated.
        foreach (Transform c in transform)
        {
            GameObject.Destroy(c.gameObject);
        }
        m_guidesList.Clear();
        m_guidesListCommon.Clear();
        Debug.Log("========RemoveAllGuides  finish===");
    }


    /// <summary>
    /// Destroying the manager's object also destroys every hint under it. m_instance then compares
    /// equal to null, so the next Instance access creates a new manager.
    /// </summary>
    public void Destroy()
    {
        cacheTexture2D.Clear();
        GameObject.Destroy(gameObject);
    }
}
