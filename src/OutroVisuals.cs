/*
 * Runs the closing story once SetOutroScene is called. It picks the happy or angry section list,
 * waits timeToMom seconds, shows the background and mother sprites, then types each section's text
 * into its text box letter by letter, pauses, and moves on. After the last section, a press of
 * player one's interact button loads sceneToLoad. Flags checked in Update form a state machine,
 * and each step restarts sectionStarted as its timer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OutroVisuals : MonoBehaviour
{
    public GameObject outroBackSprite;
    public SpriteRenderer motherVisuals;
    public GameObject finishAButton;

    private List<string> subString = new List<string>();

    public List<OutroSections> happySections = new List<OutroSections>();
    public List<OutroSections> angrySections = new List<OutroSections>();
    /// <summary>
    /// This is the list every step reads; SetOutroScene points it at one of the two lists above
    /// rather than copying it.
    /// </summary>
    public List<OutroSections> sections = new List<OutroSections>();
    public float lettersPerSecond = 3;
    public float totalSeconds = 0;

    public float sectionStarted = 0;
    public float timeBetween = 2;
    public float timeToMom = 1;
    public int activeSection = 0;

    public bool isEntering = false;
    public bool isWriting = false;
    public bool isWaiting = false;
    public bool isFinished = false;

    public string sceneToLoad = "";

    void Start()
    {
    }

    public void SetOutroScene(bool isBad)
    {
        // Starts the timer that EnteringAnim measures timeToMom against.
        sectionStarted = Time.time;
        if (isBad)
            sections = angrySections;
        else
            sections = happySections;

        isEntering = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (isEntering)
            EnteringAnim();

        if (isWriting)
            SetText();

        if (isWaiting)
            WaitingFor();

        if (isFinished)
            FinishOutro();
    }

    void EnteringAnim()
    {
        // With timeToMom 1, the mother appears on the first frame more than one second after
        // SetOutroScene.
        if (Time.time - sectionStarted > timeToMom)
        {
            isEntering = false;
            outroBackSprite.SetActive(true);
            motherVisuals.gameObject.SetActive(true);
            activeSection = 0;
            LoadSection();
        }
    }

    void WaitingFor()
    {
        if (Time.time - sectionStarted > timeBetween)
        {
            isWaiting = false;
            ToNextSection();
        }
    }

    void SetText()
    {
        string newText = "";
        // The letter count grows with time since the section began; at 3 letters per second, 4
        // seconds in, 12 letters show, clamped to the text length.
        int lettersShown = (int)((Time.time - sectionStarted) * lettersPerSecond);
        lettersShown = Mathf.Clamp(lettersShown, 0, subString.Count);

        for (int i = 0; i < lettersShown; i++)
        {
            newText += subString[i];
        }

        // Fills the rest of the line with spaces, one for each letter not yet shown.
        for (int i = 0; i < subString.Count - lettersShown; i++)
        {
            newText += " ";
        }

        sections[activeSection].textBox.text = newText;

        // When the whole text shows, writing stops and the pause before the next section begins
        // from this frame.
        if (lettersShown == subString.Count)
        {
            isWriting = false;
            isWaiting = true;
            sectionStarted = Time.time;
        }
    }

    void StartOutro()
    {
        activeSection = 0;
        LoadSection();
    }

    void ToNextSection()
    {
        // Advances while a later section exists; otherwise it shows the finish button and waits in
        // FinishOutro.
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

    void FinishOutro()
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

        // Each character becomes its own string, so SetText can append exactly lettersShown of
        // them.
        char[] newChars = sections[sectionNumber].text.ToCharArray();

        foreach (var character in newChars)
            subString.Add(character.ToString());

    }
}

[System.Serializable]
public class OutroSections
{
    public string text;
    public Sprite motherImage;
    public Text textBox;
}
