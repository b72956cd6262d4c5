using UnityEngine;

/// <summary>
/// The shared body of the AI bots (strikers and defenders): animator, PlayMaker AI, weapon, target and shooting.
/// </summary>
public abstract class BotBody : Character
{
    [Header("Bot Body -------------------------------------------------")]
    public BotWeapon Weapon;
    public Transform Spine;
    public GameObject[] Skins;
    public float MaxEngagingTime = 10f;
    public float FixedPosCoolDownDuration = 1f;
    public float FixedRotCoolDownDuration = 1f;
    public AnimationCurve FixedPosURF;

    internal Animator AnimatorComponent;
    internal PlayMakerFSM PlayMaker;
    internal Character EngagedChar;
    internal BotBodyPart[] BodyParts;

    protected float EngagingTimer;
    protected float Accuracy;
    protected int BurstBullets;

    protected Vector3 FixedPos;
    protected float FixedPosApprox;
    protected float FixedPosCoolDownTimer;
    protected Quaternion FixedQuat = Quaternion.identity;
    protected float FixedRotApprox;
    protected float FixedRotCoolDownTimer;
    protected Quaternion SpineRotation = Quaternion.identity;
    protected Vector3 SpineLocalPosOffset = Vector3.zero;

    protected int UnhideHash = Animator.StringToHash("Unhide");
    protected int ShootingHash = Animator.StringToHash("Shooting");
    protected int ReloadHash = Animator.StringToHash("Reload");
    protected int DeadHash = Animator.StringToHash("Dead");
    protected int ArbiHash = Animator.StringToHash("Arbi");

    /// <summary>
    /// Makes the bot ready for a strike. accuracy is in percent: the chance that a shot hits.
    /// </summary>
    public virtual void Reset(float hitPoints, int weaponNo, float damage, float accuracy, int skinNo, bool isArbi)
    {
        Reset(hitPoints);

        AnimatorComponent = GetComponent<Animator>();
        PlayMaker = GetComponent<PlayMakerFSM>();
        BodyParts = GetComponentsInChildren<BotBodyPart>();

        for (int i = 0; i < Skins.Length; i++)
            Skins[i].SetActive(i == skinNo);

        AnimatorComponent.SetBool(ArbiHash, isArbi);
        AnimatorComponent.SetBool(DeadHash, false);
        AnimatorComponent.SetBool(ShootingHash, false);
        AnimatorComponent.SetBool(ReloadHash, false);

        Weapon.Reset(weaponNo, damage, PlayMaker);
        Accuracy = accuracy / 100f;

        EngagedChar = null;
        EngagingTimer = 0;
        BurstBullets = 0;
        SpineLocalPosOffset = Vector3.zero;
    }

    /// <summary>
    /// Fires one bullet at the engaged character's head; it hits by the bot's accuracy.
    /// </summary>
    protected void Shoot()
    {
        if (EngagedChar == null)
            return;

        Vector3 target = EngagedChar.Head.position;
        Weapon.Shoot(target);
        BurstBullets--;
        SpineLocalPosOffset += new Vector3(0, 0, Weapon.KickAmount);

        if (Random.value >= Accuracy)
            return;

        float damage = Weapon.Damage((target - transform.position).sqrMagnitude);
        BotDefenderTerrorist defender = EngagedChar as BotDefenderTerrorist;
        if (defender != null)
            defender.TakeHit(damage, false, this, transform, target);
        else
            EngagedChar.ApplyDamage(damage, false, this, transform, target, BotBodyPart.BodyMaterial.Flesh);
    }

    protected override void OnDead()
    {
        AnimatorComponent.SetBool(DeadHash, true);
        AnimatorComponent.SetBool(ShootingHash, false);
        EngagedChar = null;
        Weapon.Rest();
    }
}
