using UnityEngine;

// Trooper that shoots quite fast and with high accuracy
public class AHPTrooper : Enemy
{
    protected override void setIndValues()
    {
        indFireRate = 0.4f;
        indSight = 1.5f;
        indSpeed = 0.8f;
        indHealth = 5;
        indBulletSpeed = 2f;
        indSpread = 0f;
        weaponName = "AHP";
    }

    protected override void chaseAction(RaycastHit2D sight)
    {
        changeFaceDir(angle); // face player

        // sight.collider is read without a null check, so the ray has to hit something.
        if (Time.time >= nextFireTime && sight.collider.gameObject.tag == "Player") // if time interval has passed and the enemy can see the player
        {
            shoot(); // shoot
            // A higher indFireRate fires faster: 0.4 at level rate 1 gives 2.5 s between shots.
            nextFireTime = Time.time + 1 / (indFireRate * levelInfo.getEnemyFireRate()); // reset fire delay
        }
        // It keeps closing in until it sees the player within indSight times enemySight.
        if (sight.collider.gameObject.tag != "Player" || (sight.collider.gameObject.tag == "Player" && sight.distance > indSight * enemySight))
        {
            move();
        }
    }
}
