/*
 * Drives a cut-scene camera from a Timeline. On Initialize it may replace the authored animation
 * clips with race-intro clips, creates a hidden fade helper, then clones a camera. The clone's
 * animatable part is bound to the AnimationTrack and its activatable part to a generated camera
 * ActivationTrack. Unless CutSceneSupport disables fade objects, a second generated
 * ActivationTrack puts one short clip at the tail of every animation clip and switches the fade
 * helper on there. The segment setting supplies the default parenting: story and final segments
 * attach the camera to a car, and the others leave it on the proxy. Refresh, PreSave and PostSave
 * tear this down and rebuild it, with release_camera undoing acquire_camera.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Timeline;


namespace DORNEMEX
{
	public class TimelineCameraProxy : BaseTimelineTargetProxy
	{
		#region Constants
		private const int VIEWPORT = 0;
		#endregion
		#region Enum
		/// <summary>
		/// Cut-scene segment this proxy plays. STORY_1 to STORY_3 cast to the ints 1 to 3, which
		/// get_clip_set_type_for_segment turns into story indices 0 to 2, so their order must stay
		/// fixed.
		/// </summary>
		public enum RaceIntroSegment
		{
			NONE,

			STORY_1,
			STORY_2,
			STORY_3,
			FINAL,

			INTRO,
			LONG_INTRO,
		}
		/// <summary>
		/// DEFAULT defers to get_default_parenting_data_for_segment. STATIC keeps the camera under
		/// the proxy and hands the target to the cloner only as a transform. ATTACHED parents the
		/// camera under the target object.
		/// </summary>
		public enum ParentingBehavior
		{
			DEFAULT,
			STATIC,
			ATTACHED
		}
		/// <summary>
		/// STORY_n picks active race story n-1, clamped to the stories that exist. CAR_X picks the
		/// car in position car+1, and PLAYER_0 the game master's player car or fallback car.
		/// </summary>
		public enum ParentingTarget
		{
			NONE,
			CAR_X,
			PLAYER_0,
			STORY_1,
			STORY_2,
			STORY_3
		}
        #endregion
		#region Inspector Properties
        public const RaceIntroSegment STORY_FIRST = RaceIntroSegment.STORY_1;
        public const RaceIntroSegment STORY_LAST = RaceIntroSegment.STORY_3;
		[SerializeField]
		private RaceIntroSegment m_raceIntroSegment = RaceIntroSegment.NONE;

		[System.Serializable]
		public struct ParentingData
		{
			public ParentingBehavior behavior;
			public ParentingTarget target;
			/// <summary>
			/// Zero-based position index used only by CAR_X: 0 means the car in position 1.
			/// </summary>
			public int car;
		}
		[SerializeField]
		private ParentingData m_parentingData;
		#endregion
		#region DataMembers
		/// <summary>
		/// Root of the clone made by acquire_camera; assigned only after cloning succeeds, and
		/// destroyed by release_camera.
		/// </summary>
		private GameObject m_cloned_camera_obj = null;

		/// <summary>
		/// Generated ActivationTracks owned by this proxy; each is deleted before being remade, so
		/// repeated acquire calls do not stack copies.
		/// </summary>
		private ActivationTrack m_fader_act_track = null;
		private ActivationTrack m_cam_act_track = null;

		/// <summary>
		/// Hidden child carrying a TimelineFadeObject; the fader track enabling it is what starts a
		/// fade.
		/// </summary>
		private GameObject m_fade_obj = null;
		#endregion//DataMembers
		#region Private Methods

		// So the compiler doesn't warn me about unreachable code.
		private static bool please_randomize_clips()
		{
			// Always true, so the randomizing in Initialize hinges only on
			// CutSceneSupport.disableRandomizingRaceIntroClips.
			return true;
		}

		private static int get_car_cnt()
		{
			return Overlay.OverlayHelper.GetActiveRacingCarCount();
		}

		/// <summary>
		/// Maps a 1-based position to a car index. While heats are active it uses the heat starting
		/// order, hence pos - 1; otherwise it takes the first car whose current place equals pos,
		/// and returns -1 when none matches.
		/// </summary>
		private static int find_car_by_pos(DORNEMEXPhysXProvider px, int pos, int car_count)
		{
			if(PhysDLL.HMHeatsAreActive())
			{
				return PhysDLL.HMGetCarForStartingPosition(pos - 1);
			}
			else
			{
				for(int i = 0; i < car_count; i++)
				{
					if(px.GetCarPlace(i) == pos)
					{
						return i;
					}
				}
			}
			return -1;
		}

		private static GameObject get_car_go_by_pos(DORNEMEXPhysXProvider px, int pos, int car_count)
		{
			// Clamps to 1..car_count, so position 0 becomes 1 and anything past the field becomes
			// the last car.
			pos = DORNEMEXMath.iBound(pos, 1, car_count);

			int carIndex = find_car_by_pos(px, pos, car_count);

			return px.GetCarGameObject(carIndex);
		}

		/// <summary>
		/// Used only when the inspector behavior is DEFAULT. INTRO is STATIC with the position-1
		/// car as target, so the camera stays on the proxy but is given that car's transform.
		/// LONG_INTRO falls to the default case: STATIC with no target.
		/// </summary>
		private static ParentingData get_default_parenting_data_for_segment(RaceIntroSegment ris)
		{
			ParentingData pd = new ParentingData();
			switch(ris)
			{
				case RaceIntroSegment.NONE:
					{
						pd.behavior = ParentingBehavior.STATIC;
						pd.target = ParentingTarget.NONE;
						break;
					}
				case RaceIntroSegment.STORY_1:
					{
						pd.behavior = ParentingBehavior.ATTACHED;
						pd.target = ParentingTarget.STORY_1;
						break;
					}
				case RaceIntroSegment.STORY_2:
					{
						pd.behavior = ParentingBehavior.ATTACHED;
						pd.target = ParentingTarget.STORY_2;
						break;
					}
				case RaceIntroSegment.STORY_3:
					{
						pd.behavior = ParentingBehavior.ATTACHED;
						pd.target = ParentingTarget.STORY_3;
						break;
					}
				case RaceIntroSegment.FINAL:
					{
						pd.behavior = ParentingBehavior.ATTACHED;
						pd.target = ParentingTarget.PLAYER_0;
						break;
					}
				case RaceIntroSegment.INTRO:
					{
						pd.behavior = ParentingBehavior.STATIC;
						pd.target = ParentingTarget.CAR_X;
						pd.car = 0;
						break;
					}
				default:
					{
						pd.behavior = ParentingBehavior.STATIC;
						pd.target = ParentingTarget.NONE;
						break;
					}
			}
			return pd;
		}

		/// <summary>
		/// Clamps to 0..count-1. With two active stories, STORY_3's index 2 becomes 1, so it reuses
		/// the second story.
		/// </summary>
		private static int bounded_story_idx(int story_idx)
		{
			RaceStoryManager rsm = RaceStoryManager.Instance;
			int story_cnt = rsm.GetNumActiveStories();
			return DORNEMEXMath.iBound(story_idx, 0, story_cnt - 1);
		}

		/// <summary>
		/// Returns the transform of the story's target car, or null when no story is active, so
		/// callers can fall back.
		/// </summary>
		private static Transform get_race_story_target_xf(int story_idx)
		{
			RaceStoryManager rsm = RaceStoryManager.Instance;
			if(rsm.GetNumActiveStories() > 0)
			{
				DORNEMEXPhysXProvider px = DORNEMEXPhysXProvider.GetGlobal();
				int bounded_idx = bounded_story_idx(story_idx);
				IRaceStory story = rsm.GetActiveStory(bounded_idx);
				return px.GetCarGameObject(story.GetTargetCar()).transform;
			}
			return null;
		}

		/// <summary>
		/// Resolves the target transform handed to the cloner for STATIC parenting; NONE yields
		/// null.
		/// </summary>
		private static Transform get_target_xf(ParentingData pd)
		{
			DORNEMEXPhysXProvider px = DORNEMEXPhysXProvider.GetGlobal();

			Transform xf = null;
			switch(pd.target)
			{
				case ParentingTarget.CAR_X:
					{
						int car_cnt = get_car_cnt();
						// pd.car is clamped to 0..car_cnt and then 1 is added, and
						// get_car_go_by_pos clamps again to 1..car_cnt. With 8 cars, car 20
						// becomes index 8, then position 9, then position 8.
						int car_idx = DORNEMEXMath.iBound(pd.car, 0, car_cnt);
						GameObject cargo = get_car_go_by_pos(px, car_idx + 1, car_cnt);
						if(cargo != null)
						{
							xf = cargo.transform;
						}
						break;
					}
				case ParentingTarget.PLAYER_0:
					{
						DORNEMEXGameMaster gm = DORNEMEXGameMaster.GetGlobal();
						xf = px.GetCarGameObject(gm.GetPlayerCarOrAnyCar(0)).transform;
						break;
					}
				case ParentingTarget.STORY_1:
					{
						xf = get_race_story_target_xf(0);
						break;
					}
				case ParentingTarget.STORY_2:
					{
						xf = get_race_story_target_xf(1);
						break;
					}
				case ParentingTarget.STORY_3:
					{
						xf = get_race_story_target_xf(2);
						break;
					}
				case ParentingTarget.NONE:
				default:
					{
						break;
					}
			}
			return xf;
		}

		/// <summary>
		/// The inspector data wins unless its behavior is DEFAULT; in that case the whole struct,
		/// car included, comes from the segment table.
		/// </summary>
		private ParentingData get_parenting_data()
		{
			ParentingData pd = m_parentingData;
			if(pd.behavior == ParentingBehavior.DEFAULT)
			{
				RaceIntroSegment ris = m_raceIntroSegment;
				pd = get_default_parenting_data_for_segment(ris);
			}
			return pd;
		}

		/// <summary>
		/// Picks the object the clone is parented under. It is the proxy itself except for ATTACHED
		/// with a car target, and story targets fall back to the proxy when no story is active.
		/// </summary>
		private GameObject get_parent_obj()
		{
			DORNEMEXPhysXProvider px = DORNEMEXPhysXProvider.GetGlobal();
			DORNEMEXGameMaster gm = DORNEMEXGameMaster.GetGlobal();

			ParentingData pd = get_parenting_data();
			switch(pd.behavior)
			{
				case ParentingBehavior.STATIC:
					{
						return gameObject;
					}
				case ParentingBehavior.ATTACHED:
					{
						switch(pd.target)
						{
							case ParentingTarget.NONE:
								{
									return gameObject;
								}
							case ParentingTarget.CAR_X:
								{
									int car_cnt = get_car_cnt();
									int car_idx = DORNEMEXMath.iBound(pd.car, 0, car_cnt);
									return get_car_go_by_pos(px, car_idx + 1, car_cnt);
								}
							case ParentingTarget.PLAYER_0:
								{
									return px.GetCarGameObject(gm.GetPlayerCarOrAnyCar(0));
								}
							case ParentingTarget.STORY_1:
								{
									Transform story_xf = get_race_story_target_xf(0);
									return story_xf != null ? story_xf.gameObject : gameObject;
								}
							case ParentingTarget.STORY_2:
								{
									Transform story_xf = get_race_story_target_xf(1);
									return story_xf != null ? story_xf.gameObject : gameObject;
								}
							case ParentingTarget.STORY_3:
								{
									Transform story_xf = get_race_story_target_xf(2);
									return story_xf != null ? story_xf.gameObject : gameObject;
								}
							default:
								{
									break;
								}
						}
						break;
					}
				case ParentingBehavior.DEFAULT:
				default:
					{
						return gameObject;
					}
			}

			return gameObject;
		}

		/// <summary>
		/// Creates a track named name with one default clip per clip on the proxy's AnimationTrack.
		/// It returns null only when create_track fails, and an empty track when there is no
		/// AnimationTrack.
		/// </summary>
		private T make_matching_track<T>(string name, bool span_clips) where T : TrackAsset, new()
		{
			float fade_time = VSFade.FadeDuration();
			float black_time = TimelineFadeObject.GetWaitTime();
			T track = create_track<T>(name);
			if(track != null)
			{
				AnimationTrack anim_trk = find_proxy_child<AnimationTrack>();
				if(anim_trk != null)
				{
					IEnumerable<TimelineClip> clips = anim_trk.GetClips();
					foreach(TimelineClip anim_clip in clips)
					{
						TimelineClip clip = track.CreateDefaultClip();
						if(span_clips)
						{
							// Covers a tail window of fade plus black time. An animation clip at 2
							// s lasting 5 s, with a 0.5 s fade and a 0.66 s wait, gets a clip from
							// 5.84 s to 7 s.
							clip.start = anim_clip.start + anim_clip.duration - fade_time - black_time;
							clip.duration = fade_time + black_time;
						}
						else
						{
							// Camera activation mirrors the animation clips exactly, so the clone
							// is active only while a shot plays.
							clip.start = anim_clip.start;
							clip.duration = anim_clip.duration;
						}
					}
				}
				return track;
			}
			return null;
		}

		/// <summary>
		/// Builds the clone and rebinds the tracks. The parent comes from get_parent_obj, and a
		/// target transform from get_target_xf is passed only for STATIC behavior.
		/// </summary>
		private void acquire_camera()
		{
			ParentingData pd = get_parenting_data();
			Transform target_xf = pd.behavior == ParentingBehavior.STATIC ? get_target_xf(pd) : null;

			// Parent object and target are distinct.
			GameObject clone = CutSceneCameraCloner.CloneCamera(name,
																get_parent_obj().transform,
																target_xf);
			// A failed clone returns before any track is deleted or bound.
			if(clone == null)
			{
				return;
			}

			// The clone hierarchy formats the Camera into the form [[Activatable]/[Animatable]].
			// The [Animatable] GameObject is bound to the AnimationTrack, and the
			// [Activatable] GameObject is bound to a matching ActivationTrack.
			delete_all_tracks_of_type<ActivationTrack>();

			GameObject anim_clone = CutSceneCameraCloner.GetAnimatableClone(clone);
			GameObject app_clone = CutSceneCameraCloner.GetActivatableClone(clone);

			bind_object_to_timeline<AnimationTrack>(anim_clone);

			// Deleting the old track first keeps repeated acquire calls from leaving orphan
			// tracks.
			if(m_cam_act_track != null)
			{
				delete_track(m_cam_act_track);
				m_cam_act_track = null;
			}
			m_cam_act_track = make_matching_track<ActivationTrack>("CameraActivation", false);
			bind_object_to_timeline(m_cam_act_track, app_clone);

			if(!CutSceneSupport.disableCameraFadeObjects)
			{
				if(m_fader_act_track != null)
				{
					delete_track(m_fader_act_track);
					m_fader_act_track = null;
				}
				m_fader_act_track = make_matching_track<ActivationTrack>("FaderActivation", true);
                // The fader track is still created but left unbound when there is no fade helper.
                if((m_fader_act_track != null) && (m_fade_obj != null))
                {
                    bind_object_to_timeline(m_fader_act_track, m_fade_obj);
                }
			}

			m_cloned_camera_obj = clone;
		}

		/// <summary>
		/// Reverses acquire_camera: unbinds both track types, deletes the two generated tracks and
		/// destroys the clone. The AnimationTrack itself is kept.
		/// </summary>
		private void release_camera()
		{
			unbind_tracks_in_timeline<AnimationTrack>();
			unbind_tracks_in_timeline<ActivationTrack>();

			if(m_fader_act_track != null)
			{
				delete_track(m_fader_act_track);
				m_fader_act_track = null;
			}
			if(m_cam_act_track != null)
			{
				delete_track(m_cam_act_track);
				m_cam_act_track = null;
			}

			if(m_cloned_camera_obj != null)
			{
				DestroyImmediate(m_cloned_camera_obj);
			}
		}

		/// <summary>
		/// INTRO and FINAL have fixed clip sets. For stories, the set depends on where the story's
		/// target car is running, with the field split into thirds.
		/// </summary>
		private static RaceIntroClipLibrary.ClipSetType get_clip_set_type_for_segment(RaceIntroSegment seg)
		{
			switch(seg)
			{
				case RaceIntroSegment.INTRO:
					{
						return RaceIntroClipLibrary.ClipSetType.INTRO;
					}
				case RaceIntroSegment.FINAL:
					{
						return RaceIntroClipLibrary.ClipSetType.FINAL;
					}
				default:
					{
						break;
					}
			}

			// STORY_1..STORY_3 become story indices 0..2. A story number beyond the active stories
			// gives INVALID, which leaves the authored clips in place.
			int story_with_pack = (int)seg - 1;
			if(story_with_pack < RaceStoryManager.Instance.GetNumActiveStories())
			{
				IRaceStory story = RaceStoryManager.Instance.GetActiveStory(story_with_pack);
				if(story != null)
				{
					DORNEMEXPhysXProvider px = DORNEMEXPhysXProvider.GetGlobal();
					int car = story.GetTargetCar();
					int place = px.GetCarPlace(car);
					// With 12 cars a third is 4: places below 4 give FRONT_PACK, 4 to 7 give
					// MID_PACK, and 8 and up give REAR_PACK.
					int forth_of_pack = get_car_cnt() / 3;
					if(place < forth_of_pack)
					{
						return RaceIntroClipLibrary.ClipSetType.FRONT_PACK;
					}
					else if(place < forth_of_pack * 2)
					{
						return RaceIntroClipLibrary.ClipSetType.MID_PACK;
					}
					else
					{
						return RaceIntroClipLibrary.ClipSetType.REAR_PACK;
					}
				}
			}

			return RaceIntroClipLibrary.ClipSetType.INVALID;
		}

		/// <summary>
		/// Replaces each authored clip on the AnimationTrack with a clip from CutSceneManager for
		/// the segment's set. The new clip keeps the original's start, duration and
		/// removeStartOffset, and the original is then deleted.
		/// </summary>
		private void set_race_intro_clips()
		{
			RaceIntroClipLibrary.ClipSetType cst = get_clip_set_type_for_segment(m_raceIntroSegment);
			if(cst != RaceIntroClipLibrary.ClipSetType.INVALID)
			{
				AnimationTrack anim_trk = find_proxy_child<AnimationTrack>();
				if(anim_trk != null)
				{
					IEnumerable<TimelineClip> clips = anim_trk.GetClips();
					foreach(TimelineClip anim_clip in clips)
					{
						AnimationClip rand_anim_clip = CutSceneManager.Instance.GetRaceIntroClip(cst);
						TimelineClip clip = anim_trk.CreateClip(rand_anim_clip);
						clip.start = anim_clip.start;
						clip.duration = anim_clip.duration;

						AnimationPlayableAsset anim_asset = anim_clip.asset as AnimationPlayableAsset;
						AnimationPlayableAsset rand_anim_asset = clip.asset as AnimationPlayableAsset;
						if(anim_asset != null && rand_anim_asset != null)
						{
							rand_anim_asset.removeStartOffset = anim_asset.removeStartOffset;
						}

						get_timeline().DeleteClip(anim_clip);
					}
				}
			}
		}
		#endregion
		#region Unity Methods
		/// <summary>
		/// Removes only the fader track here; the camera track and clone are left to
		/// PrepForDestruction.
		/// </summary>
		private void OnDestroy()
		{
			if(m_fader_act_track != null)
			{
				delete_track(m_fader_act_track);
			}
		}
		#endregion
		#region Public Methods
		public RaceIntroSegment GetRaceIntroSegment()
		{
			return m_raceIntroSegment;
		}

		public AnimationTrack GetAnimationTrack()
		{
			return find_proxy_child<AnimationTrack>();
		}

		#region Track Methods
		public override TrackTypeFlags GetRequiredTracks()
		{
			return TrackTypeFlags.ANIMATION;
		}
		#endregion//TrackMethods
		#region Control Flow Methods
		/// <summary>
		/// Order matters. Clips are swapped first because make_matching_track copies the
		/// AnimationTrack's clip timings, and the fade helper must exist before acquire_camera
		/// binds the fader track.
		/// </summary>
		public override void Initialize()
		{
			if(please_randomize_clips() && !CutSceneSupport.disableRandomizingRaceIntroClips)
			{
				if(m_raceIntroSegment != RaceIntroSegment.NONE)
				{
					set_race_intro_clips();
				}
			}
			if(m_fade_obj == null)
			{
				// Created inactive so that the fader ActivationTrack enabling it triggers
				// TimelineFadeObject.OnEnable and with it the fade.
				m_fade_obj = new GameObject("Camera Fade Helper");
				m_fade_obj.transform.SetParent(transform);
				m_fade_obj.SetActive(false);

				m_fade_obj.AddComponent<TimelineFadeObject>().Initialize();
			}

			acquire_camera();
		}

		public override void PrepForDestruction()
		{
			// Destroys the fade helper before release_camera deletes the fader track.
			if(m_fade_obj != null)
			{
				DestroyImmediate(m_fade_obj);
				m_fade_obj = null;
			}

            release_camera(); 
        }

		/// <summary>
		/// Releases, rescans the bound tracks, then reacquires, leaving the fade helper as it is.
		/// </summary>
		public override void Refresh()
		{
			release_camera();
			find_bound_tracks();
			acquire_camera();
		}

		/// <summary>
		/// Saving happens with no clone, generated tracks or helper present. PostSave rebuilds them
		/// through Initialize, which may pick different intro clips.
		/// </summary>
		public override void PreSave()
		{
			PrepForDestruction();
		}

		public override void PostSave()
		{
			Initialize();
		}
		#endregion//ControlFlow
		#endregion//Public
	}
}
