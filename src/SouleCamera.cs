/*
 * Moves the menu camera in LateUpdate according to the current GUI section. In HeadQuarter it
 * slowly orbits a table target, and in ATM it eases toward the ATM transform. ChangeState restarts
 * the timer that both curves read, so the easing starts again after each section change.
 */
using UnityEngine;

public class SouleCamera : MonoBehaviour
{
    #region table camera variables
    [Header("Table Camera Variables --------------------")]
    public Transform TableTarget;                       // table camera target
    public Transform TableCamTransform;                 // table (sample) camera transform
    public float TableCamAngle;
    public float TableCamHeight;
    public float TableCamMinHeight = 10;
    public float TableCamMaxHeight = 20;
    public float CamDist;

    [Header("Edit Mode Variables ----------------")]
    public Transform ATMTransform;
    public AnimationCurve Curve1;
    public AnimationCurve Curve2;
    private float _Timer;
    #endregion

    public void ChangeState()
    {
        _Timer = Time.time;
    }

    void LateUpdate()
    {
        if (GUIControl.CurrentSection == null)
            return;

        // Clamps the height to the min and max range each frame; with the defaults, 25 becomes 20.
        TableCamHeight = Mathf.Min(Mathf.Max(TableCamMinHeight, TableCamHeight), TableCamMaxHeight);

        switch (GUIControl.CurrentSection.Section)
        {
            case GUIControl.SECTION.HeadQuarter:
                // The angle is in radians and grows by 0.001 per second, so one full orbit takes
                // about 6283 seconds.
                TableCamAngle += Time.deltaTime * 0.001f;
                // TableCamTransform serves as the orbit sample, and the real camera lerps toward
                // the point CamDist from the target along the sample's direction.
                TableCamTransform.position = TableTarget.position + new Vector3(CamDist * Mathf.Sin(TableCamAngle), TableCamHeight, CamDist * Mathf.Cos(TableCamAngle));
                Vector3 DirVector = (TableCamTransform.position - TableTarget.position).normalized;
                transform.position = Vector3.Lerp(transform.position, TableTarget.position + DirVector * CamDist, Curve1.Evaluate(Time.time - _Timer));
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(TableTarget.position - TableCamTransform.position), Curve1.Evaluate(Time.time - _Timer));
                break;

            case GUIControl.SECTION.ATM:
                transform.position = Vector3.Lerp(transform.position, ATMTransform.position, Curve2.Evaluate(Time.time - _Timer));
                transform.rotation = Quaternion.Lerp(transform.rotation, ATMTransform.rotation, Curve2.Evaluate(Time.time - _Timer));
                break;

            default:
                break;
        }

    }
}
