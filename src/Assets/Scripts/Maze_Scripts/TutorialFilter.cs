/*
 * Trigger-driven cover over one map area: when the player enters, its sprite fades out and the
 * sibling minimap tilemap fades in, and when the player leaves it fades back to partial cover.
 * Start finds the sibling "Minimap" and optional "Unknown" objects and sets a shader edge fade
 * from dir. The trigger callbacks call changeState, which cancels any running fade and starts a
 * new one toward the alpha for that state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class TutorialFilter : MonoBehaviour {

    private Tilemap minimap;
    private GameObject unknown;
    public string state;
    public int dir;
    public GameObject minimapCamera;

    // used for initial set-up
    void Start() {
        
        // create an unknown
        minimap = transform.parent.Find("Minimap").GetComponent<Tilemap>();
        Transform found = transform.parent.Find("Unknown");
        if (found != null) {
            unknown = found.gameObject;
        } else {
            unknown = null;
        }

        // used to attach the gradient to certain parts of the map
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        // A dir of -1 leaves the renderer's material untouched; 0 to 3 turn on exactly one of the
        // right, up, left or down edge fades, and any other value sets all four flags to zero.
        if (dir != -1) {
            block.SetInt("_LeftFade",0);
            block.SetInt("_RightFade",0);
            block.SetInt("_UpFade",0);
            block.SetInt("_DownFade",0);
            block.SetFloat("_MaxFadeDist", 3f);
            if (dir == 0) {
                block.SetInt("_RightFade",1);
            } else if (dir == 1) {
                block.SetInt("_UpFade",1);
            } else if (dir == 2) {
                block.SetInt("_LeftFade",1);
            } else if (dir == 3) {
                block.SetInt("_DownFade",1);
            }
            GetComponent<Renderer>().SetPropertyBlock(block);
        }
        minimapCamera = GameObject.Find("MinimapCamera");
    }

    // changes the state of the tile
    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.gameObject.tag == "Player") {
            changeState("IDLE");
            if (unknown != null) {
                Destroy(unknown);
            }
            // Parents whose names start with "Cor" clear their cover but skip the minimap location
            // change.
            if (transform.parent.name.Substring(0,3) == "Cor") {
                return;
            }
            minimapCamera.GetComponent<Minimap>().changeLocation();
        }
    }

    // handles states of the tile
    private void OnTriggerExit2D(Collider2D collision) {
        if (collision.gameObject.tag == "Player") {
            changeState("INACTIVE");
        } else if (collision.gameObject.tag == "Projectile") {
            // Projectiles leaving the trigger are deactivated rather than destroyed.
            collision.gameObject.SetActive(false);
        }
    }

    // allow external scripts to change the state
    public void changeState(string newState) {
        state = newState;

        // Stopping earlier fades keeps two coroutines from writing the same colors at once.
        StopAllCoroutines();
        if ((newState == "ACTIVE") || (newState == "IDLE")) {
            StartCoroutine(fade(0, 2));
        } else if (newState == "NEVER") {
            StartCoroutine(fade(1, 5));
        } else if (newState == "INACTIVE") {
            // "INACTIVE" leaves the area partly covered at alpha 0.3; any other state string only
            // stops a running fade.
            StartCoroutine(fade(0.3f, 0.5f));
        }
    }

    // used for fading
    IEnumerator fade(float alpha, float fadeSpeed) {
        SpriteRenderer filter = GetComponent<SpriteRenderer>();
        Color newColor = filter.color;
        Color minimapColor = minimap.color;

        // The loop ends once alpha is within 0.1 of the target, and the lines after it snap both
        // colors exactly. Example: fading from 1 to 0 at speed 2 and 60 fps lowers alpha by about
        // 0.033 per frame, so about 27 frames pass before the snap.
        while (Mathf.Abs(newColor.a - alpha) > 0.1f) {
            if (newColor.a >= alpha) {
                newColor.a = Mathf.Max(newColor.a - fadeSpeed * Time.deltaTime, alpha);
                filter.color = newColor;
                // Minimap alpha is kept at one minus the cover's alpha, so the minimap appears as
                // the cover clears.
                minimapColor.a = 1 - newColor.a;
                minimap.color = minimapColor;
            } else {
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
