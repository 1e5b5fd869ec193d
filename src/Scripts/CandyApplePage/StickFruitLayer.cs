/*
 * Runs the candy-apple step where fruit and stick are joined, with the direction chosen by the
 * flavor index read in Start. For flavor 0 the player drags the stick onto a whole fruit, and one
 * tween sequence pushes the stick in. For other flavors the player carries cut pieces from the
 * plate onto the stick, one at a time. Each piece's image, the plate child it removes and where it
 * ends on the stick depend on m_addCount. The third piece ends the step. OnDragBegin and
 * OnDragActionTriggerEvent share the BaseObject flag and m_addCount, and the onNext guard makes
 * sure OnNextStep(2) runs only once.
 */
using UnityEngine;
using DG.Tweening;

namespace CandyApplePage 
{
    public class StickFruitLayer : BaseLayer
    {
        public GameObject m_plate;
        public GameObject m_stick;
        public GameObject m_stickFood;
        public GameObject m_fruit;

        Material m_matBottle;
        int m_flavorIndex;
        int m_stickIndex;
        /// <summary>
        /// Number of pieces already slid onto the stick. It picks image suffixes, the plate child
        /// to hide and the final slide offset, and reaching 3 finishes the step.
        /// </summary>
        int m_addCount;
        /// <summary>
        /// Latch so OnNextStep(2) is called at most once even if a completion callback runs again.
        /// </summary>
        bool onNext = false;

        protected override void Start ()
        {
            base.Start ();
            m_flavorIndex = GameDatas.Instance.m_flavorIndex;
            m_stickIndex = GameDatas.Instance.m_strawIndex;
            // The stick image number is the straw index plus one, so index 0 loads
            // ".../stick/1.png".
            m_stick.GetComponent<DynamicAsset>().url = "ccats/candyapple/dec/stick/"+(GameDatas.Instance.m_strawIndex+1) +".png";

            // Both drags start disabled. The OnShowEnd handlers below enable only the object the
            // player moves, once the stick-food effect has finished showing.
            m_stick.GetComponent<SpriteDrag>().enabled = false;
            m_fruit.GetComponent<SpriteDrag>().enabled = false;
            // Flavor 0 drags the stick onto a whole fruit. Every other flavor drags cut pieces
            // onto the stick instead.
            if(m_flavorIndex == 0){
                m_stick.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent += OnDragActionTriggerEvent;
                m_stick.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
                m_stick.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
                m_fruit.transform.localPosition = new Vector3(0f,0.6f,0);
                m_stickFood.GetComponent<UIEffect>().OnShowEnd += delegate() {
                    GuideManager.Instance.ShowGuideMove(m_stick.transform.position,m_fruit.transform.position,true);
                    m_stick.GetComponent<SpriteDrag>().enabled = true;
                };
                m_fruit.GetComponent<DynamicAsset>().url ="ccats/candyapple/fruit/stick/0.png";
                m_fruit.GetComponent<SpriteRenderer>().enabled = true;

            }else{
                m_fruit.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent += OnDragActionTriggerEvent;
                m_fruit.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
                m_fruit.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
                m_stickFood.GetComponent<UIEffect>().OnShowEnd += delegate() {
                    GuideManager.Instance.ShowGuideMove(m_fruit.transform.position,m_stick.transform.position,true);
                    m_fruit.GetComponent<SpriteDrag>().enabled = true;
                };

                // Scatters five pieces on the plate, with x offsets from -0.6 to 0.7 and y from
                // -0.1 to 0.5, each tilted between -20 and 20 degrees. The step ends at three
                // pieces.
                for (int i = 0; i < 5; i++)
                {
                    string url = string.Empty;
                    if(m_flavorIndex == 1){
                        // i%3 gives 0,1,2,0,1 for the five pieces. A flavor outside 1–3 leaves url
                        // empty.
                        url = "candyapple/fruit/cut/2_"+i%3+".png";
                    }else if(m_flavorIndex == 2){
                        url = "candyapple/fruit/cut/3.png";
                    }else if(m_flavorIndex == 3){
                        url = "candyapple/fruit/cut/4_"+i%3+".png";
                    }
                   GameObject go = m_plate.GetComponent<Container>().AddFood(url,null,false,0,new Vector2(0.7f-Random.value*1.3f,0.5f-Random.value*0.6f));
                   go.transform.DOLocalRotate(new Vector3(0,0,-20+40* Random.value),0.3f);
                   // The carried fruit stays hidden while the pieces lie on the plate. OnDragBegin
                   // shows it again.
                   m_fruit.GetComponent<SpriteRenderer>().enabled = false;


                }
            }
            // Gives the carried fruit its first cut image. Flavor 0 keeps the whole-fruit image
            // set above.
            if(m_flavorIndex == 1){
                m_fruit.GetComponent<DynamicAsset>().url ="ccats/candyapple/fruit/cut/2_0.png";
            }else if(m_flavorIndex == 2){
                m_fruit.GetComponent<DynamicAsset>().url ="ccats/candyapple/fruit/cut/3.png";
            }else if(m_flavorIndex == 3){
                m_fruit.GetComponent<DynamicAsset>().url ="ccats/candyapple/fruit/cut/4_1.png";
            }
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide);
        }
        void Update ()
        {

        }

        public void OnDragBegin(SpriteDrag go)
        {
            m_fruit.GetComponent<SpriteRenderer>().enabled = true;
            go.gameObject.GetComponent<SortLayerManager>().SetSortLayer("Tool");
            var obj = go.gameObject.GetComponent<BaseObject>();
            // The flag is a once-per-pickup latch. It is set here and cleared only after a
            // successful drop, so retrying a drag that missed the stick neither hides another
            // plate piece nor changes the image.
            if(obj.flag==0){
                obj.flag =1;
                if(m_flavorIndex==1){
                    // For flavor 1 the carried image goes 2_0, 2_1, then 2_3 for the third piece.
                    if(m_addCount<2){
                         m_fruit.GetComponent<DynamicAsset>().url ="ccats/candyapple/fruit/cut/2_"+m_addCount+".png";
                    }else{
                        m_fruit.GetComponent<DynamicAsset>().url ="ccats/candyapple/fruit/cut/2_3.png";
                    }
                   
                }else if(m_flavorIndex==2){
                    m_fruit.GetComponent<DynamicAsset>().url ="ccats/candyapple/fruit/cut/3.png";
                }else if(m_flavorIndex==3){
                    if(m_addCount==0){
                        m_fruit.GetComponent<DynamicAsset>().url ="ccats/candyapple/fruit/cut/4_1.png";
                    }else{
                        m_fruit.GetComponent<DynamicAsset>().url ="ccats/candyapple/fruit/cut/4_0.png";
                    }
                  
                }

                if(m_flavorIndex!=0){
                    // Hides plate child number m_addCount, so each new pickup removes the next
                    // piece from the plate in child order.
                    m_plate.GetComponent<Container>().foodRoot.transform.GetChild(m_addCount).gameObject.SetActive(false);
                }
               


            }
        }
        public void OnDragEnd(SpriteDrag go)
        {
            // Puts the dragged object back on the Default sorting layer after it was raised to
            // Tool in OnDragBegin.
            go.gameObject.GetComponent<SortLayerManager>().SetSortLayer("Default");
        }
        private void OnDragActionTriggerEvent(SpriteDrag drag, CollisionSpriteTool tool)
        {
            GuideManager.Instance.RemoveAllGuides();
            GameObject go = drag.gameObject;
            if(go == m_stick)
            {
                Sequence seq = DOTween.Sequence();
                // Lifts the stick 3.5 units above the fruit while its parent turns to 90 degrees
                // during the same 0.3 s.
                seq.Append(m_stick.transform.DOMove(m_fruit.transform.position+new Vector3(0,3.5f,0),0.3f));
                seq.Join(m_stick.transform.parent.DOLocalRotate(new Vector3(0,0,90),0.3f));
                seq.AppendCallback(()=>{
                    // The mask material is swapped in between the lift and the descent, with a
                    // fresh instance loaded from Resources.
                    m_stick.GetComponent<SpriteRenderer>().material = Instantiate(Resources.Load("ccats/Material/AppleStickMask")) as Material;
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_liquid_hit,0.5f);
                    


                    });
                // Lowers the stick in two moves, to 2.5 above in 0.5 s and then to 1 above and
                // 0.05 left over 2 s, so completion comes about 2.8 s after the drop.
                seq.Append(m_stick.transform.DOMove(m_fruit.transform.position+new Vector3(0,2.5f,0),0.5f));
                seq.Append(m_stick.transform.DOMove(m_fruit.transform.position+new Vector3(-0.05f,1f,0),2));
                seq.AppendCallback(()=>{
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.GoodJob());
                    if(!onNext){
                        onNext = true;
                        OnNextStep(2);
                    }

                });



            }
            else
            {
                // Clearing the flag lets the next OnDragBegin take another plate piece.
                go.GetComponent<BaseObject>().flag = 0;
                // The new piece appears at the stick's trigger point, not where the fruit was
                // dropped.
                var pos = m_stick.GetComponent<SpriteDrag>().triggerPos.position;
                GameObject fruit = Instantiate(Resources.Load("ccats/Prefab/SpriteDynamic")) as GameObject;
                fruit.name = "fruit"+m_addCount;
                // The image depends on flavor and count, e.g. flavor 3's third piece loads
                // "ccats/candyapple/fruit/stick/3_2.png".
                fruit.GetComponent<DynamicAsset>().url = "ccats/candyapple/fruit/stick/"+m_flavorIndex+"_"+m_addCount+".png";
                fruit.transform.SetParent(m_stickFood.transform,false);
                fruit.transform.position = pos;
                fruit.transform.localScale = Vector3.one;
                // Turned -90 degrees to lie along the stick, and drawn at sorting order 10.
                fruit.transform.localEulerAngles = new Vector3(0,0,-90);
                fruit.GetComponent<SpriteRenderer>().sortingOrder = 10;
                m_fruit.GetComponent<SpriteRenderer>().enabled = false;
                Sequence seq = DOTween.Sequence();
                seq.Append(fruit.transform.DOMove(pos+new Vector3(-0.5f,0f,0),0.3f));
                seq.Append(fruit.transform.DOMove(pos+new Vector3(-0.3f,0f,0),0.5f));
                seq.Append(fruit.transform.DOMove(pos+new Vector3(-0.4f,0f,0),0.3f));
                // After a short back-and-forth, the piece slides over 2 s to x offset
                // 1.3-0.7*m_addCount. That gives 1.3, 0.6 and -0.1 for counts 0, 1 and 2, so the
                // pieces sit side by side.
                seq.Append(fruit.transform.DOMove(pos+new Vector3(1.3f-0.7f*m_addCount,0f,0),2f));
                seq.AppendCallback(()=>{
                    // The counter rises only when the slide ends, so the image and offset above
                    // use the value from drop time.
                    m_addCount ++;
                    if(m_addCount>=3){
                        AudioManager.Instance.PlaySoundEffect(SoundConifgs.GoodJob());
                        if(!onNext){
                            onNext = true;
                            OnNextStep(2);
                        }

                    }else{
                        // With fewer than three pieces, the fruit drag returns to its start for
                        // the next pickup.
                        m_fruit.GetComponent<SpriteDrag>().BackPosition();
                    }

                });

            }
        }

    }
}
