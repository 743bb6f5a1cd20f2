#define FORCE_UPDATE_OCCLUSION_PARAMS
using System;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.Events;
using DORNEMEX.AudioSystem.SerializableTypes;
#if FORCE_UPDATE_OCCLUSION_PARAMS 
using System.Linq;
#endif


namespace DORNEMEX.AudioSystem
{
    public sealed class DORNEMEXRaceDayAudio
    {

        public DORNEMEXRaceDayAudio(
            List<ChassisEngineSounds> engine_sounds,
            MiscSoundSet misc_sounds,
            SurfaceSoundSet surface_sounds,
            List<ChassisTransmissionSounds> transmission_sounds)
        {
            m_all_engine_sounds = engine_sounds;
            m_all_transmission_sounds = transmission_sounds;
            m_misc_sounds = misc_sounds;
            m_surface_sounds = surface_sounds;
        }


        public static float KPH(float mps)
        {
            return Mathf.Abs(mps * 60 * 60 / 1000f);
        }


        public DORNEMEXAudioEvent CreateEngineSound(bool is_ai)
        {
            m_engine_sounds = get_sounds_for_current_chassis(m_all_engine_sounds);
            if (m_engine_sounds == null)
                return null;

            return create_audio_event(is_ai ? m_engine_sounds.AI_Engine : m_engine_sounds.Engine);
        }


        public DORNEMEXAudioEvent CreateExhaustSound(bool is_ai)
        {
            m_engine_sounds = get_sounds_for_current_chassis(m_all_engine_sounds);
            if (m_engine_sounds == null)
                return null;

            return create_audio_event(is_ai ? m_engine_sounds.AI_Exhaust : m_engine_sounds.Exhaust);
        }


        public DORNEMEXAudioEvent CreateStarterSound(bool is_ai)
        {
            return create_audio_event(m_misc_sounds.Starter);
        }


        public DORNEMEXAudioEvent CreateChaseTone(bool is_ai)
        {
            return null;
        }


        public DORNEMEXAudioEvent CreateChaseCrackle(bool is_ai)
        {
            return null;
        }


        public DORNEMEXAudioEvent CreateCockpitSnapshot(bool is_ai)
        {
            return null;
        }


        public DORNEMEXAudioEvent CreateWallReverbSnapshot()
        {
            return null;
        }


        public enum WindSoundType
        {
            FRONT,
            REAR
        }
        public DORNEMEXAudioEvent CreateWindSound(bool is_ai, WindSoundType t)
        {
            return null;
        }


        public DORNEMEXAudioEvent CreateSlipstreamSnapshot()
        {
            return null;
        }


        public DORNEMEXAudioEvent CreateAIDuckingSnapshot()
        {
            return null;
        }


        public DORNEMEXAudioEvent CreateCabinRattle()
        {
            return null;
        }


        public DORNEMEXAudioEvent CreateSuspensionSound()
        {
            return create_audio_event(m_misc_sounds.Suspension);
        }


        public DORNEMEXAudioEvent CreateSurfaceSound(SurfaceSound s, bool is_ai)
        {
            return create_audio_event((is_ai ? m_surface_sounds.AI : m_surface_sounds.Player)[(int)s].FMOD_Event);
        }


        public DORNEMEXAudioEvent CreateTransmissionSound(TransmissionSound te, bool is_ai)
        {
            if (m_transmission_sounds == null)
                m_transmission_sounds = get_sounds_for_current_chassis(m_all_transmission_sounds);
            if (m_transmission_sounds == null)
                return null;

            ChassisTransmissionSounds sounds = m_transmission_sounds;
            string path = null;
            switch (te)
            {
                case TransmissionSound.IN:
                    path = is_ai ? sounds.AI_Trans_In : sounds.Trans_In;
                    break;

                case TransmissionSound.OUT:
                    path = is_ai ? sounds.AI_Trans_Out : sounds.Trans_Out;
                    break;

                default:
                    return null;
            }
            return create_audio_event(path);
        }


        public DORNEMEXAudioEvent CreateShiftSound(bool is_ai)
        {
            if (m_transmission_sounds == null)
                return null;

            return create_audio_event(is_ai ? m_transmission_sounds.AI_Shift : m_transmission_sounds.Shift);
        }


        public DORNEMEXAudioEvent CreateCrashSound(bool is_ai)
        {
            return create_audio_event(m_misc_sounds.CrashSound);
        }


        public DORNEMEXAudioEvent CreateCrowdNoise()
        {
            return create_audio_event(m_misc_sounds.CrowdNoise);
        }


        public DORNEMEXAudioEvent CreateCrowdSnapshot()
        {
            return create_audio_event(m_misc_sounds.CrowdSnapshot);
        }


        public DORNEMEXAudioEvent CreateBassBoostSnapshot()
        {
            return create_audio_event(m_misc_sounds.BassBoostSnapshot);
        }


        private static DORNEMEXAudioEvent create_audio_event(string path)
        {

            if (String.IsNullOrEmpty(path))
                return null;

            var result = new DORNEMEXAudioEvent();
            result.CreateInstance(path, DORNEMEXAudioEvent.CallbackMode.DISABLED);

            return result;
        }

        private static bool platform_uses_lite_engine_sounds(PlatformType.Platform p)
        {
            return false;
        }


        private static T get_sounds_for_current_chassis<T>(List<T> sounds) where T : ChassisAudio
        {
            
            var chassis = DORNEMEX.Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().chassisInfo;
            var chassis_id = chassis.id;
            
            var found = sounds.Find((s) => s.ChassisID != null && s.ChassisID.id == chassis_id);
            if (found == null)
            {
                if (sounds.Count < 1)
                    return default(T);

                found = sounds[0];
            }
            return found;
        }


        private List<ChassisEngineSounds> m_all_engine_sounds = null;
        private List<ChassisTransmissionSounds> m_all_transmission_sounds = null;

        private ChassisEngineSounds m_engine_sounds = null;
        private MiscSoundSet m_misc_sounds = null;
        private SurfaceSoundSet m_surface_sounds = null;
        private ChassisTransmissionSounds m_transmission_sounds = null;
    }
}
