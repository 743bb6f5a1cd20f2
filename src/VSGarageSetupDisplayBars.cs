/*
 * Shows which garage setup each of up to two players has selected: a wrench and a slider dot for a
 * recommended setup, or a custom race or custom qualify icon for the two indices just past the
 * recommended ones. Awake shows the Root child only when more than one setup is available, caches
 * the per-player widgets and fills the labels. OnEnable refreshes the labels and plays the
 * slide-in animations. GarageEditting and LeavingGarageEdit slide the other player's bar out while
 * one player edits, and back in afterwards with refreshed labels. The widget arrays are rebuilt by
 * child name on every refresh and always hold two entries.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DORNEMEX;

public class VSGarageSetupDisplayBars : MonoBehaviour
{
    /// <summary>
    /// Read once in Awake from AreMultipleSetupsAvailable and used only to toggle the Root child.
    /// </summary>
    bool                        m_can_choose;

    /// <summary>
    /// Each widget array is indexed by player index 0 or 1 and is reallocated with two entries by
    /// find_children.
    /// </summary>
    TextMeshProUGUI[]           m_setup_name_text;
    RectTransform[]             m_setup_slider_parent;
    RectTransform[]             m_setup_slider_dot;
    RectTransform[]             m_setup_wrench_group;
    RectTransform[]             m_setup_custom_race_group;
    RectTransform[]             m_setup_custom_qualify_group;

    /// <summary>
    /// Refreshes every slot whose index is below the player count. The loop is bounded by the
    /// two-entry array, so one player refreshes only slot 0 and any count above two still stops at
    /// slot 1. find_children must have run first, or the array is null.
    /// </summary>
    void update_labels ()
    {
        int       n_players = DORNEMEXGameMaster.GetGlobal().GetPlayerCount();

        for ( int i = 0; i < m_setup_name_text.Length; ++i )
            if ( i < n_players )
                UpdatePlayerSetup (i);
    }

    /// <summary>
    /// Re-fetches the children on every call, so it does not depend on the cache from Awake.
    /// player_idx must be 0 or 1.
    /// </summary>
    public void UpdatePlayerSetup (int player_idx)
    {
        find_children ();

        GarageSetupManager      manager = DORNEMEXProviderManager.GetGlobal().GetGarageSetupManager();
        int                     n_players = DORNEMEXGameMaster.GetGlobal().GetPlayerCount(); 
        GarageSetupManager.EditorInfo   info = manager.GetCurrentSetupInfo (player_idx);
        int                             setup_idx = manager.GetSelectedSetupIdx (player_idx);

        // configure wrench vs other icon
        if ( setup_idx < manager.GetRecommendedSetupCount() ) {
            // With 3 recommended setups, indices 0 to 2 show the wrench, 3 the custom race gear
            // and 4 the custom qualify gear. Any higher index leaves all three icons as they were.
            m_setup_wrench_group [player_idx].gameObject.SetActive (true);
            m_setup_custom_race_group[player_idx].gameObject.SetActive (false);
            m_setup_custom_qualify_group[player_idx].gameObject.SetActive (false);
        } else if ( setup_idx == manager.GetRecommendedSetupCount() ) {
            m_setup_wrench_group [player_idx].gameObject.SetActive (false);
            m_setup_custom_race_group[player_idx].gameObject.SetActive (true);
            m_setup_custom_qualify_group[player_idx].gameObject.SetActive (false);
        } else if ( setup_idx == manager.GetRecommendedSetupCount()+1 ) {
            m_setup_wrench_group [player_idx].gameObject.SetActive (false);
            m_setup_custom_race_group[player_idx].gameObject.SetActive (false);
            m_setup_custom_qualify_group[player_idx].gameObject.SetActive (true);
        }

        // hide dot for custom tunes
        if ( setup_idx >= manager.GetRecommendedSetupCount() ) {
            // For custom setups the slider and the name text are both hidden, but the name is
            // still assigned before returning.
            m_setup_slider_parent [player_idx].gameObject.SetActive (false);
            m_setup_name_text [player_idx].gameObject.SetActive (false);
            m_setup_name_text[player_idx].text = manager.GetCurrentSetupInfo(player_idx).name;
            return;
        }

        // it's a recommended setup, show dot
        m_setup_slider_parent [player_idx].gameObject.SetActive (true);
        
        // configure the slider for the recommended setups
        Vector3       dot_pos = m_setup_slider_dot [player_idx].localPosition;
        // Maps the recommended index onto 0..1 across the slider. With 3 recommended setups, index
        // 0 gives 0, index 1 gives 0.5 and index 2 gives 1.
        float         range_pct  = (float) setup_idx / (float) (manager.GetRecommendedSetupCount() - 1);
        float         parent_width = m_setup_slider_dot [player_idx].parent.GetComponent<RectTransform>().sizeDelta.x;
        float         dot_width = m_setup_slider_dot [player_idx].GetComponent<RectTransform>().sizeDelta.x;
            
        // The dot travels the track width minus its own width, starting at minus half the track
        // width. For a 200-wide track and a 20-wide dot, 0 gives -100, 0.5 gives -10 and 1 gives
        // 80.
        dot_pos.x  = (parent_width - dot_width)*range_pct - parent_width*0.5f;
        m_setup_slider_dot [player_idx].localPosition = dot_pos;
        m_setup_name_text [player_idx].gameObject.SetActive (true);
        m_setup_name_text[player_idx].text = info.name;
    }

    /// <summary>
    /// Looks up fixed child names ending in 0 or 1, one per player. The arrays are allocated fresh
    /// on each call.
    /// </summary>
    void find_children ()
    {
        m_setup_name_text = new TextMeshProUGUI[2];
        m_setup_name_text[0] = VSUtil.FindChildComponent <TextMeshProUGUI> (gameObject, "SetupNameText0");
        m_setup_name_text[1] = VSUtil.FindChildComponent <TextMeshProUGUI> (gameObject, "SetupNameText1");
        m_setup_slider_parent = new RectTransform[2];
        m_setup_slider_parent[0] = VSUtil.FindChildComponent < RectTransform > (gameObject, "RecommendedSetup0");
        m_setup_slider_parent[1] = VSUtil.FindChildComponent < RectTransform > (gameObject, "RecommendedSetup1");
        m_setup_slider_dot = new RectTransform[2];
        m_setup_slider_dot[0] = VSUtil.FindChildComponent < RectTransform > (gameObject, "RecommendedSetupDot0");
        m_setup_slider_dot[1] = VSUtil.FindChildComponent < RectTransform > (gameObject, "RecommendedSetupDot1");
        m_setup_wrench_group = new RectTransform[2];
        m_setup_wrench_group[0] = VSUtil.FindChildComponent < RectTransform > (gameObject, "Wrench0");
        m_setup_wrench_group[1] = VSUtil.FindChildComponent < RectTransform > (gameObject, "Wrench1");
        
        m_setup_custom_race_group = new RectTransform[2];
        m_setup_custom_race_group[0] = VSUtil.FindChildComponent < RectTransform > (gameObject, "CustomRaceGear0");
        m_setup_custom_race_group[1] = VSUtil.FindChildComponent < RectTransform > (gameObject, "CustomRaceGear1");
        m_setup_custom_qualify_group = new RectTransform[2];
        m_setup_custom_qualify_group[0] = VSUtil.FindChildComponent < RectTransform > (gameObject, "CustomQualifyGear0");
        m_setup_custom_qualify_group[1] = VSUtil.FindChildComponent < RectTransform > (gameObject, "CustomQualifyGear1");
    }

    /// <summary>
    /// The order matters: Root visibility is set first, then the children are cached before
    /// update_labels reads them. With one player the Setup1 bar is hidden; otherwise both headings
    /// get per-player text.
    /// </summary>
    void Awake ()
    {
        GarageSetupManager   manager = DORNEMEXProviderManager.GetGlobal().GetGarageSetupManager();

        m_can_choose = manager.AreMultipleSetupsAvailable();
        VSUtil.FindChildComponent <Transform> (gameObject, "Root").gameObject.SetActive (m_can_choose);
        find_children ();
        update_labels ();

        if ( DORNEMEXGameMaster.GetGlobal().GetPlayerCount() < 2 ) {
            VSUtil.FindChildComponent<Transform> ( gameObject, "Setup1" ).gameObject.SetActive ( false );
        } else {
            TextMeshProUGUI    text0 = VSUtil.FindChildComponent<TextMeshProUGUI> ( gameObject, "SetupText0" );
            TextMeshProUGUI    text1 = VSUtil.FindChildComponent<TextMeshProUGUI> ( gameObject, "SetupText1" );
            text0.text = "Player 1 Tuning";
            text1.text = "Player 2 Tuning";
        }
    }

    /// <summary>
    /// When the garage button is active, Setup0 slides on and Setup1 slides on only with two or
    /// more players. Otherwise both bars are put into the "off" state.
    /// </summary>
    public void AnimateBarsOn ()
    {
        if ( VSChangeSetup.IsGarageButtonActive() ) {
            int n_players = DORNEMEXGameMaster.GetGlobal().GetPlayerCount();
            VSUtil.FindChildComponent<Animator>(gameObject,"Setup0").Play ("slide_on");

            if ( n_players >= 2 )
                VSUtil.FindChildComponent<Animator>(gameObject,"Setup1").Play ("slide_on");
        } else {
            VSUtil.FindChildComponent<Animator>(gameObject,"Setup0").Play ("off");
            VSUtil.FindChildComponent<Animator>(gameObject,"Setup1").Play ("off");
        }
    }

    /// <summary>
    /// While player_num edits, the other player's bar slides off: player 0 hides Setup1 and any
    /// other value hides Setup0. Nothing happens with fewer than two players.
    /// </summary>
    public void GarageEditting (int player_num)
    {
        if ( DORNEMEXGameMaster.GetGlobal().GetPlayerCount() >= 2 )
            VSUtil.FindChildComponent<Animator>(gameObject, player_num == 0? "Setup1":"Setup0").Play ("slide_off");
    }

    public void LeavingGarageEdit (int player_num)
    {
        if ( DORNEMEXGameMaster.GetGlobal().GetPlayerCount() >= 2 ) {
            // Labels are refreshed before the bar slides back in, so it reflects the setup just
            // edited.
            update_labels ();
            VSUtil.FindChildComponent<Animator>(gameObject, player_num == 0? "Setup1":"Setup0").Play ("slide_on");
        }
    }

    /// <summary>
    /// Awake runs before OnEnable on first activation, so the child arrays are already cached here.
    /// </summary>
    void OnEnable ()
    {
        update_labels ();
        AnimateBarsOn ();
    }
}
