/*
 * Basic enemy: unit stat multipliers, 3 health and a blaster.
 */
using UnityEngine;

public class Trooper : Enemy
{

    protected override void setIndValues()
    {
        indFireRate = 1f;
        indSight = 1f;
        indSpeed = 1f;
        indHealth = 3;
        indBulletSpeed = 1f;
        weaponName = "blaster";
    }
}
