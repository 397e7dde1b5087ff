/*
 * Mopping is a held action. PerformInteraction, called while the interact button is down, locks
 * onto a liquid and refreshes a two-frame countdown. Update burns the countdown and accumulates
 * time while it is positive, and resets progress once the calls stop. After m_MopDuration seconds
 * the liquid is destroyed and its properties kept as a charge. While a charge is held, no new
 * mopping starts until ClearHeldCharge. The floating bar shows progress, or full while charged.
 */
using UnityEngine;

namespace Interactions
{
    public class ToolMop : ToolBase
    {
        [SerializeField]
        private float m_MopDetectionOverlap = 0.2f;

        [SerializeField]
        private float m_MopDuration = 2f;

        private MopableLiquid m_CurrentlyMoppingLiquid = null;
        private float m_CurrentMoppingTime = 0f;
        /// <summary>
        /// Set to 2 on each use so that mopping stays active across the next Update regardless of
        /// whether the controller or this tool updates first.
        /// </summary>
        private int m_CurrentMoppingTimer = 0;

        private bool m_IsHoldingLiquidCharge = false;
        private EInteractableType m_HeldLiquidProperties = default(EInteractableType);

        [SerializeField]
        private UIFloatingInfo m_FloatingInfo = null;

        public bool HasCharge { get => m_IsHoldingLiquidCharge; }

        private void Update()
        {
            // When the countdown lapses, the target and elapsed time are reset, so releasing the
            // button partway loses all progress.
            if (m_CurrentMoppingTimer > 0)
            {
                if(UseAudioSource != null && !UseAudioSource.isPlaying)
                {
                    UseAudioSource.Play();
                }

                m_CurrentMoppingTimer--;

                if (m_CurrentlyMoppingLiquid != null)
                {
                    m_CurrentMoppingTime += Time.smoothDeltaTime;

                    if (m_CurrentMoppingTime >= m_MopDuration)
                    {
                        // Clears the target, so time stops accumulating even if the countdown is
                        // still positive.
                        OnMopCompleted(m_CurrentlyMoppingLiquid);
                    }
                }
            }
            else
            {
                m_CurrentlyMoppingLiquid = null;
                m_CurrentMoppingTime = 0f;
            }

            UpdateUI();
        }

        private void UpdateUI()
        {
            if (HasCharge)
            {
                m_FloatingInfo.FillValue = 1f;
            }
            else
            {
                // For example, 1 s into a 2 s mop gives 0.5.
                m_FloatingInfo.FillValue = m_CurrentMoppingTime / m_MopDuration;
            }

            // Only switches the bar on; nothing here switches it off when the fill drops to 0.
            if(m_FloatingInfo.FillValue > 0f)
            {
                m_FloatingInfo.SetActiveInfoState(UIFloatingInfo.InfoState.Bar);
            }
        }

        public override bool PerformInteraction(Vector3 a_InteractionPosition, Vector3 a_InteractionDirection)
        {
            bool hasInteracted = false;

            // A charged mop returns false, which lets the controller try the held interactable
            // instead.
            if (!m_IsHoldingLiquidCharge)
            {
                // Find new mop target.
                if (m_CurrentlyMoppingLiquid == null)
                {
                    // The target is searched only when none is locked, so continued presses keep
                    // mopping the same liquid without re-checking its position.
                    m_CurrentlyMoppingLiquid = FindLiquid(a_InteractionPosition);
                }

                // Start mopping on target (or continue if we already were mopping on it)
                if (m_CurrentlyMoppingLiquid != null)
                {
                    // Mopping frame timer tick up, to keep mopping going.
                    m_CurrentMoppingTimer = 2;
                    hasInteracted = true;
                }
            }

            return hasInteracted;
        }

        private MopableLiquid FindLiquid(Vector3 a_InteractionPosition)
        {
            MopableLiquid foundLiquid = null;
            // The first collider carrying a liquid wins; overlap results are not sorted by
            // distance.
            var colliders = Physics.OverlapSphere(a_InteractionPosition, m_MopDetectionOverlap);
            foreach (var collider in colliders)
            {
                var liquid = collider.GetComponent<MopableLiquid>();
                if (liquid != null)
                {
                    foundLiquid = liquid;
                    break;
                }
            }

            return foundLiquid;
        }

        private void OnMopCompleted(MopableLiquid a_TargetLiquid)
        {
            m_CurrentlyMoppingLiquid = null;
            m_IsHoldingLiquidCharge = true;
            // The liquid's properties are copied before it is destroyed, so the charge outlives
            // the object.
            m_HeldLiquidProperties = a_TargetLiquid.InteractableProperties;
            Destroy(a_TargetLiquid.gameObject);
        }

        public EInteractableType GetHeldChargeProperties()
        {
            // Returns None when no charge is held, since ClearHeldCharge and the initial value
            // both use the default.
            return m_HeldLiquidProperties;
        }

        public void ClearHeldCharge()
        {
            m_IsHoldingLiquidCharge = false;
            m_HeldLiquidProperties = default(EInteractableType);
        }
    }
}
