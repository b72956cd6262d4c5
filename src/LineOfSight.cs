/*
 * Draws a line-of-sight overlay as a 32×32 texture on this object's mesh, and the overlay is
 * visible only while a tower is selected. Start builds a fixed lattice of ground points across the
 * mesh's area. It then launches a coroutine that, every 0.05 s, grows a coverage radius outward
 * from the selected tower's target position. Each lattice point is raycast when the growing radius
 * first passes its distance, and the result becomes that pixel's alpha, tinted by whether the
 * tower's position is correct. Moving the target more than 0.5 units resets the radius and starts
 * a new scan.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class LineOfSight : MonoBehaviour
{
    /// <summary>
    /// Texture width and height in pixels, and lattice points per side; the four arrays below hold
    /// one entry per pixel, indexed j + i * size.
    /// </summary>
    private const int LOSLatticeSize = 32;

    /// <summary>
    /// Maps a point's distance divided by the current coverage radius to that visible pixel's
    /// alpha.
    /// </summary>
    public AnimationCurve FallOff;
    public Color OKColor = new Color(0.0f, 1.0f, 0.0f);
    public Color NOKColor = new Color(1.0f, 0.0f, 0.0f);

    /// <summary>
    /// World-space x/z area covered by the lattice, set in LOSInitialization; its y fields hold z
    /// values.
    /// </summary>
    internal Rect RealRect;

    private MeshRenderer Renderer;
    private DefendTower _SelectedTower;
    private bool LOSCalcFinished;
    /// <summary>
    /// Coverage radius for this tick; points whose distance lies in [PrevLOSCoverage, LOSCoverage)
    /// are raycast this tick.
    /// </summary>
    private float LOSCoverage;
    private float PrevLOSCoverage;
    private Vector3 LOSTowerPos;
    private Texture2D LOSTexture;

    private Color32[] LOSPixelColors = new Color32[LOSLatticeSize * LOSLatticeSize];
    private Vector3[] LOSRayDestination = new Vector3[LOSLatticeSize * LOSLatticeSize];
    private float[] LOSRayDistance = new float[LOSLatticeSize * LOSLatticeSize];
    private float[] LOSLatticeValue = new float[LOSLatticeSize * LOSLatticeSize];
    private float LOSPlaneY;
    private int LOSMaskINT;

    public DefendTower SelectedTower
    {
        // Besides storing the tower, shows the overlay for a non-null tower and hides it for null.
        set
        {
            _SelectedTower = value;
            if (value == null)
            {
                Renderer.enabled = false;
            }
            else
                Renderer.enabled = true;
        }
        get { return _SelectedTower; }
    }

    void Start()
    {
        Renderer = GetComponent<MeshRenderer>();
        // StartCoroutine runs until the first yield; with no tower selected yet the coroutine just
        // waits, so LOSInitialization below fills the arrays before any raycast uses them.
        StartCoroutine(CalcLOS());
        Renderer.enabled = false;
        LOSInitialization();
    }

    void LOSInitialization()
    {
        LOSTexture = new Texture2D(LOSLatticeSize, LOSLatticeSize, TextureFormat.ARGB32, false);
        LOSTexture.filterMode = FilterMode.Bilinear;
        GetComponent<Renderer>().material.mainTexture = LOSTexture;
        LOSMaskINT = Manager.Me.LayerLOS.value;
        // Rays aim at this height; the small lift lets a hit on the surface itself pass the y <=
        // LOSPlaneY visibility test.
        LOSPlaneY = transform.position.y + 0.02f;
        // Spans 10 units times the local x and z scale, centred on the object.
        RealRect = new Rect(
            new Vector2(
                transform.position.x - 5.0f * transform.localScale.x,
                transform.position.z - 5.0f * transform.localScale.z), 
            new Vector2(10.0f * transform.localScale.x, 10.0f * transform.localScale.z));
        for (var i = 0; i < LOSLatticeSize; i++)
        {
            for (var j = 0; j < LOSLatticeSize; j++)
            {
                // Index order starts from the max edge: j = 0 gives xMax and j = 31 gives xMin +
                // width/32, and rows run the same way in z.
                var DestX = (LOSLatticeSize - j) * RealRect.width / (LOSLatticeSize + 0.0f) + RealRect.xMin;
                var DestZ = (LOSLatticeSize - i) * RealRect.height / (LOSLatticeSize + 0.0f) + RealRect.yMin;
                LOSRayDestination[j + i * LOSLatticeSize] = new Vector3(DestX, LOSPlaneY, DestZ);
                // Starts fully transparent, so nothing shows before the first scan.
                LOSPixelColors[j + i * LOSLatticeSize] = new Color32(0, 255, 0, 0);
            }
        }
        LOSTexture.SetPixels32(LOSPixelColors);
        LOSTexture.Apply();
    }


    const float MaxRayDistance = 100.0f;
    const float FallOffSpeed = 20.0f;
    IEnumerator CalcLOS()
    {
        var WaitTime = 0.05f;
        while (true)
        {
            if (_SelectedTower == null || gameObject.activeInHierarchy == false)
            {
                yield return new WaitForSeconds(WaitTime);
                continue;
            }
            
            PrevLOSCoverage = LOSCoverage;
            if (LOSCoverage > MaxRayDistance)
            {
                LOSCalcFinished = true;
            }
            else
            {
                // Radius eases toward 120: after a reset to 20 it goes 25, 29.75 and so on, as the
                // gap to 120 shrinks by 5% each tick. It passes 100 after 32 ticks (about 1.6 s),
                // which ends the scan.
                LOSCoverage += WaitTime * (FallOffSpeed + MaxRayDistance - LOSCoverage);
            }

            if (_SelectedTower != null)
            {
                var IsSelectedTowerPosCorrect = _SelectedTower.IsPositionCorrect;
                // Runs after the growth step, so on a reset the same tick scans the band [0, 20)
                // at once.
                if ((_SelectedTower.TargetPosition - LOSTowerPos).magnitude > 0.5f)
                {
                    LOSCoverage = FallOffSpeed;
                    PrevLOSCoverage = 0;
                    LOSCalcFinished = false;
                    LOSTowerPos = _SelectedTower.TargetPosition;
                    var LOSLatticeSQR = LOSLatticeSize * LOSLatticeSize;
                    for (var i = 0; i < LOSLatticeSQR; i++)
                    {
                        //calculate ray distance for each point
                        LOSRayDistance[i] = (LOSRayDestination[i] - LOSTowerPos).magnitude;
                        // Cleared so points the new scan has not reached yet show transparent
                        // instead of the old result.
                        LOSLatticeValue[i] = 0.0f;
                    }
                }

                if (LOSCalcFinished == false)
                {
                    var LOSLatticeSizeSQR = LOSLatticeSize * LOSLatticeSize;
                    for (var i = 0; i < LOSLatticeSizeSQR; i++)
                    {
                        var RayDistance = LOSRayDistance[i];
                        // Because the radius only grows and each band starts where the last ended,
                        // a point is cast at most once per scan.
                        if (PrevLOSCoverage <= RayDistance &&
                            RayDistance < LOSCoverage)
                        {
                            LOSLatticeValue[i] = 0.0f;
                            RaycastHit hit;
                            if (Physics.Raycast(new Ray(LOSTowerPos, LOSRayDestination[i] - LOSTowerPos),
                                out hit, MaxRayDistance, LOSMaskINT))
                            {
                                // A hit at or below the plane means the ray reached the ground
                                // unblocked; a miss or a higher hit leaves the pixel at 0.
                                if (hit.point.y <= LOSPlaneY)
                                {
                                    // Divides by the current radius: a point 10 units away, cast
                                    // when the radius is 20, gets FallOff at 0.5.
                                    LOSLatticeValue[i] = FallOff.Evaluate(RayDistance / LOSCoverage);
                                }
                            }
                        }
                    }

                    var LOSTextureSizesSQR = LOSLatticeSize * LOSLatticeSize;
                    for (var i = 0; i < LOSTextureSizesSQR; i++)
                    {
                        Color color;
                        // The tint is reapplied to every pixel each tick, but only while the scan
                        // is unfinished.
                        if (IsSelectedTowerPosCorrect)
                            color = OKColor;
                        else
                            color = NOKColor;
                        // Alpha from 0 to 1 becomes 0 to 255 when the Color is converted to
                        // Color32.
                        color.a = LOSLatticeValue[i];
                        LOSPixelColors[i] = color;
                    }

                    LOSTexture.SetPixels32(LOSPixelColors);
                    LOSTexture.Apply();
                }
            }

            yield return new WaitForSeconds(WaitTime);
        }
    }
}
