using UnityEngine;

public class UIBillboard : MonoBehaviour
{
    private Camera m_mainCam;

    public float offset;
    // Start is called before the first frame update
    void Start()
    {
        m_mainCam = Camera.main;
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 currentDirection = Vector3.up;
        // This cross product is never used afterwards.
        Vector3 currentRight = Vector3.Cross(Vector3.forward, currentDirection);
        Vector3 forward = m_mainCam.transform.up;

        // The element faces straight up with its up axis along the camera's up, so it reads
        // upright from the camera.
        this.transform.rotation = Quaternion.LookRotation(currentDirection, forward);
    }
}
