/*
 * Shows selected_obj and hides deselected_obj while the chosen player's garage setup index appears
 * in setup_idxs_that_select, and does the reverse otherwise. The player defaults to 0 and can be
 * changed with SetSelectedPlayer. The state is re-evaluated in Awake and in every Update, and
 * either object may be null.
 */
using UnityEngine;

public class VSCarSetupPresetEnabler : MonoBehaviour
{
    int player_idx = 0;
    [SerializeField] int[] setup_idxs_that_select;
    [SerializeField] GameObject selected_obj;
    [SerializeField] GameObject deselected_obj;

    public void SetSelectedPlayer(int idx)
    {
        player_idx = idx;
    }

    bool should_enable()
    {
        int selected_setup = DORNEMEXProviderManager.GetGlobal().GetGarageSetupManager().GetSelectedSetupIdx(player_idx);

        // Linear membership test; an empty array means the objects always show the deselected
        // state.
        for (int i = 0; i < setup_idxs_that_select.Length; i++)
        {
            if (setup_idxs_that_select[i] == selected_setup)
            {
                return true;
            }
        }

        return false;
    }

    void update_state()
    {
        bool should_be_enabled = should_enable();

        bool need_enable_state = false;
        bool need_disable_state = false;

        if (selected_obj != null)
        {               
                if(should_be_enabled != selected_obj.activeSelf)
            {
                    need_enable_state = true;
            }
        }

        if (deselected_obj != null)
        {               
            if (should_be_enabled == deselected_obj.activeSelf)
            {
                need_disable_state = true;
            }
        }

        // Skips the SetActive calls when neither object is out of step with the desired state.
        if (need_enable_state == false && need_disable_state == false)
        {
            return;
        }
        if(selected_obj != null)
            selected_obj.SetActive(should_be_enabled);
        if(deselected_obj != null)
            deselected_obj.SetActive(!should_be_enabled);            
    }

    void Awake()
    {
        update_state();
    }
    void Update()
    {
        update_state();
    }
}
