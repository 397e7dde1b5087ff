/*
 * Lets an object that carries EInteractableType flags trigger an InteractionBase found on another
 * object. A collision (when m_InteractOnCollision is set) or an AttemptInteractWith call searches
 * the other object's interactions in priority order. The first interaction whose CanInteractWith
 * accepts these flags is reported to TaskListManager and then performed. DisableInteractionsFor
 * opens a real-time window during which collisions and attempts do nothing. FindValidInteraction
 * does not check that window.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Interactions
{
    public class Interactable : MonoBehaviour
    {
        [SerializeField, EnumToggleButtons] private EInteractableType m_InteractionTypes = EInteractableType.None;
        [SerializeField] private bool m_InteractOnCollision = true;

        private float m_DisabledUntilTime = 0.0f;

        private bool IsDisabled => m_DisabledUntilTime > Time.realtimeSinceStartup;
        
        private void OnCollisionEnter(Collision a_Other)
        {
            if (m_InteractOnCollision && !IsDisabled)
            {
                AttemptInteractWith(a_Other.gameObject);
            }
        }

        public InteractionBase FindValidInteraction(GameObject a_OtherObject)
        {
            InteractionBase validInteraction = null;

            var availableInteractions = a_OtherObject.GetComponents<InteractionBase>();
            // The sort is ascending, so a lower InteractionPriority is tried first: with
            // priorities 5 and 0, the 0 one wins. Array.Sort is unstable, so equal priorities have
            // no fixed order.
            Array.Sort(availableInteractions, (lhs, rhs) => lhs.InteractionPriority.CompareTo(rhs.InteractionPriority));
            foreach (var interaction in availableInteractions)
            {
                if (interaction.CanInteractWith(m_InteractionTypes, this))
                {
                    validInteraction = interaction;
                    break;
                }
            }

            return validInteraction;
        }

        public bool AttemptInteractWith(GameObject a_OtherObject)
        {
            if (IsDisabled)
            {
                return false;
            }

            InteractionBase validInteraction = FindValidInteraction(a_OtherObject);
            if (validInteraction != null)
            {
                // The report runs before PerformInteraction. Its type flags combine this object's
                // own flags with any extra flags the interaction adds.
                TaskListManager.CatchInteraction(new InteractionObject {
                    Interaction = validInteraction.InteractionType,
                    Location = validInteraction.ObjectName,
                    ObjectName = gameObject.name,
                    ObjectType = m_InteractionTypes | validInteraction.GetAdditionalInteractableTypes(this)
                });

                validInteraction.PerformInteraction(this);
            }

            return validInteraction != null;
        }

        public void DisableInteractionsFor(float a_Time)
        {
            m_DisabledUntilTime = Time.realtimeSinceStartup + a_Time;
        }
    }
}
