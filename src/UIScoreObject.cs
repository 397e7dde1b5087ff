/*
 * Writes a name and a score into a score row's two text fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScoreObject : MonoBehaviour
{
    public Text nameText;
    public Text scoreText;

    public void SetValues(string name, string score)
    {
        nameText.text = name;
        scoreText.text = score;
    }

}
