using System;
using UnityEngine;

public class Weapon : MonoBehaviour
{
    /// <summary>
    /// How much the weapon should spread it's bullets
    /// </summary>
    [Range(0, 1)]
    public float spread;
    /// <summary>
    /// The Weapons name
    /// </summary>
    public string weaponName;
    /// <summary>
    /// The weapon prefb.
    /// </summary>
    public GameObject prefab;
    /// <summary>
    /// The weapon type.
    /// </summary>
    public string type;
    public int maxAmmo;
    public bool firing;
    /// <summary>
    /// The autofire rate.
    /// </summary>
    public float autoFireRate;
    /// <summary>
    /// The UI sprite.
    /// </summary>
    public Sprite UISprite;

    /// <summary>
    /// The image for the awilities
    /// </summary>
    public Sprite abilityIcon;

    /// <summary>
    /// blastTrail
    /// </summary>
    [SerializeField]
    protected GameObject blasterEffectPrefab;

    /// <summary>
    /// The firepoint
    /// </summary>
    protected Transform firePoint;
    /// <summary>
    /// The animator
    /// </summary>
    protected Animator blasterAnimator;

    /// <summary>
    /// The cost
    /// </summary>
    public float uniqueAbilityCost;

    /// <summary>
    /// The cooldown between abilities
    /// </summary>
    public float uniqueAbilityCD;
    public float nextUniqueAbilityUse;

    void Start()
    {
        // Assumes this weapon is parented under its fire point.
        firePoint = gameObject.transform.parent;
        blasterAnimator = GetComponent<Animator>();
    }

    public virtual void uniqueAbility()
    {
        LevelInfo.Instance.playerFireRate *= 1.5f;
        autoFireRate *= 1.5f;
        // Clears every pending Invoke on this component, including an earlier reset, so only the
        // latest 4-second timer runs.
        CancelInvoke();
        //Call reset after duration;
        Invoke("reset", 4f);
    }

    protected virtual void reset()
    {
        // Divides by the same 1.5 factor that uniqueAbility multiplied by.
        LevelInfo.Instance.playerFireRate /= 1.5f;
        autoFireRate /= 1.5f;

    }

    public virtual void shoot()
    {
        // Clamps here too, since code can set spread outside the inspector Range.
        spread = Mathf.Clamp01(spread);
        // Offset spans ±45 degrees scaled by spread, so a spread of 0.5 scatters bullets up to
        // 22.5 degrees either side of the fire point's z angle.
        var rotationOffset = (UnityEngine.Random.value - 0.5f) * spread * 90;
        var randomRotation = new Quaternion();
        randomRotation.eulerAngles = firePoint.eulerAngles + new Vector3(0, 0, rotationOffset);
        BulletPool.Instance.spawnFromPool("PlayerBullet", firePoint.position, LevelInfo.Instance.getBulletSpeed(), randomRotation);
        var effect = Instantiate(blasterEffectPrefab, firePoint.position, firePoint.rotation);
        effect.transform.Rotate(new Vector3(0, 0, 90));
        // Uses the effect's axes after the 90 degree turn above.
        effect.transform.position += (effect.transform.up * -0.1f) + (effect.transform.right * 0.1f);
        Destroy(effect, .15f);
        blasterAnimator.Play(weaponName);
        SoundManager.Instance.playSound(SoundManager.Sound.laser, transform.position);
    }
}
