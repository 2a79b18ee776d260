using UnityEngine;

//WARNING: Deprecated component.

// Copies ColorChannel to the widget on this object every frame.
public class SVColorCopy : MonoBehaviour 
{	
	public Color ColorChannel;
    UIWidget _widget;
	// Use this for initialization
	void Start () 
    {
        // Assumes a UIWidget sits on the same object; Update uses it every frame without a check.
        _widget = gameObject.GetComponent<UIWidget>();
	}
	
	// Update is called once per frame
	void Update ()
    {
        _widget.color = ColorChannel;	
	}
	
}
