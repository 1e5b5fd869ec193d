/*
 * Blender picker popup: every entry in m_items gets a click listener, and the popup sound plays on
 * start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChooseBlenderLayer : MonoBehaviour {
	public delegate void VoidDelegate(GameObject go);
	public GameObject[] m_items;
	public VoidDelegate onBlenderClick;
	// Use this for initialization
	void Start () {
		for (int i =0 ; i< m_items.Length ;i++) {
			var item  = m_items[i];
			PointerClickListener.Get(item).onClick = OnItemClick; 
		}
		AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_popup);
	}
	
	// Update is called once per frame
	void Update () {
	 
	}
	/// <summary>
	/// A RewardManager on this object may claim the click (Requeset returns true), which ends
	/// handling. Otherwise, the item's "_h" image for tag+1 loads, sounds play, the popup hides,
	/// and onBlenderClick receives the item.
	/// </summary>
	void OnItemClick(GameObject go){
        RewardManager rewardManager = gameObject.GetComponent<RewardManager>();
		if(rewardManager != null){
			var status = rewardManager.Requeset(go.gameObject,go.GetComponent<BaseObject>().tag);
				 Debug.Log("======request==="+status);
			if(status){
				return;
			}
		}
			StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.Resources,"public/ohter/btn_blender"+(go.GetComponent<BaseObject>().tag+1)+"_h",go.GetComponent<Image>()));
        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button);
        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_great_choice,0.5f);
		GetComponent<UIEffect>().disAppear();
		if(onBlenderClick != null){
			onBlenderClick(go);
		}
	}
}
