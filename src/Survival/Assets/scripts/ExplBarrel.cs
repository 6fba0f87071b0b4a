/*
 * Destructible barrel that explodes when struck by any hit or after colliding while moving faster
 * than 7 units per second. It unregisters itself from a parent BattleGround and hides itself.
 * After 0.2 s it damages the player, enemies and objects within 2 units and pushes debris outward.
 * Unlike the explosive bullet, this blast also hits the player.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExplBarrel : Object
{
    /// <summary>
    /// Speed from the last frame, so the collision check uses the speed before the impact altered
    /// the velocity.
    /// </summary>
    private float prevSpeed;
    private bool exploded;

    [SerializeField]
    protected GameObject explosionPrefab;

    private void Update()
    {
        prevSpeed = transform.GetComponent<Rigidbody2D>().velocity.magnitude;
    }

    protected override void setIndValues()
    {
        // One health point; getHit ignores its amount anyway and explodes directly.
        health = 1;
    }

    protected override void onCollision(Collision2D collision)
    {
        // A barrel hit or thrown at more than 7 units/s detonates, while slower bumps do nothing.
        if (prevSpeed > 7)
        {
            explode();
        }
    }

    public override void getHit(int amount = 1)
    {
        if (invincible) {
            return;
        }
        explode();
    }

    /// <summary>
    /// Both invincibility and the exploded flag make repeat calls no-ops, so chain reactions
    /// between barrels trigger each barrel only once.
    /// </summary>
    protected virtual void explode()
    {
        if (invincible) {
            return;
        }
        if (exploded)
        {
            return;
        } else
        {
            exploded = true;
        }

        ScreenShake.Instance.shake(6, 0.3f);

        // The barrel is removed from its BattleGround's tracking only when its parent has one;
        // this assumes a parent transform exists.
        if (transform.parent.GetComponent<BattleGround>() != null)
        {
            transform.parent.GetComponent<BattleGround>().removeExplBarrel(gameObject);
        }

        // Hidden rather than destroyed so scanHits can still read the position 0.2 s later.
        gameObject.SetActive(false);

        SoundManager.Instance.playSound(SoundManager.Sound.explosion, transform.position);
        Invoke("scanHits", 0.2f);
        GameObject explosion = Instantiate(explosionPrefab, transform.position, transform.rotation);
        explosion.transform.position += new Vector3(0, 0.5f, 0);
        Destroy(explosion, 0.6f);
    }

    protected void scanHits()
    {
        List<GameObject> hitList = new List<GameObject>();
        Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, 2f);
        foreach (Collider2D col in cols)
        {
            // hitList prevents double damage to an object with several colliders.
            if (hitList.IndexOf(col.gameObject) == -1)
            {
                if (col.gameObject.tag == "Player")
                {
                    col.gameObject.GetComponent<PlayerController>().getHit();
                    hitList.Add(col.gameObject);
                }
                else if (col.gameObject.tag == "Object")
                {
                    // Excludes the barrel's own collider from its blast.
                    if (col.gameObject != gameObject)
                    {
                        Vector2 posDif = transform.position - col.transform.position;
                        // Push is 40 × (2 − distance) away from the barrel: a target 1 unit away
                        // receives a force of magnitude 40.
                        Vector2 newDif = posDif.normalized * 2;
                        col.gameObject.GetComponent<Object>().getHit(5 , (newDif - posDif) * -40);
                        hitList.Add(col.gameObject);
                    }
                }
                else if (col.gameObject.CompareTag("Enemy"))
                {
                    col.gameObject.GetComponent<Enemy>().getHit(5);
                    hitList.Add(col.gameObject);
                } else if (col.gameObject.CompareTag("Debris"))
                {
                    if (col.gameObject != gameObject)
                    {
                        Vector2 posDif = transform.position - col.transform.position;
                        Vector2 newDif = posDif.normalized * 2;
                        col.gameObject.GetComponent<Debris>().activate((newDif - posDif) * -40);
                        hitList.Add(col.gameObject);
                    }
                }
            }
        }
        // The barrel's GameObject is destroyed only after the delayed scan.
        Destroy(gameObject);
    }
}
