using UnityEngine;

// Trooper that can't shoot, but does big damage in melee
// Has a circle collider which will be slightly bigger to handle melee hits
public class BatonTrooper : Enemy
{
    // defines enemies basic stats
    protected override void setIndValues()
    {
        indFireRate = 1f;
        indSight = 1.5f;
        indSpeed = 2.5f;
        indHealth = 8;
        weaponName = "baton";
    }

    /// <summary>
    /// Every Player or Object within 0.5 of aimObject is hit once per swing, and enemies are
    /// ignored. Objects get the trooper's own velocity, so a standing swing pushes them with zero
    /// velocity.
    /// </summary>
    protected override void shoot()
    {
        // deal instant damage to any object or player near the hitbox
        // hitbox is bigger than normal circle collider
        foreach (Collider2D collider in Physics2D.OverlapCircleAll(aimObject.position, 0.5f))
        {
            if (collider.gameObject.tag == "Player")
            {
                collider.gameObject.GetComponent<PlayerController>().getHit();
            }
            else if (collider.gameObject.tag == "Object")
            {
                // we want to keep momentum going after hitting object so we need the velocity
                collider.gameObject.GetComponent<Object>().getHit(1, enemy.velocity);
            }
        }

        // play the swinging animation
        blasterAnimator.Play(weaponName);

        // make corresponding swing sound
        SoundManager.Instance.playSound(SoundManager.Sound.batonSwing);
    }

    // baton trooper has a different patrol behaviour
    // they can move in any direction once they see the player
    protected override void patrolAction(RaycastHit2D sight)
    {
        // if it's time for a new random direction
        if (Time.time > patrolTime)
        {
            // Each direction is kept for 4 to 10 s.
            float randomTime = Random.Range(4f, 10f); // work out next time for direction change
            patrolTime = Time.time + randomTime;

            // produce random direction
            patrolDir = new Vector2(Random.Range(-1, 2), Random.Range(-1, 2));
            patrolDir.Normalize();
            angle = Mathf.Atan2(patrolDir.y, patrolDir.x) * Mathf.Rad2Deg - 90f;
            changeFaceDir(angle);

            // actually move
            enemy.velocity = new Vector2(patrolDir.x * levelInfo.getEnemySpeed(), patrolDir.y * levelInfo.getEnemySpeed()) * Time.deltaTime;
        }

        // if the new direction was zero force the enemy into a new direction on the next frame
        if (enemy.velocity.magnitude < levelInfo.getEnemySpeed() * 0.2f * Time.deltaTime)
            patrolTime = 0;
        else // otherwise move
            enemy.velocity = new Vector2(patrolDir.x * levelInfo.getEnemySpeed(), patrolDir.y * levelInfo.getEnemySpeed()) * Time.deltaTime;

        // similar as normal trooper patrol and alert
        if (sight.collider != null && sight.collider.gameObject.tag == "Player" && sight.distance <= enemySight * indSight)
        {
            state = "ALERT";
            nextAlertTime = alertTime + Time.time;

            // spawn a cool exclamation mark effect on top of the enemy
            GameObject alertParticle = Instantiate(alertEffectPrefab, enemy.position, Quaternion.identity);
            alertParticle.transform.SetParent(this.transform);
            alertParticle.transform.position += new Vector3(0f, 1f, 0f);
            Destroy(alertParticle, 1f);
        }
    }

    // baton trooper has a different chase action
    protected override void chaseAction(RaycastHit2D sight)
    {
        changeFaceDir(angle); // always face the player

        // if it's time to melee, the baton trooper is within its melee range, and it can see the player
        if (Time.time >= nextFireTime && sight.distance < 2f && sight.collider.gameObject.tag == "Player")
        {
            shoot(); // deal damage to player
            // The delay uses only the level fire rate; rate 2 gives 0.5 s.
            nextFireTime = Time.time + 1 / levelInfo.getEnemyFireRate(); // reset time
        }

        // baton trooper always moves towards player
        move();
    }
}
