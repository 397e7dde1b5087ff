/*
 * Drives a floating UI panel with a fill bar split into sections and two prompts, interact and
 * pickup-throw. Other components request a state through SetActiveInfoState, which sets a
 * two-frame timer. Each Update shows an element while its timer is positive and then counts it
 * down, so an element hides soon after requests stop. FillValue clamps its input and pushes it
 * into the fill image. Start places separators between the bar's sections.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFloatingInfo : MonoBehaviour
{
    public enum InfoState
    {
        None = 0,
        Bar,
        Interact,
        PickupThrow,

        InfoState_Count
    }

    /// <summary>
    /// There is one countdown per state, indexed by enum value. None has a slot but no element.
    /// </summary>
    private int[] m_infoStateTimers = new int[(int) InfoState.InfoState_Count]; 
    
    [SerializeField] private GameObject m_separatorPrefab = null;
    
    [SerializeField] private Image m_fillImage = null;

    [SerializeField] private GameObject m_barObject = null;
    [SerializeField] private GameObject m_interactObject = null;
    [SerializeField] private GameObject m_pickupThrowObject = null;

    [SerializeField] private float m_fillValue = 0.0f;
    [SerializeField] private int m_sections = 0;

    void Start()
    {
        if (m_sections > 1) { 
            // The bar is treated as 100 units wide. For example, with 4 sections, separators 4
            // units wide sit at insets 23, 48 and 73, which centres them on 25, 50 and 75.
            float lengthPerSection = 100.0f / m_sections;
            for (int i = 1; i < m_sections; i++)
            {
                var separator = Instantiate<GameObject>(m_separatorPrefab, m_barObject.transform);
                separator.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, lengthPerSection * i - 2, 4);
            }
        }

        FillValue = m_fillValue;
    }

    public float FillValue
    {
        get { return m_fillValue; }
        set
        {
            // The value is clamped to 0–1 before it reaches the image and the stored field.
            var clampedValue = Mathf.Clamp01(value);
            m_fillImage.fillAmount = clampedValue;
            m_fillValue = clampedValue;
        }
    }

    private void Update()
    {
        UpdateDisplayedInfoState();
    }

    public void SetActiveInfoState(InfoState a_InfoState)
    {
        // Each request resets the timer to 2 rather than adding to it, so repeated requests never
        // stretch the display.
        m_infoStateTimers[(int) a_InfoState] = 2;
    }

    /// Every active UI element is displayed for at least two frames
    /// to alleviate the popping issue that'd arise from different objects setting
    /// the state in consecutive frames.
    private void UpdateDisplayedInfoState()
    {
        for (InfoState state = 0; state < InfoState.InfoState_Count; state++)
        {
            switch (state)
            {
                case InfoState.Bar:
                    m_barObject.SetActive(m_infoStateTimers[(int)state] > 0);
                    break;
                case InfoState.Interact:
                    m_interactObject.SetActive(m_infoStateTimers[(int)state] > 0);
                    break;
                case InfoState.PickupThrow:
                    m_pickupThrowObject.SetActive(m_infoStateTimers[(int)state] > 0);
                    break;
            }

            // Counted down after it is shown, so a request shows for the two frames that follow.
            if (m_infoStateTimers[(int)state] > 0)
            {
                m_infoStateTimers[(int)state]--;
            }
        }
    }
}
