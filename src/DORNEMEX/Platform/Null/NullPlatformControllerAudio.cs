/*
 * Offers speaker output only. Speaker routing sends the mixer through the shared mixer manager's
 * main audio port, while controller and headphone routing leave the mixer as it is.
 */
using DORNEMEX;
using DORNEMEX.AudioSystem;
using DORNEMEX.GameState;

namespace DORNEMEX.Platform.Null
{
    public class NullPlatformControllerAudio : IPlatformControllerAudio
    {
        Settings.SpeakerOutput IPlatformControllerAudio.GetCaps()
        {
            return Settings.SpeakerOutput.SPEAKERS;
        }
        void IPlatformControllerAudio.RouteMixerToSpeakers(Mixer m)
        {
            DORNEMEXAudio.mixerManager.RouteMixerThroughMainAudioPort(m);
        }
        void IPlatformControllerAudio.RouteMixerToController(Mixer m)
        {
        }
        void IPlatformControllerAudio.RouteMixerToHeadphones(Mixer m)
        {
        }
    }
}
