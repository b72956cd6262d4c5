using UnityEngine;

/// <summary>
/// Handle on the first-person player rig: its own camera (FPSPlayer moves it with the body; not the GUI camera),
/// the body (playerObj, the object of the FPSPlayer component), the input, the weapons and the bots' gunshot sounds.
/// </summary>
public class PlayerAssets : MonoBehaviour
{
    public static PlayerAssets Me;

    public Camera FPSCamera;
    public FPSPlayer FPSPlayerComponent;
    public InputControl InputComponent;
    public PlayerWeapons WeaponsComponent;
    public SoundManager SoundManagerComponent;

    internal GameObject playerObj;

    public void Initialize()
    {
        Me = this;
        playerObj = FPSPlayerComponent.gameObject;
    }
}
