// Stands in for the toolkit's SpriteMask2 (rectangle clip of a list of renderers): keeps the clip; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class SpriteMask2 : MonoBehaviour
{
	public List<Renderer> maskRenderer = new List<Renderer>();
	/// <summary>The clip rectangle in this object's local space.</summary>
	public Rect maskSize;
}
