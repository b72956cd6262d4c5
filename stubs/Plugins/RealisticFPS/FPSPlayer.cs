// Stands in for Realistic FPS Prefab (Azuline Studios), as modified by the project: FPSPlayer, the player's body, is a Character
using ServerClientCommon;
using UnityEngine;

public class FPSPlayer : Character
{
    public GUIHitmanager HitManager;
    public float walkSpeed = 4f;
    public float lookSpeed = 120f;
    public float standEyeHeight = 1.6f;
    public float crouchEyeHeight = 0.9f;
    public float kevlarAbsorption = 0.5f;

    internal SafeRAM.SafeFloat KevlarPercent = new SafeRAM.SafeFloat(0f);

    private float KevlarArmour;
    private float Pitch;

    /// <summary>
    /// Health from the player's level, Kevlar charge and armour from the player's Kevlar.
    /// </summary>
    public void LoadDataFromServer()
    {
        Reset(Database.PlayerHealth(Database.XPtoLevel(Manager.Client.XP)));

        KevlarPercent.Value = Manager.Client.ExtraInfo[0].KevlarPercent / 100f;
        byte kevlarLevel = Manager.Client.Equipments[(int)EquiptID.Kevlar - 1].Level;
        KevlarArmour = kevlarLevel > 0 ? Database.Equipments[(int)EquiptID.Kevlar].Prop2[kevlarLevel] : 0f;
        Pitch = 0;
    }

    void Update()
    {
        if (Manager.GameMode != Manager.GameMODE.Strike && Manager.GameMode != Manager.GameMODE.PrepareStrike)
            return;

        InputControl input = PlayerAssets.Me.InputComponent;
        float deltaTime = Time.deltaTime;

        transform.Rotate(0, input.lookX * lookSpeed * deltaTime, 0);
        Pitch = Mathf.Clamp(Pitch - input.lookY * lookSpeed * deltaTime, -60f, 60f);

        float speed = input.crouchHold ? walkSpeed / 2 : walkSpeed;
        transform.position += (transform.forward * input.moveY + transform.right * input.moveX) * speed * deltaTime;

        Transform camera = PlayerAssets.Me.FPSCamera.transform;
        camera.position = transform.position + new Vector3(0, input.crouchHold ? crouchEyeHeight : standEyeHeight, 0);
        camera.rotation = Quaternion.Euler(new Vector3(Pitch, transform.eulerAngles.y, 0));
        Head.position = camera.position;

        WidgetStrike hud = GUIControl.Me.StrikeHUD;
        hud.lblHealth.text = string.Format("{0:N0}", Mathf.Max(HitPoints.Value, 0f));
        hud.lblArmor.text = string.Format("{0:N0}%", KevlarPercent.Value * 100);
    }

    /// <summary>
    /// The Kevlar takes its share of each hit while it has charge.
    /// </summary>
    public override void ApplyDamage(float damage, bool headShot, Character shooterChar, Transform shooterTrans, Vector3 hitPosition, BotBodyPart.BodyMaterial mat)
    {
        if (IsDead || Manager.GameMode != Manager.GameMODE.Strike)
            return;

        float absorbed = Mathf.Min(damage * kevlarAbsorption, KevlarPercent.Value * KevlarArmour);
        if (absorbed > 0)
            KevlarPercent.Value -= absorbed / KevlarArmour;

        HitManager.Hit(shooterTrans.position);
        base.ApplyDamage(damage - absorbed, headShot, shooterChar, shooterTrans, hitPosition, mat);
    }

    /// <summary>
    /// The player's death ends the strike.
    /// </summary>
    protected override void OnDead()
    {
        GUIControl.Me.StrikeHUD.PrepareToFinishBattle();
    }

    public override bool IsPlayer()
    {
        return true;
    }

    public override bool IsDefender()
    {
        return false;
    }

    public override bool IsStriker()
    {
        return false;
    }
}
