using UnityEngine;

/// <summary>
/// Handle on the first-person player rig: the body (playerObj, the object of the FPSPlayer component), the input,
/// the weapons with the first-person camera that shows them (FPSPlayer moves it with the body) and the bots' gunshot sounds.
/// </summary>
public class PlayerAssets : MonoBehaviour
{
    public static PlayerAssets Me;

    public FPSPlayer FPSPlayerComponent;
    public InputControl InputComponent;
    public PlayerWeapons WeaponsComponent;
    public SoundManager SoundManagerComponent;

    internal GameObject playerObj;
    internal Camera FPSCamera;

    public void Initialize()
    {
        Me = this;
        playerObj = FPSPlayerComponent.gameObject;
        FPSCamera = WeaponsComponent.GetComponent<Camera>();
    }
}
