/*
 * Bobs the Radar sprite vertically: x stays at its start value, y is Amount times the curve at
 * Time.time times Speed, and z is forced to 0.
 */
using UnityEngine;

public class GUIUpgradeBotEffect : MonoBehaviour
{
    //================================================================================
    #region GUIs references and config
    public AnimationCurve Curve;
    public float Speed;
    public float Amount;
    public UISprite Radar;
    #endregion
    //================================================================================

    float InitX;

	// Use this for initialization
	void Start ()
    {
        InitX = Radar.transform.localPosition.x;
	}
	
	// Update is called once per frame
	void Update () 
    {
        Radar.transform.localPosition = new Vector3(InitX, Amount * Curve.Evaluate(Time.time * Speed), 0);
	}
}
