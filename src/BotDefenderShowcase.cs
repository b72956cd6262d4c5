/*
 * Spins a defender tower model for display: it shows one skin that matches the tower ID and keeps
 * turning the model about the world Y axis, from a random start angle and curve offset so copies
 * don't turn in step.
 */
using System;
using ServerClientCommon;
using UnityEngine;
public class BotDefenderShowcase : MonoBehaviour
{
    public DefendTower MyTower;

    public float AmountMltplyr;
    public float SpeedMltplyr;
    public AnimationCurve curve;
    private float Offset;
    public GameObject[] Skins;

    public ClientTowerID SetTowerID
    {
        set
        {
            for (int i = 0; i < Skins.Length; i++)
                Skins[i].SetActive(false);

            // An ID whose numeric value is n shows Skins[n-1], and every other skin is hidden.
            Skins[(byte)value-1].SetActive(true);
        }
    }

	void Start()
    {
        transform.Rotate(0f, UnityEngine.Random.value * 360f, 0f, Space.World);
        Offset = UnityEngine.Random.value * 10f;
	}

	void Update()
    {
        transform.Rotate(0f, curve.Evaluate((Time.time + Offset) * SpeedMltplyr) * AmountMltplyr, 0f, Space.World);
	}
}
