/*
 * Turns selected_obj on and deselected_obj off when the selection passed to SetSelectedDefault
 * equals the serialized setup_idx_that_enable, and does the reverse otherwise. It queries no
 * manager. The selection starts at 0 and is re-checked in Awake and in every Update, and either
 * object may be null.
 */
using UnityEngine;

public class VSCarSetupDefaultEnabler : MonoBehaviour
{
    [SerializeField] int setup_idx_that_enable;
    [SerializeField] GameObject selected_obj;
    [SerializeField] GameObject deselected_obj;

    int m_cur_selection = 0;

    void update_state()
    {
        bool should_be_enabled = m_cur_selection == setup_idx_that_enable;

        bool need_enable_state = false;
        bool need_disable_state = false;

        if (selected_obj != null)
        {               
            if (should_be_enabled != selected_obj.activeSelf)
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

        // Nothing is written while both objects already match the desired state.
        if (need_enable_state == false && need_disable_state == false)
        {
            return;
        }

        if (selected_obj != null)
            selected_obj.SetActive(should_be_enabled);
        if (deselected_obj != null)
            deselected_obj.SetActive(!should_be_enabled);        
    }

    public void SetSelectedDefault(int default_idx)
    {
        m_cur_selection = default_idx;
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
