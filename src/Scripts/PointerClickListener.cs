/*
 * Forwards UI pointer clicks on its object to the onClick delegate, passing that object; Get
 * attaches the component on demand.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PointerClickListener : MonoBehaviour, IPointerClickHandler
{
    public delegate void VoidDelegate(GameObject go);
    public VoidDelegate onClick;
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// Reuses an existing listener, so repeated Get calls on one object share a single onClick.
    /// </summary>
    static public PointerClickListener Get(GameObject go)
    {
        PointerClickListener listener = go.GetComponent<PointerClickListener>();
        if (listener == null) listener = go.AddComponent<PointerClickListener>();
        return listener;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null) onClick(gameObject);
    }
}
