/*
 * Runs a yogurt step. The bowl shows the chosen flavor and the cover lifts. Dropping an ingredient
 * on the bowl pours it and lowers the cover, which enables the switch. Pressing the switch runs a
 * seven-second machine sequence, unlocks the flavor and returns to the previous scene object.
 */
using UnityEngine;
using DG.Tweening;

namespace YogurtPage
{
public class PourMixLayer : BaseLayer
{

	//机器
	public GameObject m_machine;
	//碗
	public GameObject m_bowl;
	//开关
	public GameObject m_switch;
	//糖浆
	public GameObject m_syrup;
	//盖子
	public GameObject m_cover;

	//当前选中的口味index
	int m_flavorIndex;

	protected override void Start ()
	{
		base.Start ();

		// The index is zero-based while image names start at 1; for example, index 0 loads
		// "ccats/make_cream/stir/1_3.png".
		m_flavorIndex = GameDatas.Instance.m_creamIndex;
		m_bowl.GetComponent<Container> ().AddFood ("ccats/make_cream/stir/" + (m_flavorIndex + 1) + "_3.png");

		m_bowl.GetComponent<CollisionSpriteTool> ().DragActionTriggerEvent += OnDragActionTrigger;
		// The switch stays disabled until the cover closes after pouring.
		m_switch.GetComponent<SpriteTouch> ().enabled = false;
		// After a press, the running sound plays for 2 s before the syrup image and particles
		// appear. Then 4 s later the particles and sound stop, and the flavor is added to
		// m_icecreamUnlock. After 1 s more, this scene's root is hidden and m_preSceneObj is shown
		// again.
		m_switch.GetComponent<SpriteTouch> ().onDownCallback = (GameObject go) => {
				GuideManager.Instance.RemoveAllGuides();
			m_switch.GetComponent<SpriteTouch> ().enabled = false;
			m_switch.GetComponent<DynamicAsset> ().url = "ccats/make_cream/machine/boot2.png";

			GameObject particle = GameObject.Instantiate (Resources.Load<GameObject> ("ccats/Prefab/IceFlower"));
			particle.transform.SetParent (transform, false);
			particle.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";
			Sequence seq = DOTween.Sequence ();
			AudioManager.Instance.PlayMusic(SoundConifgs.Sound_freezer_running,1f,true);
			seq.AppendInterval (2f);
			seq.AppendCallback (()=>{
				m_syrup.GetComponent<DynamicAsset> ().url = "ccats/make_cream/cream/"+(m_flavorIndex + 1)+"_2.png";
				m_syrup.transform.localScale =Vector3.one * 1.5f ;
				m_syrup.transform.localPosition = new Vector3(0.02f,0.34f,0);
				particle.transform.position = m_machine.transform.position + new Vector3(0,2,0);
				particle.GetComponent<Particle2DSystem> ().Play ();
			});
			seq.AppendInterval (4f);
			seq.AppendCallback(() =>{
				particle.GetComponent<Particle2DSystem>().Stop(false);
				AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_freezer_running);
				m_switch.GetComponent<DynamicAsset> ().url = "ccats/make_cream/machine/boot0.png";
				GameDatas.Instance.m_icecreamUnlock.Add(m_flavorIndex);
			});
			seq.AppendInterval (1f);
			seq.AppendCallback(()=>{
				m_sceneManager.transform.parent.gameObject.SetActive(false);
				GameDatas.Instance.m_preSceneObj.SetActive(true);
			});
		};

		AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_tool_slide);
		// The cover rises 10 units after a 0.5 s delay, and onPourFinish lowers it by the same 10.
		m_cover.transform.DOLocalMoveY (m_cover.transform.localPosition.y + 10, 0.5f).SetDelay(0.5f);
		AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_open_close_door, 0.5f);
	}

	        
	void Update () {
	
	}

	/// <summary>
	/// Assigns the pour callbacks with plain assignment, so each trigger replaces the earlier ones,
	/// then starts the pour.
	/// </summary>
	void OnDragActionTrigger (SpriteDrag dragSprite, CollisionSpriteTool tool)
	{
		PourIngredient pour = dragSprite.GetComponent<PourIngredient> ();
		pour.onPouring = () => {
		AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_pouring_sauce);
			m_bowl.GetComponent<Container> ().PourFood (true, 2.5f);
			m_syrup.GetComponent<DynamicAsset> ().url = "ccats/make_cream/stir/"+(m_flavorIndex + 1)+"_3.png";
			m_syrup.GetComponent<SpriteRenderer> ().DOFade (1, 1f);
		};
		pour.onPourFinish = () => {
		AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_sweet);
			m_cover.transform.DOLocalMoveY (m_cover.transform.localPosition.y - 10, 0.5f).OnComplete (() => {
				//开启开关
				GuideManager.Instance.ShowGuideTouch(m_switch.transform.position);
				m_switch.GetComponent<SpriteTouch> ().enabled = true;
			});
		};
		pour.DoPourIngredient ();
	}
}

}
