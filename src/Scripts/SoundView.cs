/*
 * Gives derived views popup and click sounds through AudioManager; onOpen and onClose play the
 * same popup path.
 */
using UnityEngine;

public class SoundView : MonoBehaviour
{

    // Use this for initialization
    protected virtual void Start()
    {

    }


    protected void onOpen()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_popup, 0, 1);
    }
    protected void onClose()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_popup, 0, 1);
    }

    protected void onClick()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button,0,1);
    }
}
