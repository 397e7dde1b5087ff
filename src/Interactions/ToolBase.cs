/*
 * Base for held tools: PerformInteraction reports whether it acted, and subclasses may play the
 * shared use sound.
 */
using UnityEngine;

namespace Interactions
{
    public abstract class ToolBase : MonoBehaviour
    {
        [SerializeField]
        private AudioSource m_UseAudioSource = null;

        public abstract bool PerformInteraction(Vector3 a_InteractionPosition, Vector3 a_InteractionDirection);

        protected AudioSource UseAudioSource
        {
            get { return m_UseAudioSource; }
        }
    }
}
