/*
 * Models a freezer with a sliding door, a toggle switch and timed freeze stages, and reports them
 * through onDoorState and onFreezeState. Turning the switch on runs DoFreeze, which raises
 * FreezeStart, fades m_glass in over m_freezeDuration and then raises FreezeOk. Turning it off
 * raises FreezeStop. DoFreezeBad fades in the spoiled-ice sprites and raises FreezeBad after
 * m_freezeOKDuration plus m_freezeBadDuration, unless StopFreeze pauses those tweens by id first.
 * m_doorOpen, m_switchOn and m_doorIsAnimaion carry state between touches, and Reset clears them.
 */
using DG.Tweening;
using UnityEngine;

public class Freezer : MonoBehaviour
{
    public GameObject m_door;
    public GameObject m_badIce;
    public GameObject m_glass;
    public GameObject m_glass2;
    public GameObject m_switch;
    
    public float m_freezeDuration = 7.0f;
    public float m_freezeOKDuration = 4.0f;
    public float m_freezeBadDuration = 5.0f;
    /// <summary>
    /// Local vertical distance the door travels. Opening adds it to the current y and closing
    /// subtracts it, so open and close calls must alternate for the door to return to the same
    /// spot.
    /// </summary>
    public float m_doorDelt = 3.0f;
    
    private bool m_doorOpen;
    private bool m_switchOn;
    /// <summary>
    /// True while a door tween runs; OnDoorMoveEnd ignores door touches during that time.
    /// </summary>
    private bool m_doorIsAnimaion;
    

    /// <summary>
    /// A run goes FreezeStart, then FreezeOk, then either FreezeStop from a switch press or
    /// FreezeBad when the spoil timer finishes.
    /// </summary>
    public enum FreezeState
    {
        FreezeStart,
        FreezeOk,
        FreezeStop,
        FreezeBad,
    }

    public delegate void VoidDelegateDoor(bool open);
    public VoidDelegateDoor onDoorState;
    
    public delegate void VoidDelegate(FreezeState state);
    public VoidDelegate onFreezeState;
    
    // Start is called before the first frame update
    void Start()
    {
        // The switch stays locked until the layer enables it after the door closes.
        SetSwitchEnable(false);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

 
    /// <summary>
    /// Records the requested state, then moves the door. Only the animated path plays the sounds
    /// and raises onDoorState, after its 0.5 s tween ends.
    /// </summary>
    public void OpenDoor(bool open = true,bool animation = false)
    {
        m_doorOpen = open;
  
        float delt = m_doorDelt;
        if (open)
        {
            if (animation)
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_open_close_door,0);
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_good_job,0.5f);
                m_doorIsAnimaion = true;

                Sequence s = DOTween.Sequence();
                // The target is taken from the door's position at call time, not from a fixed open
                // position.
                s.Append(m_door.transform.DOLocalMoveY(m_door.transform.localPosition.y + delt, 0.5f));
                s.AppendCallback(() =>
                {
                    if (onDoorState != null)
                    {
                        onDoorState.Invoke(m_doorOpen);
                    }
                    m_doorIsAnimaion = false;
                });
            }
            else
            {
                m_door.transform.localPosition = m_door.transform.localPosition + new Vector3(0, delt, 0);
            }
            
        }
        else
        {
            if (animation)
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_open_close_door,0);
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_good_job,0.5f);
                m_doorIsAnimaion = true;

                Sequence s = DOTween.Sequence();
                s.Append(m_door.transform.DOLocalMoveY(m_door.transform.localPosition.y - delt, 0.5f));
                s.AppendCallback(() =>
                {
                    if (onDoorState != null)
                    {
                        onDoorState.Invoke(m_doorOpen);
                    }
                    m_doorIsAnimaion = false;
                });
            }
            else
            {
                m_door.transform.localPosition = m_door.transform.localPosition - new Vector3(0, delt , 0);
            }
        }

        
    }

    /// <summary>
    /// Turns the touch handler and the collider on or off together.
    /// </summary>
    public void SetSwitchEnable(bool enable = true)
    {
        Debug.Log("==========SetSwitchEnable======"+enable);
        m_switch.GetComponent<SpriteTouch>().enabled = enable;
        m_switch.GetComponent<BoxCollider2D>().enabled = enable;
    }
    public void SetDoorEnable(bool enable = true)
    {
        m_door.GetComponent<SpriteTouch>().enabled = enable;
        m_door.GetComponent<BoxCollider2D>().enabled = enable;
    }
    public void OnSwitchClick()
    {
        Debug.Log("==========OnSwitchClick======");
        // Each press locks the switch; it is re-enabled only from outside, by the layer.
        SetSwitchEnable(false);
        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_press_keyboard,0);
        // The first press after Reset turns freezing on; the next raises FreezeStop. The sprite
        // then shows the opposite action.
        m_switchOn = !m_switchOn;
        if (m_switchOn)
        {
            m_switch.GetComponent<DynamicAsset>().url = "ccats/tool/freezer/ice_off.png";
            DoFreeze();
        }
        else
        {
            if (onFreezeState != null)
            {
                onFreezeState.Invoke(FreezeState.FreezeStop);
            }
            
            m_switch.GetComponent<DynamicAsset>().url = "ccats/tool/freezer/ice_on.png";
        }
    }
    /// <summary>
    /// Touches during a door tween are ignored. Otherwise the door is locked and closed with
    /// animation, which then raises onDoorState(false).
    /// </summary>
    public void OnDoorMoveEnd()
    {
        Debug.Log("==========OnDoorMoveEnd======");
        if (m_doorIsAnimaion)
        {
            return;
        }

        SetDoorEnable(false);
        OpenDoor(false,true);
    }

    public void DoFreeze()
    {
        Debug.Log("==============onStartFreeze===");
        // The running sound plays as music, so StopMusicByPath in StopFreeze and at the end of
        // DoFreezeBad can stop it.
        AudioManager.Instance.PlayMusic(SoundConifgs.Sound_freezer_running,1.0f);

        if (onFreezeState != null)
        {
            onFreezeState.Invoke(FreezeState.FreezeStart);
        }
        Sequence s = DOTween.Sequence();
        s.Append(m_glass.GetComponent<SpriteRenderer>().DOFade(1, m_freezeDuration));
        // FreezeOk fires only when the glass fade completes, 7 s after the press with the default
        // m_freezeDuration.
        s.AppendCallback(() =>
        {
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_ding,0);
            if (onFreezeState != null)
            {
                onFreezeState.Invoke(FreezeState.FreezeOk);
            }
        });
    }
    
    public void DoFreezeBad()
    {
        Debug.Log("==============DoFreezeBad===");
        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_ice_craking,m_freezeOKDuration);
        
        // Both spoil sprites start as fully transparent white before fading in.
        var c = Color.white;
        c.a = 0;
        m_glass2.GetComponent<SpriteRenderer>().color = c;
        m_badIce.GetComponent<SpriteRenderer>().color = c;

        // glass2 fades over the whole 9 s window, while the bad ice waits out the 4 s OK window
        // and then fades over 5 s. The ids let StopFreeze pause these tweens.
        m_glass2.GetComponent<SpriteRenderer>().DOFade(1.0f,m_freezeBadDuration+m_freezeOKDuration).SetId("glass2").SetEase(Ease.Linear);
        m_badIce.GetComponent<SpriteRenderer>().DOFade(1.0f,m_freezeBadDuration).SetDelay(m_freezeOKDuration).SetId("m_badIce").SetEase(Ease.Linear);

        Sequence s = DOTween.Sequence();
        s.SetId("FreezeBad");
        // The alarm starts when the OK window ends. FreezeBad fires after the spoil time, and then
        // the alarm and running sounds stop.
        s.PrependInterval(m_freezeOKDuration);
        s.AppendCallback(() =>
        {
            AudioManager.Instance.PlayMusic(SoundConifgs.Sound_alarm_warning,1.0f);
            
        });
        s.AppendInterval(m_freezeBadDuration);
        s.AppendCallback(() =>
        {
            if (onFreezeState != null)
            {
                onFreezeState.Invoke(FreezeState.FreezeBad);
            }
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_alarm_warning);
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_freezer_running);
        }); 

    }

    /// <summary>
    /// Stops all freezer sounds and pauses, rather than kills, the three spoil tweens by id, so
    /// FreezeBad is not raised after a stop.
    /// </summary>
    public void StopFreeze()
    {
        AudioManager.Instance.StopSoundEffectByPath(SoundConifgs.Sound_ice_craking);
        AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_freezer_running);
        AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_alarm_warning);
        DOTween.Pause("glass2");
        DOTween.Pause("m_badIce");
        DOTween.Pause("FreezeBad");

    }
    
    /// <summary>
    /// Clears the glass sprites and the flags for a new attempt. The door's position is left as it
    /// is, so the caller moves it with OpenDoor afterwards, as the layer does.
    /// </summary>
    public void Reset()
    {
        var c = Color.white;
        c.a = 0;
        m_glass.GetComponent<SpriteRenderer>().color = c;
        m_glass2.GetComponent<SpriteRenderer>().color = c;
        m_badIce.GetComponent<SpriteRenderer>().color = c;

        m_switchOn = false;
        SetSwitchEnable(false);
        m_doorOpen = false;
        m_doorIsAnimaion = false;
        m_switch.GetComponent<DynamicAsset>().url = "ccats/tool/freezer/ice_on.png";
    }
}
