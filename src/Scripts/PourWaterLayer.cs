/*
 * Runs the water-filling step: the player drags a kettle onto a mold, and each successful drop
 * adds one layer of water until a shape-dependent total is reached. Start resets the counter,
 * shows both objects and hooks up OnDragActionTriggle. On every drop, that handler places the pour
 * target and reuses or creates two particle objects. It then sets fresh onPouring and onPourFinish
 * handlers before starting the pour. onPourFinish either sends the kettle back for another drop
 * or, on the last one, hides it and moves to the next step.
 */
using UnityEngine;

#region PourWaterLayer
public class PourWaterLayer : BaseLayer
{
    public GameObject m_model;
    public GameObject m_water;
    int m_modelIndex;
    /// <summary>
    /// Number of completed pours. It picks both the pour target position and the water image, and
    /// onPourFinish compares it with the total.
    /// </summary>
    int m_addCount;

    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        m_modelIndex = GameDatas.Instance.m_shapeIndex;
        m_addCount = 0;

        m_water.SetActive(true);

        m_model.SetActive(true);
        m_water.GetComponent<UIEffect>().Restart();

        m_water.GetComponent<UIEffect>().show();
        m_model.GetComponent<UIEffect>().show();
        // The mold image is 1-based, so shape index 0 loads "mold/1.png".
        m_model.GetComponent<DynamicAsset>().url = "soltevan/tool/module/mold/" + (m_modelIndex + 1) + ".png";
        m_model.GetComponent<Container>().m_pourAnimationType = Container.PourAnimationType.Fade;
        m_water.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTriggle;

        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide , 0f , 1);
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnDragActionTriggle(SpriteDrag go, CollisionSpriteTool tool)
    {
        PourIngredient pourIngredient = m_water.GetComponent<PourIngredient>();
        // Shape 5 takes 5 pours; every other shape takes 4.
        var waterTotal = 4;
        if (m_modelIndex==5)
        {
            waterTotal = 5;
            if (m_addCount<3)
            {
                // Shape 5 lays its first three pours in a row 1.5 apart starting at x 0.3, then
                // two more at x 1 and 2.57. The y value is 3.5 for all five, because the integer
                // divisions stay 0.
                pourIngredient.targetOffset = new Vector3(0.3f + (m_addCount % 3) * 1.5f, 3.5f - (m_addCount / 3) * 0.8f, 0);
            }
            else
            {
                pourIngredient.targetOffset = new Vector3(1 + ((m_addCount-3) % 2) * 1.57f, 3.5f - ((m_addCount-3) / 2) * 1, 0);
            }
        }
        else
        {
            // Two-column grid: pour n sits at x 0.8 + (n % 2) * 1.57 and y 3.5 - (n / 2) * 0.8,
            // with integer division. So pour 3 lands at (2.37, 2.7).
            pourIngredient.targetOffset = new Vector3(0.8f + (m_addCount % 2) * 1.57f, 3.5f - (m_addCount / 2) * 0.8f, 0);
        }

        GameObject particleWater;
        // On later drops the particle objects are found by name, so only one of each is created
        // per layer.
        if (transform.Find("waterParticle"))
        {
            particleWater = transform.Find("waterParticle").gameObject;
        }
        else
        {
            particleWater = (GameObject)GameObject.Instantiate(Resources.Load("soltevan/Prefab/Water"));
            particleWater.name = "waterParticle";
            particleWater.transform.SetParent(transform, false);
        }
        particleWater.GetComponent<Particle2DSystem>().sortingLayerName = "UI";
        GameObject particleWaterDrop;
        if (transform.Find("dropParticle"))
        {
            particleWaterDrop = transform.Find("dropParticle").gameObject;
        }
        else
        {
            particleWaterDrop = (GameObject)GameObject.Instantiate(Resources.Load("soltevan/Prefab/WaterDrop"));
            particleWaterDrop.name = "dropParticle";
            particleWaterDrop.transform.SetParent(transform, false);
        }
        particleWaterDrop.GetComponent<Particle2DSystem>().sortingLayerName = "UI";

        // These handlers are reassigned on every drop, replacing the previous ones. m_addCount is
        // read here before onPourFinish increments it, so pour 0 adds "water1.png".
        pourIngredient.onPouring = () =>
        { 
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pouring_juice, 0f , 1f);
            go.GetComponent<DynamicAsset>().url = "soltevan/Ingredient/kettle2.png";
            m_model.GetComponent<Container>().AddFood("soltevan/tool/module/" + (m_modelIndex + 1) + "/water" + (m_addCount + 1) + ".png", null, true, 2f, Vector2.zero);
            particleWater.GetComponent<Particle2DSystem>().Play();
            particleWater.transform.position = pourIngredient.triggle.transform.position;
            particleWaterDrop.GetComponent<Particle2DSystem>().Play();
            particleWaterDrop.transform.position = pourIngredient.triggle.transform.position;
        };

        pourIngredient.onPourFinish = () =>
        { 
            m_addCount++;
            Debug.Log("===========" + m_addCount);
            particleWater.GetComponent<Particle2DSystem>().Stop(false);
            particleWaterDrop.GetComponent<Particle2DSystem>().Stop(false);
            go.GetComponent<DynamicAsset>().url = "soltevan/Ingredient/kettle0.png";
            // Reaching the total ends the step. Otherwise the kettle returns, and dragging is
            // re-enabled only after its return tween completes.
            if (m_addCount >= waterTotal)
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_good_job, 0f, 1f);
                m_water.GetComponent<UIEffect>().disAppear(true);
                OnNextStep(1f, -1);
            }
            else
            {
                go.GetComponent<SpriteDrag>().BackPosition(true);
                go.GetComponent<SpriteDrag>().OnTweenBackAction = (obj) =>
                {
                    go.GetComponent<SpriteDrag>().enabled = true;
                    go.GetComponent<SpriteDrag>().canDrag=true;
                    
                };
            }
        };
        pourIngredient.DoPourIngredient();
    }
}
#endregion
