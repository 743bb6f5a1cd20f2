/*
 * Chooses a sponsor sprite for the current heat-mode stage on each enable and shows it with its
 * labels. When no sprite applies, the image and labels are hidden. Main events pick an image by
 * reverse sequence, the qualify dash uses its single sprite, and heats use their sequence index.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class VSHMSponsorDisplay : MonoBehaviour
{
    [SerializeField] Sprite[]       m_heat_images;
    [SerializeField] Sprite[]       m_main_images;
    [SerializeField] Sprite         m_qualify_dash_image;
    [SerializeField] Image          m_image_display;
    [SerializeField] TextMeshProUGUI[]
                                    m_labels;

    void init ()
    {
        // find the appropriate image
        Sprite      my_sprite = null;

        if ( PhysDLL.HMHeatsAreActive() ) {
            int                     stage_idx = PhysDLL.HMGetCurrentStageIdx();
            HeatRules.SimpleStageType
                                    stage_type = DORNEMEX.HeatHelper.GetSimpleStageType(stage_idx);
            int                     stage_seq = DORNEMEX.HeatHelper.FindStageSequenceIndex ( stage_type, stage_idx );

            if ( stage_type == HeatRules.SimpleStageType.MAIN ) {
                // Main images count back from the last main: with 3 mains, sequence 0 picks image
                // 2 and sequence 2 picks image 0. Clamping keeps out-of-range values on an end
                // image; for example, sequence -1 gives 3, which becomes the last image.
                int           main_idx = DORNEMEX.HeatHelper.GetNumberOfStagesByType(stage_type) - stage_seq - 1;
                if ( main_idx < 0 ) main_idx = 0;
                if ( main_idx >= m_main_images.Length ) main_idx = m_main_images.Length - 1; 
                my_sprite = m_main_images [ main_idx ];
            }
            else if ( stage_type == HeatRules.SimpleStageType.QUALIFY_DASH ) {
                my_sprite = m_qualify_dash_image;
            }
            else if ( stage_type == HeatRules.SimpleStageType.HEAT
                      && stage_seq >= 0 && stage_seq < m_heat_images.Length ) {
                // A heat sequence outside the heat image array leaves no sprite, which hides the
                // whole display below.
                my_sprite = m_heat_images [ stage_seq ];
            }
        }
        
        // my_sprite is also null when heats are inactive or the stage type matches none of the
        // three cases.
        if ( my_sprite == null ) {
            m_image_display.gameObject.SetActive ( false );

            for ( int i = 0; i < m_labels.Length; ++i )
                m_labels [ i ].gameObject.SetActive ( false );
        } else {
            m_image_display.gameObject.SetActive ( true );

            for ( int i = 0; i < m_labels.Length; ++i )
                m_labels [ i ].gameObject.SetActive ( true );

            m_image_display.sprite = my_sprite;
        }
    }

    void OnEnable ()
    {
        init();
    }
}
