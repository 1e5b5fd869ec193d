/*
 * Animates an hourglass and can run a callback when it ends. StartCount flips the glass 180° over
 * 0.5 s. Then it snaps the rotation back to zero while refilling the top sand to m_upMaxY and
 * emptying the bottom to m_downMinY, and starts the falling particles. After 0.1 s, both sand
 * levels ease toward the opposite bound over dt seconds. Then the particles stop and the optional
 * action runs.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class SandClock : MonoBehaviour
{

    public GameObject m_body;
    public GameObject m_up;
    public GameObject m_down;
    public GameObject m_particle;
    public Material m_mat;
    public float m_downMinY;
    public float m_downMaxY;
    public float m_upMinY;
    public float m_upMaxY;

    void Start()
    {

    }

    void Update()
    {

    }

    public void StartCount(float dt,Action action = null)
    {
        Sequence seq = DOTween.Sequence();
        seq.Append(transform.DOLocalRotate(new Vector3(0, 0, 180), 0.5f));
        seq.AppendCallback(() => {
            m_up.SetActive(true);
            m_up.transform.localPosition = new Vector3(m_up.transform.localPosition.x, m_upMaxY, 0);
            m_down.transform.localPosition = new Vector3(m_down.transform.localPosition.x, m_downMinY, 0);
            // Resetting the rotation together with the sand positions lets the flipped look carry
            // on from the upright pose.
            transform.localEulerAngles = Vector3.zero;
            m_particle.SetActive(true);
            m_particle.GetComponent<Particle2DSystem>().Play(); 
        });
        seq.AppendInterval(0.1f);
        // Join runs the top sand fall alongside the bottom rise, so both take exactly dt seconds
        // with the same InSine easing.
        seq.Append(m_down.transform.DOLocalMoveY(m_downMaxY, dt).SetEase(Ease.InSine));
        seq.Join(m_up.transform.DOLocalMoveY(m_upMinY, dt).SetEase(Ease.InSine));
        seq.AppendCallback(() => {
            m_particle.SetActive(false);
            m_particle.GetComponent<Particle2DSystem>().Stop();
            if (action != null)
                action();
        });
    }
}
