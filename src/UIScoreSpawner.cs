/*
 * Instantiates score rows under this transform with the given name and score. Update adds a
 * placeholder row with a random whole-number score about every three seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScoreSpawner : MonoBehaviour
{
    public GameObject UIScorePrefab;
    float timePassed = 0;

    public void SpawnScore(string name, string score)
    {
        var scoreHolder = Instantiate(UIScorePrefab, transform);
        UIScoreObject newUIObject = scoreHolder.GetComponent<UIScoreObject>();

        newUIObject.SetValues(name, score);
    }

    private void Update()
    {
        timePassed += Time.deltaTime;
        if (timePassed > 3.0f)
        {
            // Random.value lies in 0–1, so the score falls in 0–100. "N0" rounds it to no
            // decimals: 42.7 shows as "43".
            SpawnScore("Test score name", (Random.value * 100.0f).ToString("N0"));
            timePassed = 0;
        }
    }
}
