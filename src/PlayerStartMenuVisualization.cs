/*
 * Toggles a start-menu player slot between joined and not joined, swapping the character sprite
 * and hiding the join button while joined. Start forces the not-joined look.
 */
using UnityEngine;

public class PlayerStartMenuVisualization : MonoBehaviour
{
    public bool isActive = false;
    public Color activeColor;
    public Color inactiveColor;

    public SpriteRenderer characterSprite;
    public Sprite activeSprite;
    public Sprite inactiveSprite;
    public GameObject buttonObject;

    // Start is called before the first frame update
    void Start()
    {
        SetInactive();
    }

    public void ChangeActiveState()
    {
        if (isActive)
        {
            SetInactive();
        }
        else
        {
            SetActive();
        }
    }

    /// <summary>
    /// The start screen reads isActive to decide whether every slot has joined.
    /// </summary>
    void SetActive()
    {
        characterSprite.sprite = activeSprite;
        buttonObject.SetActive(false);
        isActive = true;
    }

    void SetInactive()
    {
        characterSprite.sprite = inactiveSprite;
        buttonObject.SetActive(true);
        isActive = false;
    }
}
