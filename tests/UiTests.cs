/*
 * Tests UI helpers: the floating info bar, a camera-facing billboard and the score spawner. The
 * floating info bar places separators, clamps its fill and shows each requested display for a
 * limited number of frames. The score spawner instantiates rows under itself and adds a test row
 * over time. Objects are wired by field name through Host.Add or by direct assignment, and a frame
 * is then run so their updates apply.
 */
using System.Linq;
using EngineHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UiTests : SceneTest
{
    [Fact]
    public void FloatingInfoSplitsTheBarClampsTheFillAndShowsEachRequestForTwoFrames()
    {
        UIFloatingInfo info = null;
        GameObject bar = null, interact = null, pickup = null;
        Image fill = null;
        Host.Build(() =>
        {
            var separator = Host.MakePrefab(Host.Make("Separator"));
            separator.AddComponent<RectTransform>();
            var root = Host.Make("Info");
            bar = Host.Make("Bar", root.transform);
            interact = Host.Make("Interact", root.transform);
            pickup = Host.Make("Pickup", root.transform);
            fill = Host.Make("Fill", bar.transform).AddComponent<Image>();
            info = Host.Add<UIFloatingInfo>(root, ("m_separatorPrefab", separator), ("m_fillImage", fill), ("m_barObject", bar),
                ("m_interactObject", interact), ("m_pickupThrowObject", pickup), ("m_fillValue", 1.5f), ("m_sections", 4));
        });
        info.SetActiveInfoState(UIFloatingInfo.InfoState.Bar);
        Host.Frame(Host.FrameLength);
        var separators = Object.FindObjectsOfType<RectTransform>().Where(r => r.name == "Separator(Clone)");
        // Four sections give three separators, spaced 25 apart.
        Assert.Equal(new[] { 23f, 48f, 73f }, separators.Select(r => r.anchoredPosition.x));
        // A fill value of 1.5 shows as 1, and setting -2 reads back as 0, so the fill is clamped
        // to the range 0 to 1.
        Assert.Equal(1f, fill.fillAmount);
        info.FillValue = -2f;
        Assert.Equal(0f, info.FillValue);
        Assert.False(interact.activeSelf || pickup.activeSelf);

        info.SetActiveInfoState(UIFloatingInfo.InfoState.Interact);
        info.SetActiveInfoState(UIFloatingInfo.InfoState.PickupThrow);
        Host.Frame(Host.FrameLength);
        // Two different requests made in the same frame are both shown.
        Assert.True(interact.activeSelf && pickup.activeSelf);
        info.SetActiveInfoState(UIFloatingInfo.InfoState.Interact);
        Host.Run(2 * Host.FrameLength);
        Assert.True(interact.activeSelf);
        // Only the interact request is renewed. Two frames later it is still shown, while the
        // pickup and bar displays are hidden.
        Assert.False(pickup.activeSelf || bar.activeSelf);
        Host.Frame(Host.FrameLength);
        // With no new request, the interact prompt hides on the next frame.
        Assert.False(interact.activeSelf);
    }

    [Fact]
    public void BillboardFacesUpWithItsUpAlongTheCameraUp()
    {
        Transform billboard = null;
        Host.Build(() =>
        {
            // The camera is pitched 60° and turned 90°, so its heading is along +x.
            Host.Make("Camera").AddComponent<Camera>().transform.rotation = Quaternion.Euler(60, 90, 0);
            billboard = Host.Make("Billboard").AddComponent<UIBillboard>().transform;
        });
        Host.Frame(Host.FrameLength);
        Assert.Equal(1f, billboard.forward.y, 4);
        // The billboard faces straight up, and its up vector follows the camera's heading along
        // +x.
        Assert.Equal(1f, billboard.up.x, 4);
    }

    [Fact]
    public void ScoreRowsAreSpawnedUnderTheSpawnerAndATestRowEveryThreeSeconds()
    {
        UIScoreSpawner spawner = null;
        UIScoreObject prefabRow = null;
        Host.Build(() =>
        {
            var prefab = Host.MakePrefab(Host.Make("Row"));
            prefabRow = prefab.AddComponent<UIScoreObject>();
            prefabRow.nameText = Label("Name", prefab.transform);
            prefabRow.scoreText = Label("Score", prefab.transform);
            spawner = Host.Make("Scores", x: 5f).AddComponent<UIScoreSpawner>();
            spawner.UIScorePrefab = prefab;
        });
        spawner.SpawnScore("Ann", "12");
        var row = Object.FindObjectsOfType<UIScoreObject>().Single();
        Assert.Equal("Ann", row.nameText.text);
        Assert.Equal("12", row.scoreText.text);
        // The row is created under the spawner and takes its position, x = 5.
        Assert.Equal(5f, row.nameText.transform.position.x);
        // The prefab's own text is unchanged, so the row is a separate instance.
        Assert.Equal("", prefabRow.nameText.text);

        // After 3.1 seconds, one test row has been added, giving two rows, and the newer one holds
        // the test name.
        Host.Run(3.1f);
        var rows = Object.FindObjectsOfType<UIScoreObject>();
        Assert.Equal(2, rows.Length);
        Assert.Equal("Test score name", rows[1].nameText.text);
    }
}
