/*
 * Drives a Bones2D armature character: it switches the animation state, swaps the drawn face for a
 * photo, and places a food object in the left hand. Start caches the sorting layer and the
 * left-hand slot. HideFace collects the face slots on its first successful call and reuses them
 * afterwards. ChangeHead must run before ShowHead, TakePhoto or UpdateSortName can touch the
 * photo, because it is what sets m_cameraHead. Each Role method returns early while the component
 * is disabled. Otherwise it either toggles animator bools named by the constants or plays a fixed
 * animator state.
 */
using UnityEngine;
using System.Collections.Generic;
using Bones2D;

public class RoleAnimation : MonoBehaviour
{
    /// <summary>
    /// Animator bool parameter names; m_curState holds the one most recently set to true.
    /// </summary>
    public const string eStatic = "Static";
    public const string eStand = "Stand";
    public const string eRun = "Run";
    public const string eKiss = "Kiss";
    public const string eGood = "Good";
    public const string ePerfect = "Perfect";

    public int m_index;
    private string m_curState;
    private string m_sortName;
    private GameObject m_cameraHead;
    private GameObject m_leftHand;
    private GameObject m_head;
    private GameObject m_food;
    /// <summary>
    /// When false, the Role methods skip the bools and call animator.Play with a fixed state name
    /// instead.
    /// </summary>
    public bool m_useAnimation = true;

    /// <summary>
    /// Face slots collected by the first HideFace call that finds any; while the list stays empty,
    /// every call rescans the slots.
    /// </summary>
    private List<GameObject> m_headList = new List<GameObject>();

    /// <summary>
    /// Substrings searched for in slot names; only a match on index 0 ("head") sets m_head.
    /// </summary>
    string[] m_faceStrings={"head","mouth","nose","eye"};

    // Use this for initialization
    void Start()
    {
        m_sortName = gameObject.GetComponent<Armature>().sortingLayerName;

        // If several slot names contain "hand3_l1", the last one wins.
        foreach (Slot slot in gameObject.GetComponent<Armature>().slots)
        {
            Transform child = slot.transform;
            if (child.name.IndexOf("hand3_l1") != -1)
            {
                m_leftHand = child.gameObject;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    void DisplayState()
    {
    }

    /// <summary>
    /// Keeps the armature and an attached photo on the same sorting layer, whether the photo
    /// renders through a SpriteRenderer or a Canvas.
    /// </summary>
    public void UpdateSortName(string sortName)
    {
        m_sortName = sortName;
        gameObject.GetComponent<Bones2D.Armature>().sortingLayerName = m_sortName;
        if (m_cameraHead)
        {
            if (m_cameraHead.GetComponent<SpriteRenderer>())
            {
                m_cameraHead.GetComponent<SpriteRenderer>().sortingLayerName = m_sortName;
            }
            if (m_cameraHead.GetComponent<Canvas>())
            {
                m_cameraHead.GetComponent<Canvas>().sortingLayerName = m_sortName;
            }
        }
    }

    public void HideFace(bool hide = true)
    {
        if (m_headList.Count>0)
        {
            foreach (GameObject child in m_headList)
            {
                // On the head slot, only children with a MeshRenderer are toggled, so a photo
                // parented there by ChangeHead stays visible when the face is hidden.
                if (child==m_head)
                {
                    foreach(Transform aa in child.transform)
                    {
                        Debug.LogError("======1111="+aa.name);
                        if(aa.GetComponent<MeshRenderer>()!=null)
                        {
                            Debug.LogError("======1111="+hide);
                            aa.gameObject.SetActive(!hide);
                        }
                    }
                }
                else
                {
                    child.SetActive(!hide);
                }
            }
        }
        else
        {
            Armature armature = this.gameObject.GetComponent<Bones2D.Armature>();

            foreach (Slot slot in armature.slots)
            {
                Transform child = slot.transform;
                // A slot whose name contains several of the substrings is added to m_headList once
                // per match. A "head" match sets m_head and toggles only mesh children, while any
                // other match toggles the whole slot.
                for (int i = 0; i < m_faceStrings.Length; i++)
                {
                    if (child.name.IndexOf(m_faceStrings[i]) != -1)
                    {
                        m_headList.Add(child.gameObject);
                        if (i == 0)
                        {
                            m_head = child.gameObject;
                            foreach(Transform aa in child.transform)
                            {
                                if(aa.GetComponent<MeshRenderer>()!=null)
                                {
                                    aa.gameObject.SetActive(!hide);
                                }
                            }
                        }
                        else 
                        {
                            child.gameObject.SetActive(!hide);
                        }
                            
                    }
                }
            }
        }
	}

	/// <summary>
	/// Does nothing beyond hiding the face if no "head" slot exists. The photo copies the position
	/// and rotation of the head slot's first child and multiplies its x and y scale by that
	/// child's. For example, photo scale (2, 2, 1) and head scale (0.5, 0.4, 1) give (1, 0.8, 1),
	/// with z taken from the head.
	/// </summary>
	public void ChangeHead(GameObject photo){
        HideFace();
        Debug.LogError("=======ChangeHead===head===+"+m_head);
		if (m_head)
		{
            // SetParent with worldPositionStays false keeps local values, so the transform copy
            // below is relative to the head slot.
            photo.transform.SetParent(m_head.transform, false);
            m_cameraHead = photo;
			if( m_head.transform.childCount>0)
			{
				var head = m_head.transform.GetChild(0);
				if (head != null)
				{
					photo.transform.localPosition = head.localPosition;
					photo.transform.localEulerAngles = head.localEulerAngles;
					photo.transform.localScale = new Vector3(photo.transform.localScale.x * head.localScale.x, photo.transform.localScale.y * head.localScale.y, head.localScale.z);
				}
			}
        }
	}

	/// <summary>
	/// Hides the drawn face and reactivates the photo, if ChangeHead has set one.
	/// </summary>
	public void ShowHead(){
        HideFace();
		if(m_cameraHead)
		{
			m_cameraHead.SetActive(true);
		}
	}

    public void TakePhoto(Texture2D txt)
    {
        HideFace();
            Debug.LogError("==========="+m_index);
        if (m_cameraHead)
        {
            // The photo object needs a RawImage whose material has a _FaceTex property. The
            // texture is set both there and as the RawImage's own texture.
            m_cameraHead.GetComponent<UnityEngine.UI.RawImage>().material.SetTexture("_FaceTex", txt);
            m_cameraHead.GetComponent<UnityEngine.UI.RawImage>().texture = txt;
        }
    }

    public void AddFood(GameObject food)
    {
        // The previous food is destroyed first, so the hand holds one tracked food. Without a
        // left-hand slot, the new food is neither parented nor tracked.
        RemoveFood();
            Debug.LogError("=========11111");
        if (m_leftHand)
        {
            m_food = food;
            // Rotation and scale come from the hand slot's first child, with x and y scale
            // multiplied as in ChangeHead.
            if (m_leftHand.transform.childCount>0)
            {
                Transform sprite_poker = m_leftHand.transform.GetChild(0);
                food.transform.localPosition = Vector3.zero;
                if (sprite_poker != null)
                {
                    food.transform.localPosition = Vector3.zero;
                    food.transform.localEulerAngles = sprite_poker.localEulerAngles;
                    food.transform.localScale = new Vector3(food.transform.localScale.x * sprite_poker.localScale.x, food.transform.localScale.y * sprite_poker.localScale.y, sprite_poker.localScale.z);
                    if (food.GetComponent<SortLayerManager>())
                    {
                        // The food is drawn 10 sorting orders above the hand sprite on its layer,
                        // either through SortLayerManager or through its SpriteRenderer.
                        food.GetComponent<SortLayerManager>().SetSortLayer(sprite_poker.GetComponent<SpriteFrame>().sortingLayerName);
                        food.GetComponent<SortLayerManager>().AddSortLayerIndex(10);
                    }
                    else if (food.GetComponent<SpriteRenderer>())
                    {
                        food.GetComponent<SpriteRenderer>().sortingLayerName = sprite_poker.GetComponent<SpriteFrame>().sortingLayerName;
                        food.GetComponent<SpriteRenderer>().sortingOrder = sprite_poker.GetComponent<SpriteFrame>().sortingOrder + 10;
                    }
                    
                }
            }  
            else
            {
                food.transform.localPosition = Vector3.zero;  
            }
              // Parenting comes after the local values are set; with worldPositionStays false,
              // those values stay relative to the hand.
              food.transform.SetParent(m_leftHand.transform, false);
        }
    }

    public void RemoveFood()
    {
        if (m_food)
        {
            GameObject.Destroy(m_food);
        }
    }

    public void RoleStatic()
    {
        if (!enabled)
        {
            return;
        }
        Armature armature = this.gameObject.GetComponent<Armature>();
        if (m_useAnimation)
        {
            // Clears the previous state's bool so that only Static is true afterwards; this is
            // skipped when the state already is Static.
            if (m_curState != eStatic)
                armature.animator.SetBool(m_curState,false);
            armature.animator.SetBool(eStatic, true);
            m_curState = eStatic;
	        DisplayState();
        }
        else
        {
            armature.animator.StopPlayback();
            armature.animator.Play("1");
        }
    }

    public void RoleStand()
    {
        if (!enabled)
        {
            return;
        }
        Armature armature = this.gameObject.GetComponent<Armature>();
        if (m_useAnimation)
        {
            // Example: from Run, this sets Static and Run false and Stand true, then records Stand
            // as the current state.
            armature.animator.SetBool(eStatic, false);
            armature.animator.SetBool(m_curState, false);
            armature.animator.SetBool(eStand, true);
            m_curState = eStand;
            DisplayState();
        }
        else
        {
            armature.animator.StopPlayback();
            armature.animator.Play("2");
        }
    }

    public void RoleRun()
    {
        if (!enabled)
        {
            return;
        }
        Armature armature = this.gameObject.GetComponent<Armature>();
        if (m_useAnimation)
        {
            armature.animator.SetBool(m_curState, false);
            armature.animator.SetBool(eStatic, false);
            armature.animator.SetBool(eRun, true);
            m_curState = eRun;
            DisplayState();
        }
        else
        {
            armature.animator.StopPlayback();
            armature.animator.Play("3");
        }
    }

    public void RoleKiss()
    {
        if (!enabled)
        {
            return;
        }
        Armature armature = this.gameObject.GetComponent<Armature>();
        if (m_useAnimation)
        {
            armature.animator.SetBool(m_curState, false);
            armature.animator.SetBool(eStatic, false);
            armature.animator.SetBool(eKiss, true);
            m_curState = eKiss;
            DisplayState();
        }
        else
        {
            armature.animator.StopPlayback();
            armature.animator.Play("4");
        }
    }

    public void RoleGood()
    {
        if (!enabled)
        {
            return;
        }
        Armature armature = this.gameObject.GetComponent<Armature>();
        if (m_useAnimation)
        {
            armature.animator.SetBool(m_curState, false);
            armature.animator.SetBool(eStatic, false);
            armature.animator.SetBool(eGood, true);
            m_curState = eGood; 
            DisplayState();
        }
        else
        {
            armature.animator.StopPlayback();
            armature.animator.Play("5");
        }
    }

    public void RolePerfect()
    {
        if (!enabled)
        {
            return;
        }
        Armature armature = this.gameObject.GetComponent<Armature>();
        if (m_useAnimation)
        {
            armature.animator.SetBool(m_curState, false);
            armature.animator.SetBool(eStatic, false);
            armature.animator.SetBool(ePerfect, true);
            m_curState = ePerfect; 
            DisplayState();
        }
        else
        {
            armature.animator.StopPlayback();
            armature.animator.Play("9");
        }
    }

}
