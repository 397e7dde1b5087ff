/*
 * Each frame this controller either drives a held pickup or, when empty-handed, looks for
 * something nearby to interact with. While holding, tool use and throwing are handled here.
 * Targets come from an overlap sphere filtered by flat distance and facing angle and sorted
 * nearest first. An Interactable is then asked for the first valid interaction among them.
 * PickupObject sets the three holding fields together, and ReleaseHeldObject clears them together.
 * Throwing briefly disables collision between the thrown object and the player's collider so it
 * can leave the hold point without hitting its thrower.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Interactions
{
    public class PlayerInteractionController : MonoBehaviour
    {
        /// <summary>
        /// About cos 45°, so a facing test with this threshold admits targets within roughly 45°
        /// either side of forward.
        /// </summary>
        private const float PICKUP_DOT_THRESHOLD = 0.707f;

        public bool IsHoldingObject => m_HoldingPickup != null;

        /// <summary>
        /// Outer radius of the search; beyond the min range, targets inside it must also pass the
        /// facing test.
        /// </summary>
        [SerializeField]
        private float m_InteractionRangeWithAngleCheck = 2f;
        /// <summary>
        /// Inside this flat distance a target is admitted in any direction.
        /// </summary>
        [SerializeField]
        private float m_InteractionMinRange = 0.75f;

        // Cached components
        private PlayerInput m_Input = null;
        private Collider m_SelfCollider = null;

        // State
        private Pickupable m_HoldingPickup = null;
        private Interactable m_HoldingInteractable = null;
        private ToolBase m_HoldingTool = null;

        // Configuration
        [SerializeField, Tooltip("The locator the held tool should attach to")]
        private Transform m_PickupHoldLocator = null;
        [SerializeField, Tooltip("Interactable to use to open up doors etc")]
        private Interactable m_DummyPlayerInteractable = null;
        [SerializeField]
        private float m_ThrowMinHoldTime = 0.3f;
        [SerializeField]
        private float m_ThrowMaxHoldTime = 2f;
        [SerializeField]
        private float m_ThrowMinForce = 1f;
        [SerializeField]
        private float m_ThrowMaxForce = 10f;

        // Animation and audio
        [SerializeField]
        private Animator m_Animator = null;
        [SerializeField]
        private AudioSource m_PickupAudioSource = null;
        [SerializeField]
        private AudioSource m_DropAudioSource = null;
        [SerializeField]
        private AudioSource m_ThrowAudioSource = null;

        /// <summary>
        /// The interaction acted on during the current press, so that holding the button keeps
        /// repeating it but cannot hop to a different target mid-press.
        /// </summary>
        private InteractionBase m_InteractedWithDuringInteractPress = null;

        private void Awake()
        {
            m_Input = GetComponent<PlayerInput>();
            m_SelfCollider = GetComponent<Collider>();
        }

        private void Update()
        {
            if (m_HoldingPickup != null)
            {
                InteractionBase interactionRequiringInput = null;

                if (m_HoldingInteractable != null)
                {
                    // While holding, the min range is the small one, so close targets count from
                    // any side and farther ones only when faced.
                    interactionRequiringInput = FindPossibleInteraction(transform.position, transform.forward, m_HoldingInteractable,
                        m_InteractionMinRange, m_InteractionRangeWithAngleCheck);

                    if (interactionRequiringInput != null)
                    {
                        interactionRequiringInput.NotifyPossibleInteraction();
                    }
                }

                // The tool gets first use; if it reports that it acted, the held interactable is
                // not tried this frame.
                if (m_Input.InteractButton.IsDown)
                {
                    bool hasPerformedTool = false;

                    if (m_HoldingTool != null)
                    {
                        hasPerformedTool = m_HoldingTool.PerformInteraction(transform.position, transform.forward);
                    }

                    // Animates when there is a candidate interaction, even if the interaction
                    // attempt below fails.
                    m_Animator.SetBool("Interacting", interactionRequiringInput != null || hasPerformedTool);

                    if (!hasPerformedTool && m_HoldingInteractable != null)
                    {
                        TryInteractWithObject(interactionRequiringInput, m_HoldingInteractable);
                    }
                }
                else
                {
                    m_Animator.SetBool("Interacting", false);
                }

                if (m_Input.ThrowButton.JustPressed)
                {
                    m_Animator.SetTrigger("ThrowWindup");
                }

                if (m_Input.ThrowButton.JustReleased)
                {
                    // Worked example with defaults (0.3 s to 2 s, force 1 to 10): holding 1.15 s
                    // gives (1.15 - 0.3) / 1.7 = 0.5 and force 1 + 0.5 × 9 = 5.5. Under 0.3 s the
                    // power clamps to 0, giving force 1, which ThrowHeldObject treats as a drop.
                    // Over 2 s it caps at 10.
                    float clampedHoldTime = Mathf.Min(m_Input.ThrowButton.TimeInLastState, m_ThrowMaxHoldTime);
                    float normalizedThrowPower = Mathf.Max(0f, (clampedHoldTime - m_ThrowMinHoldTime) / (m_ThrowMaxHoldTime - m_ThrowMinHoldTime));

                    ThrowHeldObject(m_ThrowMinForce + normalizedThrowPower * (m_ThrowMaxForce - m_ThrowMinForce));
                }
            }
            else
            {
                // Passing the same value as both ranges makes the min-range test admit everything
                // within it, so the facing test has no effect when empty-handed.
                InteractionBase possiblePlayerInteraction = FindPossibleInteraction(transform.position, transform.forward, m_DummyPlayerInteractable,
                    m_InteractionRangeWithAngleCheck, m_InteractionRangeWithAngleCheck);

                if (possiblePlayerInteraction != null)
                {
                    possiblePlayerInteraction.NotifyPossibleInteraction();

                    // A fresh press forgets the previous target, so any candidate may be acted on
                    // again.
                    if (m_Input.InteractButton.JustPressed)
                    {
                        m_InteractedWithDuringInteractPress = null;
                    }

                    // True when nothing has been acted on yet this press.
                    bool hasNotInteractedYet = m_InteractedWithDuringInteractPress == null;
                    bool isSameInteraction = possiblePlayerInteraction == m_InteractedWithDuringInteractPress;
                    // Before the first success any candidate is tried each frame; after it, only
                    // the same interaction repeats while the button stays down.
                    if (m_Input.InteractButton.IsDown && (hasNotInteractedYet || isSameInteraction))
                    {
                        bool hasInteracted = TryInteractWithObject(possiblePlayerInteraction, m_DummyPlayerInteractable);

                        if (hasInteracted)
                        {
                            // Recorded only on success, so failed attempts leave the press free to
                            // act on whatever comes into range.
                            m_InteractedWithDuringInteractPress = possiblePlayerInteraction;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A null interaction short-circuits to false without asking the interactable.
        /// </summary>
        private bool TryInteractWithObject(InteractionBase a_Interaction, Interactable a_InteractableToUse)
        {
            return a_Interaction != null && a_InteractableToUse.AttemptInteractWith(a_Interaction.gameObject);
        }

        /// <summary>
        /// Walks candidates nearest first and returns the first interaction the given interactable
        /// accepts, or null if none does or nothing is in range.
        /// </summary>
        private InteractionBase FindPossibleInteraction(Vector3 a_TransformPosition, Vector3 a_TransformForward, Interactable a_InteractableToUse,
            float a_InteractionMinRange, float a_InteractionRangeWithAngleCheck)
        {
            InteractionBase foundInteractionBase = null;
            InteractableEntry[] foundObjects = FindObjectsToInteractWith(a_TransformPosition, a_TransformForward,
                a_InteractionMinRange, a_InteractionRangeWithAngleCheck, PICKUP_DOT_THRESHOLD);
            foreach (var foundEntry in foundObjects)
            {
                foundInteractionBase = a_InteractableToUse.FindValidInteraction(foundEntry.InteractableObject);
                if (foundInteractionBase != null)
                {
                    break;
                }
            }

            return foundInteractionBase;
        }

        private InteractableEntry[] FindObjectsToInteractWith(Vector3 a_Position, Vector3 a_Direction,
            float a_InteractionMinRange, float a_InteractionMaxRange, float a_InteractionAngleThreshold)
        {
            // The sphere radius equals the max range, so the distance test below only trims
            // colliders whose flat bounds distance reaches it.
            var colliders = Physics.OverlapSphere(a_Position, a_InteractionMaxRange);
            var entries = new List<InteractableEntry>(colliders.Length);
            foreach (var collider in colliders)
            {
                // A collider whose bounds contain the position gives distance 0. The normalised
                // dot is then NaN, so such a collider is admitted only through the min-range test.
                Vector3 closestBoundsPoint = collider.ClosestPointOnBounds(a_Position);
                Vector3 diff = closestBoundsPoint - a_Position;
                // Height is ignored, so distance and angle are measured on the horizontal plane.
                diff.y = 0;

                float distance = diff.magnitude;
                float dot = Vector3.Dot(diff * (1f / distance), a_Direction);
                // && binds tighter than ||. With the held ranges 0.75 and 2: a target 0.5 behind
                // passes, one 1.5 away at 30° (dot 0.87) passes, and one 1.5 away at 60° (dot 0.5)
                // fails.
                if (distance < a_InteractionMinRange || distance < a_InteractionMaxRange && dot > a_InteractionAngleThreshold)
                {
                    entries.Add(new InteractableEntry(collider.gameObject, distance));
                }
            }

            entries.Sort((lhs, rhs) => lhs.Distance.CompareTo(rhs.Distance));

            // Return entries sorted by distance, closest first
            return entries.ToArray();
        }

        /// <summary>
        /// Public entry for taking hold of an object. It caches the tool and interactable
        /// components that Update relies on, then parents the object to the hold locator at its
        /// local origin.
        /// </summary>
        public void PickupObject(Pickupable a_Target)
        {
            m_Animator.SetTrigger("Pickup");

            if (m_PickupAudioSource != null)
            {
                m_PickupAudioSource.Play();
            }

            m_HoldingTool = a_Target.GetComponent<ToolBase>();
            m_HoldingInteractable = a_Target.GetComponent<Interactable>();
            m_Animator.SetBool("HoldingPole", m_HoldingTool != null);
            m_HoldingPickup = a_Target;
            m_HoldingPickup.OnPickedUp(this);
            m_HoldingPickup.transform.SetParent(m_PickupHoldLocator, false);
            m_HoldingPickup.transform.localPosition = Vector3.zero;
            // Tools get a fixed local tilt; any other pickup sits unrotated at the locator.
            m_HoldingPickup.transform.localRotation = m_HoldingTool != null ? Quaternion.Euler(-40, 85, -90) : Quaternion.identity;
        }

        /// <summary>
        /// Only reached from Update while something is held. Unparenting keeps the world pose, and
        /// the collision with the player is ignored for 0.1 s of real time.
        /// </summary>
        private void ThrowHeldObject(float a_ThrowForce)
        {
            m_HoldingPickup.OnDropped();
            m_HoldingPickup.transform.SetParent(null, true);

            var tempDisabledCollision = m_HoldingPickup.gameObject.AddComponent<TemporaryIgnoreCollision>();
            tempDisabledCollision.DisableCollisionFor(m_SelfCollider, 0.1f);

            // The comparison is strict, so the minimum force from a short hold counts as a drop
            // with no impulse.
            if (a_ThrowForce > m_ThrowMinForce)
            {
                m_Animator.SetTrigger("Throw");

                m_HoldingPickup.AddThrowImpulse(transform.forward * a_ThrowForce);

                if (m_ThrowAudioSource != null)
                {
                    m_ThrowAudioSource.Play();
                }
            }
            else
            {
                m_Animator.SetTrigger("Drop");

                if (m_DropAudioSource != null)
                {
                    m_DropAudioSource.Play();
                }
            }

            ReleaseHeldObject();
        }

        /// <summary>
        /// Forgets the held object on the controller side only; the object's own state was already
        /// updated through OnDropped.
        /// </summary>
        private void ReleaseHeldObject()
        {
            m_HoldingPickup = null;
            m_HoldingTool = null;
            m_HoldingInteractable = null;
        }

        private struct InteractableEntry
        {
            public readonly float Distance;
            public readonly GameObject InteractableObject;

            public InteractableEntry(GameObject a_InteractableObject, float a_Distance)
            {
                InteractableObject = a_InteractableObject;
                Distance = a_Distance;
            }
        }
    }

    /// <summary>
    /// Added to a released object to suspend collision with one collider for a while. Awake reads
    /// the collider on the same object. DisableCollisionFor must then be called to set the target
    /// and deadline. Once real time passes that deadline, Update restores the collision and removes
    /// this component.
    /// </summary>
    class TemporaryIgnoreCollision : MonoBehaviour
    {
        private float m_AliveUntil = 0;
        private Collider m_TargetCollider = null;
        private Collider m_SourceCollider = null;

        private void Awake()
        {
            m_SourceCollider = GetComponent<Collider>();
        }

        private void Update()
        {
            // Real time since startup is used, so the window does not stretch or shrink with time
            // scale.
            if (m_AliveUntil < Time.realtimeSinceStartup)
            {
                Physics.IgnoreCollision(m_TargetCollider, m_SourceCollider, false);
                Destroy(this);
            }
        }

        public void DisableCollisionFor(Collider a_Collider, float a_Time)
        {
            m_TargetCollider = a_Collider;
            Physics.IgnoreCollision(m_TargetCollider, m_SourceCollider, true);
            m_AliveUntil = Time.realtimeSinceStartup + a_Time;
        }
    }
}
