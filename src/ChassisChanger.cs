using UnityEngine;
using EventDataTimeOfDay = DORNEMEX.EventData.TimeOfDay;
using DORNEMEX.Utility;

public class ChassisChanger : MonoBehaviour
{
    [SerializeField]
    private Texture m_day_chassis_maos;
    [SerializeField]
    private Texture m_night_chassis_maos;

    private void swap_textures(MaterialManager<MeshRenderer> mat_manager, Texture maos)
    {
        mat_manager.SwapTextureUsingSuffix("Chassis", maos, "_CombinedTex");
    }

	public void Copy( ChassisChanger other ) {
		m_day_chassis_maos = other.m_day_chassis_maos;
		m_night_chassis_maos = other.m_night_chassis_maos;
	}

	/// <summary>
	/// DAY uses the day texture, and SUNSET and NIGHT use the night one. Any other TimeOfDay
	/// leaves the textures unchanged.
	/// </summary>
	public void ModifyChassis(MaterialManager<MeshRenderer> mat_manager, EventDataTimeOfDay tod)
    {
	    switch ( tod )
	    {
		    case EventDataTimeOfDay.DAY:
		    {
			    swap_textures(mat_manager, m_day_chassis_maos);
			    break;
		    }
		    case EventDataTimeOfDay.SUNSET:
		    case EventDataTimeOfDay.NIGHT:
		    {
			    swap_textures(mat_manager, m_night_chassis_maos);
			    break;
		    }
	    }
    }
}
