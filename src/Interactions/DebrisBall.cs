/*
 * Debris pieces stick to a sphere-collider ball on contact, and touching balls merge, so a clump
 * grows and then bursts apart when broken. Debris switches a piece between free physics and a
 * kinematic, collider-less child of a ball. DebrisBall keeps its pieces in a list and attaches any
 * "Debris"-layer piece that hits it. When two balls touch, the smaller one's pieces move to the
 * larger. On BreakObject it reports to TaskListManager, flings every piece outward and destroys
 * itself. AttachDebris and DetachDebris update a piece's ball reference and the ball's list
 * together.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Interactions
{
    public class Debris : MonoBehaviour
    {
        public bool IsAttachedToBall => m_AttachedToBall != null;

        private Rigidbody m_Rigidbody = null;
        private Collider m_Collider = null;
        private DebrisBall m_AttachedToBall = null;

        void Awake()
        {
            m_Rigidbody = GetComponent<Rigidbody>();
            m_Collider = GetComponent<Collider>();
        }

        public void AttachTo(DebrisBall a_DebrisBall, Vector3 a_DeltaPosition)
        {
            // Turning the piece kinematic and disabling its collider makes it ride along with the
            // ball's transform. It then stops simulating and stops raising collisions of its own.
            m_Rigidbody.isKinematic = true;
            m_Collider.enabled = false;

            // Parenting without keeping the world position, then setting localPosition, places the
            // piece at the given offset in the ball's space.
            transform.SetParent(a_DebrisBall.transform, false);
            transform.localPosition = a_DeltaPosition;

            m_AttachedToBall = a_DebrisBall;
        }

        public void DetachFrom(DebrisBall a_DebrisBall)
        {
            m_Rigidbody.isKinematic = false;
            m_Collider.enabled = true;

            // Keeping the world position on unparenting leaves the piece where it was when it was
            // released.
            transform.SetParent(null, true);

            m_AttachedToBall = null;
        }
    }
}

namespace Interactions
{
    public class DebrisBall : MonoBehaviour, IBreakableHandler
    {
        [SerializeField] private SphereCollider m_Collider = null;

        private List<Debris> m_AttachedDebris = new List<Debris>();

        private int m_DebrisLayer = 0;
        private int m_DebrisBallLayer = 0;

        void Awake()
        {
            // Layer indices are looked up once. For an unknown name NameToLayer returns -1, which
            // matches no object's layer.
            m_DebrisLayer = LayerMask.NameToLayer("Debris");
            m_DebrisBallLayer = LayerMask.NameToLayer("DebrisBall");
        }

        void OnCollisionEnter(Collision a_Collision)
        {
            if (a_Collision.collider.gameObject.layer == m_DebrisLayer)
            {
                Debris component = a_Collision.gameObject.GetComponent<Debris>();
                if (component != null && !component.IsAttachedToBall)
                {
                    AttachDebris(component);
                }
            }
            else if (a_Collision.gameObject.layer == m_DebrisBallLayer)
            {
                DebrisBall otherBall = a_Collision.gameObject.GetComponent<DebrisBall>();
                if (otherBall != null)
                {
                    MergeDebrisBalls(this, otherBall);
                }
            }
        }

        public void AttachDebris(Debris a_DebrisComponent)
        {
            // The offset is taken in the ball's local space and pulled in to the collider radius.
            // For example, with radius 0.5, (0, 2, 0) is scaled to (0, 1, 0) and then to (0, 0.5,
            // 0).
            Vector3 deltaPos = transform.InverseTransformPoint(a_DebrisComponent.transform.position);

            float distance = deltaPos.magnitude;
            if (distance > m_Collider.radius)
            {
                deltaPos *= 1.0f / distance;
                deltaPos *= m_Collider.radius;
            }

            a_DebrisComponent.AttachTo(this, deltaPos);
            m_AttachedDebris.Add(a_DebrisComponent);
        }

        private void LaunchAllDebris(float a_MinVelocity, float a_MaxVelocity)
        {
            // The loop walks backwards because DetachDebris removes the current entry from the
            // list.
            for (int i = m_AttachedDebris.Count - 1; i >= 0; --i)
            {
                Debris debrisComponent = m_AttachedDebris[i];
                DetachDebris(debrisComponent);

                Vector3 launchDir = Random.onUnitSphere;
                // Taking the absolute value of y and scaling it by 0.2 keeps each launch flat and
                // never downward.
                launchDir.y = Mathf.Abs(launchDir.y) * 0.2f;
                launchDir.Normalize();

                debrisComponent.GetComponent<Rigidbody>().AddForce(launchDir *
                                    Random.Range(a_MinVelocity, a_MaxVelocity), ForceMode.Impulse);
            }
        }

        private void DetachAllDebris()
        {        
            for (int i = m_AttachedDebris.Count - 1; i >= 0; --i)
            {
                DetachDebris(m_AttachedDebris[i]);
            }
        }

        private void DetachDebris(Debris a_Debris)
        {
            a_Debris.DetachFrom(this);
            m_AttachedDebris.Remove(a_Debris);
        }

        private static void MergeDebrisBalls(DebrisBall a_BallA, DebrisBall a_BallB)
        {
            DebrisBall target = a_BallA;
            DebrisBall source = a_BallB;
            // The ball with more pieces becomes the target. On a tie, a_BallA is kept as the
            // target.
            if (a_BallA.m_AttachedDebris.Count < a_BallB.m_AttachedDebris.Count)
            {
                target = a_BallB;
                source = a_BallA;
            }

            // The list is copied first because DetachAllDebris empties the source's list.
            List<Debris> tempList = new List<Debris>(source.m_AttachedDebris);
            source.DetachAllDebris();

            // The pieces were unparented just above, so destroying the source ball does not take
            // them with it.
            Destroy(source.gameObject);

            foreach(Debris debris in tempList)
            {
                target.AttachDebris(debris);
            }
        }

        public void BreakObject()
        {
            // The break is reported before the pieces are launched and the ball is removed.
            TaskListManager.CatchInteraction(new InteractionObject {Interaction = EInteractionType.BreakDebrisBall, Location = "Ball", ObjectName = gameObject.name, ObjectType = EInteractableType.Solid | EInteractableType.Garbage});

            LaunchAllDebris(1.0f, 2.0f);
            Destroy(gameObject);
        }
    }
}
