/*
 * A breakable barrel starts with six health and changes its sprite as damage brings it down. On
 * death it asks any parent BattleGround to drop it, then it is destroyed.
 */
using UnityEngine;

public class Barrel : Object
{
    [SerializeField] private Sprite box0, box1, box2, box3, box4;

    protected override void setIndValues()
    {
        health = 6;
    }

    /// <summary>
    /// Health chooses the sprite, from 4 showing box1 to 1 showing box4, and at 5 the current
    /// sprite stays; e.g. health 6 hit for 2 falls to 4 and shows box1.
    /// </summary>
    public override void getHit(int amount = 1)
    {
        if (invincible) return; // if object is invincible don't do damage
        health -= amount;
        if (health <= 0)
        {
            if (transform.parent.GetComponent<BattleGround>() != null)
                transform.parent.GetComponent<BattleGround>().removeBarrel(gameObject);
            Destroy(gameObject); // destroy if health <= 0
        }
        else if (health == 1)
            GetComponent<SpriteRenderer>().sprite = box4;
        else if (health == 2)
            GetComponent<SpriteRenderer>().sprite = box3;
        else if (health == 3)
            GetComponent<SpriteRenderer>().sprite = box2;
        else if (health == 4)
            GetComponent<SpriteRenderer>().sprite = box1;
    }

    public override void getHit(int amount, Vector2 velocity)
    {
        if (invincible) return;
        health -= amount;
        
        // The push at half the hit's velocity happens even on the killing hit, before
        // destroySequence gets the full velocity.
        GetComponent<Rigidbody2D>().velocity = velocity * 0.5f;

        if (health <= 0)
        {
            if (transform.parent.GetComponent<BattleGround>() != null)
                transform.parent.GetComponent<BattleGround>().removeBarrel(gameObject);
            destroySequence(velocity);
            Destroy(gameObject); // destroy if health <= 0
        }
        else if (health == 1)
            GetComponent<SpriteRenderer>().sprite = box4;
        else if (health == 2)
            GetComponent<SpriteRenderer>().sprite = box3;
        else if (health == 3)
            GetComponent<SpriteRenderer>().sprite = box2;
        else if (health == 4)
            GetComponent<SpriteRenderer>().sprite = box1;
    }

}
