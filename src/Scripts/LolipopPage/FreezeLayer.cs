/*
 * Runs the freezing step of the lollipop flow. Start reads the chosen shape, flavor, sprinkle and
 * stick from GameDatas and builds the layers on the mold. It then subscribes to the freezer's door
 * and freeze-state callbacks, which show touch guides, toggle the switch, drive the progress bar
 * and sequence tweens. A stopped freeze moves the mold out and advances to the next step. A bad
 * freeze hides everything, and when the freezer's disappear effect ends, the mold and freezer are
 * rebuilt so the step can be replayed.
 */
using UnityEngine;
using DG.Tweening;

namespace LolipopPage 
{
    public class FreezeLayer : BaseLayer {

        public GameObject m_freezer;
        public GameObject m_module;
        public GameObject m_decorations;
        public GameObject m_progress;

        /// <summary>
        /// Instantiated copy of the shape's mask material, shared by every food layer added to the
        /// mold, so edits never touch the loaded asset.
        /// </summary>
        private Material m_matModule;

        /// <summary>
        /// These indices are zero-based, and most asset paths add 1; for example, shape index 0
        /// loads LolipopModuleMask1.
        /// </summary>
        private int m_flavorIndex = 0;
        private int m_shapeIndex = 0;
        private int m_sprinkleIndex = 0;
        // Use this for initialization
        protected override void Start () {
            base.Start ();
            m_flavorIndex = GameDatas.Instance.m_flavorIndex;
            m_shapeIndex = GameDatas.Instance.m_shapeIndex;
            m_sprinkleIndex = GameDatas.Instance.m_sprinkleIndex;



            m_matModule = Instantiate(Resources.Load ("soltevan/Material/LolipopModuleMask" + (m_shapeIndex + 1)) as Material);


            // Unlike the other paths, the mold sprite uses the raw index, so shape 0 loads
            // mod0.png.
            m_module.GetComponent<DynamicAsset> ().url = "soltevan/lolipop/module/mod" + m_shapeIndex+".png";
            // Sizes the food mask to the mold sprite so the liquid and sprinkle layers fit its
            // outline.
            m_module.GetComponent<Container>().m_foodMaskSize = m_module.GetComponent<SpriteRenderer>().size;
            m_module.GetComponent<Container>().AddFood("soltevan/lolipop/module/mod_liqued" + (m_flavorIndex + 1) + ".png", m_matModule, false, 3.0f);
            m_module.GetComponent<Container>().AddFood("soltevan/lolipop/dec/sprinkle/spackle" + (m_sprinkleIndex + 1) + ".png", m_matModule, false, 0.0f, new Vector3(0.0f,-0.6f,0.0f));
            m_module.GetComponent<Container>().AddOther("soltevan/lolipop/dec/icon/stick/" + (GameDatas.Instance.m_strawIndex+1) + ".png", "stick", 1, new Vector3(0.0f,0.4f,0.0f), false, 3.0f);
            
            /**---------- decorations ------------**/
            m_decorations.transform.SetParent(m_module.transform, false);
            m_decorations.transform.localPosition = Vector3.zero;


            // Loads the frozen pop sprite in advance with an empty callback; the same path is
            // added as food at FreezeStart.
            ResManager.Instance.LoadAsset(new ResManager.Asset("soltevan/lolipop/pop/pop" + (m_shapeIndex + 1) + "_" + (m_flavorIndex + 1) + ".png", ResManager.AssetType.Sprite, ResManager.AssetPath.StreamingAssets, false), (ResManager.Asset asset) =>
            {

            }
            );



            var freezer = m_freezer.GetComponent<Freezer>();
            freezer.OpenDoor(true, false);
            // Only a door close reacts: it clears guides, points at the switch and enables it so
            // the player can start freezing.
            freezer.onDoorState = (bool open) =>{
                if(!open){
                    GuideManager.Instance.RemoveAllGuides();
                    GuideManager.Instance.ShowGuideTouch(freezer.m_switch.transform.position, true);
                    freezer.SetSwitchEnable(true);
                }
            };
            // Once the freezer has appeared, a touch guide is shown 2 units above it.
            m_freezer.GetComponent<UIEffect>().OnShowEnd += ()=>{
                GuideManager.Instance.ShowGuideTouch(m_freezer.transform.position + new Vector3(0.0f,2.0f,0.0f), true);
            };

            // Replay path after FreezeBad: the mold food is cleared and the liquid and sprinkle
            // layers are re-added as in Start. The freezer is then reset, reopened, its door is
            // enabled, and freezer and mold are shown again.
            m_freezer.GetComponent<UIEffect>().OnDisAppearEnd += ()=>{
                var container = m_module.GetComponent<Container> ();
                container.ResetFood();
                m_module.GetComponent<Container>().AddFood("soltevan/lolipop/module/mod_liqued" + (m_flavorIndex + 1) + ".png", m_matModule, false, 3.0f);
                m_module.GetComponent<Container>().AddFood("soltevan/lolipop/dec/sprinkle/spackle" + (m_sprinkleIndex + 1) + ".png", m_matModule, false, 0.0f, new Vector3(0.0f,-0.6f,0.0f));
               
                m_freezer.GetComponent<Freezer>().Reset();
                m_freezer.GetComponent<Freezer>().OpenDoor(true, false);
                m_freezer.GetComponent<Freezer>().SetDoorEnable(true);
                m_freezer.GetComponent<UIEffect>().show();
                m_module.GetComponent<UIEffect>().show();
            };



             m_progress.GetComponent<Progress>().Reset();
             m_progress.GetComponent<Progress>().m_type = Progress.ProgressType.BadTime;
             // Resetting after each disappear leaves the bar empty for the next attempt.
             m_progress.GetComponent<UIEffect>().OnDisAppearEnd += ()=>{
                m_progress.GetComponent<Progress>().Reset();
             };

            freezer.onFreezeState = (Freezer.FreezeState state)=>{
                if(state == Freezer.FreezeState.FreezeStart){
                    GuideManager.Instance.RemoveAllGuides();
                    m_progress.SetActive(true);
                    m_progress.GetComponent<UIEffect>().show();
                    var progress = m_progress.GetComponent<Progress>();
                    // Fills to 70% over the freeze duration while the pop layer is added over the
                    // liquid.
                    progress.UpdatePercent(70, freezer.m_freezeDuration);
                    m_module.GetComponent<Container>().AddFood("soltevan/lolipop/pop/pop" + (m_shapeIndex + 1) + "_" + (m_flavorIndex + 1) + ".png", m_matModule, true, 4.0f);
                    m_module.GetComponent<Container>().AddFood("soltevan/lolipop/dec/sprinkle/spackle" + (m_sprinkleIndex + 1) + ".png", m_matModule, false, 3.0f);
                }else if(state == Freezer.FreezeState.FreezeOk){
                    var progress = m_progress.GetComponent<Progress>();
                    // Fills the rest over the bad plus OK durations and starts the bad countdown.
                    // The switch is enabled only for m_freezeOKDuration seconds, after which the
                    // tween disables it and clears guides.
                    progress.UpdatePercent(100, freezer.m_freezeBadDuration + freezer.m_freezeOKDuration);
                    freezer.DoFreezeBad();
                    GuideManager.Instance.RemoveAllGuides();
                    GuideManager.Instance.ShowGuideTouch(freezer.m_switch.transform.position, true);
                    freezer.SetSwitchEnable(true);
                    DOTween.Sequence().PrependInterval(freezer.m_freezeOKDuration).AppendCallback(()=>{
                        freezer.SetSwitchEnable(false);
                        GuideManager.Instance.RemoveAllGuides();
                    });
                }
                else if(state == Freezer.FreezeState.FreezeStop){
                    Debug.Log("=============FreezeStop======");
                    GuideManager.Instance.RemoveAllGuides();
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_well_done);
                    var progress = m_progress.GetComponent<Progress>();
                    progress.StopUpdate();
                    freezer.StopFreeze();

                    // At 0.5s the progress bar hides and the door opens. After 1s more, the mold
                    // moves to (0,-3.2) while scaling to 1 over 0.5s. OnNextStep(2.0f) is called
                    // at about 2s.
                    DOTween.Sequence().PrependInterval(0.5f).AppendCallback(()=>{
                        m_progress.GetComponent<UIEffect>().disAppear(true);
                        m_freezer.GetComponent<Freezer>().OpenDoor(true, true);
                    }).AppendInterval(1.0f).Append(m_module.transform.DOLocalMove(new Vector3(0.0f,-3.2f,0.0f), 0.5f)).Join(m_module.transform.DOScale(new Vector3(1.0f,1.0f,1.0f), 0.5f)).AppendCallback(()=>{
                        m_progress.GetComponent<UIEffect>().disAppear(true);
                        OnNextStep(2.0f);
                    });
                }
                else if(state == Freezer.FreezeState.FreezeBad)
                {
                    // Hiding the freezer fires its OnDisAppearEnd handler, which rebuilds the step
                    // for another attempt.
                    m_freezer.GetComponent<UIEffect>().disAppear(true);
                    m_module.GetComponent<UIEffect>().disAppear(true);
                    m_progress.GetComponent<UIEffect>().disAppear(true);
                }
            };
        }
        

	    // Update is called once per frame
	    void Update () {
		
	    }
    }
}
