/*
 * Counts the game clock down from GameDuration each frame and updates the timer display. At zero
 * it spawns the outro scene and saves the final game state through the TaskListManager on the same
 * GameObject.
 */
using UnityEngine;

public class TimerManager : MonoBehaviour
{
    public float GameDuration = 120;
    public float GameTimeRemaining = 0;
    public TimerVisuals timerVisuals;
    bool isRunning = false;
    bool timeFinished = false;
    public GameObject outroScene;

    // Start is called before the first frame update
    void Start()
    {
        SetTimeSystem();
        StartTimeSystem();
    }

    // Update is called once per frame
    void Update()
    {
        if (isRunning)
            UpdateTimeSystem();
    }

    void SetTimeSystem()
    {
        GameTimeRemaining = GameDuration;
        // The second value is the elapsed fraction; 90 seconds left of 120 gives 0.25.
        timerVisuals.UpdateVisuals((int)GameTimeRemaining, 1 - (GameTimeRemaining / GameDuration));
    }

    void StartTimeSystem()
    {
        isRunning = true;
    }

    void UpdateTimeSystem()
    {
        GameTimeRemaining -= 1.0f * Time.deltaTime;
        // Clamping at zero lets the equality check below fire, and TimeFinished clears isRunning
        // so it fires only once.
        GameTimeRemaining = Mathf.Clamp(GameTimeRemaining, 0, GameDuration);
        timerVisuals.UpdateVisuals((int)GameTimeRemaining, 1 - (GameTimeRemaining / GameDuration));

        if (GameTimeRemaining == 0)
            TimeFinished();
    }

    void TimeFinished()
    {
        isRunning = false;
        timeFinished = true;

        //check the outro
        bool badOutro = false;

        GameObject newOutro = Instantiate(outroScene);
        newOutro.GetComponent<OutroVisuals>().SetOutroScene(badOutro);

        gameObject.GetComponent<TaskListManager>().SaveFinalGameState();

    }

}
