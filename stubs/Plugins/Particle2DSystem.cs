// Stands in for the toolkit's Particle2DSystem (2D emitter of Particle-Designer configs): keeps its config, sorting
// and play state; draws nothing.
using System;
using UnityEngine;

[Serializable]
public class Particle2DConfig
{
	public Texture texture;
	public float speed;
}

public class Particle2DSystem : MonoBehaviour
{
	public Particle2DConfig configValues = new Particle2DConfig();
	[SerializeField] string m_sortingLayerName = "Default";
	[SerializeField] int m_sortingOrder;
	bool m_playing;

	public string sortingLayerName { get { return m_sortingLayerName; } set { m_sortingLayerName = value; } }
	public int sortingOrder { get { return m_sortingOrder; } set { m_sortingOrder = value; } }

	/// <summary>Emitting (between Play and Stop).</summary>
	public bool isPlaying { get { return m_playing; } }

	public void Play() { m_playing = true; }

	public void Stop(bool clear = false) { m_playing = false; }
}
