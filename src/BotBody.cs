using UnityEngine;

/// <summary>
/// The shared body of the AI bots (strikers and defenders): animator, PlayMaker AI, weapon, target and shooting.
/// The bot's hit zones are the BotBodyPart components under it (head and chest).
/// A striker's FSM (start "Select"; "FallBack" from any state goes to "Going To Cover"):
/// Select: AI_SelectEnemyAndCover, wait ShootInterval, then Main Cover Delayed.
/// Going To Cover: AI_GoingToCover every frame; "ReachedCover": First Cover (AI_FirstCover, AI_FixPosAndRot), then Main Cover.
/// Main Cover: AI_MainCoverInstant ("OutOfAmmo": Reloading), wait ShootInterval, then Main Cover Delayed.
/// Main Cover Delayed: AI_MainCoverDelayed; "EngageFrontEnemy": Front Shooting; "EngageBackEnemy": Unhide; else Select.
/// Front Shooting: AI_Shooting each RateOfFire until "FinishedFrontShooting": Select.
/// Unhide: wait UnhideDuration; Back Shooting: AI_Shooting each RateOfFire until "FinishedBackShooting": Hide.
/// Hide: AI_Hide, AI_FixRotationForHiding, wait HideDuration, then Select.
/// Reloading: wait ReloadDuration, then AI_Reloading; "FinishedReloading": Select.
/// </summary>
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(PlayMakerFSM))]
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

    private NavMeshAgent Agent;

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
        Agent = GetComponent<NavMeshAgent>();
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
    /// The walk: the walking animation carries the body along its NavMeshAgent's steering
    /// (the agent itself does not move it). Defenders have no agent.
    /// </summary>
    void Update()
    {
        if (Agent == null || IsDead)
            return;

        transform.position += Agent.velocity * Time.deltaTime;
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
