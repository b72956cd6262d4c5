/*
 * A section button whose active look is two child objects, Color and Gradient, shown or hidden
 * together through MakeActive.
 */
using UnityEngine;

public class GUIBottomButton : GUISectionButton {
    private GameObject Color;
    private GameObject Gradient;

    void Awake()
    {
        Color = transform.FindChild("Color").gameObject;
        Gradient = transform.FindChild("Gradient").gameObject;
    }

    private bool _isActive;
	public bool MakeActive
    {
        get
        {
            return _isActive;
        }
        // Needs Awake to have run first, because the child references are null before then.
        set
        {
            _isActive = value;
            Color.SetActive(_isActive);
            Gradient.SetActive(_isActive);
        }
    }    
}
