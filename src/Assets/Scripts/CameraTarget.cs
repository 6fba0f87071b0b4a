using UnityEngine;

public class CameraTarget : MonoBehaviour
{
    public Camera cam;
    public Transform player;
    public float threshold; // how far the camera should be able to go from the player
    private bool canMove = true;

    // Update is called once per frame
    void Update()
    {
        //// makes it so that the camera can't follow the player all the way to the mouse
        if (!canMove)
        {
            // With free movement off, the target snaps onto the player and ignores the mouse.
            transform.position = player.position;
            return;
        }
        else
        {
            Vector3 mouse_pos = cam.ScreenToWorldPoint(Input.mousePosition);
            // The target is halfway between player and cursor, then each axis is clamped to
            // threshold; with the player at 0, the cursor at 10 and threshold 3, x becomes 3
            // instead of 5.
            Vector3 cam_pos = (player.position + mouse_pos) / 2;
            cam_pos.x = Mathf.Clamp(cam_pos.x, player.position.x - threshold, player.position.x + threshold);
            cam_pos.y = Mathf.Clamp(cam_pos.y, player.position.y - threshold, player.position.y + threshold);
            transform.position = cam_pos;
        }
    }

    public void setThreshold(float newThreshold)
    {
        threshold = newThreshold; // set threshold when moving between scenes
    }

    public void setMovement(bool move)
    {
        // set weather the camera can move freely outside of normal threshold
        canMove = move;
    }
}
