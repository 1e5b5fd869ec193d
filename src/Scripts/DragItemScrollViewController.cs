/*
 * Builds a scrolling row or column of draggable item prefabs for one decoration category and
 * relays their drag events. LoadItem reads the category's index range from DecorationConfig and
 * replaces the content children with totalCount new items. It sets each item's icon path, position
 * and drag settings, sizes the content, and plays a six-second slide with scrolling switched off.
 * Each item's UGUIDrag and DragTool events come back to the protected handlers, which forward them
 * to the public delegates. An optional RewardManager on the same object can refuse a drag and send
 * the item back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class DragItemScrollViewController : MonoBehaviour {

	
	#region param
	public GameObject m_actionTarget;
	public Vector2 m_cellSize = Vector2.zero;
	public Vector2 m_spacing = Vector2.zero;
	public GameObject m_prefab;
	public int m_cellCount;
	public GameObject m_content;
	public string m_decType;
	public string m_pathPre;
	public string m_pathSuf;
	public float scale = 1.0f;
	public bool m_isMove = false;
	public bool m_autoLoad = false;
	
	public delegate void VoidDelegate(GameObject go);
	
	/// <summary>
	/// 点击onitem后发生碰撞时
	/// </summary>
	public VoidDelegate m_onHoverCollisions;
	
	/// <summary>
	/// 点击onitem后发生离开碰撞时
	/// </summary>
	public VoidDelegate m_onHoverOutCollisions;
	
	/// <summary>
	/// 点开item时
	/// </summary>
	public VoidDelegate m_onDragBegin;
	
	/// <summary>
	/// 松开item时
	/// </summary>
	public VoidDelegate m_onDragEnd;
	
	/// <summary>
	/// While true, hover-in events are not forwarded; the handlers here only ever clear it.
	/// </summary>
	protected bool m_shopShow=false;
	GameObject m_curItem;
	
	protected bool m_scrollEnable = true;

	public System.Action onFinishShow;
	
	public delegate void DragActionTrigger(GameObject go ,Collider2D col);
	public event DragActionTrigger onDragActionTriggerEvent;
	
	#endregion
	

	protected List<GameObject> m_itemsList = new List<GameObject>();//item列表


	/// <summary>
	/// Turning this off disables the ScrollRect and every child's UGUIDrag, so items cannot be
	/// scrolled or dragged while the intro slide plays.
	/// </summary>
	public bool scrollEnable{
		get{
			return m_scrollEnable;
		}
		set{
			m_scrollEnable = value;
			
			//加载的时候不能再拖了
			ScrollRect scrollRect = gameObject.GetComponent<ScrollRect>();
			scrollRect.enabled = value;
			for(int i =0 ;i< m_content.transform.childCount;i++)
			{	
				GameObject child = m_content.transform.GetChild(i).gameObject;
				UGUIDrag child_dg = child.GetComponent<UGUIDrag>();
				if(child_dg)
				{
					child_dg.enabled = value;
				}
			}	
		}
	}
	
	void Start(){
		if(m_prefab == null){
			m_prefab = Resources.Load("ccats/Prefab/UIDragItem") as GameObject;
		}
		if(m_autoLoad)
		{
			LoadItem ();
		}
	}
	
	public virtual void LoadItem(){
		
		Dictionary<string,DecorationUtil> decs = DecorationConfig.Instance.Decorations;
		Debug.Log ("=======m_decType==== ==" + m_decType);
		// Throws if DecorationConfig.Init has not run or if m_decType is not a row name.
		DecorationUtil decUtil = decs[m_decType];
		Debug.Log("===========x,y,z =="+decUtil.beginIndex+","+decUtil.totalCount+","+decUtil.freeCount);
		m_cellCount = decUtil.totalCount;
		
		// Destroy is deferred to the end of the frame, so childCount stays the same while this
		// loop runs and every old child is reached.
		for(int i  = 0; i < m_content.transform.childCount ; i++){
			GameObject go = m_content.transform.GetChild(i).gameObject;
			Destroy(go);
		}
		m_itemsList.Clear();
		//加载新的显示item
		for(int i = 0; i < m_cellCount; i++)
		{
			Vector2 pos = Vector2.zero;
			if(gameObject.GetComponent<ScrollRect>().horizontal)
			{//横滑栏
				// Local positions step one cell per item along the scroll axis; with cell size
				// (100,100) and spacing (10,10), a horizontal list puts item 0 at (110,-60) and
				// item 1 at (210,-60).
				pos = new Vector2((m_spacing.x + m_cellSize.x * (i+1)),-m_spacing.y- m_cellSize.y/2);
			}else{//竖滑栏
				pos = new Vector2(m_spacing.x+ m_cellSize.x/2,-(m_spacing.y+m_cellSize.y*(i+1)));
			}

			GameObject go = Instantiate(m_prefab);
			go.name = "Image"+i;
			m_itemsList.Add(go);
			go.transform.SetParent(m_content.transform, false);
			go.transform.localScale = new Vector3(scale,scale,scale);
			// The index stored here is what OnDragBegin passes to RewardManager.Requeset.
			go.GetComponent<BaseObject>().tag = i;

			// With beginIndex 1, the first item's file number is 1, the second's is 2, and so on.
			string iconPath =m_pathPre + (decUtil.beginIndex+i) + m_pathSuf+".png";
			RectTransform goTra = go.GetComponent<RectTransform>();
			goTra.anchorMin = new Vector2(0f,1f);
			goTra.anchorMax = new Vector2(0f,1f);
			goTra.localPosition = pos;
			
			go.GetComponent<DynamicAsset>().url = iconPath;
			
			
			UGUIDrag redrag = go.GetComponent<UGUIDrag>();
			redrag.releaseAutoBack = true;
			redrag.sendHoverEvent = true;
			redrag.autoSendHoverEvent = true;
			// -1 sets every bit, so the raycast covers all layers.
			LayerMask layerMask = -1;
			redrag.rayCastMask = layerMask;
			redrag.backEffect = UGUIDrag.DragBackEffect.TweenPosition;		//返回效果是移动
			redrag.backDuring = 0.5f;
			
			redrag.tweenEase =  Ease.Linear; //设置移动类型
			
			
			DragTool tool = go.GetComponent<DragTool>();
			tool.collidersContainer = m_actionTarget.transform;
			tool.isMove = m_isMove;
			
			tool.DragActionTriggerEvent += OnDragAction;
			tool.m_onHoverCollisions += OnHoverCollisions;
			tool.m_onHoverOutCollisions += OnHoverOutCollisions;
			
			go.GetComponent<UGUIDrag>().OnBeginTouchAction += OnTouchBegin;
			go.GetComponent<UGUIDrag>().OnEndTouchAction += OnTouchEnd;
			go.GetComponent<UGUIDrag>().OnBeginDragAction += OnDragBegin;
			go.GetComponent<UGUIDrag>().OnEndDragAction += OnDragEnd;
		
		}
		//设置滚动栏content层的大小
		bool horizontal = gameObject.GetComponent<ScrollRect>().horizontal;
		// Content size follows the cell count; for example, 9 horizontal cells of size 100 with
		// spacing 10 give a width of 990 and a height of 120.
		float contWidth = horizontal ? m_cellCount * (m_cellSize.x + m_spacing.x) : m_spacing.x*2 + m_cellSize.x;
		float contHeight = horizontal ? m_spacing.y*2 + m_cellSize.y : m_cellCount * (m_cellSize.y + m_spacing.y);
		m_content.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,contWidth);
		m_content.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,contHeight);
		
		//所见宽，所见高
		Vector2 cameraSize = UnityHelp.GetMainCameraSize();
		scrollEnable = false;
		Sequence se = DOTween.Sequence();
		// The slide first moves the content's world x to -(contWidth*0.8*0.01), which is -7.92 for
		// width 990, then to minus half the camera width, taking three seconds each, before
		// scrolling is restored.
		se.Append(m_content.transform.DOMove(new Vector3(-(contWidth*0.8f*0.01f), m_content.transform.position.y,m_content.transform.position.z),3
		                                     ,false));
		se.Append(m_content.transform.DOMove(new Vector3(-cameraSize.x/2, m_content.transform.position.y,m_content.transform.position.z),3
		                                     ,false));
		se.Play().OnComplete(()=>{
			if(onFinishShow!=null)
				onFinishShow();
			scrollEnable = true;
		});
		
		// The RewardManager receives the new items, with the category name as its lock key, before
		// AddLock runs.
		RewardManager rewardManager = gameObject.GetComponent<RewardManager>();
		if(rewardManager!=null)
		{
			rewardManager.m_utils = m_itemsList;
			rewardManager.m_lockKey = m_decType;
			rewardManager.AddLock();
		}
		
	}
	
	public List<GameObject> GetItemList(){
		return m_itemsList;
	}
	
	/// <summary>
	/// Indices past the end log a warning and return null.
	/// </summary>
	public GameObject GetItem(int index){
		
		if(index > m_itemsList.Count -1){
			Debug.LogWarning("out of range of list");
			return null;
		}
		return m_itemsList[index];
	}
	
	
	protected virtual void OnTouchBegin(UGUIDrag drag,PointerEventData data)
	{
		Debug.Log("======OnTouchBegin 1===");
		if(m_shopShow)
		{
			return;
		}
	}

	/// <summary>
	/// Re-enables the touch and drag that OnDragBegin turned off for a refused item.
	/// </summary>
	protected virtual void OnTouchEnd(UGUIDrag drag,PointerEventData data)
	{
		Debug.Log("======OnTouchEnd 1===");
		m_shopShow=false;
		drag.canTouch = true;
		drag.canDrag = true;
	}
	
	protected virtual void OnDragBegin(UGUIDrag drag,PointerEventData data)
	{
		//拖动时发布执行拖动事件
		if(m_onDragBegin!=null)
			m_onDragBegin.Invoke(drag.gameObject);
		
		
		
		// When Requeset returns true, BackImmediate is called, the item is reparented to the
		// content with touch turned off, and DragBack re-enables it one second later.
		RewardManager r = gameObject.GetComponent<RewardManager>();
		if(r!=null)
		{
			bool reward = r.Requeset(drag.gameObject, drag.GetComponent<BaseObject>().tag);
			Debug.Log("======request 1==="+reward);
			if(reward)
			{
				drag.canTouch = false;
				m_shopShow=false;
				drag.BackImmediate();	
				drag.transform.SetParent(m_content.transform);
				StartCoroutine(DragBack(drag));

				return;
			}
		}
		m_shopShow=false;
	}


	/// <summary>
	/// After one second, reparents the item, calls BackImmediate again, then allows touch and drag.
	/// </summary>
	protected IEnumerator DragBack(UGUIDrag drag)
	{
		yield return new WaitForSeconds(1);
		drag.transform.SetParent(m_content.transform);
		drag.BackImmediate();	
		drag.canTouch = true;
		drag.canDrag = true;

		Debug.LogError("============");
	}

	protected virtual void OnDragEnd(UGUIDrag drag,PointerEventData data)
	{
		//执行拖动结束
		if(m_onDragEnd!=null)
			m_onDragEnd.Invoke(drag.gameObject);
		
		m_shopShow = false;
	}

	protected virtual void OnDragAction(UGUIDrag go , DragTool tool , Collider2D col)
	{
		//不移动的情况下 才回掉事件
		Debug.Log("======OnDragAction 1===");
		
		// In move mode, trigger events are dropped, while OnHoverCollisions forwards only in move
		// mode, so each mode gets one of the two paths.
		if(m_isMove)
			return;
		
		Debug.Log("======OnDragAction 2===");
		
		if(onDragActionTriggerEvent!=null)
			onDragActionTriggerEvent(go.gameObject,col);
	}

	protected virtual void OnHoverCollisions(GameObject go){
		if(m_shopShow)
			return;
		
		if(m_isMove==false)
			return;
		
		if(m_onHoverCollisions!=null)
			m_onHoverCollisions(go);
	}

	/// <summary>
	/// Hover-out is forwarded in either mode, whatever the value of m_shopShow.
	/// </summary>
	protected virtual void OnHoverOutCollisions(GameObject go){
		if(m_onHoverOutCollisions!=null)
			m_onHoverOutCollisions(go);
	}

}
