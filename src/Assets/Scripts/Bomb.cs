using UnityEngine;

public class Bomb : MonoBehaviour
{
    public GameObject hitEffect; // sparks to spawn when you hit an enemy or wall

    /// <summary>
    /// This object's own tag decides who gets hurt: "Projectile" only damages enemies and
    /// "EnemyProjectile" only the player, while walls, objects and bosses react to either tag.
    /// </summary>
    protected virtual void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Enemy")
        {
            if (gameObject.tag == "Projectile")
            {
                collision.gameObject.GetComponent<Enemy>().getHit(1, true); // do damage and push them back
                // The enemy is knocked back at half the projectile's velocity.
                collision.gameObject.GetComponent<Enemy>().knockback(0.5f * transform.GetComponent<Rigidbody2D>().velocity);
                spawnEffect();
            }
        }
        else if (collision.gameObject.tag == "Player")
        {
            if (gameObject.tag == "EnemyProjectile")
            {
                collision.gameObject.GetComponent<PlayerController>().getHit(); // do damage
                spawnEffect();
            }
        }
        else if (collision.gameObject.tag == "Map" || collision.gameObject.tag == "Corridor")
        {
            spawnEffect(); // spawn effect when bullet hits wall
        }
        else if (collision.gameObject.tag == "Object")
        {
            collision.gameObject.GetComponent<Object>().getHit(1, transform.GetComponent<Rigidbody2D>().velocity);
            spawnEffect();
        }
        else if (collision.gameObject.tag == "Boss")
        {
            spawnEffect(); // spawn effect when bullet hits wall
            collision.gameObject.GetComponent<Boss>().getHit(1, true);
        }
    }

    public virtual void spawnEffect()
    {
        GameObject e = Instantiate(hitEffect, transform.position, transform.rotation); // spawn hit effect
        e.transform.Rotate(new Vector3(0f, 0f, 90f)); // rotate it so its side facing wall
        Destroy(e, 0.4f); // destroy effect after sparks end
        // Every branch that spawns an effect also ends the projectile here, but it is deactivated
        // rather than destroyed so the pool can reuse it.
        gameObject.SetActive(false); // set bullet inactive (effectively destroy it but for pooling)
    }
}
