/*
 * Explosive projectile that detonates on contact with an enemy, boss, player, map, corridor or
 * object. After a 0.2 s delay it damages and pushes everything within 2 units except the player.
 * explode guards against repeats, hides the bullet, plays feedback and schedules scanHits.
 * scanHits applies the hits and then destroys the bullet.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExplBullet : Bomb
{

    /// <summary>
    /// Set by the first explode call, so further trigger contacts before destruction cannot start a
    /// second explosion.
    /// </summary>
    private bool exploded;

    /// <summary>
    /// Contacts with any other tag, Debris included, do not detonate the bullet.
    /// </summary>
    protected override void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Enemy")
        {
            explode();
        }
        else if (collision.gameObject.tag == "Player")
        {
            explode();
        }
        else if (collision.gameObject.tag == "Map" || collision.gameObject.tag == "Corridor")
        {
            explode();
        }
        else if (collision.gameObject.tag == "Object")
        {
            explode();
        } else if (collision.gameObject.tag == "Boss")
        {
            explode();
        }
    }

    private void explode()
    {
        if (exploded)
        {
            return;
        }
        else
        {
            exploded = true;
        }

        ScreenShake.Instance.shake(6, 0.3f);

        // The object is only hidden here, not destroyed, because the delayed scanHits still reads
        // its position.
        gameObject.SetActive(false);

        SoundManager.Instance.playSound(SoundManager.Sound.explosion, transform.position);
        // Damage lands 0.2 s after the visual blast; scanHits is responsible for destroying the
        // bullet.
        Invoke("scanHits", 0.2f);
        GameObject explosion = Instantiate(hitEffect, transform.position, Quaternion.identity);
        explosion.transform.position += new Vector3(0, 0.5f, 0);
        Destroy(explosion, 0.6f);
    }

    protected void scanHits()
    {
        List<GameObject> hitList = new List<GameObject>();
        Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, 2f);
        foreach (Collider2D col in cols)
        {
            // hitList keeps an object with several colliders from being hit twice; the player is
            // skipped, so this blast never damages the player.
            if (hitList.IndexOf(col.gameObject) == -1 && col.gameObject.tag != "Player") {
                if (col.gameObject.tag == "Object")
                {
                    if (col.gameObject != gameObject)
                    {
                        Vector2 posDif = transform.position - col.transform.position;
                        // Push strength is 40 × (2 − distance), directed away from the blast: a
                        // target 0.5 units to the left gives posDif (0.5,0), newDif (2,0), and a
                        // force of (−60,0).
                        Vector2 newDif = posDif.normalized * 2;
                        col.gameObject.GetComponent<Object>().getHit(5, (newDif - posDif) * -40);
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
        Destroy(gameObject);
    }
}
