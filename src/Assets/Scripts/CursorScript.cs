/*
 * A single lasting instance hides the system cursor every frame and draws its own texture at the
 * pointer in OnGUI.
 */
using UnityEngine;

public class CursorScript : MonoBehaviour
{
    [SerializeField] private Texture2D cursorTexture;
    public static CursorScript Instance;
    private float cursorX = 64f;
    private float cursorY = 64f;

    private void Awake()
    {
        // The first instance survives scene loads, and any later copy destroys its own GameObject.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this);
        }
        else if (Instance != this)
            Destroy(gameObject);
    }

    void Start()
    {

    }

    void Update()
    {
        Cursor.visible = false;
    }

    public void changeCursor(Texture2D newCursor)
    {
        cursorTexture = newCursor; // change cursor texture that is drawn
    }

    /// <summary>
    /// With a 64 by 64 size, taking 32 off each mouse coordinate centres the texture on the
    /// pointer.
    /// </summary>
    private void OnGUI()
    {
        // draw new cursor where the mouse is and center it
        GUI.DrawTexture(new Rect(Event.current.mousePosition.x - cursorX / 2, 
                                 Event.current.mousePosition.y - cursorY / 2,
                                 cursorX, cursorY), cursorTexture);
    }
}
