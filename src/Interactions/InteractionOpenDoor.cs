/*
 * A player-triggered interaction that swings a target transform between closed and open Euler
 * angles using a four-state machine. PerformInteraction starts the Opening or Closing leg and
 * resets the timer. Update advances the active leg each frame and settles into Open or Closed once
 * the duration has passed. CanInteractWith refuses while the door is moving, so a press mid-swing
 * finds no valid interaction here.
 */
using UnityEngine;


namespace Interactions
{
    public class InteractionOpenDoor : InteractionBase
    {
        protected override EInteractableType InclusiveTypes => EInteractableType.Player;
        protected override EInteractableType ExclusiveTypes => EInteractableType.None;

        public override EInteractionType InteractionType => EInteractionType.OpenDoor;

        private enum EState
        {
            Closed,
            Opening,
            Open,
            Closing,
        }

        [SerializeField] private Vector3 m_ClosedAngles = Vector3.zero;
        [SerializeField] private Vector3 m_OpenAngles = new Vector3(0.0f, 90.0f, 0.0f);
        [SerializeField] private float m_AnimationDuration = 0.5f;
        [SerializeField] private Transform m_TargetTransform = null;

        private EState m_CurrentState = EState.Closed;
        private float m_AnimationTimer = 0.0f;

        private void Update()
        {
            if (m_CurrentState == EState.Opening)
            {
                PerformAnimation(m_ClosedAngles, m_OpenAngles, EState.Open);
            }
            else if (m_CurrentState == EState.Closing)
            {
                PerformAnimation(m_OpenAngles, m_ClosedAngles, EState.Closed);
            }
        }

        private void PerformAnimation(Vector3 a_FromAngles, Vector3 a_ToAngles, EState a_TargetState)
        {
            // The angles step by the smoothed frame time rather than the raw frame time.
            m_AnimationTimer += Time.smoothDeltaTime;
            // The Euler angles are interpolated component by component. For example, with a
            // duration of 0.5 and a timer of 0.25, t is 0.5, so Y goes from 0 to 45 of 90.
            Vector3 currentAngles = Vector3.Lerp(a_FromAngles, a_ToAngles, Mathf.Clamp01(m_AnimationTimer / m_AnimationDuration));

            m_TargetTransform.localRotation = Quaternion.Euler(currentAngles);

            // The check is strict, and the clamp above holds the final pose. The state switches on
            // the first frame where the timer exceeds the duration.
            if (m_AnimationTimer > m_AnimationDuration)
            {
                m_CurrentState = a_TargetState;
            }
        }

        public override bool CanInteractWith(EInteractableType a_Type, Interactable a_Object)
        {
            return base.CanInteractWith(a_Type, a_Object) &&
                        (m_CurrentState == EState.Closed || m_CurrentState == EState.Open);
        }

        public override void PerformInteraction(Interactable a_Interactable)
        {
            base.PerformInteraction(a_Interactable);

            if (m_CurrentState == EState.Closed)
            {
                m_CurrentState = EState.Opening;
                m_AnimationTimer = 0.0f;
            }
            else if (m_CurrentState == EState.Open)
            {
                m_CurrentState = EState.Closing;
                m_AnimationTimer = 0.0f;
            }
        }
    }
}
