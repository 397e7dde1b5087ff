/*
 * Broom use, called each frame the interact button is held. It first sphere-casts ahead for a
 * debris ball and nudges it, with a speed cap. If no ball is hit, it collects loose debris just
 * ahead into a new ball spawned at their average position. It always reports success, so the
 * controller never falls through to the held interactable while the broom is held. Layer masks are
 * resolved once in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Interactions
{
    public class ToolBroom : ToolBase
    {
        private int m_DebrisLayerMask = 0;
        private int m_DebrisBallLayerMask = 0;

        [SerializeField]
        private GameObject m_DebrisBallPrefab = null;

        [SerializeField]
        private float m_BallPushMaxSpeed = 1f;
        [SerializeField]
        private float m_BallPushAcceleration = 0.5f;

        [SerializeField]
        private float m_BroomRadius = 2f;
        [SerializeField]
        private float m_BroomRange = 2f;

        private void Awake()
        {
            m_DebrisLayerMask = LayerMask.GetMask("Debris");
            m_DebrisBallLayerMask = LayerMask.GetMask("DebrisBall");
        }

        public override bool PerformInteraction(Vector3 a_InteractionPosition, Vector3 a_InteractionDirection)
        {
            // The prefab's sphere radius sizes the debris sweep for new balls and is read on every
            // call.
            float ballPrefabRadius = m_DebrisBallPrefab.GetComponent<SphereCollider>().radius;

            // First, try to find a debris ball in front of the broom and push it.
            if (!PerformInteractionWithBall(a_InteractionPosition, a_InteractionDirection, ballPrefabRadius))
            {
                // No debris balls to interact with was found, try to assemble a new one and place down.
                TryCreateNewBall(a_InteractionPosition, a_InteractionDirection, ballPrefabRadius);
            }

            // Played only when not already playing, so repeated per-frame calls do not restart the
            // sound.
            if (UseAudioSource != null && !UseAudioSource.isPlaying)
            {
                UseAudioSource.Play();
            }

            return true;
        }

        private void TryCreateNewBall(Vector3 a_InteractionPosition, Vector3 a_InteractionDirection, float a_BallPrefabRadius)
        {
            // Sweeps a ball-sized sphere 1.5 radii forward; for example, radius 0.5 reaches 0.75
            // ahead.
            RaycastHit[] hits = Physics.SphereCastAll(a_InteractionPosition, a_BallPrefabRadius, a_InteractionDirection, a_BallPrefabRadius * 1.5f, m_DebrisLayerMask);
            if (hits.Length == 0)
            {
                return;
            }

            List<Debris> foundDebris = new List<Debris>(hits.Length);
            foreach(var hit in hits)
            {
                var debris = hit.collider.GetComponent<Debris>();
                // Debris already in a ball is skipped so no piece is attached twice.
                if (debris != null && !debris.IsAttachedToBall)
                {
                    foundDebris.Add(debris);
                }
            }
            if (foundDebris.Count == 0)
            {
                return;
            }

            Vector3 averagedPosition = Vector3.zero;
            foreach (Debris debris in foundDebris)
            {
                averagedPosition += debris.transform.position;
            }
            // The count is at least one here because of the early return. For example, debris at
            // (0,0,0) and (2,0,0) spawns the ball at (1,0,0).
            averagedPosition *= (1f / foundDebris.Count);
            var ballObject = Instantiate(m_DebrisBallPrefab, averagedPosition, Quaternion.identity);
            var ball = ballObject.GetComponent<DebrisBall>();
            foreach(var debris in foundDebris)
            {
                ball.AttachDebris(debris);
            }
        }

        private bool PerformInteractionWithBall(Vector3 a_InteractionPosition, Vector3 a_InteractionDirection, float a_BallPrefabRadius)
        {
            bool hasPerformedBallInteraction = false;
            RaycastHit hitInfo;
            // The origin is set back one broom radius, so the starting sphere reaches the
            // interaction point and the sweep extends the broom range past it.
            if (Physics.SphereCast(a_InteractionPosition - a_InteractionDirection * m_BroomRadius, m_BroomRadius, a_InteractionDirection, out hitInfo, m_BroomRange, m_DebrisBallLayerMask))
            {
                var rigidbody = hitInfo.rigidbody;

                // Only forward speed counts, and backward motion is clamped to 0. With max 1, a
                // ball moving 0.6 forward is pushed and one moving 1.2 is not, but either still
                // counts as handled.
                float velocity = Mathf.Max(0f, Vector3.Dot(rigidbody.velocity, a_InteractionDirection));
                if (velocity < m_BallPushMaxSpeed)
                {
                    rigidbody.AddForce(a_InteractionDirection * m_BallPushAcceleration, ForceMode.Acceleration);
                }

                hasPerformedBallInteraction = true;
            }

            return hasPerformedBallInteraction;
        }
    }
}
