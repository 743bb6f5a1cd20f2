/*
 * Drives one garage setup panel: it binds a list of option rows to fields of a garage setup, lets
 * the player move between and adjust those rows, and writes their values back out. Start fetches
 * the current setup for the garage's subject player, and load_garage_setup uses the league chassis
 * requirements to configure, hide or keep each row, shrinking m_list_options to the kept rows.
 * for_all_setup_elements is the shared mapping from each row's SetupElement to a setup field, used
 * both for loading and by ApplySettings. set_list_state controls the look of the whole panel, and
 * ButtonPress only reacts while the panel is in the selected state.
 */
using NextChassis;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX;

public class GarageOptionListController : MonoBehaviour 
{

	/// <summary>
	/// Only compared against GC_LEFT_FRONT in this class, where it decides whether the panel starts
	/// highlighted in Start.
	/// </summary>
	[SerializeField] private GarageCategory m_category;
	[SerializeField] private TMPro.TextMeshProUGUI m_title;
	[SerializeField] private Image m_list_background;
	/// <summary>
	/// Enabled only while the panel is in LS_UNFOCUSED; every other state turns it off.
	/// </summary>
	[SerializeField] private GameObject m_list_darkener;

	/// <summary>
	/// Starts as the serialized rows, then load_garage_setup replaces it with just the rows the
	/// current chassis supports, so m_current_selection always indexes this filtered array.
	/// </summary>
	[SerializeField] private ListGarageOptionController[] m_list_options;
	/// <summary>
	/// Recoloured together with the rows by set_list_state, but never part of navigation or of the
	/// setup mapping.
	/// </summary>
	[SerializeField] private GarageSectionLabel[] m_section_labels;

	[SerializeField] private CanvasGroup m_list_canvas_group;

	/// <summary>
	/// ButtonPress ignores every message unless this is LS_SELECTED.
	/// </summary>
	private ListState m_state;
	/// <summary>
	/// Index into m_list_options of the row receiving Left/Right input; reset to 0 in Start and
	/// whenever the panel enters LS_SELECTED.
	/// </summary>
	private int m_current_selection;

    /// <summary>
    /// Becomes true near the end of Start and is only read through IsReady.
    /// </summary>
    private bool m_is_ready;

    //--------------------------------
    private enum GarageCategory
    {
        GC_LEFT_FRONT,
        GC_LEFT_REAR,
        GC_RIGHT_FRONT,
        GC_RIGHT_REAR,
        GC_FRONT,
        GC_REAR,
        GC_STEERING,
        GC_GEARS,
    };

    //--------------------------------
    private enum ListState
    {
        /// <summary>
        /// LS_DESELECTED and LS_UNFOCUSED look the same except that LS_UNFOCUSED shows
        /// m_list_darkener; LS_HIGHLIGHTED and LS_SELECTED look the same except that LS_SELECTED
        /// also brings the panel to the front and marks one row as selected.
        /// </summary>
        LS_DESELECTED,
        LS_HIGHLIGHTED,
        LS_SELECTED,
        LS_UNFOCUSED,
    };

    //--------------------------------
    public enum SetupElement 
    {
        /// <summary>
        /// Each row's serialized m_setup_element holds one of these values, and Unity stores enums
        /// by their integer value, so inserting or reordering entries would change which field
        /// existing rows map to. INVALID matches no case in for_all_setup_elements, so such a row
        /// is never visited and never kept.
        /// </summary>
        INVALID,
        BRAKE_BIAS,
        FRONT_RIDE_HEIGHT,
        FRONT_SPOILER,
        FRONT_SWAYBAR,
        FRONT_WEIGHT,
        GEAR_1,
        GEAR_2,
        GEAR_3,
        GEAR_4,
        LEFT_WEIGHT,
        LF_BUMP,
        LF_CAMBER,
        LF_PRESSURE,
        LF_REBOUND,
        LF_SPRINGS,
        LR_BUMP,
        LR_PRESSURE,
        LR_REBOUND,
        LR_SPRINGS,
        REAR_END_RATIO,
        REAR_RIDE_HEIGHT,
        REAR_SPOILER,
        REAR_SWAYBAR,
        RF_BUMP,
        RF_CAMBER,
        RF_PRESSURE,
        RF_REBOUND,
        RF_SPRINGS,
        RR_BUMP,
        RR_PRESSURE,
        RR_REBOUND,
        RR_SPRINGS,
        TRACKBAR_L,
        TRACKBAR_R,
        TRIM,
        WEDGE,
        WHEEL_LOCK,
        FRONT_SPOILER_Z,
        REAR_SPOILER_Z,
        LF_PRELOAD,
        LR_PRELOAD,
        RF_PRELOAD,
        RR_PRELOAD,
        LF_OFFSET_X,
        LR_OFFSET_X,
        RF_OFFSET_X,
        RR_OFFSET_X,
        FRONT_STAGGER,
        REAR_STAGGER,
        LF_UPPER_SPRINGS,
        RF_UPPER_SPRINGS,
        LR_UPPER_SPRINGS,
        RR_UPPER_SPRINGS,
        LF_CROSSOVER_T,
        RF_CROSSOVER_T,
        LR_CROSSOVER_T,
        RR_CROSSOVER_T,
        GEAR_5,
        GEAR_6,
        GEAR_7,
        IYC_FACTOR,
    };

    //--------------------------------
    public NHostData.GarageSetup ApplySettings(NHostData.GarageSetup s) {
        // Overwrites every field that has a visible row with that row's current value and returns
        // the result; fields whose row is hidden or absent keep whatever s held.
        return this.for_all_setup_elements(s, (gc, v) => gc.GetValue());
    }

    //--------------------------------------------------------------------
    delegate float setup_element_operation(ListGarageOptionController gc,float f);

    //--------------------------------
    static NHostData.GarageSetup for_all_setup_elements(ListGarageOptionController[] l, 
	    NHostData.GarageSetup s,
	    setup_element_operation op) {
        // Walks the rows in order and, for each one, hands op the row and the setup field it maps
        // to, then stores op's return value back into that field, so the returned setup reflects
        // every write op made.
        for (int i = 0; i < l.Length; i++) {
            ListGarageOptionController gc = l[i];
            // Rows turned off by load_garage_setup are skipped here, so they neither read nor
            // overwrite setup fields on later passes.
            if (!gc.gameObject.activeSelf)
                continue;
            // Each case reads one field, passes it to op and assigns the result to the same field;
            // if two rows carry the same element, both run and the later row's result wins.
            switch (gc.GetSetupElementType()) {
            case GarageOptionListController.SetupElement.BRAKE_BIAS:         s.brake_bias      = op(gc, s.brake_bias); break;
            case GarageOptionListController.SetupElement.FRONT_RIDE_HEIGHT:  s.front.height    = op(gc, s.front.height); break;
            case GarageOptionListController.SetupElement.FRONT_SPOILER:      s.front.spoiler   = op(gc, s.front.spoiler); break;
            case GarageOptionListController.SetupElement.FRONT_SWAYBAR:      s.front.swaybar   = op(gc, s.front.swaybar); break;
            case GarageOptionListController.SetupElement.FRONT_WEIGHT:       s.nose_weight     = op(gc, s.nose_weight); break;
            case GarageOptionListController.SetupElement.GEAR_1:             s.gearbox_0       = op(gc, s.gearbox_0); break;
            case GarageOptionListController.SetupElement.GEAR_2:             s.gearbox_1       = op(gc, s.gearbox_1); break;
            case GarageOptionListController.SetupElement.GEAR_3:             s.gearbox_2       = op(gc, s.gearbox_2); break;
            case GarageOptionListController.SetupElement.GEAR_4:             s.gearbox_3       = op(gc, s.gearbox_3); break;
            case GarageOptionListController.SetupElement.GEAR_5:             s.gearbox_4       = op(gc, s.gearbox_4); break;
            case GarageOptionListController.SetupElement.GEAR_6:             s.gearbox_5       = op(gc, s.gearbox_5); break;
            case GarageOptionListController.SetupElement.GEAR_7:             s.gearbox_6       = op(gc, s.gearbox_6); break;
            case GarageOptionListController.SetupElement.LEFT_WEIGHT:        s.left_weight     = op(gc, s.left_weight); break;
            case GarageOptionListController.SetupElement.LF_BUMP:            s.wheel_lf.bump   = op(gc, s.wheel_lf.bump); break;
            case GarageOptionListController.SetupElement.LF_CAMBER:          s.wheel_lf.camber = op(gc, s.wheel_lf.camber); break;
            case GarageOptionListController.SetupElement.LF_PRESSURE:        s.wheel_lf.tire_pressure = op(gc, s.wheel_lf.tire_pressure); break;
            case GarageOptionListController.SetupElement.LF_REBOUND:         s.wheel_lf.rebound = op(gc, s.wheel_lf.rebound); break;
            case GarageOptionListController.SetupElement.LF_SPRINGS:         s.wheel_lf.spring = op(gc, s.wheel_lf.spring); break;
            case GarageOptionListController.SetupElement.LF_PRELOAD:         s.wheel_lf.preload = op(gc, s.wheel_lf.preload); break;
            case GarageOptionListController.SetupElement.LF_OFFSET_X:        s.wheel_lf.offset_x = op(gc, s.wheel_lf.offset_x); break;
            case GarageOptionListController.SetupElement.LF_UPPER_SPRINGS:   s.wheel_lf.upper_spring = op(gc, s.wheel_lf.upper_spring); break;
            case GarageOptionListController.SetupElement.LF_CROSSOVER_T:     s.wheel_lf.crossover_t = op(gc, s.wheel_lf.crossover_t); break;
            case GarageOptionListController.SetupElement.LR_BUMP:            s.wheel_lr.bump   = op(gc, s.wheel_lr.bump); break;
            case GarageOptionListController.SetupElement.LR_PRESSURE:        s.wheel_lr.tire_pressure = op(gc, s.wheel_lr.tire_pressure); break;
            case GarageOptionListController.SetupElement.LR_REBOUND:         s.wheel_lr.rebound = op(gc, s.wheel_lr.rebound); break;
            case GarageOptionListController.SetupElement.LR_SPRINGS:         s.wheel_lr.spring = op(gc, s.wheel_lr.spring); break;
            case GarageOptionListController.SetupElement.LR_PRELOAD:         s.wheel_lr.preload = op(gc, s.wheel_lr.preload); break;
            case GarageOptionListController.SetupElement.LR_OFFSET_X:        s.wheel_lr.offset_x = op(gc, s.wheel_lr.offset_x); break;
            case GarageOptionListController.SetupElement.LR_UPPER_SPRINGS:   s.wheel_lr.upper_spring = op(gc, s.wheel_lr.upper_spring); break;
            case GarageOptionListController.SetupElement.LR_CROSSOVER_T:     s.wheel_lr.crossover_t = op(gc, s.wheel_lr.crossover_t); break;
            case GarageOptionListController.SetupElement.REAR_END_RATIO:     s.rear_end_ratio  = op(gc, s.rear_end_ratio); break;
            case GarageOptionListController.SetupElement.REAR_RIDE_HEIGHT:   s.rear.height     = op(gc, s.rear.height); break;
            case GarageOptionListController.SetupElement.REAR_SPOILER:       s.rear.spoiler    = op(gc, s.rear.spoiler); break;
            case GarageOptionListController.SetupElement.REAR_SWAYBAR:       s.rear.swaybar    = op(gc, s.rear.swaybar); break;
            case GarageOptionListController.SetupElement.RF_BUMP:            s.wheel_rf.bump   = op(gc, s.wheel_rf.bump); break;
            case GarageOptionListController.SetupElement.RF_CAMBER:          s.wheel_rf.camber = op(gc, s.wheel_rf.camber); break;
            case GarageOptionListController.SetupElement.RF_PRESSURE:        s.wheel_rf.tire_pressure = op(gc, s.wheel_rf.tire_pressure); break;
            case GarageOptionListController.SetupElement.RF_REBOUND:         s.wheel_rf.rebound = op(gc, s.wheel_rf.rebound); break;
            case GarageOptionListController.SetupElement.RF_SPRINGS:         s.wheel_rf.spring = op(gc, s.wheel_rf.spring); break;
            case GarageOptionListController.SetupElement.RF_PRELOAD:         s.wheel_rf.preload = op(gc, s.wheel_rf.preload); break;
            case GarageOptionListController.SetupElement.RF_OFFSET_X:        s.wheel_rf.offset_x = op(gc, s.wheel_rf.offset_x); break;
            case GarageOptionListController.SetupElement.RF_UPPER_SPRINGS:   s.wheel_rf.upper_spring = op(gc, s.wheel_rf.upper_spring); break;
            case GarageOptionListController.SetupElement.RF_CROSSOVER_T:     s.wheel_rf.crossover_t = op(gc, s.wheel_rf.crossover_t); break;
            case GarageOptionListController.SetupElement.RR_BUMP:            s.wheel_rr.bump   = op(gc, s.wheel_rr.bump); break;
            case GarageOptionListController.SetupElement.RR_PRESSURE:        s.wheel_rr.tire_pressure = op(gc, s.wheel_rr.tire_pressure); break;
            case GarageOptionListController.SetupElement.RR_REBOUND:         s.wheel_rr.rebound = op(gc, s.wheel_rr.rebound); break;
            case GarageOptionListController.SetupElement.RR_SPRINGS:         s.wheel_rr.spring = op(gc, s.wheel_rr.spring); break;
            case GarageOptionListController.SetupElement.RR_PRELOAD:         s.wheel_rr.preload = op(gc, s.wheel_rr.preload); break;
            case GarageOptionListController.SetupElement.RR_OFFSET_X:        s.wheel_rr.offset_x = op(gc, s.wheel_rr.offset_x); break;
            case GarageOptionListController.SetupElement.RR_UPPER_SPRINGS:   s.wheel_rr.upper_spring = op(gc, s.wheel_rr.upper_spring); break;
            case GarageOptionListController.SetupElement.RR_CROSSOVER_T:     s.wheel_rr.crossover_t = op(gc, s.wheel_rr.crossover_t); break;
            case GarageOptionListController.SetupElement.TRACKBAR_L:         s.trackbar_l      = op(gc, s.trackbar_l); break;
            case GarageOptionListController.SetupElement.TRACKBAR_R:         s.trackbar_r      = op(gc, s.trackbar_r); break;
            case GarageOptionListController.SetupElement.TRIM:               s.trim            = op(gc, s.trim); break;
            case GarageOptionListController.SetupElement.WEDGE:              s.wedge           = op(gc, s.wedge); break;
            case GarageOptionListController.SetupElement.IYC_FACTOR:         s.iyc_factor      = op(gc, s.iyc_factor); break;
            case GarageOptionListController.SetupElement.WHEEL_LOCK:         s.wheel_lock      = op(gc, s.wheel_lock); break;
            case GarageOptionListController.SetupElement.FRONT_SPOILER_Z:    s.front.spoiler_z = op(gc, s.front.spoiler_z); break;
            case GarageOptionListController.SetupElement.FRONT_STAGGER:      s.front.stagger   = op(gc, s.front.stagger); break;
            case GarageOptionListController.SetupElement.REAR_SPOILER_Z:     s.rear.spoiler_z  = op(gc, s.rear.spoiler_z); break;
            case GarageOptionListController.SetupElement.REAR_STAGGER:       s.rear.stagger    = op(gc, s.rear.stagger); break;
            // Reached for INVALID, leaving s untouched for that row.
            default: break;
            }
        }
        return s;
    }

    //--------------------------------------------------------------------
    NHostData.GarageSetup for_all_setup_elements(NHostData.GarageSetup s,
	    setup_element_operation op) {
	    // Same walk over this panel's current row array.
	    return for_all_setup_elements(this.m_list_options,s,op);
    }

    //--------------------------------
    void load_garage_setup(NHostData.GarageSetup s)
    {
        // The chassis of the current league decides which setup elements this panel may offer.
        ILeagueInfo league_info = DORNEMEX.Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo();
        GarageRequirements gr = league_info.chassisInfo.chassis.GetGarageRequirements();
        List<ListGarageOptionController> l = new List<ListGarageOptionController>(this.m_list_options.Length);
        // The op returns v unchanged, so this pass leaves s as it was and serves only to give each
        // row its starting value from s.
        for_all_setup_elements(this.m_list_options, s, (gc, v) => {
	        GarageRequirements.Element e = gr.Find(gc.GetSetupElementType());
		    // An element missing from the requirements gets a non-selectable row that is then
		    // turned off; because the walk skips inactive rows, it stays out of every later load
		    // and apply.
		    if( e == null ) {
			    gc.Setup(v,null,/*is_selectable=*/false);
                gc.gameObject.SetActive(false);
		    } else {
			    // Supported elements get the requirement's item, so the row can step through that
			    // item's values.
			    gc.Setup(v,e.item,/*is_selectable=*/true);
			    // A non-empty override name replaces the row's title; an empty or null one leaves
			    // the title set by Setup.
			    string n = e.item.GetOverrideName();
			    if( ! string.IsNullOrEmpty(n) )
				    gc.SetTitle(n);
			    // Rows are added in walk order, so the filtered array keeps the serialized order
			    // minus the dropped rows.
			    l.Add(gc);
		    }
		    return v;
        });
        // Dropped rows are no longer reachable by navigation, set_list_state or ApplySettings.
        this.m_list_options = l.ToArray();
    }

    //--------------------------------
    void Start ()
    {
        // The VSGarage component is expected on this object's grandparent, two levels up in the
        // hierarchy.
        VSGarage vs_garage = transform.parent.parent.GetComponent<VSGarage>();
        int player = vs_garage.GetSubjectPlayer();

        // Loads the stored current setup for that player, so each row starts at the value already
        // in use.
        var s = DORNEMEXProviderManager.GetGlobal().GetGarageSetupManager().GetCurrentSetupInfo(player).setup;
        load_garage_setup(s);
        m_current_selection = 0;

        // Only a panel whose category is GC_LEFT_FRONT begins highlighted; any other category
        // begins deselected.
        if (m_category == GarageCategory.GC_LEFT_FRONT)
            set_list_state(ListState.LS_HIGHLIGHTED);
        else
            set_list_state(ListState.LS_DESELECTED);

        // Set before MaybeCacheSavedSetup is called, so IsReady already returns true for this
        // panel during that call.
        m_is_ready = true;

        vs_garage.MaybeCacheSavedSetup();
    }


    //--------------------------------
    private void set_list_state(ListState list_state) 
	{
        // The new state is stored first, so ButtonPress sees it as soon as this call returns.
        m_state = list_state;

		// Deselected and unfocused both dim every row; highlighted and selected both light them
		// up.
		foreach(ListGarageOptionController li in this.m_list_options ) {
			if(list_state == ListState.LS_DESELECTED) {
                li.SetDeselected();
            } else if(list_state == ListState.LS_UNFOCUSED) {
                li.SetDeselected();
            } else {
                li.SetHighlighted();
            }
		}

		foreach(GarageSectionLabel li in this.m_section_labels ) {
			if(list_state == ListState.LS_DESELECTED) {
                li.SetDeselected();
            } else if(list_state == ListState.LS_UNFOCUSED) {
                li.SetDeselected();
            } else {
                li.SetHighlighted();
            }
		}

        // The darkener is the only visual difference between unfocused and deselected.
        m_list_darkener.SetActive(list_state == ListState.LS_UNFOCUSED);

        switch (list_state) {
        case ListState.LS_DESELECTED:
            m_title.color                = MachStyleSupplier.garageTitleDeselected;
            m_list_background.color      = MachStyleSupplier.garageTileDeselected;
            m_list_canvas_group.gameObject.transform.localScale  = new Vector3(1f,1f,1f);
            break;
        case ListState.LS_UNFOCUSED:
            m_title.color                = MachStyleSupplier.garageTitleDeselected;
            m_list_background.color      = MachStyleSupplier.garageTileDeselected;
            m_list_canvas_group.gameObject.transform.localScale  = new Vector3(1f,1f,1f);
            break;
        case ListState.LS_HIGHLIGHTED:
            m_title.color                = MachStyleSupplier.garageTitleSelected;
            m_list_background.color      = MachStyleSupplier.garageTileSelected;
            // Active panels are drawn 5% larger in x and y; for example, a panel 200 units wide
            // shows at 210 units.
            m_list_canvas_group.gameObject.transform.localScale  = new Vector3(1.05f,1.05f,1f);
            break;
        case ListState.LS_SELECTED:
            m_title.color                = MachStyleSupplier.garageTitleSelected;
            m_list_background.color      = MachStyleSupplier.garageTileSelected;
            m_list_canvas_group.gameObject.transform.localScale  = new Vector3(1.05f,1.05f,1f);
            // Moving the panel to the end of its parent's children makes Unity UI draw it after,
            // and therefore over, its siblings, so the enlarged panel is not covered.
            m_list_canvas_group.gameObject.transform.SetAsLastSibling();
            // Entering LS_SELECTED always restarts at the first kept row, which gets the selected
            // look on top of the highlighted look applied above.
            m_current_selection = 0;
            m_list_options[m_current_selection].SetSelected();
            break;
        }
    }

    //--------------------------------
    public void Deselect() 
	{
        set_list_state(ListState.LS_DESELECTED);
    }

    //--------------------------------
    public void Highlight() 
	{
        set_list_state(ListState.LS_HIGHLIGHTED);
    }

    //--------------------------------
    public void Select() 
	{
        // Only this state lets ButtonPress forward input to the rows.
        set_list_state(ListState.LS_SELECTED);
    }

    //--------------------------------
    public void Unfocus()
    {
        set_list_state(ListState.LS_UNFOCUSED);
    }

    //--------------------------------
    public void LoadGarageSetup(NHostData.GarageSetup s) {
        // Reapplies a setup to the rows without resetting m_current_selection or the panel state;
        // rows dropped by an earlier load are skipped and stay dropped.
        load_garage_setup(s);
    }

    //--------------------------------
    public bool IsReady() {
        return m_is_ready;
    }

    //--------------------------------
    private int next_move_down() {
	    // Returns the first row after the current one that is active, enabled and selectable, or
	    // -1 if there is none. Example: with five rows, selection 2 and row 3 not selectable, row
	    // 4 is returned.
	    for(int i = m_current_selection + 1; i < m_list_options.Length; i++ )
		    if( m_list_options[i].isActiveAndEnabled && m_list_options[i].IsSelectable() )
			    return i;
	    return -1;
    }

    //--------------------------------
    private int next_move_up() {
	    // Mirror of next_move_down, scanning towards index 0; from selection 0 the loop does not
	    // run and -1 is returned.
	    for(int i = m_current_selection - 1; i >= 0 ; i--)
		    if( m_list_options[i].isActiveAndEnabled && m_list_options[i].IsSelectable() )
			    return i;
	    return -1;
    }

    //--------------------------------
    public void ButtonPress(Overlay.OverlayMessage button) 
	{
        // Input in any other state is dropped without a sound.
        if (m_state == ListState.LS_SELECTED) 
		{
            switch(button.msg) 
			{
            case Overlay.Message.Left: 
            case Overlay.Message.AnalogLeft:
				// Left and right, digital or analog, go straight to the selected row, which stops
				// at its own ends.
				m_list_options[m_current_selection].Left();
                break;
            case Overlay.Message.Right:
            case Overlay.Message.AnalogRight:
                m_list_options[m_current_selection].Right();
                break;
            case Overlay.Message.Up: 
            case Overlay.Message.AnalogUp: 
                // A negative result means there is no selectable row above, so the selection stays
                // put and only the bonk sound plays.
                if ( next_move_up() < 0 ) {
                    Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Bonk);
                } else {
                    Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Select);
                    // The row being left returns to the highlighted look, since the panel itself
                    // stays active.
                    m_list_options[m_current_selection].SetHighlighted();
                    m_current_selection = next_move_up();
                    m_list_options[m_current_selection].SetSelected();
                }
                break;
            case Overlay.Message.Down: 
            case Overlay.Message.AnalogDown: 
                if( next_move_down() < 0 ) {
                    Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Bonk);
                } else {
                    Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Select);
                    m_list_options[m_current_selection].SetHighlighted();
                    m_current_selection = next_move_down();
                    m_list_options[m_current_selection].SetSelected();
                }
                break;
            }
        } 
    }
}
