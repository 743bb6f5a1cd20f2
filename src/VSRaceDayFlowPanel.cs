/*
 * Styles one tab of the race-day progress strip each time it is enabled. It first hides the tab
 * when its session type does not apply, based on whether heats are on or off. It then marks the
 * tab past, current or future relative to the current race-day mode. That state drives the
 * selection background, the label colour and whether detail contents and sub-labels show. The main
 * tab also chooses between normal and showcase sub-labels.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Overlay;
using DORNEMEX;
using DORNEMEX.GameState;
using DORNEMEX.Utility;

public class VSRaceDayFlowPanel : MonoBehaviour
{
    public enum PanelType
    {
        PRACTICE = 0,
        QUALIFY,
        RACE,
        HEAT,
        QUALIFY_DASH,
        MAIN
    }

    enum PanelState
    {
        PAST,
        CURRENT,
        FUTURE
    }

    [SerializeField] private PanelType m_PanelType;

    /// <summary>
    /// Relies on the declared order of RacedayRaceModeType: modes before a tab's range are future,
    /// and modes after it are past. For example, the heat tab is current anywhere from FIRST_HEAT
    /// through LAST_HEAT. The practice tab is never future, and the qualify tab is future only
    /// during practice.
    /// </summary>
    PanelState get_cur_state()
    {
        Overlay.RacedayRaceModeType rmt = RacedayRaceModeHelper.GetCurrentRacedayMode();
        switch (m_PanelType)
        {
            case PanelType.PRACTICE:
                return rmt == RacedayRaceModeType.PRACTICE ? PanelState.CURRENT : PanelState.PAST;
            case PanelType.QUALIFY:
                if (rmt == RacedayRaceModeType.PRACTICE)
                    return PanelState.FUTURE;
                else if (rmt == RacedayRaceModeType.QUALIFY)
                    return PanelState.CURRENT;
                else
                    return PanelState.PAST;
            case PanelType.RACE:
                if (rmt == RacedayRaceModeType.RACE)
                    return PanelState.CURRENT;
                else
                    return rmt < RacedayRaceModeType.RACE ? PanelState.FUTURE : PanelState.PAST;
            case PanelType.HEAT:
                if (rmt >= RacedayRaceModeType.FIRST_HEAT && rmt <= RacedayRaceModeType.LAST_HEAT)
                    return PanelState.CURRENT;
                else
                    return rmt < RacedayRaceModeType.FIRST_HEAT ? PanelState.FUTURE : PanelState.PAST;
            case PanelType.QUALIFY_DASH:
                if (rmt == RacedayRaceModeType.QUALIFY_DASH)
                    return PanelState.CURRENT;
                else
                    return rmt < RacedayRaceModeType.QUALIFY_DASH ? PanelState.FUTURE : PanelState.PAST;
            case PanelType.MAIN:
                if (rmt >= RacedayRaceModeType.FIRST_MAIN && rmt <= RacedayRaceModeType.LAST_MAIN)
                    return PanelState.CURRENT;
                else
                    return rmt < RacedayRaceModeType.FIRST_MAIN ? PanelState.FUTURE : PanelState.PAST;
            // Panel types not listed above are treated as future.
            default:
                return PanelState.FUTURE;
        }
    }

    /// <summary>
    /// The plain race tab shows only when heats are disabled, and the heat, qualify dash and main
    /// tabs show only when heats are enabled; practice and qualify tabs always show.
    /// </summary>
    private bool is_enabled()
    { 
		if (m_PanelType == PanelType.RACE)
		{
			return !PhysDLL.HMHeatsAreEnabled();
		}
		else if (m_PanelType == PanelType.HEAT || m_PanelType == PanelType.QUALIFY_DASH || m_PanelType == PanelType.MAIN)
        {
            return PhysDLL.HMHeatsAreEnabled();
        }

        return true;
    }

    void init()
    {
        bool enabled = is_enabled();

        var state = get_cur_state();

        update_state_panel(enabled, state);
    }

    /// <summary>
    /// A disabled tab deactivates its own object and stops; otherwise the object is activated
    /// before its children are styled.
    /// </summary>
    void update_state_panel( bool enabled, PanelState state )
    {
        if( !enabled )
        {
           this.gameObject.SetActive(false);
           return;
        }
        else
        {
            this.gameObject.SetActive(true);
        }

        Image selected_img = VSUtil.FindChildComponent<Image>(this.gameObject, "SelectedBG");
        // The selection background and the label's background container show only on the current
        // tab.
        OverlayHelper.SafeMonoBehaviourSetGameObjectActive(selected_img, state == PanelState.CURRENT);
        
        Component label_parent = VSUtil.FindChildComponent<LayoutElement>(this.gameObject, "TabLabel");

        GameObject drop_shader_go = VSUtil.FindChildComponent<Transform>(label_parent.gameObject, "BackgroundContainer").gameObject;
        OverlayHelper.SafeGameObjectSetActive(drop_shader_go, state == PanelState.CURRENT);

        TextMeshProUGUI label_txt = VSUtil.FindChildComponent<TextMeshProUGUI>(label_parent.gameObject, "LabelText");

        switch(state)
        {
            case PanelState.PAST:
                OverlayHelper.SafeTMProSetColor(label_txt, MachStyleSupplier.raceflowPanelTextDeselected);
                break;
            
            case PanelState.CURRENT:
                OverlayHelper.SafeTMProSetColor(label_txt, MachStyleSupplier.raceflowPanelTextSelected);
                break;
            
            case PanelState.FUTURE:
                OverlayHelper.SafeTMProSetColor(label_txt, MachStyleSupplier.raceflowPanelTextFuture);
                break;
        }

        // Future tabs hide their detailed contents and sub-labels; past and current tabs show
        // them.
        VerticalLayoutGroup contents_grp = VSUtil.FindChildComponent<VerticalLayoutGroup>(this.gameObject,  "DetailedContents");
        OverlayHelper.SafeMonoBehaviourSetGameObjectActive(contents_grp, state != PanelState.FUTURE);

        HorizontalLayoutGroup labels_grp = VSUtil.FindChildComponent<HorizontalLayoutGroup>(this.gameObject, "SubLabels");
        OverlayHelper.SafeMonoBehaviourSetGameObjectActive(labels_grp, state != PanelState.FUTURE);

        // More than two main stages marks a showcase event. For example, three main stages show
        // SubLabelsShowcase and hide SubLabels, overriding the sub-label setting above.
        if (m_PanelType == PanelType.MAIN)
        {
            bool isShowcase = false;

            isShowcase = HeatHelper.GetNumberOfStagesByType(HeatRules.SimpleStageType.MAIN) > 2;

            HorizontalLayoutGroup labels_grp_showcase = VSUtil.FindChildComponent<HorizontalLayoutGroup>(this.gameObject, "SubLabelsShowcase");
            OverlayHelper.SafeMonoBehaviourSetGameObjectActive(labels_grp_showcase, (isShowcase && state != PanelState.FUTURE));
            OverlayHelper.SafeMonoBehaviourSetGameObjectActive(labels_grp, !isShowcase && state != PanelState.FUTURE);         
        }
    }

    /// <summary>
    /// The state is computed only here, so the tab reflects the mode at the moment it is enabled
    /// and does not update while it stays active.
    /// </summary>
    private void OnEnable()
    {
        init();
    }
}
