using Sirenix.OdinInspector;
using System.Collections.Generic;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;

public class TaskListManager : MonoBehaviour
{

    public List<GameObject> activeTasks = new List<GameObject>();
    public List<TaskListItem> completedTasks = new List<TaskListItem>();
    public List<TaskListItem> startingTasks = new List<TaskListItem>();
    public List<InteractionObject> allInteractions = new List<InteractionObject>();
    public GameObject TaskListObject;
    /// <summary>
    /// Only the most recently awoken manager is reachable through the static methods; they fail if
    /// none has awoken.
    /// </summary>
    static TaskListManager taskManager;
    int taskNumber = 0;
    public int startingTaskAmount = 3;

    void Awake()
    {
        taskManager = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        // Starting tasks are loaded from disk, replacing any set in the inspector, before the
        // random pick.
        LoadAllStartingTasks();
        AddRandomTasks(startingTaskAmount);
    }

    void AddRandomTasks(int amount)
    {
        // Never asks for more tasks than exist, otherwise the distinct-index loop below could
        // never end.
        amount = Mathf.Min(amount, startingTasks.Count);
        List<int> randomList = new List<int>();
        for (int i = 0; i < amount; i++)
        {
            int random = Random.Range(0, startingTasks.Count);
            // Rerolls until the index is unused, so each starting task appears at most once.
            while (randomList.Contains(random))
                random = Random.Range(0, startingTasks.Count);

            randomList.Add(random);
            AddNewTask(startingTasks[random]);
        }
    }


    public void SaveFinalGameState()
    {
        SaveAllCompletedTasks();
        SaveAllInteractions();
    }

    public void AddNewTask(TaskListItem newTask)
    {
        GameObject newListObject = Instantiate(this.TaskListObject);
        newListObject.transform.SetParent(this.gameObject.transform);

        TaskListObject newTaskVars = newListObject.GetComponent<TaskListObject>();
        // The task receives its list slot for layout and a running taskNumber as its ID, which
        // never repeats within a run.
        newTaskVars.SetTaskListObject(newTask, activeTasks.Count, taskNumber);

        activeTasks.Add(newListObject);

        taskNumber++;
    }

    public void CompleteTask(int taskID)
    {
        for (int i = 0; i < activeTasks.Count; i++)
        {
            // Every active task with a matching ID is recorded as completed.
            TaskListItem newTask = activeTasks[i].GetComponent<TaskListObject>().taskData;
            if (newTask.ID == taskID)
            {
                completedTasks.Add(newTask);
            }
        }
    }

    public void ArchiveTask(int activeTaskNumber)
    {
        // Removes the note and shifts the remaining notes up to close the gap.
        Destroy(activeTasks[activeTaskNumber]);
        activeTasks.RemoveAt(activeTaskNumber);
        UpdateTaskPositions();
    }

    public void UpdateTaskPositions()
    {
        for (int i = 0; i < activeTasks.Count; i++)
        {
            TaskListObject newTask = activeTasks[i].GetComponent<TaskListObject>();
            newTask.SetItemPosition(i);
        }
    }

    public void Update() {

        // Keyboard shortcuts add a test task, send a test interaction, and save or load starting
        // tasks.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            TaskListItem newTask = new TaskListItem();
            newTask.ID = 0;
            newTask.Amount = 3;
            newTask.Interaction = Interactions.EInteractionType.DisposeTrash;
            newTask.ObjectName = "";
            newTask.ObjectType = Interactions.EInteractableType.Garbage;
            AddNewTask(newTask);
        }
        if (Input.GetKeyDown(KeyCode.I))
        {
            InteractionObject newInteraction = new InteractionObject();
            newInteraction.Interaction = Interactions.EInteractionType.DisposeTrash;
            newInteraction.ObjectType = Interactions.EInteractableType.Garbage;

            CatchInteraction(newInteraction);
        }

        if (Input.GetKeyDown(KeyCode.S))
        {
            SaveAllStartingTasks();
        }

        if (Input.GetKeyDown(KeyCode.L))
        {
            LoadAllStartingTasks();
        }
    }

    void CheckTasks(InteractionObject intObject)
    {
        // Iterates backwards so a task may be removed from activeTasks during the check without
        // skipping the next one.
        for (int i = activeTasks.Count - 1; i >= 0; i--)
        {
            activeTasks[i].GetComponent<TaskListObject>().CheckInteraction(intObject);
        }
    }

    public static void CatchInteraction(InteractionObject intObject)
    {
        taskManager.CheckTasks(intObject);
        taskManager.allInteractions.Add(intObject);
    }

    public static void CompletedTask(int ID)
    {
        taskManager.CompleteTask(ID);
    }

    private void SaveAllInteractions()
    {
        // Save clears the folder first, so stale files from a longer earlier run do not survive;
        // the folder must already exist.
        string folderPath = Application.dataPath + "/Resources/Interactions/";

        System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(folderPath);

        foreach (System.IO.FileInfo file in di.GetFiles())
            file.Delete();

        string dataAsJson = "";
        for (int i = 0; i < allInteractions.Count; i++)
        {
            dataAsJson = JsonUtility.ToJson(allInteractions[i]);
            System.IO.File.WriteAllText(folderPath + "Interaction" + i + ".json", dataAsJson);
            // AssetDatabase lives in UnityEditor, so the refresh only builds and runs inside the
            // editor.
#if UNITY_EDITOR
            AssetDatabase.Refresh();
#endif
        }

    }

    private void LoadAllInteractions()
    {
        string folderPath = Application.dataPath + "/Resources/Interactions/";

        System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(folderPath);
        string dataAsJson = "";

        allInteractions.Clear();

        // Unity .meta files beside each json are skipped when loading.
        foreach (System.IO.FileInfo file in di.GetFiles())
            if (!file.FullName.Contains(".meta"))
    {
                dataAsJson = System.IO.File.ReadAllText(file.FullName);

                allInteractions.Add(JsonUtility.FromJson<InteractionObject>(dataAsJson));
            }

    }

    private void SaveAllCompletedTasks()
    {
        string folderPath = Application.dataPath + "/Resources/CompletedTasks/";

        System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(folderPath);

        foreach (System.IO.FileInfo file in di.GetFiles())
            file.Delete();

        string dataAsJson = "";
        for (int i = 0; i < completedTasks.Count; i++)
        {
            dataAsJson = JsonUtility.ToJson(completedTasks[i]);
            System.IO.File.WriteAllText(folderPath + "Task" + i + ".json", dataAsJson);
#if UNITY_EDITOR
            AssetDatabase.Refresh();
#endif
        }

    }

    private void LoadAllCompletedTasks()
    {
        string folderPath = Application.dataPath + "/Resources/CompletedTasks/";

        System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(folderPath);
        string dataAsJson = "";

        completedTasks.Clear();

        foreach (System.IO.FileInfo file in di.GetFiles())
            if (!file.FullName.Contains(".meta"))
            {
                dataAsJson = System.IO.File.ReadAllText(file.FullName);

                completedTasks.Add(JsonUtility.FromJson<TaskListItem>(dataAsJson));
            }

    }

    [Button]
    private void SaveAllStartingTasks()
    {
        string folderPath = Application.dataPath + "/Resources/StartingTask/";

        System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(folderPath);

        foreach (System.IO.FileInfo file in di.GetFiles())
            file.Delete();

        string dataAsJson = "";
        for (int i = 0; i < startingTasks.Count; i++)
        {
            dataAsJson = JsonUtility.ToJson(startingTasks[i]);
            System.IO.File.WriteAllText(folderPath + "StartingTask" + i + ".json", dataAsJson);
#if UNITY_EDITOR
            AssetDatabase.Refresh();
#endif
        }

    }

    [Button]
    private void LoadAllStartingTasks()
    {
        string folderPath = Application.dataPath + "/Resources/StartingTask/";

        System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(folderPath);
        string dataAsJson = "";

        startingTasks.Clear();

        foreach (System.IO.FileInfo file in di.GetFiles())
            if (!file.FullName.Contains(".meta"))
        {
                dataAsJson = System.IO.File.ReadAllText(file.FullName);

                startingTasks.Add(JsonUtility.FromJson<TaskListItem>(dataAsJson));
            }

    }

    [Button]
    private void ClearInspectorStartingTasks()
    {
        startingTasks.Clear();
    }

}
