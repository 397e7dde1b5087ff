/*
 * Tests the task list. A HUD TaskListManager deals sticky-note prefabs for its starting tasks and
 * advances a note when a reported interaction matches it. It also archives notes and reads and
 * writes task and interaction JSON under a Resources folder. Each test works on its own copy of
 * the shipped Resources in a random temp folder, and Host.DataPath points at that folder's parent
 * so the manager's files land there. Dispose deletes the copy. Interactions are reported through
 * the static TaskListManager.CatchInteraction, and the results are checked on the built manager's
 * notes.
 */
using System;
using System.IO;
using System.Linq;
using EngineHost;
using Interactions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TaskTests : SceneTest, IDisposable
{
    /// <summary>
    /// The random folder name keeps each test instance apart. Ending the path with Resources lets
    /// its parent serve as the data path.
    /// </summary>
    readonly string m_Resources = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Resources");
    TaskListManager m_Tasks;

    // The shipped Resources are copied to a fresh folder, so the tests' writes stay apart.
    public TaskTests()
    {
        // Every file under the shipped Resources is copied, at any depth, and its subfolders are
        // recreated first so File.Copy has a target directory.
        foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(m_Resources, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "Resources"), file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        Host.DataPath = Path.GetDirectoryName(m_Resources);
    }

    /// <summary>
    /// Deletes the whole random folder, recursively, including anything the test wrote.
    /// </summary>
    public void Dispose() => Directory.Delete(Path.GetDirectoryName(m_Resources), true);

    GameObject BuildTaskList(int startingTaskAmount)
    {
        GameObject hud = null;
        Host.Build(() =>
        {
            var note = Host.MakePrefab(Host.Make("Note"));
            note.AddComponent<RectTransform>();
            var task = note.AddComponent<TaskListObject>();
            task.taskText = Label("Text", note.transform);
            task.progressText = Label("Progress", note.transform);
            task.loadBarFiller = Host.Make("Bar", note.transform).AddComponent<Image>();
            task.backgroundImage = Host.Make("Background", note.transform).AddComponent<Image>();
            // Two sprites are given so a note's background can be checked against either one.
            task.stickyNoteList = new[] { SpriteA, SpriteB };
            hud = Host.Make("Hud");
            m_Tasks = hud.AddComponent<TaskListManager>();
            m_Tasks.TaskListObject = note;
            m_Tasks.startingTaskAmount = startingTaskAmount;
        });
        // One frame runs after the build so starting tasks are dealt before any assert.
        Host.Frame(Host.FrameLength);
        return hud;
    }

    TaskListObject Note(int i) => m_Tasks.activeTasks[i].GetComponent<TaskListObject>();
    float[] NotePositions => m_Tasks.activeTasks.Select(t => t.GetComponent<RectTransform>().anchoredPosition.y).ToArray();
    /// <summary>
    /// Returns bare file names sorted by name, so the asserts do not depend on directory listing
    /// order.
    /// </summary>
    string[] Files(string folder) => Directory.GetFiles(Path.Combine(m_Resources, folder)).Select(Path.GetFileName).OrderBy(f => f).ToArray();

    [Fact]
    public void TheTimerCountsDownMovesTheCarAndAtZeroStartsTheHappyOutroOnceAndSaves()
    {
        var hud = BuildTaskList(0);
        TimerVisuals visuals = null;
        TimerManager timer = null;
        Host.Build(() =>
        {
            var outro = Host.MakePrefab(Host.Make("Outro"));
            var outroVisuals = outro.AddComponent<OutroVisuals>();
            outroVisuals.happySections.Add(new OutroSections { text = "Good", textBox = Label("Happy", outro.transform) });
            visuals = Host.Make("Timer").AddComponent<TimerVisuals>();
            visuals.car = Host.Make("Car").AddComponent<RectTransform>();
            visuals.startPosition = Host.Make("Start").AddComponent<RectTransform>();
            visuals.endPosition = Host.Make("End").AddComponent<RectTransform>();
            visuals.endPosition.anchoredPosition = new Vector2(200, 0);
            visuals.timeText = Label("Time");
            timer = hud.AddComponent<TimerManager>();
            timer.GameDuration = 2;
            timer.timerVisuals = visuals;
            timer.outroScene = outro;
        });
        // One interaction is caught before time runs out, so it can be checked as
        // Interaction0.json at the end.
        TaskListManager.CatchInteraction(new InteractionObject());
        Host.Run(0.5f);
        Assert.Equal("1", visuals.timeText.text);
        // Half a second of a two-second game is a quarter of the way. The car sits at 200 × 0.25 =
        // 50 between start x 0 and end x 200, and 1.5 s left shows as 1.
        Assert.Equal(50f, visuals.car.anchoredPosition.x, 1);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<OutroVisuals>());

        Host.Run(2f);
        Assert.Equal("0", visuals.timeText.text);
        Assert.Equal(200f, visuals.car.anchoredPosition.x);
        // Running well past zero still yields a single outro clone, instantiated from the prefab.
        var shown = UnityEngine.Object.FindObjectsOfType<OutroVisuals>().Single();
        Assert.True(shown.isEntering || shown.isWriting);
        Assert.Same(shown.happySections, shown.sections);
        Assert.Equal("Outro(Clone)", shown.name);
        // No task was completed, so no completed-task file exists; only the one caught interaction
        // is written.
        Assert.Empty(Files("CompletedTasks"));
        Assert.Equal(new[] { "Interaction0.json" }, Files("Interactions"));
    }

    [Fact]
    public void StartingTasksAreDealtAsStackedNotesThatMatchingInteractionsCompleteAndArchivingRestacks()
    {
        BuildTaskList(3);
        // Five starting tasks are loaded from the shipped files, and three distinct ones are dealt
        // as notes.
        Assert.Equal(5, m_Tasks.startingTasks.Count);
        Assert.Equal(3, m_Tasks.activeTasks.Select(t => t.GetComponent<TaskListObject>().taskData).Distinct().Count());
        Assert.All(m_Tasks.activeTasks, t => Assert.Contains(t.GetComponent<TaskListObject>().taskData, m_Tasks.startingTasks));
        // Notes stack downward 100 apart, so note i sits at y = -100 × i, and each note is 100
        // tall.
        Assert.Equal(new[] { 0f, -100f, -200f }, NotePositions);
        Assert.Equal(100f, m_Tasks.activeTasks[2].GetComponent<RectTransform>().sizeDelta.y);
        Assert.Contains(Note(0).backgroundImage.sprite, new[] { SpriteA, SpriteB });
        Assert.Equal("0/" + Note(0).taskData.Amount, Note(0).progressText.text);

        // The new task becomes the fourth note, at index 3, after the three dealt ones.
        m_Tasks.AddNewTask(new TaskListItem { Amount = 2, Interaction = EInteractionType.OpenDoor, Location = "Attic" });
        var door = Note(3);
        // The report's location "attic" matches the task's "Attic", so matching ignores case.
        var opened = new InteractionObject { Interaction = EInteractionType.OpenDoor, ObjectType = EInteractableType.Player, Location = "attic" };
        TaskListManager.CatchInteraction(opened);
        Assert.Equal("1/2", door.progressText.text);
        // One of two steps done fills the bar to 1/2 = 0.5.
        Assert.Equal(0.5f, door.loadBarFiller.fillAmount);
        TaskListManager.CatchInteraction(opened);
        // The third report exceeds the amount, yet progress stays at 2/2 and the task appears once
        // in completedTasks.
        TaskListManager.CatchInteraction(opened);
        Assert.Equal("2/2", door.progressText.text);
        Assert.True(door.taskData.completed);
        Assert.Same(door.taskData, m_Tasks.completedTasks.Single());

        var first = m_Tasks.activeTasks[0];
        m_Tasks.ArchiveTask(0);
        // The archived note is gone after a frame, so the Unity null comparison succeeds. The
        // three remaining notes restack to 0, -100 and -200, moving the door note from index 3 to
        // 2.
        Host.Frame(Host.FrameLength);
        Assert.True(first == null);
        Assert.Equal(new[] { 0f, -100f, -200f }, NotePositions);
        Assert.Same(door, Note(2));
    }

    [Fact]
    public void KeysSaveAndLoadStartingTasksAddATestTaskAndReportATestInteractionAndTheFinalStateIsWritten()
    {
        // Two stale files are planted. The extra StartingTask file raises the loaded count to six,
        // and the CompletedTasks file is expected to vanish at the final save.
        File.WriteAllText(Path.Combine(m_Resources, "StartingTask", "Stale.json"), "{}");
        File.WriteAllText(Path.Combine(m_Resources, "CompletedTasks", "Task7.json"), "{}");
        BuildTaskList(0);
        Assert.Equal(6, m_Tasks.startingTasks.Count);
        // Removes the task loaded from the stale "{}" file, which has Amount 0.
        m_Tasks.startingTasks.RemoveAt(m_Tasks.startingTasks.FindIndex(t => t.Amount == 0));
        // The S key saves the list renumbered as StartingTask0 to StartingTask4, and Stale.json no
        // longer remains.
        Host.SetInput("S", 1);
        Host.Frame(Host.FrameLength);
        Assert.Equal(Enumerable.Range(0, 5).Select(i => "StartingTask" + i + ".json"), Files("StartingTask"));
        Host.SetInput("S", 0);
        // The L key reloads the five saved tasks.
        Host.SetInput("L", 1);
        Host.Frame(Host.FrameLength);
        Assert.Equal(5, m_Tasks.startingTasks.Count);
        // Calls the private clearing method through reflection so the list is empty before the
        // test task is added.
        typeof(TaskListManager).GetMethod("ClearInspectorStartingTasks", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(m_Tasks, null);
        Assert.Empty(m_Tasks.startingTasks);

        // Space adds a test task whose text reads "DisposeTrash Garbage", with an amount of 3.
        Host.SetInput("Space", 1);
        Host.Frame(Host.FrameLength);
        Assert.Equal("DisposeTrash Garbage", Note(0).taskText.text);
        Press("I");
        Press("I");
        Assert.Equal("2/3", Note(0).progressText.text);
        Press("I");
        Assert.True(Note(0).taskData.completed);

        m_Tasks.SaveFinalGameState();
        Assert.Equal(new[] { "Task0.json" }, Files("CompletedTasks"));
        // Enum fields are written as numbers, and unset strings are written as empty strings.
        Assert.Equal("{\"Amount\":3,\"Text\":\"DisposeTrash Garbage\",\"Interaction\":1,\"ObjectName\":\"\",\"ObjectType\":2,\"Location\":\"\"}",
            File.ReadAllText(Path.Combine(m_Resources, "CompletedTasks", "Task0.json")));
        // Each of the three reported interactions gets its own numbered file.
        Assert.Equal(new[] { "Interaction0.json", "Interaction1.json", "Interaction2.json" }, Files("Interactions"));
        Assert.Equal("{\"Interaction\":1,\"ObjectName\":\"\",\"ObjectType\":2,\"Location\":\"\"}",
            File.ReadAllText(Path.Combine(m_Resources, "Interactions", "Interaction2.json")));
    }

    [Fact]
    public void ANoteMatchesOnInteractionNameTypeFlagsAndAnyListedLocationAndBuildsItsText()
    {
        BuildTaskList(9);
        // Nine notes are asked for, but only five starting tasks exist, so five are dealt.
        Assert.Equal(5, m_Tasks.activeTasks.Count);
        // A task without custom text shows interaction, object and "in" locations. A task with its
        // own text shows that text.
        Assert.Contains(m_Tasks.activeTasks, t => t.GetComponent<TaskListObject>().taskText.text == "OpenDoor Player in Hall, Front door");
        Assert.Contains(m_Tasks.activeTasks, t => t.GetComponent<TaskListObject>().taskText.text == "Throw the trash in the kitchen bin");

        m_Tasks.AddNewTask(new TaskListItem { Amount = 9, Interaction = EInteractionType.DisposeTrash, ObjectName = "Bag",
            ObjectType = EInteractableType.Solid | EInteractableType.Garbage, Location = "Kitchen, Hall" });
        var note = Note(5);
        Assert.Equal("DisposeTrash Bag in Kitchen, Hall", note.taskText.text);
        var solidGarbage = EInteractableType.Solid | EInteractableType.Garbage;
        // Rows that match: an extra Liquid flag on top of the task's flags, and "hALL" against one
        // of the comma-separated locations, ignoring case. Rows that fail: a different
        // interaction, a different name, a missing Solid flag, or an unlisted location.
        var reports = new[]
        {
            (new InteractionObject { Interaction = EInteractionType.DisposeTrash, ObjectName = "Bag", ObjectType = solidGarbage | EInteractableType.Liquid, Location = "hALL" }, true),
            (new InteractionObject { Interaction = EInteractionType.DisposeTrash, ObjectName = "Bag", ObjectType = solidGarbage, Location = "Kitchen" }, true),
            (new InteractionObject { Interaction = EInteractionType.Pickup, ObjectName = "Bag", ObjectType = solidGarbage, Location = "Kitchen" }, false),
            (new InteractionObject { Interaction = EInteractionType.DisposeTrash, ObjectName = "Box", ObjectType = solidGarbage, Location = "Kitchen" }, false),
            (new InteractionObject { Interaction = EInteractionType.DisposeTrash, ObjectName = "Bag", ObjectType = EInteractableType.Garbage, Location = "Kitchen" }, false),
            (new InteractionObject { Interaction = EInteractionType.DisposeTrash, ObjectName = "Bag", ObjectType = solidGarbage, Location = "Garden" }, false),
        };
        foreach (var (report, matches) in reports)
        {
            int before = note.taskData.taskProgress;
            note.CheckInteraction(report);
            Assert.Equal(matches ? before + 1 : before, note.taskData.taskProgress);
        }

        m_Tasks.AddNewTask(new TaskListItem { Amount = 1 });
        // Here the task's empty ObjectName and Location do not block a report with "Door" and
        // "Cellar".
        TaskListManager.CatchInteraction(new InteractionObject { Interaction = EInteractionType.OpenDoor, ObjectName = "Door", Location = "Cellar" });
        Assert.True(Note(6).taskData.completed);
    }
}
