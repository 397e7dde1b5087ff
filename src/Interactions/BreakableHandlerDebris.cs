/*
 * Spawns a burst of physics debris at this object's position when BreakObject is called, and can
 * destroy the object afterwards. A real-time throttle stops repeated break calls within a quarter
 * second from spawning another burst. Each piece gets a random prefab, a random rotation and an
 * impulse that points slightly upward. Any Interactable on a piece has its interactions turned off
 * briefly, so it does not interact the moment it appears.
 */
using UnityEngine;

namespace Interactions
{
    public class BreakableHandlerDebris : MonoBehaviour, IBreakableHandler
    {
        [SerializeField] private GameObject[] m_DebrisPrefabs = new GameObject[0];
        [SerializeField] private int m_NumberOfDebris = 5;
        [SerializeField] private float m_LaunchVelocity = 2.0f;
        [SerializeField] private bool m_DestroyOnImpact = false;

        private float m_SpawnDelay = 0.25f;
        private float m_LastSpawnTime = -1.0f; 

        public void BreakObject()
        {
            // The stamp starts at -1, so the first call passes (the threshold is -0.75). A second
            // call 0.1 s after a successful one fails.
            if(m_LastSpawnTime + m_SpawnDelay < Time.realtimeSinceStartup)
            {
                m_LastSpawnTime = Time.realtimeSinceStartup;

                for (int i = 0; i < m_NumberOfDebris; ++i)
                {
                    CreateDebris(transform.position);
                }

                if (m_DestroyOnImpact)
                {
                    Destroy(gameObject);
                }
            }
        }

        private GameObject CreateDebris(Vector3 a_Position)
        {
            Vector3 randomDir = Random.onUnitSphere;
            // Overwriting y with 0.2 before normalizing always tilts the launch upward. For
            // example, (0.6, -0.8, 0) becomes (0.6, 0.2, 0) / 0.632, which is about (0.95, 0.32,
            // 0).
            randomDir.y = 0.2f;
            randomDir.Normalize();

            // Integer Random.Range excludes its upper bound, so every prefab index can be picked.
            // The array must be non-empty, and each prefab needs a Rigidbody because the next line
            // uses it without a null check.
            var newDebris = Instantiate(m_DebrisPrefabs[Random.Range(0, m_DebrisPrefabs.Length)], a_Position, Random.rotationUniform);
            newDebris.GetComponent<Rigidbody>().AddForce(randomDir * m_LaunchVelocity, ForceMode.Impulse);

            var interactableComponent = newDebris.GetComponent<Interactable>();
            if (interactableComponent != null)
            {
                interactableComponent.DisableInteractionsFor(0.25f);
            }
            return newDebris;
        }
    }
}
