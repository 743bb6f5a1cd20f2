/*
 * Writes the pending heat stage's name wrapped in the configured prefix and suffix. Once the
 * pending index reaches the stage count it writes "Event Complete", and when heats are inactive it
 * writes the fixed no-heat text. The text is set only on enable, reusing one StringBuilder
 * allocated in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DORNEMEX;
using System.Text;

public class VSHeatStageName : MonoBehaviour
{
    [SerializeField] string             m_prefix;
    [SerializeField] string             m_suffix;
    [SerializeField] string             m_noHeatText;

    [SerializeField] TextMeshProUGUI    m_text;

    StringBuilder                       m_sb;

    void Awake ()
    {
        m_sb = new StringBuilder ( 32 );
    }

    void OnEnable ()
    {
        if ( m_text != null ) {
            if ( PhysDLL.HMHeatsAreActive() ) {
                int     pending_stage = PhysDLL.HMGetPendingStageIdx();
                int     num_stages = DORNEMEX.HeatHelper.GetStageCount();

                // An index equal to the stage count means every stage is done; with 5 stages,
                // pending index 5 takes the else branch.
                if ( pending_stage < num_stages ) {
                    string  name = DORNEMEX.HeatHelper.GetStageName ( pending_stage );
                    m_sb.Length = 0;
                    m_sb.AppendFormat ( "{0}{1}{2}", m_prefix, name, m_suffix );
                    m_text.text = m_sb.ToString();
                }
                else {
                    m_sb.Length = 0;
                    m_sb.Append ( "Event Complete" );
                    m_text.text = m_sb.ToString();
                }
            }
            else {
                m_text.text = m_noHeatText;
            }
        }
    }
}
