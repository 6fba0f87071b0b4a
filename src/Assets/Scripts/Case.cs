/*
 * A two-health object slides at half the velocity of each hit; at zero health it leaves any parent
 * BattleGround's list, runs destroySequence and is destroyed.
 */
using UnityEngine;

public class Case : Object
{
    protected override void setIndValues()
    {
        health = 2;
    }

    public override void getHit(int amount, Vector2 velocity)
    {
        if (invincible) return;
        health -= amount;

        GetComponent<Rigidbody2D>().velocity = velocity * 0.5f;

        if (health <= 0)
        {
            if (transform.parent.GetComponent<BattleGround>() != null)
                transform.parent.GetComponent<BattleGround>().removeBarrel(gameObject);
            destroySequence(velocity);
            Destroy(gameObject); // destroy if health <= 0
        }
    }
}
