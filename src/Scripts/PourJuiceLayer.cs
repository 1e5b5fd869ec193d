/*
 * Builds the juice-pouring screen: one juice machine on each page of a paged scroll view, plus a
 * blender cup the player drags onto the machine of the chosen flavor. Start reads the flavor,
 * blender and unlock list from GameDatas. OnStart supplies the machine group, which picks 12 or 3
 * machines and their sprite paths. When the cup is dropped on its machine,
 * OnDragActionTriggerEvent runs a timed pour. It then adds the flavor to the unlock list that
 * Start consults on later visits, and unloads the scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

#region PourJuiceLayer
public class PourJuiceLayer : BaseLayer
{
    /// <summary>
    /// Holds the PageView whose content must have children named Page1, Page2 and so on, one for
    /// each machine created in Start.
    /// </summary>
    public GameObject m_scrollView;
    /// <summary>
    /// Parent for the instantiated cup; its UIEffect fades the cup out when pouring ends.
    /// </summary>
    public GameObject m_cup;
    int m_blenderTag;
    int m_flavorIndex;
    /// <summary>
    /// Set in OnStart; 0 selects the 12-machine set and 1 the 3-machine set. Other values keep the
    /// count at 12 and skip both path assignments.
    /// </summary>
    int m_group;
    /// <summary>
    /// Machine objects in creation order, so index i matches flavor i. The cup's collider target
    /// and the pour both look up m_flavorIndex here.
    /// </summary>
    List<GameObject> m_machines;

    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        m_machines = new List<GameObject>();
        GameObject content = m_scrollView.GetComponent<PageView>().content.gameObject;

        m_flavorIndex = GameDatas.Instance.m_flavorIndex;
        m_blenderTag = GameDatas.Instance.m_blenderIndex;

        // Group 1 shows 3 machines and anything else shows 12. m_group is only assigned in
        // OnStart, so it reads 0 here unless OnStart has run first.
        int count = 12;
        if (m_group == 1)
        {
            count = 3;
        }

        int unlockCount = GameDatas.Instance.m_juiceUnlock.Count;

        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide , 0f , 1);

        // Loaded once; each machine gets its own copy below, so one machine's mask material can
        // change without touching the others.
        Material mat = Resources.Load("soltevan/Material/JuiceMachineMask") as Material;
        for (int i = 0; i < count; i++)
        {
            // Page names are 1-based, so machine 0 goes under "Page1".
            var parent = content.transform.Find("Page" + (i + 1));
            var juiceMachine = (GameObject)GameObject.Instantiate(Resources.Load("soltevan/Prefab/JuiceMachine"));
            juiceMachine.transform.SetParent(parent, false);
            juiceMachine.name = "Machine";
            juiceMachine.transform.localPosition = new Vector3(0, 0, 0);
            juiceMachine.transform.localScale = new Vector3(100, 100, 100);
            var machine = juiceMachine.GetComponent<JuiceMachine>();
            if (m_group==0)
            {
                 machine.m_pathPre = "juice_machine/1/";
            }
            else  if (m_group == 1)
            {
            	machine.m_pathPre = "juice_machine/2/";
            }
            Material machineMat = Object.Instantiate(mat);
            // The same copy drives both the mask and the juice sprite, tying the juice fill to its
            // own machine's mask.
            juiceMachine.GetComponent<SpriteMask>().maskMaterials = new Material[] { machineMat };
            machine.m_juice.GetComponent<SpriteRenderer>().material = machineMat;
            machine.UpdateFlavor(i);

            // The first 4 machines (1 in group 1) are open from the start; later ones open only if
            // their index is in m_juiceUnlock. Example: group 0, i = 6 and m_juiceUnlock = [6]
            // makes isUnlock true, so the machine is filled and enabled. Without 6 in the list it
            // is emptied and disabled.
            int unlockIndex = 4;
            if (m_group==1)
            {
            	unlockIndex = 1;
            }
            if (i >= unlockIndex)
            {
                bool isUnlock = false;
                for (int j = unlockCount - 1; j >= 0; j--)
                {
                    if (GameDatas.Instance.m_juiceUnlock[j] == i)
                    {
                        isUnlock = true;
                        break;
                    }
                }
                machine.setJuiceEmpty(!isUnlock);
                machine.SetMachineEnable(isUnlock);
            }
            else
            {
                machine.SetMachineEnable(true);
            }

            // The chosen flavor's machine starts empty and opens after a delay. PrependInterval
            // puts the 1.5 s wait before the callback even though it is added after it.
            if (m_flavorIndex == i)
            {
                machine.setJuiceEmpty(true);

                var seq = DOTween.Sequence();

                seq.AppendCallback(()=>{ 
                    machine.SetMachineEnable(true);
                        machine.OpenMachine(true , true);
                        // Turns off horizontal paging so the view stays on this machine while the
                        // cup is used.
                        m_scrollView.GetComponent<PageView>().horizontal = false;
                        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_open_lid, 0f, 1);
                        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_pour_slushy_machine ,0.3f , 1f);
                    });
                seq.PrependInterval(1.5f);
            }

            m_machines.Add(juiceMachine);
        }

        // The prefab name gets the blender index appended; for example, index 2 loads
        // "BlenderCup2".
        var cup = (GameObject)GameObject.Instantiate(Resources.Load("soltevan/Prefab/BlenderCup" + m_blenderTag));
        cup.name = "Cup";
        cup.transform.SetParent(m_cup.transform, false);
        cup.transform.localPosition = new Vector3(0, 0, 0);
        cup.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTriggerEvent;
        // Only the chosen machine is given as the collision target, so m_flavorIndex must be
        // between 0 and count-1 or this lookup throws.
        cup.GetComponent<CollisionSpriteTool>().collidersContainer = m_machines[m_flavorIndex].transform;
        if (m_group == 0)
        {
            cup.GetComponent<BlenderCup>().m_pathPre = "juice_machine/blender/blender_slushy";
        }
        else if (m_group == 1)
        {
            cup.GetComponent<BlenderCup>().m_pathPre = "juice_machine/blender2/blender_slushy";
            cup.GetComponent<BlenderCup>().m_juice.transform.localPosition = new Vector3(-0.46f,0,0);
        }
        cup.GetComponent<BlenderCup>().UpdateFlavor(m_flavorIndex);
        cup.GetComponent<BlenderCup>().OpenLid(true, true);
        cup.GetComponent<SpriteDrag>().triggerType = SpriteDrag.TriggerType.Range;

        // After one second the view scrolls to the chosen flavor's page; the lid is opened again
        // only for blender 0.
        var seq1 = DOTween.Sequence();

        seq1.AppendCallback(()=>{ 
            m_scrollView.GetComponent<PageView>().GotoPage(m_flavorIndex, true);
                if (m_blenderTag == 0)
                {
                    cup.GetComponent<BlenderCup>().OpenLid(true, true);
                }  
            });
        seq1.PrependInterval(1);
    }
  
    // Update is called once per frame
    protected void Update()
    {

    }

    protected override void OnStart()
    {
        m_group = GameDatas.Instance.m_juiceMachineGroup;
        m_scrollView.gameObject.SetActive(true);
    }

    protected override void OnEnd()
    {
    }

    private void OnDragActionTriggerEvent(SpriteDrag drag, CollisionSpriteTool tool)
    {
        // Runs when the dragged cup hits the chosen machine. The particle texture uses the 1-based
        // flavor number, so flavor 2 loads "milkshake3" or "slushy3".
        var particle = (GameObject)GameObject.Instantiate(Resources.Load("soltevan/Prefab/PourJuice"));
        if (m_group==0)
        {
            particle.GetComponent<Particle2DSystem>().configValues.texture = Resources.Load("soltevan/Texture/milkshake" + (m_flavorIndex + 1)) as Texture;
        }
        else if (m_group == 1)
        {
            particle.GetComponent<Particle2DSystem>().configValues.texture = Resources.Load("soltevan/Texture/slushy" + (m_flavorIndex + 1)) as Texture;
        }
            
        particle.transform.SetParent(this.transform, false);
        particle.GetComponent<Particle2DSystem>().configValues.speed = 800;
        particle.GetComponent<Particle2DSystem>().sortingOrder = 2;
        drag.gameObject.GetComponent<BlenderCup>().PourJuice(4f, 1f);

        var seq = DOTween.Sequence();

        // Timeline: a 0.5 s move to 1.2 right and 1.8 above the machine, a 0.3 s wait, the looping
        // pour sound starts, another 0.3 s, then the juice fill and particles start. The finish
        // comes 3.5 s later, about 4.6 s in all.
        seq.Append(drag.transform.DOLocalMove(m_machines[m_flavorIndex].transform.position + new Vector3(1.2f, 1.8f, 0), 0.5f, false))
            .AppendInterval(0.3f)
            .AppendCallback(()=>{ 
                AudioManager.Instance.PlayMusic(SoundConifgs.Sound_pouring_juice , 1f , true , false);
            })
            .AppendInterval(0.3f)
            .AppendCallback(()=>{
            m_machines[m_flavorIndex].GetComponent<JuiceMachine>().AddJuice(3f);
                // The particles are placed at the cup's m_triggle point only when they start,
                // after the cup has finished moving.
                particle.transform.position = drag.GetComponent<BlenderCup>().m_triggle.transform.position;
            particle.GetComponent<Particle2DSystem>().Play();
            })
            .AppendInterval(3.5f)
            .AppendCallback(()=>{
                AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_pouring_juice);
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_sweet ,0f , 1f);                
            particle.GetComponent<Particle2DSystem>().Stop(false);
            m_machines[m_flavorIndex].GetComponent<JuiceMachine>().OpenMachine(false, true);
            m_cup.GetComponent<UIEffect>().disAppear(true);
            var juiceUnLockIndex = GameDatas.Instance.m_juiceUnlock.Count;
            Debug.Log("========" + juiceUnLockIndex);
            // Records the flavor so the next Start finds it and unlocks this machine. There is no
            // duplicate check, which Start tolerates because it stops at the first match.
            GameDatas.Instance.m_juiceUnlock.Add(m_flavorIndex);
            // Reactivates the previous scene's root object before this scene is unloaded.
            GameDatas.Instance.m_preSceneObj.SetActive(true);
            MySceneManager.Instance.UnloadScene("MakeJuiceScene");
        });
    }
}
#endregion
