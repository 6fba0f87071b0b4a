using UnityEngine;

public class TutorialExplBarrel : ExplBarrel {

    // function to make the barrel explode if it reaches out
    protected override void explode() {
        if (invincible) {
            return;
        }
        // turn the gameobject off
        gameObject.SetActive(false);
        SoundManager.Instance.playSound(SoundManager.Sound.explosion, transform.position);
        Invoke("scanHits", 0.2f);
        
        // play an explosion effect
        GameObject goCreate = Instantiate(explosionPrefab, transform.position, transform.rotation);
        goCreate.transform.position += new Vector3(0, 0.5f, 0);
        Destroy(goCreate, 0.6f);
    }

}
