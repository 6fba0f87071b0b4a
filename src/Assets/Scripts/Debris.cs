using UnityEngine;

public class Debris : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // cancel debris after 0.5 seconds
        Invoke("deactivate", 0.5f);
    }

    void deactivate()
    {
        // debris should be allowed to get pushed through walls
        GetComponent<BoxCollider2D>().isTrigger = true;

        // debris should not fly anymore
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
    }

    public void activate(Vector2 force)
    {
        GetComponent<Rigidbody2D>().velocity = force;
        GetComponent<BoxCollider2D>().isTrigger = false;
        // Dropping the pending deactivate lets each push fly for a full 0.5 s instead of being cut
        // short by an earlier timer.
        CancelInvoke();
        Invoke("deactivate", 0.5f);
    }
}
