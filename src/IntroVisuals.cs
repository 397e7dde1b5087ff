/*
 * Plays a scripted intro: a phone waits for player one's interact press, then each section's text
 * is typed into its own text box letter by letter, held for a pause, and followed by the next
 * section. After the last section, another press loads the next scene. The boolean flags form a
 * state machine checked in Update, and LoadSection, SetText, WaitingFor and ToNextSection hand
 * control on by flipping them and restarting sectionStarted.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class IntroVisuals : MonoBehaviour
{
    public List<string> subString = new List<string>();

    public List<IntroSection> sections = new List<IntroSection>();
    public float lettersPerSecond = 3;
    public float totalSeconds = 0;

    public float sectionStarted = 0;
    public float timeBetween = 2;
    public int activeSection = 0;

    public bool isWriting = false;
    public bool isWaiting = false;
    public bool isCalling = true;
    public bool isFinished = false;

    public string sceneToLoad = "";

    public GameObject phone;

    public GameObject introPickupSprite;
    public SpriteRenderer motherVisuals;
    public GameObject finishAButton;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (isWriting)
            SetText();

        if (isWaiting)
            WaitingFor();
        if (isCalling)
            CallingAnim();

        if (isFinished)
            FinishIntro();

    }

    /// <summary>
    /// Runs only while isCalling is set; the press hides the phone, shows the pickup and mother
    /// sprites and begins section 0.
    /// </summary>
    void CallingAnim()
    {
        if (Input.GetButtonDown("InteractP1"))
        {
            isCalling = false;
            phone.SetActive(false);
            introPickupSprite.SetActive(true);
            motherVisuals.gameObject.SetActive(true);
            activeSection = 0;
            LoadSection();
        }
    }

    void WaitingFor(){
        // sectionStarted was reset when typing finished, so this waits timeBetween seconds after
        // the last letter appeared.
        if(Time.time - sectionStarted > timeBetween){
            isWaiting = false;
            ToNextSection();
        }
    }

    void SetText()
    {
        string newText = "";
        // Letters are counted from the section's start time; with lettersPerSecond 3, 2.5 seconds
        // in, 7 letters show.
        int lettersShown = (int)((Time.time - sectionStarted) * lettersPerSecond);
        lettersShown = Mathf.Clamp(lettersShown, 0, subString.Count);

        for (int i = 0; i < lettersShown; i++)
        {
            newText += subString[i];
        }

        // Pads one space per hidden letter, so the string keeps the full section length while it
        // types.
        for (int i = 0; i < subString.Count - lettersShown; i++)
        {
            newText += " ";
        }

        sections[activeSection].textBox.text = newText;

        // Once every letter shows, typing ends and the pause timer starts from this frame.
        if (lettersShown == subString.Count)
        {
            isWriting = false;
            isWaiting = true;
            sectionStarted = Time.time;
        }
    }

    void StartIntro()
    {
        activeSection = 0;
        LoadSection();
    }

    void ToNextSection()
    {
        // Past the last section, the finish button appears and isFinished hands input over to
        // FinishIntro.
        if (activeSection < sections.Count - 1)
        {
            activeSection++;
            LoadSection();
        }
        else
        {
            finishAButton.SetActive(true);
            isFinished = true;
        }
    }

    void LoadSection()
    {
        isWriting = true;
        sectionStarted = Time.time;
        BreakText(activeSection);
        // Letter count over letters per second: the reading time in seconds.
        totalSeconds = subString.Count / lettersPerSecond;
        motherVisuals.sprite = sections[activeSection].motherImage;
    }

    void FinishIntro()
    {
        if (Input.GetButtonDown("InteractP1"))
        {
            SceneManager.LoadScene(sceneToLoad);
            Debug.Log("LOAD NEXT SCENE");
        }
    }

    void DisplaySection()
    {

    }

    void BreakText(int sectionNumber)
    {
        subString.Clear();

        // Splits the section's text into one string per character, which SetText joins back up to
        // the current letter count.
        char[] newChars = sections[sectionNumber].text.ToCharArray();

        foreach (var character in newChars)
            subString.Add(character.ToString());

    }
}

[System.Serializable]
public class IntroSection
{
    public string text;
    public Sprite motherImage;
    public Text textBox;
}
