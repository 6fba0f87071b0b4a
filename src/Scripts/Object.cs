/*
 * Base class for breakable objects. Subclasses supply setIndValues, and hits lower health unless
 * the object is invincible. At zero health the object removes itself from a parent BattleGround
 * and is destroyed. During its first 0.3 seconds, touching anything tagged Map destroys the
 * object. destroySequence spawns a random broken prefab, scatters its pieces and removes one of
 * them.
 */
using UnityEngine;

public abstract class Object : MonoBehaviour
{
    protected int health = 6;
    /// <summary>
    /// Stays false for 0.3 s after Start, until the Invoke of makeValid.
    /// </summary>
    protected bool valid = false;

    [SerializeField] protected bool invincible;

    public GameObject[] brokenPrefabs;

    protected abstract void setIndValues();

    void Start() {
        Invoke("makeValid", 0.3f);
        setIndValues();
    }

    void makeValid() {
        valid = true;
    }

    void OnCollisionEnter2D(Collision2D collision) {
        onCollision(collision);
    }

    protected virtual void onCollision(Collision2D collision) {
        // Projectile contacts never destroy here; only Map contacts inside the 0.3 s window do.
        if (!collision.gameObject.tag.Equals("Projectile") && !collision.gameObject.tag.Equals("EnemyProjectile")) {
            if (collision.gameObject.tag == "Map") {
                if (!valid) {
                    Destroy(gameObject);
                }
            }
        }
    }

    public virtual void getHit(int amount = 1) {
        if (!invincible) {
            health -= amount;
            if (health <= 0) {
                // transform.parent must be set, because calling GetComponent on a null parent
                // throws before the object can be destroyed.
                if (transform.parent.GetComponent<BattleGround>() != null) {
                    transform.parent.GetComponent<BattleGround>().removeBarrel(gameObject);
                }
                Destroy(gameObject);
            }
        }
    }

    public virtual void getHit(int amount, Vector2 velocity) {
        getHit(amount);
        // Destroy is deferred, so the Rigidbody2D is still reachable after a killing hit; the
        // object is pushed at half the given velocity.
        this.GetComponent<Rigidbody2D>().velocity = velocity * .5f;
    }

    protected virtual void destroySequence(Vector2 velocity) {
        if (brokenPrefabs.Length != 0) {
            int objType = Random.Range(0, brokenPrefabs.Length);
            GameObject brokenObj = Instantiate(brokenPrefabs[objType], transform.position, transform.rotation);

            Vector2 rbVelocity = GetComponent<Rigidbody2D>().velocity;
            
            foreach (Transform child in brokenObj.transform) {
                // Each axis is drawn between -v/1.5 and 2v; for velocity.x 3 that is -2 to 6. Half
                // the object's own velocity is then added.
                float x = Random.Range(-velocity.x / 1.5f, velocity.x * 2);
                float y = Random.Range(-velocity.y / 1.5f, velocity.y * 2);
                child.GetComponent<Rigidbody2D>().velocity = new Vector2(x, y) + (rbVelocity * 0.5f);
                float angularVel = Random.Range(-velocity.magnitude, velocity.magnitude);
                child.GetComponent<Rigidbody2D>().angularVelocity = angularVel * 10;
            }

            // The integer Random.Range excludes its upper bound, so this picks one existing child
            // and removes it.
            int objToDelete = Random.Range(0, brokenObj.transform.childCount);

            Destroy(brokenObj.transform.GetChild(objToDelete).gameObject);
        }
    }

    public void setInvincibility(bool invinc) {
        invincible = invinc;
    }
}
