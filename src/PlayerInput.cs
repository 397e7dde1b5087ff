/*
 * Reads one player's movement stick and two buttons from input names ending in the player number,
 * and exposes them to other components. InputButton turns raw input into a four-state cycle (just
 * pressed, pressed, just released, released) and times how long each state lasts.
 */
using UnityEngine;

public class PlayerInput : MonoBehaviour
{
    /// <summary>
    /// Appended to every input name, so it must be set before Awake builds the buttons; 2 gives
    /// "InteractP2", "ThrowP2", "XP2" and "YP2".
    /// </summary>
    public int m_player;
    Vector2 m_moveStick;
    Vector2 m_moveStickCapped;
    InputButton m_interactButton;
    InputButton m_throwButton;

    public Vector2 MoveStick
    {
        get { return m_moveStick; }
    }
    public Vector2 MoveStickCapped
    {
        get { return m_moveStickCapped; }
    }

    public InputButton InteractButton
    {
        get { return m_interactButton; }
    }

    public InputButton ThrowButton
    {
        get { return m_throwButton; }
    }
    private void Awake()
    {
        m_interactButton = new InputButton("InteractP" + m_player.ToString(), false);
        // The throw input is read as an axis, so it counts as pressed once its value passes 0.1.
        m_throwButton = new InputButton("ThrowP" + m_player.ToString(), true);
    }

    void Update()
    {
        m_interactButton.Update();
        m_throwButton.Update();

        m_moveStick = new Vector2(Input.GetAxis("XP" + m_player.ToString()), Input.GetAxis("YP" + m_player.ToString()));
        // Diagonal input can exceed length 1; (1, 1), length about 1.41, becomes about (0.71,
        // 0.71), while shorter vectors pass through unchanged.
        m_moveStickCapped = m_moveStick.magnitude > 1.0f ? m_moveStick.normalized : m_moveStick;
    }
}

public class InputButton
{
    public enum ButtonState
    {
        Pressed,
        Released,
        JustPressed,
        JustReleased
    }
    ButtonState m_state = ButtonState.Released;
    string m_buttonName;
    float m_timeInState;
    float m_timeInLastState = 0.0f;
    bool m_isAxis;

    public ButtonState State { get => m_state; }
    public float TimeInState { get => m_timeInState; }
    public float TimeInLastState { get => m_timeInLastState; }
    public bool IsDown { get => m_state == ButtonState.Pressed || m_state == ButtonState.JustPressed; }
    public bool JustPressed { get => m_state == ButtonState.JustPressed; }
    public bool JustReleased { get => m_state == ButtonState.JustReleased; }

    public InputButton(string a_buttonName, bool a_isAxis)
    {
        m_buttonName = a_buttonName;
        m_isAxis = a_isAxis;
    }

    public void Update()
    {
        ButtonState newState = ButtonState.Released;

        if (m_isAxis)
        {
            // Axis buttons derive edges from the previous state: a first press is JustPressed, a
            // press while already down is Pressed, and the first frame at or below 0.1 after being
            // down is JustReleased.
            bool isPressed = Input.GetAxis(m_buttonName) > 0.1f;

            if (isPressed )
            {
                if (IsDown) newState = ButtonState.Pressed;
                else newState = ButtonState.JustPressed;
            }
            else
            {
                if (!IsDown) newState = ButtonState.Released;
                else newState = ButtonState.JustReleased;
            }
        }
        else
        {
            if (Input.GetButtonDown(m_buttonName)) newState = ButtonState.JustPressed;
            else if (Input.GetButtonUp(m_buttonName)) newState = ButtonState.JustReleased;
            else if (Input.GetButton(m_buttonName)) newState = ButtonState.Pressed;
            else newState = ButtonState.Released;
        }

        // A state held across frames accumulates deltaTime; on a change, the finished duration
        // moves to TimeInLastState and the new state starts at zero.
        if (m_state == newState)
            m_timeInState += Time.deltaTime;
        else
        {
            m_state = newState;
            m_timeInLastState = m_timeInState;
            m_timeInState = 0.0f;
        }
    }

}
