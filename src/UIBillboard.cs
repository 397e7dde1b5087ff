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
        Vector3 cameraUp = m_mainCam.transform.up;

        // The element faces straight up with its up axis along the camera's up, so it reads
        // upright from the camera.
        this.transform.rotation = Quaternion.LookRotation(currentDirection, cameraUp);
    }
}
