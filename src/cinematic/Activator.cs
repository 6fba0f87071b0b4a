/*
 * Trigger on a room or corridor that turns player entry and exit into state changes on its parent,
 * and shows each state by fading a sprite overlay. Awake reads the parent's tag to decide whether
 * it talks to a Corridor or a RoomManager. changeState runs one fade at a time, raising or
 * lowering the overlay's alpha while the minimap's alpha moves the opposite way.
 */
using Cinemachine;
using System.Collections;
using UnityEngine;
using UnityEngine.Tilemaps;

public class Activator : MonoBehaviour
{
    GameObject[] doors;
    RoomManager roomManager;
    Corridor corridor;
    Tilemap minimap;
    string type;

    private void Awake()
    {
        type = transform.parent.tag;
        if (type == "Corridor")
        {
            corridor = transform.parent.GetComponent<Corridor>();
        }
        else
        {
            roomManager = transform.parent.GetComponent<RoomManager>();
        }
        // The parent must have a "Minimap" child with a Tilemap in both cases.
        minimap = transform.parent.Find("Minimap").GetComponent<Tilemap>();
    }

    void Start()
    {
    }

    void Update()
    {
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            if (type == "Corridor")
            {
                corridor.changeState("IDLE");
                return;
            }
            else
            {
                // Rooms only return to "IDLE" from "INACTIVE", so entering a room in "NEVER" or
                // "ACTIVE" changes nothing here.
                if (roomManager.getState() == "INACTIVE")
                {
                    roomManager.changeState("IDLE");
                }
            }

        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            if (type == "Corridor")
            {
                corridor.changeState("INACTIVE");
                return;
            }
            roomManager.changeState("INACTIVE");
            return;

        }
        // Projectiles that leave the area are switched off, not destroyed.
        if (collision.gameObject.tag == "Projectile")
        {
            collision.gameObject.SetActive(false);
        }
    }

    public void changeState(string newState)
    {
        // Stops any running fade first so two fades never fight over the same colours.
        StopAllCoroutines();
        if (newState == "ACTIVE" || newState == "IDLE")
        {
            StartCoroutine(fade(0f, 2f));
        }
        else if (newState == "NEVER")
        {
            StartCoroutine(fade(1f, 5f));
        }
        else if (newState == "INACTIVE")
        {
            StartCoroutine(fade(0.3f, 0.5f));
        }
    }

    public Vector2[] getArea()
    {
        // Returns the top-left and bottom-right corners, widened by one unit. Example: position
        // (0,0) and scale (10,6) give (-6,4) and (6,-4).
        Vector2 p1 = new Vector2(transform.position.x - transform.localScale.x / 2 - 1, transform.position.y + transform.localScale.y / 2 + 1);
        Vector2 p2 = new Vector2(transform.position.x + transform.localScale.x / 2 + 1, transform.position.y - transform.localScale.y / 2 - 1);
        return new Vector2[] { p1, p2 };
    }

    IEnumerator fade(float alpha, float fadeSpeed)
    {
        SpriteRenderer filter = GetComponent<SpriteRenderer>();
        Color newColor = filter.color;
        Color minimapColor = minimap.color;
        // Steps alpha by fadeSpeed per second, clamped at the target, until within 0.1, then snaps
        // below. Example: 1 to 0 at speed 2 takes about 0.45 seconds.
        while (Mathf.Abs(newColor.a - alpha) > 0.1f)
        {
            if (newColor.a >= alpha)
            {
                newColor.a = Mathf.Max(newColor.a - fadeSpeed * Time.deltaTime, alpha);
                filter.color = newColor;
                // The minimap shows through as the overlay clears.
                minimapColor.a = 1 - newColor.a;
                minimap.color = minimapColor;
            }
            else
            {
                newColor.a = Mathf.Min(newColor.a + fadeSpeed * Time.deltaTime, alpha);
                filter.color = newColor;
                minimapColor.a = 1 - newColor.a;
                minimap.color = minimapColor;
            }
            yield return null;
        }
        newColor.a = alpha;
        minimapColor.a = 1 - alpha;
        filter.color = newColor;
        minimap.color = minimapColor;
    }
}
