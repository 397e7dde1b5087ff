/*
 * Holds a count of charges up to m_MaxCharges, plus the type flags of the charge added last. It
 * shows the fill level on a floating info bar every frame. The bar state is requested only while
 * charges are held, so the bar hides shortly after the bucket empties.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Interactions
{
    public class MopBucket : MonoBehaviour
    {
        [SerializeField] private int m_MaxCharges = 3;
        [SerializeField] private UIFloatingInfo m_FloatingInfo = null;

        private int m_HeldCharges = 0;
        private EInteractableType m_HeldProperties = EInteractableType.None;

        public EInteractableType HeldProperties => m_HeldProperties;

        private void Start()
        {
            m_FloatingInfo.FillValue = 0.0f;
        }

        public bool IsFull()
        {
            return m_HeldCharges >= m_MaxCharges;
        }

        public bool IsEmpty()
        {
            return m_HeldCharges == 0;
        }

        private void Update()
        {
            UpdateUI();
        }

        public void AddCharge(EInteractableType a_ChargeProperties)
        {
            m_HeldProperties = a_ChargeProperties;
            // Capacity is not checked here; InteractionFillBucket checks IsFull before calling.
            m_HeldCharges += 1;
        }

        private void UpdateUI()
        {
            if (m_HeldCharges > 0)
            {
                m_FloatingInfo.SetActiveInfoState(UIFloatingInfo.InfoState.Bar);
            }
            // The float cast gives a fraction: 2 of 3 charges gives a fill of about 0.667.
            m_FloatingInfo.FillValue = (float) m_HeldCharges / m_MaxCharges;
        }

        public void ClearAllCharges()
        {
            m_HeldCharges = 0;
            m_HeldProperties = EInteractableType.None;
        }
    }
}
