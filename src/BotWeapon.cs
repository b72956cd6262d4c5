/*
 * Drives a bot's gun. Reset picks one of the serialized weapon entries, shows only it, restores
 * the local pose captured on first enable, fills the magazine, pushes the weapon's timings into
 * the bot's PlayMaker FSM and creates two bullet copies. Shoot spends a round and fires one of the
 * two pooled bullets toward a jittered aim point, Reload refills the magazine, and Damage scales
 * the Reset damage by distance. Reset must run before the other members because they all index
 * Weapons by the chosen WeaponNo.
 */
using UnityEngine;
using System.Collections;

public class BotWeapon : MonoBehaviour 
{
    #region Variables

    [System.Serializable]
    public class BotWeaponObject
    {
        public string Name;

        public GameObject WeaponObj;
        public AudioClip FireSound;
        public Vector3 RotOffset;
        public GameObject MuzzleFlashEffect;
        public BotLaser Laser;

        public int BurstBulletsMin   = 2;
        public int BurstBulletsMax   = 7;
        public int Magazine          = 10;
        public float RateOfFire      = 0.1f;
        public float ReloadDuration  = 1f;
        public float Range           = 500f;
        public float KickAmount      = -0.2f;
        public float Accuracy        = 1f;
        public AnimationCurve DamageCurve;

        public void SetActive(bool active) { WeaponObj.SetActive(active); }
    }
    [SerializeField]
    private BotWeaponObject[] Weapons;

    private PlayMakerFSM BotPlayMaker;
    private int WeaponNo;

    private float InitDamage;
    private int Ammo;
    private bool Initialized = false;

    private Vector3 InitLocalPosition;
    private Quaternion InitLocalRotation;

    public BotBullet SampleBullet;
    /// <summary>
    /// Two-slot bullet pool. Reset fills it lazily from SampleBullet, and later resets reuse the
    /// same objects.
    /// </summary>
    private BotBullet[] Bullets = new BotBullet[2];
    private int BulletNo = 0;
    #endregion


    #region Properties
    public bool OutOfAmmo { get { return Ammo <= 0; } }
    public float Range { get { return Weapons[WeaponNo].Range; } }
    public Vector3 RotOffset { get { return Weapons[WeaponNo].RotOffset; } }
    public int BurstBulletsRND
    {
        get 
        { 
            // Random.Range's integer max is exclusive, so the +1 makes BurstBulletsMax reachable:
            // 2 and 7 give a burst of 2 to 7 bullets.
            return Random.Range(
                Weapons[WeaponNo].BurstBulletsMin, 
                Weapons[WeaponNo].BurstBulletsMax + 1);
        }
    }
    public float KickAmount { get { return Weapons[WeaponNo].KickAmount; } }

    public bool HasLaser 
    { 
        get
        {
            if (Weapons[WeaponNo].Laser != null)
                return true;
            else
                return false;
        }
    }
    #endregion


    #region Methods
    public void ShowLaser(bool show, Transform head)
    {
        if (Weapons[WeaponNo].Laser != null)
        {
            Weapons[WeaponNo].Laser.Target = head;
            Weapons[WeaponNo].Laser.gameObject.SetActive(show);
        }
    }
    void OnEnable()
    {
        // The pose is captured only on the first enable, so every later Reset returns the gun to
        // its authored local pose.
        if (!Initialized)
        {
            InitLocalPosition   = transform.localPosition;
            InitLocalRotation   = transform.localRotation;
            Initialized         = true;
        }
    }
    public void Reset(int weaponNo, float damage, PlayMakerFSM botPlayMaker)
    {
        WeaponNo        = weaponNo;

        BotPlayMaker    = botPlayMaker;

        transform.localPosition = InitLocalPosition;
        transform.localRotation = InitLocalRotation;

        foreach (BotWeaponObject botWeapon in Weapons)
            botWeapon.SetActive(false);

        Weapons[WeaponNo].SetActive(true);
        if (Weapons[WeaponNo].Laser != null)
            Weapons[WeaponNo].Laser.gameObject.SetActive(false);

        InitDamage      = damage;
        Ammo            = Weapons[WeaponNo].Magazine;

        // The FSM reads these values, so choosing a weapon here also sets how fast the behaviour
        // fires and reloads.
        BotPlayMaker.FsmVariables.GetFsmFloat("ReloadDuration").Value = Weapons[WeaponNo].ReloadDuration;
        BotPlayMaker.FsmVariables.GetFsmFloat("RateOfFire").Value = Weapons[WeaponNo].RateOfFire;

        for (int i = 0; i < Bullets.Length; i++)
            if (Bullets[i] == null)
                Bullets[i] = (Instantiate(SampleBullet.gameObject, SampleBullet.transform.position, SampleBullet.transform.rotation) as GameObject).GetComponent<BotBullet>();
    }
    public void Rest()
    {
        ShowLaser(false, null);

        // After five seconds the Rigidbody becomes kinematic, which freezes it wherever it is at
        // that point.
        StartCoroutine("StopMotion");
    }
    /// <summary>
    /// Shoot at EnemyHead.position direction.
    /// </summary>
    public void Shoot(Vector3 enemyHead)
    {
        // Ammo drops even when the chosen pool slot below is still active and no bullet is
        // launched.
        Ammo--;

        PlayerAssets.Me.SoundManagerComponent.AddShootSound(
            Weapons[WeaponNo].FireSound, 
            (transform.position - PlayerAssets.Me.transform.position).sqrMagnitude);

        Weapons[WeaponNo].MuzzleFlashEffect.gameObject.SetActive(true);

        // Alternates between the two slots: 0 goes to 1, and 1 goes back to 0.
        if (BulletNo >= Bullets.Length - 1)
            BulletNo = 0;
        else
            BulletNo++;

        BotBullet bullet = Bullets[BulletNo];
        // A slot that is still active in the scene is skipped, so this weapon has at most two
        // bullets out at once.
        if (bullet.gameObject != null && !bullet.gameObject.activeInHierarchy)
        {
            Vector3 muzfPos = Weapons[WeaponNo].MuzzleFlashEffect.transform.position;
            bullet.transform.position = muzfPos;
            // Each axis of the aim point is shifted by a random value in -1..1 times Accuracy, so
            // a larger Accuracy widens the spread. With Accuracy 1, the bullet aims within one
            // unit of the head on each axis.
            bullet.transform.rotation = 
                Quaternion.LookRotation(enemyHead + 
                    (new Vector3(Random.Range(-1f,1f), Random.Range(-1f,1f), Random.Range(-1f,1f))) * 
                        Weapons[WeaponNo].Accuracy - muzfPos);
            bullet.gameObject.SetActive(true);
        }
    }

    public void Reload()
    {
        Ammo = Weapons[WeaponNo].Magazine;
    }


    private IEnumerator StopMotion()
    {
        yield return new WaitForSeconds(5f);

        GetComponent<Rigidbody>().isKinematic = true;
    }
    public float Damage(float SQRDistant)
    {
        // Distance is normalized by squared Range. With Range 500, a target 250 away gives
        // 62500/250000 = 0.25, so the result is InitDamage times the curve at 0.25.
        return InitDamage * Weapons[WeaponNo].DamageCurve.Evaluate(SQRDistant / (Weapons[WeaponNo].Range * Weapons[WeaponNo].Range));
    }
    #endregion
}
