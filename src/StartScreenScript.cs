/*
 * Runs the lobby. Each player's interact button toggles their slot, and when every slot is active
 * a countdown runs, after which the character visuals are hidden and the intro story shown.
 * Turning any slot off during the countdown resets it.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartScreenScript : MonoBehaviour
{
    public PlayerStartMenuVisualization[] players;
    public bool isCounting;
    public float countDownAmount;
    public float countDownValue;
    public Text countDownText;
    public GameObject introStory;
    public GameObject characterVisuals;

    // Start is called before the first frame update
    void Start()
    {
        ResetCountDown();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetButtonDown("InteractP1")) ChangePlayerState(0);
        if (Input.GetButtonDown("InteractP2")) ChangePlayerState(1);
        if (Input.GetButtonDown("InteractP3")) ChangePlayerState(2);
        if (Input.GetButtonDown("InteractP4")) ChangePlayerState(3);

        if (isCounting) CountDown();
    }

    void ChangePlayerState(int player)
    {
        // Presses from players beyond the array are ignored, but they still trigger a recheck of
        // all slots.
        if (players.Length >= player + 1)
            players[player].ChangeActiveState();

        CheckPlayerStates();
    }

    void CheckPlayerStates()
    {
        bool allActive = true;
        foreach (var player in players)
        {
            if (!player.isActive) allActive = false;
        }

        // An empty players array counts as all active.
        if (allActive) StartCountDown();
        else if (isCounting) ResetCountDown();
    }

    void StartCountDown()
    {
        isCounting = true;
    }

    void CountDown()
    {
        countDownValue -= 1.0f * Time.deltaTime;
        // Clamping at zero lets the exact equality check below end the countdown.
        countDownValue = Mathf.Clamp(countDownValue, 0, countDownAmount);
        // Shows whole seconds rounded up; with countDownAmount 3, a value of 2.4 displays "3" and
        // 0.5 displays "1".
        countDownText.text = ((int)countDownValue + 1).ToString();

        if (countDownValue == 0)
        {
            ContinueToGame();
            isCounting = false;
        }
    }

    void ResetCountDown()
    {
        isCounting = false;
        countDownValue = countDownAmount;
        countDownText.text = "";
    }

    void ContinueToGame()
    {
        characterVisuals.SetActive(false);
        introStory.SetActive(true);
    }
}
