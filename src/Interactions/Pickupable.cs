/*
 * An interaction that lets a player who is not already holding something pick this object up
 * through the player's controller. OnPickedUp and OnDropped switch the object between a held state
 * and normal physics, and record which controller holds it. The held state is kinematic with its
 * collider off. AddThrowImpulse applies an instant impulse to the rigidbody.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Interactions
{
    public class Pickupable : InteractionBase
    {
        protected override EInteractableType InclusiveTypes => EInteractableType.Player;
        protected override EInteractableType ExclusiveTypes => EInteractableType.None;

        public override EInteractionType InteractionType => EInteractionType.Pickup;

        private Rigidbody m_Rigidbody = null;
        private Collider m_Collider = null;

        protected PlayerInteractionController HeldByController { get; private set; }
        public bool IsBeingHeld => HeldByController != null;

        protected virtual void Awake()
        {
            m_Rigidbody = GetComponent<Rigidbody>();
            m_Collider = GetComponent<Collider>();
        }

        public void OnPickedUp(PlayerInteractionController a_Controller)
        {
            Debug.Log("Picked up by " + a_Controller.name + "-san");

            HeldByController = a_Controller;
            // While held, the object is neither pushed by physics nor collides with anything.
            m_Rigidbody.isKinematic = true;
            m_Collider.enabled = false;
        }

        public void OnDropped()
        {
            // This needs a prior OnPickedUp, because the log reads the holder's name before it is
            // cleared.
            Debug.Log(HeldByController.name + "-senpai dropped me Q_Q");

            HeldByController = null;
            m_Collider.enabled = true;
            m_Rigidbody.isKinematic = false;
        }

        public void AddThrowImpulse(Vector3 a_ThrowImpulse)
        {
            m_Rigidbody.AddForce(a_ThrowImpulse, ForceMode.Impulse);
        }

        public override bool CanInteractWith(EInteractableType a_Type, Interactable a_Object)
        {
            return base.CanInteractWith(a_Type, a_Object) &&
                !a_Object.GetComponent<PlayerInteractionController>().IsHoldingObject;
        }

        public override void PerformInteraction(Interactable a_Interactable)
        {
            base.PerformInteraction(a_Interactable);

            PlayerInteractionController controller = a_Interactable.GetComponent<PlayerInteractionController>();
            controller.PickupObject(this);
        }

    }
}
