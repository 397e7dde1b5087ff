/*
 * Turns each frame's capped stick from the sibling PlayerInput into a horizontal Rigidbody
 * velocity, either by accelerating the current velocity or by setting it straight from the stick.
 * It then drives the animator's Speed and turns the object to face the input or the movement.
 * Update relies on the Rigidbody and PlayerInput looked up in Start.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(PlayerInput))]
public class Character : MonoBehaviour
{
    //Visuals
    [SerializeField] Animator m_animator;

    //Settings
    public float m_accelerationSpeed;
    public float m_maxSpeed;
    public bool m_useAcceleration;
    public bool m_facingBasedOnInput;

    //main Set
    Rigidbody m_rigidbody;
    PlayerInput m_input;
    
    // Start is called before the first frame update
    void Start()
    {
        m_rigidbody = GetComponent<Rigidbody>();
        m_input = GetComponent<PlayerInput>();
    }

    // Update is called once per frame
    void Update()
    {
        Vector2 currentXZ = new Vector2(m_rigidbody.velocity.x, m_rigidbody.velocity.z);
        Vector3 input = new Vector3(m_input.MoveStickCapped.x, 0.0f, m_input.MoveStickCapped.y);

        Vector3 velocity = Vector3.zero;

        // Both branches write zero vertical velocity, so the body's y speed is reset every frame.
        if (m_useAcceleration)
        {
            //Acceleration based movement
            velocity = new Vector3(m_rigidbody.velocity.x + input.x * m_accelerationSpeed * Time.deltaTime,
                                   0.0f,
                                   m_rigidbody.velocity.z + input.z * m_accelerationSpeed * Time.deltaTime);

            // Caps the combined x and z speed; with m_maxSpeed 5, a velocity of (4, 0, 4),
            // magnitude about 5.66, is scaled to about (3.54, 0, 3.54).
            if (velocity.magnitude > m_maxSpeed)
                velocity = velocity.normalized * m_maxSpeed;
        }
        else
        {
            // Below the raw stick dead zone of 0.1 the velocity stays zero, so the character stops
            // at once.
            if (m_input.MoveStick.magnitude > 0.1f)
            {
                //Stick Based Movement
                velocity = new Vector3(input.x * m_maxSpeed, 
                                       0.0f, 
                                       input.z * m_maxSpeed);
            }
        }

        m_rigidbody.velocity = velocity;   

        //Animator Settings
        m_animator.SetFloat("Speed", velocity.magnitude / m_maxSpeed);

        if (m_facingBasedOnInput)
        {
            if (input.magnitude > 0.1f)
                SetFacing(input);
        }
        else if (velocity.magnitude > 0.1f)
            SetFacing(velocity);
    }

    public void SetFacing(Vector3 a_worldSpaceForward)
    {
        transform.rotation = Quaternion.LookRotation(a_worldSpaceForward, Vector3.up);
    }
}
