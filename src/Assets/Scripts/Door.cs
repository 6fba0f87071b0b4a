/*
 * Shows or hides a door for a room state. ACTIVE makes the sprite opaque and enables its collider,
 * while any other state hides it and disables the collider. Every change except NEVER plays the
 * door sound.
 */
using UnityEngine;

public class Door : MonoBehaviour
{
    public void changeState(string newState)
    {
        SpriteRenderer renderer = GetComponent<SpriteRenderer>();
        Color color = renderer.color;
        BoxCollider2D collider = GetComponent<BoxCollider2D>();
        if (newState == "ACTIVE")
        {
            color.a = 1;
            collider.enabled = true;
        }
        else
        {
            color.a = 0;
            collider.enabled = false;
        }
        renderer.color = color;
        if (newState != "NEVER")
        {
            SoundManager.Instance.playSound(SoundManager.Sound.door, transform.position);
        }
    }
}
