/*
 * Shows the remaining seconds and moves a car marker between the start and end points by the given
 * fraction; at 0.25 it sits a quarter of the way along.
 */
using UnityEngine;
using UnityEngine.UI;
public class TimerVisuals : MonoBehaviour
{
    public RectTransform car;
    public RectTransform startPosition;
    public RectTransform endPosition;
    public Text timeText;
  
    public void UpdateVisuals(int time, float percentage)
    {
        timeText.text = time.ToString();
        Vector2 newPosition = startPosition.anchoredPosition + ((endPosition.anchoredPosition - startPosition.anchoredPosition) * percentage);
        car.anchoredPosition = newPosition;
    }
}
