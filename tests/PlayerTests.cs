/*
 * Tests player movement, input button states and camera following, using characters built by
 * MakePlayer. Each character reads fake axes set with Host.SetInput, named by player number (XP1,
 * YP1), so two characters in one scene move independently. Host.Run advances time over a span and
 * Host.Frame advances one step. Expected positions are speed times elapsed time.
 */
using System.Collections.Generic;
using EngineHost;
using UnityEngine;
using Xunit;

public class PlayerTests : SceneTest
{
    /// <summary>
    /// Sets max speed 4 and acceleration 20. With useAcceleration off, these tests expect speed to
    /// follow the stick without ramping up.
    /// </summary>
    static Character MakePlayer(int number, float x = 0f, bool useAcceleration = false)
    {
        var player = Host.Make("Player" + number, x: x);
        player.AddComponent<Rigidbody>();
        player.AddComponent<PlayerInput>().m_player = number;
        var character = Host.Add<Character>(player, ("m_animator", player.AddComponent<Animator>()));
        character.m_maxSpeed = 4;
        character.m_accelerationSpeed = 20;
        character.m_useAcceleration = useAcceleration;
        return character;
    }

    [Fact]
    public void TheStickMovesThePlayerWithCappedDiagonalsAndFacing()
    {
        Character character = null;
        Host.Build(() => character = MakePlayer(1));
        Host.SetInput("XP1", 1);
        Host.SetInput("YP1", 1);
        Host.Run(1f);
        Vector3 position = character.transform.position;
        // The stick at (1,1) is capped to length 1, so after one second at speed 4 each axis
        // covers 4 × 0.7071 ≈ 2.83 rather than 4.
        Assert.Equal(4f * 0.7071f, position.x, 2);
        Assert.Equal(4f * 0.7071f, position.z, 2);
        Assert.Equal(1f, character.GetComponent<Animator>().GetFloat("Speed"), 3);
        // A forward x of 0.7071 shows the player turned to face the diagonal it moved along.
        Assert.Equal(0.7071f, character.transform.forward.x, 3);
    }

    [Fact]
    public void TheStickDeadZoneStopsButAccelerationIsClampedToMaxSpeed()
    {
        Character stick = null, accelerating = null;
        Host.Build(() =>
        {
            stick = MakePlayer(1);
            accelerating = MakePlayer(2, 5f, true);
        });
        Host.SetInput("XP1", 0.05f);
        Host.SetInput("XP2", 1f);
        Host.Run(1f);
        // A stick value of 0.05 falls inside the dead zone, so player one never moves.
        Assert.Equal(0f, stick.transform.position.x);
        float before = accelerating.transform.position.x;
        Host.Frame(Host.FrameLength);
        // At acceleration 20, top speed 4 is reached within the first second. The next frame
        // therefore covers exactly 4 × frame length and no more.
        Assert.Equal(4f * Host.FrameLength, accelerating.transform.position.x - before, 4);

        // Below the dead zone acceleration mode keeps its speed instead of stopping.
        Host.SetInput("XP2", 0.05f);
        before = accelerating.transform.position.x;
        Host.Frame(Host.FrameLength);
        // The speed stays above 3 per second, not zero, even though the stick is now back inside
        // the dead zone.
        Assert.True(accelerating.transform.position.x - before > 3f * Host.FrameLength);
    }

    [Fact]
    public void InputButtonTracksButtonAndAxisStatesAndTimes()
    {
        PlayerInput input = null;
        Host.Build(() => input = Host.Make("Player").AddComponent<PlayerInput>());
        Host.Frame(0.5f);
        var states = new List<string>();
        Host.SetInput("InteractP0", 1);
        Host.SetInput("ThrowP0", 0.05f);
        // Trace: interact is held for frames 0 and 1 and released before frame 2, giving
        // JustPressed, Pressed, JustReleased, Released. Throw at 0.05 stays Released in all four
        // frames, below its axis threshold.
        for (int frame = 0; frame < 4; frame++)
        {
            if (frame == 2) Host.SetInput("InteractP0", 0);
            Host.Frame(0.5f);
            states.Add(input.InteractButton.State + "/" + input.ThrowButton.State);
        }
        Assert.Equal(new[] { "JustPressed/Released", "Pressed/Released", "JustReleased/Released", "Released/Released" }, states);

        Host.SetInput("ThrowP0", 0.5f);
        Host.Frame(0.5f);
        Assert.True(input.ThrowButton.JustPressed);
        Host.Run(1f);
        Assert.Equal(InputButton.ButtonState.Pressed, input.ThrowButton.State);
        // The time spent Pressed is reported in TimeInState. After the release frame, the same
        // value moves to TimeInLastState.
        Assert.Equal(0.98f, input.ThrowButton.TimeInState, 3);
        Host.SetInput("ThrowP0", 0f);
        Host.Frame(0.5f);
        Assert.True(input.ThrowButton.JustReleased);
        Assert.Equal(0.98f, input.ThrowButton.TimeInLastState, 3);
    }

    [Fact]
    public void TheCameraFollowsTheMeanXOfEveryCharacterWithinBounds()
    {
        Transform camera = null;
        Host.Build(() =>
        {
            MakePlayer(1, -2f);
            MakePlayer(2, 8f);
            var cameraObject = Host.Make("Camera", z: -10f);
            Host.Add<CameraFollow>(cameraObject, ("m_xBounds", new Vector2(-5, 5)));
            camera = cameraObject.transform;
        });
        Host.Frame(Host.FrameLength);
        // The mean of x = -2 and x = 8 is 3, which lies inside the (-5, 5) bounds, so the camera
        // sits at 3.
        Assert.Equal(3f, camera.position.x, 3);
        Assert.Equal(-10f, camera.position.z);
        Host.SetInput("XP2", 1f);
        Host.Run(2f);
        // Player two moving right for two seconds pushes the mean past 5, and the camera clamps to
        // the upper bound. Its z stays at -10.
        Assert.Equal(5f, camera.position.x);
    }
}
