/*
 * Runs the step that pours the stirred syrup into a candy mold: Start reads the flavor and shape
 * chosen earlier from GameDatas and loads matching pot, batter and mold images, then each drop of
 * the pot on the mold pours into the next of four cells. m_addCount picks the cell and the pot's
 * pour amount, and the fourth finished pour moves the page on.
 */
using UnityEngine;

namespace GummyCandyPage
{
	public class PourSyrupLayer : BaseLayer 
	{
		public GameObject m_module;
		public GameObject m_pot;

		public Material m_matPot;
		private Material m_matModule;

        private int m_addCount = 0;
        private int m_flavorIndex = 0;
        private int m_shapeIndex = 0;

        /// <summary>
        /// Position of the first cell for each shape, indexed by m_shapeIndex; both tables have six
        /// entries, so the shape index must be 0 to 5.
        /// </summary>
        private Vector2[] m_syrupPos = new Vector2[]
        {
			new Vector2 (-0.66f, 0.74f),
			new Vector2 (-0.69f, 0.7f),
			new Vector2 (-0.68f, 0.73f),
			new Vector2 (-0.65f, 0.58f),
			new Vector2 (-0.59f, 0.71f),
			new Vector2 (-0.68f, 0.72f)
        };
        /// <summary>
        /// Column and row spacing between cells for each shape.
        /// </summary>
        private Vector2[] m_syrupOffset = new Vector2[]
        {
            new Vector2 (1.31f, 1.26f),
            new Vector2 (1.3f, 1.25f),
            new Vector2 (1.3f, 1.25f),
			new Vector2 (1.24f, 1.16f),
			new Vector2 (1.22f, 1.16f),
            new Vector2 (1.32f, 1.27f)
		};

		protected override void Start ()
		{
			base.Start ();
			 
			m_flavorIndex = GameDatas.Instance.m_flavorIndex;
			m_shapeIndex = GameDatas.Instance.m_shapeIndex;

			m_pot.GetComponent<Container> ().AddFood ("ccats/gummycandy/flavor/syrup/stir" + (m_flavorIndex + 1) + ".png", m_matPot, false, 3, Vector2.zero);
			m_pot.GetComponent<CollisionSpriteTool> ().DragActionTriggerEvent += OnDragActionTrigger;
			m_module.GetComponent<DynamicAsset> ().url = "ccats/gummycandy/tool/module/" + (m_shapeIndex + 1) + ".png";

            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide);

			// When the pot finishes returning, dragging is turned back on.
			m_pot.GetComponent<SpriteDrag>().OnTweenBackAction += (obj) =>
			{
				obj.enabled = true;
				obj.canDrag = true;
			};

			m_pot.transform.Find ("Batter").GetComponent<DynamicAsset> ().url = ("ccats/gummycandy/flavor/syrup/pour" + (m_flavorIndex + 1) + ".png");
		}

		private void Update()
		{
		}

		protected override void OnStart ()
		{  
		}

		protected override void OnEnd ()
		{          
		}

		private void OnDragActionTrigger( SpriteDrag dragSprite, CollisionSpriteTool tool)
		{
			PourIngredient pourIngredient = dragSprite.GetComponent<PourIngredient> ();
            // m_addCount % 2 picks the column and m_addCount / 2 (integer division) the row,
            // filling a 2 × 2 grid left to right, top to bottom. For shape 0 and count 3 the fill
            // lands at (-0.66 + 1.31, 0.74 - 1.26) = (0.65, -0.52) and the target offset is (1.31,
            // 3 - 1.26).
            pourIngredient.targetOffset = new Vector3(m_addCount % 2 * m_syrupOffset[m_shapeIndex].x, 3 - m_addCount / 2 * m_syrupOffset[m_shapeIndex].y);
			pourIngredient.onPouring = () => {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pouring_sauce);
                // Pour amount steps 10, 20, 30, 40 over the four pours.
                m_pot.GetComponent<Container>().PourFoodPercent(10 + m_addCount * 10);
				m_pot.transform.Find ("Batter").gameObject.SetActive(true);

				m_module.GetComponent<Container> ().AddFood ("ccats/gummycandy/flavor/syrup/" + (m_flavorIndex + 1) + "/graph" + (m_shapeIndex + 1) + ".png", null, true, 3, 
					new Vector3 (m_syrupPos[m_shapeIndex].x + m_addCount % 2 * m_syrupOffset[m_shapeIndex].x, m_syrupPos[m_shapeIndex].y - m_addCount / 2 * m_syrupOffset[m_shapeIndex].y));
			};
			pourIngredient.onPourFinish = () => {
				m_addCount++;
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.GoodJob());
				m_pot.transform.Find ("Batter").gameObject.SetActive(false);

				// After four pours the pot fades and the page advances in 2 s; before that the pot
				// goes back for another drag.
				if (m_addCount >= 4) {
                    m_pot.GetComponent<UIEffect>().disAppear(true);
                    OnNextStep(2f);

				} else {
					dragSprite.BackPosition ();
				}
			};
			pourIngredient.DoPourIngredient();
		}
	}
}
