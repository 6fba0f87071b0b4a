using UnityEngine;

public class CursorOption : MonoBehaviour
{
    public Texture2D cursorTexture;

    private CursorScript cursorScript;
    // Start is called before the first frame update
    void Start()
    {
        // Needs a scene object named "Cursor" that carries a CursorScript.
        cursorScript = GameObject.Find("Cursor").GetComponent<CursorScript>();
    }

    public void setCursor() {
        this.cursorScript.changeCursor(cursorTexture);
    }
}
