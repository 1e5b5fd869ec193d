using UnityEngine;

public class TextureLoad : MonoBehaviour
{

    /// <summary>
    /// Changed only by Add and Remove, with no floor, so it can go below zero.
    /// </summary>
    int m_count;
    public int count
    {
        get
        {
            return m_count;
        }
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Add()
    {
        m_count++;
    }

    public void Remove()
    {
        m_count--;
    }
}
