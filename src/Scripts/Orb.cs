/*
 * Destroys this object on its first 2D collision with anything.
 */
using UnityEngine;

public class Orb : MonoBehaviour
{
    void OnCollisionEnter2D(Collision2D collision) {
        Destroy(gameObject);
    }
}
