/*
 * Breaks this object through its IBreakableHandler when a collision's relative speed exceeds
 * m_BreakImpactSpeed. If the object it hit offers a valid interaction for this object's
 * Interactable, nothing breaks and the contact is left to that interaction. With no handler
 * installed, it only logs.
 */
using UnityEngine;

namespace Interactions
{
    public class BreakableOnThrow : MonoBehaviour
    {
        [SerializeField] private float m_BreakImpactSpeed = 5.0f;

        private void OnCollisionEnter(Collision a_Other)
        {
            // Checks the relative collision speed; this body's velocity is already the one after
            // the contact.
            if (a_Other.relativeVelocity.magnitude > m_BreakImpactSpeed)
            {
                Interactable interactableComponent = GetComponent<Interactable>();
                if (interactableComponent != null)
                {
                    // Returning here keeps the object from being broken when it hits something
                    // that accepts it. Interactable sits on this same object, so it receives the
                    // same collision.
                    InteractionBase interactionComponent = interactableComponent.FindValidInteraction(a_Other.gameObject);
                    if (interactionComponent != null)
                    {
                        return;
                    }
                }

                var handlerComponent = GetComponent<IBreakableHandler>();
                if (handlerComponent != null)
                {
                    handlerComponent.BreakObject();
                }
                else
                {
                    Debug.Log("Breakable on throw found, but no breakable handlers installed");
                }
            }
        }
    }
}
