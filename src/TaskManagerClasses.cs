/*
 * Holds the task data and list-item behaviour. InteractionObject describes something a player did,
 * and TaskListItem describes a task's requirements and progress. TaskListObject is the on-screen
 * note that shows one task, matches reported interactions against it and reports completion to
 * TaskListManager.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class InteractionObject
{
    [SerializeField]
    public Interactions.EInteractionType Interaction = Interactions.EInteractionType.NoInteraction;
    [SerializeField]
    public string ObjectName = "";
    [SerializeField]
    public Interactions.EInteractableType ObjectType = Interactions.EInteractableType.None;
    [SerializeField]
    public string Location = "";
}


public class TaskListObject : MonoBehaviour
{
    public TaskListItem taskData;
    public Text taskText;
    public Text progressText;

    public Vector2 itemSize = new Vector2(150f, 100f);

    public Sprite[] stickyNoteList;

    public Image loadBarFiller;
    public Image backgroundImage;

    /// <summary>
    /// TaskListItem is a class, so the text and ID set here change the caller's object, which the
    /// note then keeps as taskData.
    /// </summary>
    public void SetTaskListObject(TaskListItem newItem, int itemPosition, int ID)
    {
        // A blank text is built from the requirements: the interaction name, then the object name
        // or, if none, the object type, then " in " and the location if one is given.
        if (newItem.Text == "")
        {
            newItem.Text += newItem.Interaction;

            if (newItem.ObjectName != "")
                newItem.Text += " " + newItem.ObjectName;
            else
                newItem.Text += " " + newItem.ObjectType;

            if (newItem.Location != "")
                newItem.Text += " in " + newItem.Location;
        }
        taskText.text = newItem.Text;
        newItem.ID = ID;

        SetRandomImage();
        SetItemPosition(itemPosition);
        SetItemSize();

        // taskData must be set before CheckTaskProgress reads it; a task with Amount 0 completes
        // at once, since a progress of 0 already reaches 0.
        taskData = newItem;
        CheckTaskProgress();
    }

    public void SetItemPosition(int itemPosition)
    {
        RectTransform myRect = this.GetComponent<RectTransform>();
        // Notes stack downward by one item height; slot 2 with height 100 sits at y -200.
        myRect.anchoredPosition = new Vector3(0, -itemPosition * itemSize.y, 0);
    }
    public void SetItemSize()
    {
        RectTransform myRect = this.GetComponent<RectTransform>();
        myRect.sizeDelta = itemSize;
    }

    void SetRandomImage()
    {
        int random = Random.Range(0, stickyNoteList.Length);
        backgroundImage.sprite = stickyNoteList[random];
    }

    public void CheckInteraction(InteractionObject intObject)
    {
        if (!taskData.completed)
        {
            // Each requirement passes when left at its empty value or when it matches. The type
            // passes when every flag bit of the task's type is also set on the interaction, so a
            // task type with bits 0110 accepts 0111 but not 0100.
            bool correctInteraction = false;
            bool correctObject = false;
            bool correctType = false;
            bool correctLocation = false;

            //Task interaction Check
            if (taskData.Interaction == Interactions.EInteractionType.NoInteraction ||
                taskData.Interaction == intObject.Interaction)
                correctInteraction = true;

            //Task object check
            if (taskData.ObjectName == "" ||
                taskData.ObjectName == intObject.ObjectName)
                correctObject = true;
            
            
            //Task type check
            if (taskData.ObjectType == Interactions.EInteractableType.None ||
                (taskData.ObjectType & intObject.ObjectType) == taskData.ObjectType)
                correctType = true;

            //task location check
            if (taskData.Location == "")
            {
                // if no location then the task is automatically in the correct loaction
                correctLocation = true;
            }
            else
            {
                // if there is a location look at all the locations given
                string[] locationArray = taskData.Location.Split(',');
                // Location lists are comma separated, and each entry is trimmed and compared
                // ignoring case, so "Kitchen, Garage" accepts "garage".
                foreach (var location in locationArray)
                {
                    if (string.Compare(location.Trim(), intObject.Location, System.StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        correctLocation = true;
                        break;
                    }
                }
            }


            if (correctObject && correctType && correctLocation && correctInteraction)
                taskData.taskProgress++;

            CheckTaskProgress();
        }
    }

    public void CheckTaskProgress()
    {
        // Gives progress as a 0 to 1 fraction for the bar; 2 of 3 fills it to about 0.67 and shows
        // "2/3".
        float percentage = Mathf.Clamp((float)taskData.taskProgress / taskData.Amount, 0.0f, 1.0f);
        loadBarFiller.fillAmount = percentage;
        progressText.text = taskData.taskProgress + "/" + taskData.Amount;

        if (taskData.taskProgress >= taskData.Amount)
        {
            taskData.completed = true;
            // Goes through the manager's static instance, which adds every active task with this
            // ID to the completed list.
            TaskListManager.CompletedTask(taskData.ID);
        }
    }
}
[System.Serializable]
public class TaskListItem
{
    /// <summary>
    /// ID, completion and progress are left out of JSON saves, so loaded tasks start fresh and get
    /// their ID when placed on the list.
    /// </summary>
    [System.NonSerialized]
    public int ID=0;
    public int Amount=0;

    public string Text="";
    public Interactions.EInteractionType Interaction = Interactions.EInteractionType.NoInteraction;
    public string ObjectName = "";
    public Interactions.EInteractableType ObjectType = Interactions.EInteractableType.None;
    public string Location = "";

    [System.NonSerialized]
    public bool completed = false;
    [System.NonSerialized]
    public int taskProgress = 0;
}
