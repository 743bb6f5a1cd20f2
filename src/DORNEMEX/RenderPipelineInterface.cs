using UnityEngine;
using DORNEMEX; 

namespace DORNEMEX
{
/// <summary>
/// A glue layer between the "DORNEMEX" stuff here and the renderpipeline. 
/// </summary>
public class RenderPipelineInterface
{
    /// <summary>
    /// Glue function called from the renderpipeline surrounding logging
    /// </summary>
    private static void log(DORNEMEXRenderPipeline.LogLevel _level, string msg)
    {
        // Messages are only forwarded in the editor; outside it every level is dropped.
        if(Policy.IsEditor())
        {
            switch(_level)
            {
                case DORNEMEXRenderPipeline.LogLevel.ERROR: UnityEngine.Debug.LogError(msg); break;
                case DORNEMEXRenderPipeline.LogLevel.WARNING: UnityEngine.Debug.LogWarning(msg); break;
                case DORNEMEXRenderPipeline.LogLevel.INFO: UnityEngine.Debug.Log(msg); break;
            }
        }
    }

    /// <summary>
    /// Glue function called from the renderpipeline surrounding getting various globals set up correctly for the shaders
    /// </summary>
    private static ShaderGlobalGameplayInput shader_inputs()
    {
        // Before physics starts, fogRamp stays 1 and simulationTime keeps its default of 0.
        ShaderGlobalGameplayInput sgi = default(ShaderGlobalGameplayInput); 
        sgi.gameTime = Time.time; 
        sgi.fogRamp = 1.0f; 
        DORNEMEXGameMaster master = DORNEMEXGameMaster.TryGlobal();
        if (master != null)
        {
            if (master.HasPhysicsStarted())
            {
                int tick = master.GetPhysicsPacket().gameinfo.tick;
                // Assumes 60 physics ticks per second, e.g. tick 3000 gives 50 seconds.
                sgi.simulationTime = (float)((double)tick / 60);

                // compute fog ramp. To test this in play, either set the qualifier_set_time to 0 
                // or play a race that doesnt have autostart, set the game to green and wait around for
                // a perfect ramp from fog to no fog.  actual race fog ramp is 25s where as the qualifying 
                // ramp is 60s. 
                PhysType.RaceMode mode = PhysDLL.GetRaceMode();
                float qualifier_set_time = (mode == PhysType.RaceMode.RM_RACE) ? 25 : 60;
                // The ramp stays 0 for the first 600 ticks (10 s), then climbs to 1 over 25 s in a
                // race or 60 s otherwise; in a race tick 1350 gives 750 / 1500 = 0.5.
                sgi.fogRamp = Mathf.Clamp01((tick - 600) / (60 * qualifier_set_time));
            }
        }

        // A missing time-of-day toggle counts as day.
        TimeOfDayToggle timeOfDay = TimeOfDayToggle.GetGlobal();
        if (timeOfDay != null && timeOfDay.GetCurrentTimeOfDay() != EventData.TimeOfDay.DAY)
        {
            sgi.isNight = 1.0f;
        }
        else
        {
            sgi.isNight = 0.0f;
        }

        return sgi; 
    }

    /// <summary>
    /// Upon code load it will register the callbacks so that they are available for the RenderPipeline to use when it 
    /// has loaded later
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    private static void register_callbacks()
    {
        DORNEMEXRenderPipeline.InstallLogFunction(RenderPipelineInterface.log);
        DORNEMEXRenderPipeline.InstallGameplayInputFunction(shader_inputs); 
    }
}
}
