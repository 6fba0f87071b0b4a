/*
 * Types out a conversation given to setSentences, one letter at a time, into a UI text box while
 * texting is true, and hides the box whenever LevelInfo reports a pause. Fire1 either completes
 * the current sentence or, once it is complete, moves to the next; after the last one texting
 * turns false, which MinibossManager polls to learn that the dialogue ended.
 */
using UnityEngine;
using UnityEngine.UI;


public class TextManager : MonoBehaviour
{
    public static TextManager Instance;
    public GameObject textBox;
    private Text text;
    private string[] sentences;
    /// <summary>
    /// A letterIndex of -1 marks the current sentence as fully shown and waiting for Fire1.
    /// </summary>
    private int currIndex;
    private int letterIndex;
    public bool texting;
    private float nextLetterTime;
    [SerializeField] public float newTextTime;
    [SerializeField] public float letterSpeed;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            return;
        } else if (Instance != this)
        {
            Destroy(this.gameObject);
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        text = textBox.transform.Find("Text").GetComponent<Text>();
    }
    public void setSentences(string[] s)
    {
        sentences = s;
    }
    public void startText() // Start displaying text
    {
        // sentences must be set beforehand and hold at least one entry, since Update reads
        // sentences[currIndex].
        letterIndex = 0;
        currIndex = 0;
        text.text = "";
        texting = true;
        textBox.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        if (LevelInfo.Instance.getPaused())
        {
            textBox.SetActive(false);
            return;
        }
        textBox.SetActive(true);
        if (!texting)
        {
            textBox.SetActive(false);
            return;
        }
        if (Time.time > nextLetterTime && texting)
        {
            // Example: a 4-letter sentence at letterSpeed 20 gets a letter every 0.05 seconds and
            // is complete after four letters.
            if (letterIndex == sentences[currIndex].Length)
            {
                letterIndex = -1;
                nextLetterTime = Time.time + newTextTime;
            } else if (letterIndex != -1)
            {
                nextLetterTime = Time.time + 1 / letterSpeed;
                text.text += sentences[currIndex][letterIndex].ToString();
                letterIndex++;
            }
            if (currIndex == sentences.Length)
            {
                texting = false;
            }
        }
        if (Input.GetButtonDown("Fire1"))
        {
            if (letterIndex == -1)
            {
                currIndex++;
                letterIndex = 0;
                text.text = "";
                nextLetterTime = 0;
            } else
            {
                // A press mid-sentence shows it whole; the next typing step then finds letterIndex
                // at the full length and sets it to -1.
                text.text = sentences[currIndex];
                letterIndex = sentences[currIndex].Length;
            }
            if (currIndex == sentences.Length)
            {
                texting = false;
            }
        }
    }
}
