/*
 * Shows the driver name and car-number sprite of the car focused in one viewport, and refreshes
 * only when that car changes. Both display targets are optional.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class VSFocusCarName : MonoBehaviour, IVisualRequiringViewport
{
    [SerializeField]
    TextMeshProUGUI             m_destination_text;
    [SerializeField]        
    Image                       m_destination_car_image;

    int                         m_viewport_idx;
    void IVisualRequiringViewport.SetViewportIndex( int idx ) { m_viewport_idx = idx; }

    int                         m_last_focus_car;
        
    void Start()
    {
        // -1 matches no car, so the first valid focus car always triggers a refresh.
        m_last_focus_car = -1;
    }

    void Update()
    {
        var gm = DORNEMEXGameMaster.TryGlobal();
        if (gm == null) return;

        var focus_car = gm.GetFocusCar(m_viewport_idx);
        if (focus_car == m_last_focus_car) return;

        var car_list = CarList.GetGlobal();
        // An early return here leaves m_last_focus_car unchanged, so the refresh is tried again
        // next frame.
        if (car_list == null || focus_car >= car_list.GetRacingCarCount()) return;

        if( m_destination_text != null )
            m_destination_text.text = car_list[focus_car].driver_name;

        if( m_destination_car_image != null )
            m_destination_car_image.sprite = DORNEMEX.CarAppearanceManager.GetCarAppearance(car_list[focus_car].passport.appearance_id).car_number_sprite;

        m_last_focus_car = focus_car;
    }
}
