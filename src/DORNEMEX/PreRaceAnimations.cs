/*
 * Runs the landing cutscene before a race when the cut-scene manager activates it, and can place
 * an animated driver character beside the player's car. Activate checks the cut-scene manager and
 * two switches, builds the driver only in single player and starts the cutscene. It then either
 * shortens the timeline to drop trailing camera shots or restores its clip-based length. Because
 * the timeline asset's duration mode is changed in place, each activation sets it again.
 * Deactivate destroys the driver and its light and stops the cutscene.
 */
using DORNEMEX.CharacterManager;
using DORNEMEX.Utility;
using DORNEMEX.Types;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace DORNEMEX
{    
    /// <summary>
    /// Manage pre race animations governed by cutscene manager
    /// </summary>
    public class PreRaceAnimations : Singleton<PreRaceAnimations>, ICutSceneActivator
    {        
        /// <summary>
        /// Used both as the viewport for the created character and as the player index whose car
        /// the character is attached to.
        /// </summary>
        private const int VIEWPORT = 0;
        private GameObject m_driver_anim;
        private GameObject m_character_light;
        private PlayableDirector m_director;

        /// <summary>
        /// Activate proceeds only when this returns true.
        /// </summary>
        private static bool use_prerace_animations()
        {
            return false;
        }

        /// <summary>
        /// Consulted only in single player, together with whether player 0 is a custom driver.
        /// </summary>
        private static bool skip_nonstar_driver_closeup ()
        {                      
            return false;
        }
               
        /// <summary>
        /// Creates the animated driver for the first player's car, snaps it to the terrain, applies
        /// the car's uniform texture and lights it. Returns without building anything in spectator
        /// mode.
        /// </summary>
        private void hookup_driver_anim ()
        {
			var gm = DORNEMEXGameMaster.GetGlobal();

			if (gm.IsSpectatorMode())
			{
				return;
			}

            ICharacterInstance c_instance = CharacterManager.CharacterManager.CreateCharacter (CharacterType.CT_ANIM, VIEWPORT);

            var pr_provider = DORNEMEXPhysXProvider.GetGlobal();
			int carIndex = gm.GetPlayerCar(VIEWPORT);
            Rigidbody driver_body = pr_provider.GetRigidBody (carIndex);

			// mount animobject to driver real estate      
			Transform anim_k = c_instance.GetGameObject().transform;
            // Parenting first makes the local offset below relative to the car body.
            anim_k.SetParent (driver_body.transform);        
            anim_k.localPosition = new Vector3 (-1.516f, -0.376f, -0.047f);
            
            // apply map normal / surface location
            Vector3 map_normal = anim_k.position;            
            // Casts down 10 units from 5 units above the character against the Terrain layer only,
            // ignoring triggers. On a miss, the car-relative position stays.
            map_normal.y += 5f;
            Ray stencil = new Ray (map_normal, Vector3.down);            
            RaycastHit impact;                        
            int collision_mask = 1 << LayerMask.NameToLayer ("Terrain");
            if (Physics.Raycast (stencil, out impact, 10f, collision_mask, QueryTriggerInteraction.Ignore))
            {
                map_normal = impact.point;                
				map_normal.y += 0f;
                anim_k.position = map_normal;
            }

            // The local rotation is reset after the snap, so the character takes the car body's
            // orientation.
            anim_k.localRotation = Quaternion.identity;            
            // The uniform is looked up through the car's appearance id, and the texture swap is
            // skipped when it is null.
            Texture tex = CarAppearanceManager.GetCarAppearance(CarList.GetGlobal()[carIndex].passport.appearance_id).uniform;

            if ( tex != null )
            {                
                GameObject instance = c_instance.GetGameObject();
                TextureSwapper swap_right_arm_uv = instance.GetComponent<TextureSwapper>();
                // Reuses an existing TextureSwapper so that repeated activations do not stack
                // components.
                if (swap_right_arm_uv == null)
                {
                    swap_right_arm_uv = instance.AddComponent<TextureSwapper>();
                }

                swap_right_arm_uv.SetTexture ("L_Body", tex);
            }
                        
            // The light is a child of the character so it moves with it. It is also kept in
            // m_character_light so it can be destroyed on its own.
            m_character_light = new GameObject("CharacterLight(TEMP)");            
            Light character_light = m_character_light.AddComponent<Light>();
            character_light.range = 2f;
            character_light.type = LightType.Point;
            character_light.shadows = LightShadows.None;
            character_light.intensity = 0.65f;
            m_character_light.transform.SetParent(anim_k);
            m_character_light.transform.localPosition = new Vector3(-0.144f, 1.535f, 2.18f);
            m_character_light.transform.rotation = Quaternion.identity;
            m_character_light.transform.localScale = Vector3.one;

            // Stored before the character is moved up to the car's parent. Assigning
            // Transform.parent keeps the world position, so the character stays where it was
            // placed.
            m_driver_anim = c_instance.GetGameObject ();

            // unmount from driver so driver anim can be adjusted by cutdown manager without affecting child object
            anim_k.parent = anim_k.parent.parent;            
        }

        /// <summary>
        /// Takes the field by ref and nulls it, so a second destroy_driver_anim call does nothing.
        /// </summary>
        private void destroy_object (ref GameObject obj)
        {
            if (obj != null)
            {
                UnityEngine.Object.Destroy (obj);
                obj = null;
            }
        }
        
        private void destroy_driver_anim ()
        {
            destroy_object (ref m_driver_anim);
            destroy_object (ref m_character_light);
        }

        /// <summary>
        /// Drops the last n camera shots by fixing the timeline length at the start of the nth shot
        /// from the end. Start times from every clip on every camera track are pooled and sorted:
        /// with starts 0, 3, 7 and 12 and n of 2, idx is 2 and the timeline is cut at 7. Nothing
        /// changes when n is zero or less, or when it is at least the number of clips.
        /// </summary>
        private void truncate_cutscene (int number_of_clips_to_truncate)
        {            
            int number_of_clips_to_shave = number_of_clips_to_truncate;
            if (number_of_clips_to_shave <= 0)
            {
                return;
            }

            IEnumerator<TimelineCameraProxy> proxys = CutSceneSupport.GetCameraAnimationProxys (m_director);
            
            // get the start time of all the camera shots in the cutscene
            List<double> shot_start_points = new List<double>(10);
            while (proxys.MoveNext())
            {
                TimelineCameraProxy current_clip_track = proxys.Current;                                                                
                foreach (TimelineClip clip in current_clip_track.GetAnimationTrack().GetClips ())
                {                                        
                    shot_start_points.Add(clip.start);
                }
            }

            // no mutation necessary
            if (number_of_clips_to_shave >= shot_start_points.Count)            
            {                                
                return;
            }

            // get decrement time to truncate cutscene
            shot_start_points.Sort();
            int idx = shot_start_points.Count - number_of_clips_to_shave;
            double truncate_at_time = shot_start_points [idx];   
            
            // custom fit playable duration
            TimelineAsset fitted_time_line = m_director.playableAsset as TimelineAsset;
            // The timeline asset itself is changed, so the shortened length persists until
            // untruncate_cutscene switches back to clip-based duration.
            if (fitted_time_line != null)
            {                
                fitted_time_line.durationMode = TimelineAsset.DurationMode.FixedLength;
                fitted_time_line.fixedDuration = truncate_at_time;

                CutSceneSupport.RefreshTimeline (m_director);                
            }
        }

        private void untruncate_cutscene ()
        {
            TimelineAsset fitted_time_line = m_director.playableAsset as TimelineAsset;
            if (fitted_time_line != null)
            {
                fitted_time_line.durationMode = TimelineAsset.DurationMode.BasedOnClips;
                CutSceneSupport.RefreshTimeline (m_director);
            }
        }

        void ICutSceneActivator.Activate ()
        {
            if (!CutSceneManager.isInstantiated)
            {
                return;
            }

            if (!use_prerace_animations ())
            {
                return;
            }

            if (!CutSceneManager.Instance.IsApparentlyOK ())
            {
                return;
            }

            // Multiplayer skips the driver character and always drops the last two shots.
            bool is_multiplayer = Overlay.OverlayHelper.IsMultiplayer();      
            if (!is_multiplayer)
            {                
                hookup_driver_anim ();
            }

            m_director = CutSceneManager.Instance.StartCutScene (CutSceneManager.CSType.LANDING);            
            if (is_multiplayer)
            {             
                truncate_cutscene(2);
                return;
            }

            // for developers without a real driver, truncate cutdown to land on car (skip driver closeup)
            if (skip_nonstar_driver_closeup() && !CharacterManager.CharacterManager.PlayerIsCustomDriver(0))
            {
                // Single player without a custom driver drops only the final shot.
                truncate_cutscene(1);
                return;
            }

            // Restores the full clip-based length in case an earlier activation shortened the
            // shared timeline.
            untruncate_cutscene ();
        }

        void ICutSceneActivator.Deactivate ()
        {            
            // Also works when no driver was built, since destroy_object skips null fields.
            destroy_driver_anim ();

            CutSceneManager.Instance.StopCutScene (m_director);
            m_director = null;
        }
    }
}
