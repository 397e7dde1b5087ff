/*
 * Slides the camera along the x axis to the average x of a set of transforms, clamped to a range,
 * and keeps its own y and z. If the inspector list is empty, Start fills it with every Character
 * in the scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    [SerializeField] private Vector2     m_xBounds;
    [SerializeField] private List<Transform> m_trackedObjects;
    
    // Start is called before the first frame update
    void Start()
    {
        if (m_trackedObjects == null || m_trackedObjects.Count == 0)
        {
            m_trackedObjects = new List<Transform>();
            var characters = GameObject.FindObjectsOfType<Character>();
            foreach (var character in characters)
                m_trackedObjects.Add(character.transform);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (m_trackedObjects == null || m_trackedObjects.Count == 0)
        {
            Debug.LogError("Camera has no objects to track");
            return;
        }
        
        float sum = 0f;
        foreach (var track in m_trackedObjects)
        {
            sum += track.position.x;
        }

        // m_xBounds.x is the lower limit and .y the upper; characters at x 2 and 8 average to 5,
        // and bounds (0, 4) clamp that to 4.
        float centerPoint = Mathf.Clamp(sum / m_trackedObjects.Count, m_xBounds.x, m_xBounds.y);
        transform.position = new Vector3(centerPoint, transform.position.y, transform.position.z);
    }
}
