/*
 * Shows selected_obj and hides deselected_obj while the garage setup manager reports setup index 9
 * or 10 for the chosen player, and does the reverse otherwise. The check runs in Awake and in
 * every Update, and either object may be null. SetSelectedPlayer changes which player is queried;
 * the player starts at 0.
 */
using UnityEngine;

public class VSCarSetupCustomEnabler : MonoBehaviour
{
    int player_idx = 0;
    [SerializeField] GameObject selected_obj;
    [SerializeField] GameObject deselected_obj;

    public void SetSelectedPlayer(int idx)
    {
        player_idx = idx;
    }

    bool should_enable()
    {
        int selected_setup = DORNEMEXProviderManager.GetGlobal().GetGarageSetupManager().GetSelectedSetupIdx(player_idx);

        if (selected_setup == 9)
            return true;
        
        if (selected_setup == 10)
            return true;

        return false;
    }

    void update_state()
    {
        bool should_be_enabled = should_enable();

        bool need_enable_state = false;
        bool need_disable_state = false;

        if(selected_obj != null)
        {               
            if(should_be_enabled != selected_obj.activeSelf)
            {
                need_enable_state = true;
            }
        }

        if (deselected_obj != null)
        {               
            if(should_be_enabled == deselected_obj.activeSelf)
            {
                need_disable_state = true;
            }
        }

        // SetActive is called only when at least one object is out of step with the desired state,
        // and then both objects are written together.
        if (need_enable_state == false && need_disable_state == false)
        {
            return;
        }

        if (selected_obj != null)
            selected_obj.SetActive(should_be_enabled);
        if (deselected_obj != null)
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
