using UnityEngine;

/// <summary>
/// StrikerCover added to the cover object. OrientationTrans added to the disabled transform. This transform orient the striker bot to the best attacking direction.
/// UnhiddenTrans added to the position that the striker checks. It checks if he/she is hidden or not.
/// </summary>
public class StrikerCover : MonoBehaviour
{
    /// <summary>
    /// Crouch stances are numbered 1x and standing stances 2x.
    /// </summary>
    public enum OccupationStance { Crouch = 10, CrouchHidden = 11, Stand = 20, StandRight = 21, StandLeft = 22 }
    public OccupationStance Stance = OccupationStance.Stand;

    public Transform OrientationTrans;
    public Transform UnhiddenTrans;

    internal bool IsOccupied = false;
    internal float Dist2PlayerSQR = 0f;
    internal bool IsNormalDistCover = false;
    internal bool IsEngagedDistCover = false;
    internal BotStriker Bot;

    private Material MyMat;

    /// <summary>
    /// Visibility is switched only through the cover's renderer, so the distance colours are seen
    /// only in debug mode.
    /// </summary>
    public bool DebugMode { set { GetComponent<Renderer>().enabled = value; } }

    void Awake()
    {
        // Renderer.material returns a per-object copy, so each cover's colour change affects only
        // that cover.
        MyMat = GetComponent<Renderer>().material;

        OrientationTrans.gameObject.GetComponent<Renderer>().enabled = false;
        UnhiddenTrans.gameObject.GetComponent<Renderer>().enabled = false;
    }
    public void UpdateDistStat(bool normalDist, bool engageDist, float dist2PlayerSQR)
    {
        IsNormalDistCover = normalDist;
        IsEngagedDistCover = engageDist;
        Dist2PlayerSQR = dist2PlayerSQR;

        // Guards calls that arrive before Awake has cached the material.
        if (MyMat == null)
            return;

        Color color;
        // Red marks normal distance, yellow engage only, and blue out of range, all drawn at alpha
        // 0.7.
        if (IsNormalDistCover) color = Color.red;
        else if (IsEngagedDistCover) color = Color.yellow;
        else color = Color.blue;
        color.a = 0.7f;

        MyMat.SetColor("_Color", color);
    }
    public void Occupy(BotStriker striker)
    {
        Bot = striker;
        IsOccupied = true;
    }
    public void UnOccupy()
    {
        Bot = null;
        IsOccupied = false;
    }

}
