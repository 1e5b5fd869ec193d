/*
 * Builds a layered sprite container under a parent object. Shadow, body and front sprites sit
 * directly under the parent. Food sprites go under a food root nested in a mask object, whose
 * SpriteMask2 clips the renderers listed in its maskRenderer. Awake runs Init to create the mask
 * and root, and Start calls ShowContainer, which adds layers from textures or, when dynamic, from
 * resource paths loaded through ResManager. Created objects are tracked in m_allChildList so Reset
 * and CheckExit can destroy them, and food layers stack by sorting order until the Pour methods
 * tween them out, unregister them from the mask and destroy them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Container : MonoBehaviour {

	public GameObject m_parent;
	public Texture2D m_frontTexture;
	public Texture2D m_bodyTexture;
	public Texture2D m_foodTexture;
	public Texture2D m_shadowTexture;

	/// <summary>
	/// When true, ShowContainer builds layers from the path fields through ResManager; when false,
	/// from the texture fields.
	/// </summary>
	public bool m_dynamic = true;

	public string m_frontPath;
	public string m_bodyPath;
	public string m_foodPath;
	public string m_shadowPath;

	public string m_sortingLayerName = "Default";

	[SerializeField]
	private GameObject m_foodMask;
	[SerializeField]
	private GameObject m_foodRoot;

	// Masking Sprite Size;
	public Vector2 m_foodMaskSize = Vector2.zero;

	// Pour Animation Type
	public enum PourAnimationType {
		Scale = 0,
		Fade = 1,
	}
	/// <summary>
	/// Chooses how setFood and AddOther bring a layer in (scale up from zero, or fade in from
	/// transparent) and how PourFood takes food layers out.
	/// </summary>
	public PourAnimationType m_pourAnimationType;

	/// <summary>
	/// Holds objects made by CreateObject or passed to AddChild; Reset destroys every entry, while
	/// CheckExit and ResetFood remove the entries they destroy.
	/// </summary>
	private List<GameObject> m_allChildList = new List<GameObject> ();

	/// <summary>
	/// False until a food layer has been placed; setFood uses it to give the first layer sorting
	/// order 10 and later ones increasing orders. Reset and ResetFood clear it, and so do
	/// PourFoodByIndex and PourFoodLastLayer when they pour the only layer.
	/// </summary>
	private bool m_added = false;

	#region 获取

	public GameObject foodMask {
		get {
			return m_foodMask;
		}
	}

	public GameObject foodRoot {
		get {
			return m_foodRoot;
		}
	}

	#endregion 获取

	void Awake() {
		Debug.LogWarning ("=====Awake====");
		Init ();
	}

	/// <summary>
	/// Guards Init so the mask and root are set up once, although both Awake and the path-based
	/// CreateObject call it.
	/// </summary>
	private bool m_inited = false;

	/// <summary>
	/// Falls back to this object as parent, then creates the foodmask object with a SpriteMask2 and
	/// a foodRoot child under it when none is assigned in the inspector. Food sprites parented
	/// under foodRoot sit inside the mask.
	/// </summary>
	private void Init() {
		if (m_inited) {
			return;
		}
		m_inited = true;
		if (m_parent == null) {
			m_parent = this.gameObject;
		}
		if (m_foodMask == null) {
			m_foodMask = new GameObject ("foodmask");
			m_foodMask.AddComponent<SpriteMask2> ();
			m_foodMask.transform.SetParent (m_parent.transform, false);
			m_foodMask.transform.localPosition = new Vector3 (0, 0, 0);
		}

		if (m_foodRoot == null) {
			m_foodRoot = new GameObject ("foodRoot");
			m_foodRoot.transform.SetParent (m_foodMask.transform, false);
			m_foodRoot.transform.localPosition = new Vector3 (0, 0, 0);
		}
		// Runs even when the mask came from the inspector, so any renderers already listed are
		// dropped.
		m_foodMask.GetComponent<SpriteMask2> ().maskRenderer = new List<Renderer> ();
	}

	void Start () {
		Debug.Log ("=====m_allChildList===="+m_allChildList);
		ShowContainer ();
	}

	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Rebuilds the mask list from the food root's current children, adding each SpriteRenderer
	/// that has a material.
	/// </summary>
	public void AddSpritMaskClone() {
		m_foodMask.GetComponent<SpriteMask2> ().maskRenderer = new List<Renderer> ();
		foreach (Transform child in m_foodRoot.transform) {
			if (child.GetComponent<SpriteRenderer> ().material) {
				foodMask.GetComponent<SpriteMask2>().maskRenderer.Add(child.GetComponent<SpriteRenderer>());
			}
		}
	}

	/// <summary>
	/// Passing false to SetParent keeps the local transform values instead of preserving the world
	/// position.
	/// </summary>
	private void AddChild(GameObject obj) {
		m_allChildList.Add(obj);
		obj.transform.SetParent (this.m_parent.transform, false);
		obj.transform.localPosition = Vector2.zero;
	}

	/// <summary>
	/// Builds the sprite synchronously from the whole texture with a centred pivot; a 256x128
	/// texture gives Rect(0,0,256,128) with pivot (0.5,0.5). The object sits at the parent's origin
	/// on the configured sorting layer and is tracked for Reset.
	/// </summary>
	private GameObject CreateObject(Texture2D texture) {
		if (m_parent == null) {
			m_parent = this.gameObject;
		}
		Debug.Log ("=====CreateObject===="+texture);
		GameObject daObj = new GameObject ();
		daObj.transform.SetParent (this.m_parent.transform, false);
		daObj.AddComponent<SpriteRenderer> ();
		SpriteRenderer render = daObj.GetComponent<SpriteRenderer> ();
		render.sprite = Sprite.Create(texture, new Rect(0,0,texture.width,texture.height), Vector2.one * 0.5f);
		render.sortingLayerName = m_sortingLayerName;
		daObj.transform.localPosition = Vector2.zero;
		daObj.transform.localScale = Vector3.one;
		m_allChildList.Add (daObj);

		return daObj;
	}

	private delegate void VoidDelegate(GameObject go);

	/// <summary>
	/// Instantiates the SpriteDynamic prefab, stores the path in its DynamicAsset url and asks
	/// ResManager to load the sprite from StreamingAssets. The object is returned before loading
	/// finishes, and callback receives it only when the load completes, which is why the path
	/// version of AddFood defers its food setup into the callback.
	/// </summary>
	private GameObject CreateObject(string path, VoidDelegate callback = null) {
		Init ();
		if (m_parent == null) {
			m_parent = this.gameObject;
		}
		GameObject daObj = UnityEngine.Object.Instantiate (Resources.Load ("ccats/Prefab/SpriteDynamic")) as GameObject;
		daObj.transform.SetParent (this.m_parent.transform, false);
		daObj.GetComponent<SpriteRenderer> ().sortingLayerName = m_sortingLayerName;
		daObj.transform.localPosition = Vector2.zero;
		daObj.transform.localRotation = Quaternion.Euler (Vector3.zero);
		daObj.transform.localScale = Vector3.one;
		daObj.GetComponent<DynamicAsset> ().url = path;
		ResManager.Instance.LoadAsset (new ResManager.Asset (path, ResManager.AssetType.Sprite, ResManager.AssetPath.StreamingAssets, false), (asset) => {
			if (callback != null) {
				callback(daObj);
			}
		});
		m_allChildList.Add (daObj);
		return daObj;
	}

	/// <summary>
	/// Recurses through the hierarchy, setting the sorting layer on the first SpriteRenderer found
	/// in each non-UI subtree; a transform on the UI layer is skipped together with everything
	/// below it.
	/// </summary>
	private void setSortLayer(Transform trans , string name) {
		if(trans.gameObject.layer != LayerMask.NameToLayer("UI")){
			SpriteRenderer re = trans.GetComponentInChildren<SpriteRenderer>();
			if(re){
				re.sortingLayerName = name;
			}
		}
		foreach(Transform t in trans){
			if(t.gameObject.layer != LayerMask.NameToLayer("UI")){
				SpriteRenderer re = t.GetComponentInChildren<SpriteRenderer>();
				if(re){
					re.sortingLayerName = name;
				}
				setSortLayer(t , name);
			}
		}
	}

	public void SetSortLayer(string name) {
		setSortLayer (this.transform, name);
	}

	/// <summary>
	/// DestroyImmediate removes the objects at once rather than at the end of the frame. Clearing
	/// m_added makes the next food layer start again at order 10.
	/// </summary>
	public void Reset() {
		foreach (GameObject child in m_allChildList) {
			GameObject.DestroyImmediate (child);
		}
		m_allChildList.Clear ();

		var foodMask = m_foodMask.GetComponent<SpriteMask2> ();
		if (foodMask.maskRenderer!=null) {
			foodMask.maskRenderer.Clear ();
		}
		m_added = false;
	}

	#region Editor

	/// <summary>
	/// Repeats Init's mask and root setup for calls made before Awake, for example from editor
	/// code, then adds layers in the order shadow, body, front, food. With isEditor true, the food
	/// layer is left out.
	/// </summary>
	public void ShowContainer(bool isEditor = false) {
		if (m_parent == null) {
			m_parent = this.gameObject;
		}
		if (m_foodMask == null) {
			m_foodMask = new GameObject ("foodmask");
			m_foodMask.AddComponent<SpriteMask2> ();
			m_foodMask.transform.SetParent (m_parent.transform, false);
			m_foodMask.transform.localPosition = new Vector3 (0, 0, 0);
		}

		if (m_foodRoot == null) {
			m_foodRoot = new GameObject ("foodRoot");
			m_foodRoot.transform.SetParent (m_foodMask.transform, false);
			m_foodRoot.transform.localPosition = new Vector3 (0, 0, 0);
		}

		// The BoxCollider2D size is used only when no mask size was set, and it then takes
		// priority over the texture-based size in setFood.
		if (m_foodMaskSize == Vector2.zero && this.gameObject.GetComponent<BoxCollider2D>() != null) {
			m_foodMaskSize = this.gameObject.GetComponent<BoxCollider2D> ().size;
		}

		if (m_dynamic) {
			if (!string.IsNullOrEmpty (m_shadowPath)) {
				AddShadow (m_shadowPath);
			}
			if (!string.IsNullOrEmpty (m_bodyPath)) {
				AddBody (m_bodyPath);
			}
			if (!string.IsNullOrEmpty (m_frontPath)) {
				AddFront (m_frontPath);
			}
			if (!isEditor && !string.IsNullOrEmpty (m_foodPath)) {
				AddFood (m_foodPath);
			}
		}else {
			if (m_shadowTexture) {
				AddShadow (m_shadowTexture);
			}
			if (m_bodyTexture) {
				AddBody (m_bodyTexture);
			}
			if (m_frontTexture) {
				AddFront (m_frontTexture);
			}
			if (!isEditor && m_foodTexture) {
				AddFood (m_foodTexture);
			}
		}
	}

	#endregion Editor

	#region AddObject


	#region Food

	/// <summary>
	/// Destroy is deferred to the end of the frame, so destroyed children still count under the
	/// food root until then. Clearing m_added lets the next food layer take order 10 regardless.
	/// </summary>
	public void ResetFood() {
		if (m_foodRoot) {
			foreach (Transform child in m_foodRoot.transform) {
				m_allChildList.Remove (child.gameObject);
				Destroy (child.gameObject);
			} 
		}
		m_added = false;
	}

	#region Static Food

	/// <summary>
	/// Replaces any child named "body" and draws it at order 1, above the shadow (0) and below food
	/// (10 and up) and front (100).
	/// </summary>
	public void AddBody(Texture2D body) {
		CheckExit ("body");
		GameObject obj = CreateObject (body);
		obj.name = "body";
		obj.transform.localPosition = new Vector3 (0,0,0);
		SpriteRenderer render = obj.GetComponent<SpriteRenderer> ();
		render.sortingOrder = 1;
	}

	/// <summary>
	/// The name parameter lets several front layers coexist, each replacing only the child with the
	/// same name. Order 100 keeps them above the food.
	/// </summary>
	public void AddFront(Texture2D texture, string name = "front", Vector2 pos = default(Vector2)) {
		CheckExit (name);
		GameObject obj = CreateObject (texture);
		obj.name = name;
		obj.transform.localPosition = new Vector3 (pos.x , pos.y ,0);
		SpriteRenderer render = obj.GetComponent<SpriteRenderer> ();
		render.sortingOrder = 100;
	}


	/// <summary>
	/// Order 0 places the shadow under every other layer.
	/// </summary>
	public void AddShadow(Texture2D texture, Vector2 pos = default(Vector2)) {
		CheckExit ("shadow");
		GameObject obj = CreateObject (texture);
		obj.name = "shadow";
		obj.transform.localPosition = new Vector3 (pos.x, pos.y,0);
		SpriteRenderer render = obj.GetComponent<SpriteRenderer> ();
		render.sortingOrder = 0;
	}

	#endregion Static Food
	#region Dynamic Food
	public void AddBody(string path) {
		// Prefixes "ccats/" unless the path already contains it anywhere, so "cup/body" becomes
		// "ccats/cup/body"; null or empty paths pass through unchanged.
		if (!string.IsNullOrEmpty (path) && path.IndexOf("ccats/") < 0) {
			path = "ccats/" + path;
		}
		CheckExit ("body");
		GameObject obj = CreateObject (path);
		obj.name = "body";
		obj.transform.localPosition = new Vector3 (0,0,0);
		SpriteRenderer render = obj.GetComponent<SpriteRenderer> ();
		render.sortingOrder = 1;
	}


	/// <summary>
	/// Adds a named layer at a sorting order chosen by the caller, without CheckExit, so repeated
	/// calls with one name stack copies; pos.z is dropped. With animate set, it scales up from zero
	/// or fades in over dt seconds, depending on m_pourAnimationType.
	/// </summary>
	public void AddOther(string path,string name , int order , Vector3 pos = default(Vector3) , bool animate = false , float dt = 3) {
		if (!string.IsNullOrEmpty (path) && path.IndexOf("ccats/") < 0) {
			path = "ccats/" + path;
		}
		GameObject obj = CreateObject (path);
		obj.name = name;
		obj.transform.localPosition = new Vector3 (pos.x, pos.y,0);
		SpriteRenderer render = obj.GetComponent<SpriteRenderer> ();
		render.sortingOrder = order;

		if (animate) {
			Sequence mySequence = DOTween.Sequence ();
			if (m_pourAnimationType == PourAnimationType.Scale) {
				obj.transform.localScale = Vector3.zero;
				mySequence.Append (obj.transform.DOScale (1, dt).SetEase (Ease.Flash));
			} else if (m_pourAnimationType == PourAnimationType.Fade) {
				Color color = obj.GetComponent<SpriteRenderer> ().color;
				color.a = 0;
				obj.GetComponent<SpriteRenderer> ().color = color; 
				mySequence.Append (obj.GetComponent<SpriteRenderer> ().DOFade (1, dt).SetEase (Ease.Flash));
			}
		}
	}

	public void AddFront(string path, string name = "front", Vector2 pos = default(Vector2)) {
		if (!string.IsNullOrEmpty (path) && path.IndexOf("ccats/") < 0) {
			path = "ccats/" + path;
		}
		CheckExit (name);
		GameObject obj = CreateObject (path);
		obj.name = name;
		obj.transform.localPosition = new Vector3 (pos.x , pos.y ,0);
		SpriteRenderer render = obj.GetComponent<SpriteRenderer> ();
		render.sortingOrder = 100;
	}


	public void AddShadow(string path, Vector2 pos = default(Vector2)) {
		if (!string.IsNullOrEmpty (path) && path.IndexOf("ccats/") < 0) {
			path = "ccats/" + path;
		}
		CheckExit ("shadow");
		GameObject obj = CreateObject (path);
		obj.name = "shadow";
		obj.transform.localPosition = new Vector3 (pos.x, pos.y,0);
		SpriteRenderer render = obj.GetComponent<SpriteRenderer> ();
		render.sortingOrder = 0;
	}

	/// <summary>
	/// Shows or hides the first tracked object named "shadow"; without one, only the CheckExit call
	/// takes effect.
	/// </summary>
	public void showShadow(bool show = true) {
		CheckExit (name);
		var shadow = m_allChildList.Find (obj => obj.name.Equals ("shadow"));
		if (shadow != null)
			shadow.SetActive (show);
	}

	#endregion Dynamic Food

	/// <summary>
	/// The texture sprite exists immediately, so setFood runs before this returns.
	/// </summary>
	public void AddFood(Texture2D texture, Material mat = null, bool animate = false , float dt = 3, Vector2 pos = default(Vector2)) {
		GameObject obj = CreateObject (texture);
		setFood (obj, mat, animate, dt, pos);
	}

	/// <summary>
	/// The returned object may have no sprite yet. Renaming, reparenting under the food root and
	/// ordering happen only in the load callback.
	/// </summary>
	public GameObject AddFood(string path, Material mat = null, bool animate = false, float dt = 3, Vector2 pos = default(Vector2)) {
		if (!string.IsNullOrEmpty (path) && path.IndexOf("ccats/") < 0) {
			path = "ccats/" + path;
		}
		return CreateObject (path, (go) => {
			setFood (go, mat, animate, dt, pos);
		});
	}

	#endregion Food

	#endregion AddObject

	#region 基础

	/// <summary>
	/// Searches only direct children of the parent, so food moved under the food root is never
	/// matched. DestroyImmediate keeps a later Find from returning the old object.
	/// </summary>
	private void CheckExit (string name) {
		if (!m_parent) {
			return;
		}
		var child = m_parent.transform.Find (name);
		if (child != null) {
			var gobj = child.gameObject;
			m_allChildList.Remove (gobj);
			DestroyImmediate (gobj);
		}
	}

	/// <summary>
	/// Renames the object to "food", moves it under the food root, assigns a stacking order,
	/// optionally registers it with the mask under the given material, and optionally animates it
	/// in.
	/// </summary>
	private void setFood(GameObject obj , Material mat = null, bool animate = false , float dt = 3 , Vector2 pos = default(Vector2)) {
		if (m_foodMask == null) {
			m_foodMask = new GameObject ("foodmask");
			m_foodMask.AddComponent<SpriteMask2> ();
			m_foodMask.transform.SetParent (m_parent.transform, false);
			m_foodMask.transform.localPosition = new Vector3 (0, 0, 0);
		}
		Debug.Log ("+++++++++++++++++++++++obj====="+obj);

		obj.name = "food";
		obj.transform.SetParent (m_foodRoot.transform);
		obj.transform.localPosition = new Vector3 (pos.x, pos.y,0);
		SpriteRenderer render = obj.GetComponent<SpriteRenderer> ();

		// The first food layer, or one that is the root's only child, gets order 10. Each later
		// layer gets one more than the layer added just before it (the second-to-last child),
		// giving 10, 11, 12.
		if (!m_added || m_foodRoot.transform.childCount == 1) {
			render.sortingOrder = 10;
			m_added = true;
		}else {
			render.sortingOrder = m_foodRoot.transform.GetChild (m_foodRoot.transform.childCount - 2).GetComponent<SpriteRenderer> ().sortingOrder + 1 ;
		}

		// Registration waits 0.1 s. If the mask size is still zero, it comes from the texture at
		// 0.01 units per pixel, so 200x300 gives 2x3 and a centred rect of (-1,-1.5,2,3).
		if (mat != null) {
			Sequence mySequence = DOTween.Sequence ();			
			mySequence.AppendInterval (0.1f);
			mySequence.AppendCallback (() => {
				if(m_foodMaskSize == Vector2.zero && render.sprite){
					m_foodMaskSize = new Vector2(render.sprite.texture.width * 0.01f , render.sprite.texture.height * 0.01f);
				}
				var foodMask = m_foodMask.GetComponent<SpriteMask2> ();
				foodMask.maskSize = new Rect (-m_foodMaskSize.x/2, -m_foodMaskSize.y/2, m_foodMaskSize.x, m_foodMaskSize.y);
				foodMask.maskRenderer.Add (render);
				render.material = mat;
			});
		}
		// animation
		if (animate) {
			Sequence mySequence = DOTween.Sequence ();
			if (m_pourAnimationType == PourAnimationType.Scale) {
				obj.transform.localScale = Vector3.zero;
				mySequence.Append (obj.transform.DOScale (1, dt).SetEase (Ease.Flash));
			} else if (m_pourAnimationType == PourAnimationType.Fade) {
				Color color = obj.GetComponent<SpriteRenderer> ().color;
				color.a = 0;
				obj.GetComponent<SpriteRenderer> ().color = color; 
				mySequence.Append (obj.GetComponent<SpriteRenderer> ().DOFade (1, dt).SetEase (Ease.Flash));
			}
		}
	}

	#endregion 基础

	#region Pour

	/// <summary>
	/// With Scale, each layer shrinks to 0.3 over dt and then fades out in 0.1 s; with Fade, it
	/// fades over dt. When dt is 0 or less, there is no tween before the cleanup callback. Every
	/// layer is then unregistered from the mask and destroyed.
	/// </summary>
	public void PourFood(bool left = true , float dt = 2.5f) {
		if (m_foodRoot == null) {
			return;
		}
		foreach (Transform child in m_foodRoot.transform) {
			Sequence mySequence = DOTween.Sequence ();
			if (dt > 0) {
				if (m_pourAnimationType == PourAnimationType.Scale) {
					mySequence.Append (child.DOScale (0.3f, dt).SetEase (Ease.Flash));
					mySequence.Append (child.GetComponent<SpriteRenderer> ().DOFade (0, 0.1f));
				} else if (m_pourAnimationType == PourAnimationType.Fade) {
					mySequence.Append (child.GetComponent<SpriteRenderer> ().DOFade (0, dt));
				}
			}
			mySequence.AppendCallback (() => {
				var foodMask = m_foodMask.GetComponent<SpriteMask2> ();
				if (foodMask.maskRenderer.Contains (child.GetComponent<SpriteRenderer> ())) {
					foodMask.maskRenderer.Remove (child.GetComponent<SpriteRenderer> ());
				}
				Destroy (child.gameObject);
			});
		}
	}

	/// <summary>
	/// Scales Y to 1-p/100 and X to 1-p/200 and moves the layer down by (1-p/100)*size.y*0.01 while
	/// tilting it to rotate degrees; percent 40 gives Y 0.6 and X 0.8. It then rotates back over
	/// another dt, and the layers remain.
	/// </summary>
	public void PourFoodPercent(int percent , float rotate = 0, bool left = true , float dt = 2.5f) {
		foreach (Transform child in m_foodRoot.transform) {
			Sequence mySequence = DOTween.Sequence ();
			Vector2 size = child.GetComponent<SpriteRenderer> ().size;
			mySequence.Append (child.DOScaleY (1 - percent/100.0f, dt).SetEase (Ease.Flash));
			mySequence.Join (child.DOScaleX(1-percent/100.0f * 0.5f, dt).SetEase (Ease.Flash));
			mySequence.Join (child.transform.DOLocalMove (new Vector3 (0, -(1 - percent/100.0f) * size.y * 0.01f , 0), dt, false));
			mySequence.Join (child.transform.DOLocalRotate(new Vector3( 0, 0 , rotate), dt));
			mySequence.Append (child.DOLocalRotate(new Vector3( 0, 0 , 0), dt ));
		}
	}

	/// <summary>
	/// Fades the layer at index over dt, then unregisters and destroys it; an index at or past the
	/// child count does nothing.
	/// </summary>
	public void PourFoodByIndex(int index, float dt = 1) {
		int childCount = m_foodRoot.transform.childCount;
		if (childCount < 0) {
			return;
		}
		if (index >= childCount) {
			return;
		}
		var child = m_foodRoot.transform.GetChild (index);
		Sequence mySequence = DOTween.Sequence ();
		mySequence.Append(child.GetComponent<SpriteRenderer> ().DOFade (0, dt));
		// clean
		mySequence.AppendCallback (() => {
			var foodMask = m_foodMask.GetComponent<SpriteMask2> ();
			if (foodMask.maskRenderer.Contains (child.GetComponent<SpriteRenderer> ())) {
				foodMask.maskRenderer.Remove (child.GetComponent<SpriteRenderer> ());
			}
			Destroy (child.gameObject);
		});
		// fix can dispear
		if (childCount == 1) {
			m_added = false;
		}
	}

	/// <summary>
	/// Does the same for the topmost layer, which is the last child. The child count is read before
	/// the deferred destroy, so a count of 1 means the pour is emptying the root.
	/// </summary>
	public void PourFoodLastLayer(float dt = 1) {	
		int childCount = m_foodRoot.transform.childCount;
		if (childCount <= 0) {
			return;
		}
		var child = m_foodRoot.transform.GetChild (childCount - 1);
		Sequence mySequence = DOTween.Sequence ();
		mySequence.Append(child.GetComponent<SpriteRenderer> ().DOFade (0, dt));
		// clean
		mySequence.AppendCallback (() => {
			var foodMask = m_foodMask.GetComponent<SpriteMask2> ();
			if (foodMask.maskRenderer.Contains (child.GetComponent<SpriteRenderer> ())) {
				foodMask.maskRenderer.Remove (child.GetComponent<SpriteRenderer> ());
			}
			Destroy (child.gameObject);
		});
		// fix can dispear
		if (childCount == 1) {
			m_added = false;
		}
	}

	#endregion Pour
}
