/*
 * Drives a weight gauge: Weight turns the needle in proportion to weight over m_maxWeight, then
 * labels the result in thirds and plays a voice line when the band changes. Reset clears the label
 * and the remembered band.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Pesare : MonoBehaviour
{
    public GameObject m_body;
    public GameObject m_point;
    public float m_maxWeight = 1f;
    public GameObject m_tip;
    /// <summary>
    /// Last band voiced: -1 none, 0 weak, 1 perfect, 2 too much; a repeat call in the same band
    /// stays silent.
    /// </summary>
    int m_type = -1;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Reset()
    {
        m_tip.GetComponent<Text>().text = string.Empty;
        m_type = -1;
        m_tip.SetActive(false);
    }

    /// <summary>
    /// percent = weight / m_maxWeight and the needle turns to -percent × 180 degrees, so with
    /// m_maxWeight 1 a weight of 0.5 turns it to -90 and reads Perfect!. Weights above the max turn
    /// it past 180.
    /// </summary>
    public void Weight(float weight, bool animate = true)
    {
        float percent = weight / m_maxWeight;
        m_tip.GetComponent<Text>().text = string.Empty;
        m_tip.SetActive(true);
        Sequence seq = DOTween.Sequence();
        // Animated calls use a 0.8 s elastic swing; others a plain 0.5 s turn.
        if (animate)
        {
            seq.Append(m_point.transform.DOLocalRotate(new Vector3(0f, 0f, -percent * 180), 0.8f).SetEase(Ease.OutElastic));
        }
        else
        {
            seq.Append(m_point.transform.DOLocalRotate(new Vector3(0f, 0f, -percent * 180), 0.5f));
        }
        seq.AppendCallback(delegate()
        {
            if (percent < 1.0 / 3)
            {
                m_tip.GetComponent<Text>().text = "Weak";
                // Without animation the weak band shows no text, plays nothing and leaves m_type
                // unchanged.
                if (animate)
                {
                    if (m_type != 0)
                    {
                        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_more_candies);
                    }
                    m_type = 0;
                }
                else
                {
                    m_tip.GetComponent<Text>().text = string.Empty;
                }
            }
            else if (percent < 2.0 / 3)
            {
                m_tip.GetComponent<Text>().text = "Perfect!";
                if (m_type != 1)
                {
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_perfect);
                }
                m_type = 1;
            }
            else
            {
                m_tip.GetComponent<Text>().text = "Too Much";
                if (m_type != 2)
                {
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_so_many_candies);
                }
                m_type = 2;
            }
        });
        // Pulses the label by fading to 0.8 and shrinking, then back to full.
        seq.Append(m_tip.GetComponent<Text>().DOFade(0.8f, 0.2f));
        seq.Join(m_tip.transform.DOScale(Vector3.one * 0.8f, 0.3f));
        seq.Append(m_tip.GetComponent<Text>().DOFade(1f, 0.2f));
        seq.Join(m_tip.transform.DOScale(Vector3.one * 1f, 0.3f));
    }
}
