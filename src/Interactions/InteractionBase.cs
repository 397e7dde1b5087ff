/*
 * Provides interactions that sit on a target object and decide whether an incoming Interactable's
 * type flags qualify. Each also says what happens on a match and which extra flags to report. A
 * match needs every inclusive flag and no exclusive flag, and subclasses add further checks. The
 * trash interaction destroys the incoming object. The empty-bucket interaction wipes a bucket's or
 * mop's charges. The fill-bucket interaction moves a mop's charge into the bucket on its own
 * object.
 */
using UnityEngine;


namespace Interactions
{
    public abstract class InteractionBase : MonoBehaviour
    {
        [SerializeField] private UIFloatingInfo m_FloatingInfo = null;

        [SerializeField] private string m_ObjectName = "";
        [SerializeField] private AudioSource m_InteractionAudio = null;

        public string ObjectName => m_ObjectName;

        protected abstract EInteractableType InclusiveTypes { get; }
        protected abstract EInteractableType ExclusiveTypes { get; }

        public abstract EInteractionType InteractionType { get; }
        public virtual int InteractionPriority => 0;

        public virtual bool CanInteractWith(EInteractableType a_Type, Interactable a_Object)
        {
            // With InclusiveTypes Solid|Garbage, an incoming Solid|Garbage|Player passes, but
            // Solid alone fails because the AND gives Solid, not Solid|Garbage. An InclusiveTypes
            // of None accepts any flags in the first test.
            return (a_Type & InclusiveTypes) == InclusiveTypes && ((a_Type & ExclusiveTypes) == 0);
        }

        public virtual void PerformInteraction(Interactable a_Interactable)
        {
            // Subclasses call this base first, so the interaction sound plays before their own
            // effect.
            if (m_InteractionAudio != null)
            {
                m_InteractionAudio.Play();
            }
        }

        /// <summary>
        /// Whatever flags this returns are ORed into the reported ObjectType. The base adds none.
        /// </summary>
        public virtual EInteractableType GetAdditionalInteractableTypes(Interactable a_Interactable)
        {
            return EInteractableType.None;
        }

        /// <summary>
        /// This only requests the prompt for the current moment. UIFloatingInfo hides it again
        /// unless it is requested again within two frames.
        /// </summary>
        public void NotifyPossibleInteraction()
        {
            if (m_FloatingInfo != null)
            {
                m_FloatingInfo.SetActiveInfoState(UIFloatingInfo.InfoState.Interact);
            }
        }
    }
}


namespace Interactions
{
    public class InteractionDisposeTrash : InteractionBase
    {
        protected override EInteractableType InclusiveTypes => (EInteractableType.Solid | EInteractableType.Garbage);
        protected override EInteractableType ExclusiveTypes => EInteractableType.None;

        public override EInteractionType InteractionType => EInteractionType.DisposeTrash;

        public override void PerformInteraction(Interactable a_Interactable)
        {
            base.PerformInteraction(a_Interactable);
            // This destroys the incoming object, not the object this interaction sits on.
            GameObject.Destroy(a_Interactable.gameObject);
        }
    }
}


namespace Interactions
{
    class InteractionEmptyBucket : InteractionBase
    {
        protected override EInteractableType InclusiveTypes => EInteractableType.Mop;
        protected override EInteractableType ExclusiveTypes => EInteractableType.None;

        public override EInteractionType InteractionType => EInteractionType.EmptyBucket;

        public override bool CanInteractWith(EInteractableType a_Type, Interactable a_Object)
        {
            bool canInteract = base.CanInteractWith(a_Type, a_Object);
            if (canInteract)
            {
                // The incoming object passes if it carries a bucket with charges or a mop with a
                // charge.
                MopBucket bucket = a_Object.GetComponent<MopBucket>();
                ToolMop mop = a_Object.GetComponent<ToolMop>();

                canInteract = (bucket != null && !bucket.IsEmpty()) ||
                    (mop != null && mop.HasCharge);
            }
            return canInteract;
        }

        public override EInteractableType GetAdditionalInteractableTypes(Interactable a_Interactable)
        {
            EInteractableType heldProperties = EInteractableType.None;

            MopBucket bucket = a_Interactable.GetComponent<MopBucket>();
            if (bucket != null)
            {
                heldProperties = bucket.HeldProperties;
            }

            ToolMop mop = a_Interactable.GetComponent<ToolMop>();
            if (mop != null)
            {
                // When an object has both components, the mop's flags replace the bucket's because
                // they are assigned last.
                heldProperties = mop.GetHeldChargeProperties();
            }

            return base.GetAdditionalInteractableTypes(a_Interactable) | heldProperties;
        }

        public override void PerformInteraction(Interactable a_Interactable)
        {
            base.PerformInteraction(a_Interactable);

            // When both components are present, both are cleared.
            MopBucket bucket = a_Interactable.GetComponent<MopBucket>();
            if (bucket != null)
            {
                bucket.ClearAllCharges();
            }

            ToolMop mop = a_Interactable.GetComponent<ToolMop>();
            if (mop != null)
            {
                mop.ClearHeldCharge();
            }
        }
    }
}


namespace Interactions
{
    /// <summary>
    /// RequireComponent guarantees the MopBucket that Awake caches as the target.
    /// </summary>
    [RequireComponent(typeof(MopBucket))]
    public class InteractionFillBucket : InteractionBase
    {
        protected override EInteractableType InclusiveTypes => EInteractableType.Mop;
        protected override EInteractableType ExclusiveTypes => EInteractableType.None;

        public override EInteractionType InteractionType => EInteractionType.FillBucket;

        private MopBucket m_TargetBucket = null;

        private void Awake()
        {
            m_TargetBucket = GetComponent<MopBucket>();
        }

        public override bool CanInteractWith(EInteractableType a_Type, Interactable a_Object)
        {
            bool canInteract = false;
            if (base.CanInteractWith(a_Type, a_Object) && !m_TargetBucket.IsFull())
            {
                // Any object that passes the Mop flag check needs a ToolMop, because the result is
                // used without a null check.
                canInteract = a_Object.GetComponent<ToolMop>().HasCharge;
            }
            return canInteract;
        }

        public override void PerformInteraction(Interactable a_Interactable)
        {
            base.PerformInteraction(a_Interactable);

            ToolMop mop = a_Interactable.GetComponent<ToolMop>();
            // AddCharge overwrites the bucket's held flags, so the bucket reports the flags of the
            // latest charge poured in.
            m_TargetBucket.AddCharge(mop.GetHeldChargeProperties());
            mop.ClearHeldCharge();
        }
    }

}
