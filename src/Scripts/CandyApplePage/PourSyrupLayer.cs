/*
 * Fills the pot with the chosen flavor's syrup, and when an item is dropped on the pot, pours it
 * into a masked bottle and then advances the page.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using GameDaiTool;

namespace CandyApplePage
{
	public class PourSyrupLayer:BaseLayer
	{
		public GameObject m_bottle;
		public GameObject m_pot;
		public Material m_matPot;
		private Material m_matBottle;
		private int m_flavorIndex;
		public PourSyrupLayer()
		{
		}
		protected override void Start()
		{
			base.Start ();
			m_flavorIndex = GameDatas.Instance.m_flavorIndex;
			m_pot.GetComponent<Container> ().AddFood ("soltevan/rockcandy/flavor/syrup/pot_water" + (m_flavorIndex + 1) + "_2.png", m_matPot,false,3);
			m_pot.GetComponent<CollisionSpriteTool> ().DragActionTriggerEvent += OnDragActionTrigger;

			// The mask texture arrives in a load callback, so _MaskTex is set only after the
			// sprite has loaded.
			m_matBottle = Resources.Load ("soltevan/Material/SpriteMaskRender2") as Material;
			ResManager.Instance.LoadAsset (new ResManager.Asset ("soltevan/rockcandy/tool/masking.png", ResManager.AssetType.Sprite, ResManager.AssetPath.StreamingAssets, false), (ResManager.Asset asset) => {
				m_matBottle.EnableKeyword ("_MaskTex");
				m_matBottle.SetTexture ("_MaskTex", asset.sprite.texture);
			});
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide);

		}
		private void Update()
		{
		}

		private void OnDragActionTrigger(SpriteDrag dragSprite,CollisionSpriteTool tool)
		{
			// Each drop replaces the pour callbacks. While pouring, the pot empties over 2.5 and
			// the bottle fills with the flavor's syrup; finishing calls OnNextStep(1).
			PourIngredient pour = dragSprite.GetComponent<PourIngredient> ();
			pour.onPouring = () => {
				AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_pouring_sauce);
				m_pot.GetComponent<Container> ().PourFood (true,2.5f);
				m_bottle.GetComponent<Container> ().AddFood ("soltevan/rockcandy/flavor/syrup/" + (m_flavorIndex + 1) + ".png", m_matBottle,true,3f,Vector2.zero);
			};
			pour.onPourFinish = () => {
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_sweet);
				OnNextStep(1);

			};
			pour.DoPourIngredient ();
		}
	}
}
