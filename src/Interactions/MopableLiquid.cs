/*
 * Exposes the type flags this liquid carries, set in the inspector, as a read-only property.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Interactions
{
    public class MopableLiquid : MonoBehaviour
    {
        [SerializeField, EnumToggleButtons] private EInteractableType m_InteractableProperties = EInteractableType.None;

        public EInteractableType InteractableProperties => m_InteractableProperties;
    }
}
