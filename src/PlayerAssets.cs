using UnityEngine;

/// <summary>
/// Handle on the first-person player rig. The body (playerObj) is the object of the FPSPlayer component.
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
