/*
 * Spawns a cast member for a cut scene and binds it to the proxy's tracks. The serialized name
 * selects nothing, a driver character, or a copy of a matching pre-race prop. The spawned object
 * gets the player car's uniform when one exists, is parented under the proxy, and has its Animator
 * object bound to the AnimationTrack and its root to the ActivationTrack. Initialize, Refresh and
 * PostSave all go through restart, which destroys the old member and rescans tracks before
 * spawning again.
 */
using UnityEngine;
using UnityEngine.Timeline;
using DORNEMEX.Utility;
using DORNEMEX.VictorySequenceManager;
using DORNEMEX.CharacterManager;


namespace DORNEMEX
{
	public class TimelineCharacterProxy : BaseTimelineTargetProxy
	{
		#region Constants
		private const int VIEWPORT_IDX = 0;
		#endregion
		#region Inspector Properties
		private const string NONE = "None";
		[SerializeField]
		private string m_cast_member_name = NONE;

		[HideInInspector] [SerializeField]
		private string m_base_name = "";
		#endregion
		#region Class Properties
		#endregion
		#region Data Members
		private GameObject m_cast_member_object = null;
		#endregion
		#region Private Methods
		/// <summary>
		/// Renames the proxy "base [cast]" even for None. When no object could be made (spectator
		/// mode, or no prop with that name), nothing is bound.
		/// </summary>
		private void create_cast_member()
		{
			name = string.Format("{0} [{1}]", m_base_name, m_cast_member_name);

			if(m_cast_member_name == NONE)
			{
				return; // no-op
			}
			else if(m_cast_member_name == "Driver")
			{
				create_driver();
			}
			else
			{
				create_from_prerace_objects();
			}

			if(m_cast_member_object == null)
			{
				return;
			}

			DORNEMEXGameMaster gm = DORNEMEXGameMaster.GetGlobal();
			CarList cl = CarList.GetGlobal();

			int player_car = gm.GetPlayerCarOrAnyCar(0);
			// The player's car, or a fallback car, supplies the uniform. It is set on the "L_Body"
			// slot, reusing an existing TextureSwapper if there is one.
			Texture player_uniform = CarAppearanceManager.GetCarAppearance(cl[player_car].passport.appearance_id).uniform;
			if(player_uniform != null)
			{
				TextureSwapper swapper = m_cast_member_object.GetComponent<TextureSwapper>();
				if(swapper == null)
				{
					swapper = m_cast_member_object.AddComponent<TextureSwapper>();
				}
				swapper.SetTexture("L_Body", player_uniform);
			}

			// Passing false keeps the object's local pose, so it ends up placed relative to the
			// proxy.
			m_cast_member_object.transform.SetParent(transform, false);
			// The Animator may sit on a child. That child gets the animation binding while the
			// root gets the activation binding.
			Animator anim = m_cast_member_object.GetComponentInChildren<Animator>();
			if(anim == null)
			{
				anim = m_cast_member_object.AddComponent<Animator>();
			}
			
			if(anim != null)
			{
				bind_object_to_timeline<AnimationTrack>(anim.gameObject);
				bind_object_to_timeline<ActivationTrack>(m_cast_member_object);
			}
		}

		private void create_driver()
		{
			// No driver is spawned in spectator mode, which leaves the cast member null.
			if(DORNEMEXGameMaster.GetGlobal().IsSpectatorMode())
			{
				return;
			}

			ICharacterInstance driver_char = CharacterManager.CharacterManager.CreateCharacter(CharacterType.CT_ANIM, 0);
			m_cast_member_object = driver_char.GetGameObject();
		}

		/// <summary>
		/// Clones the first direct child whose name exactly matches the cast name, leaving the
		/// original prop in place.
		/// </summary>
		private void create_from_prerace_objects()
		{
			// These are the props that VictorySequenceManager uses.
			GameObject object_prop_gob = VictorySequenceManager.VictorySequenceManager.GetPreraceObjects();
			Transform object_prop_xf = object_prop_gob.transform;
			{
				int object_prop_cnt = object_prop_xf.childCount;
				for(int i = 0; i < object_prop_cnt; i++)
				{
					GameObject child_gob = object_prop_xf.GetChild(i).gameObject;
					if(child_gob.name == m_cast_member_name)
					{
						m_cast_member_object = Instantiate(child_gob) as GameObject;
						break;
					}
				}
			}
		}

		private void destroy_cast_member()
		{
			// Tracks are unbound even when there is no object, so stale bindings do not outlive
			// the member.
			unbind_tracks_in_timeline<AnimationTrack>();
			unbind_tracks_in_timeline<ActivationTrack>();

			if(m_cast_member_object == null)
			{
				return;
			}
			DestroyImmediate(m_cast_member_object);
			m_cast_member_object = null;
		}

		private void restart()
		{
			destroy_cast_member();
			find_bound_tracks();
			if(m_cast_member_name == NONE)
			{
				return;
			}
			create_cast_member();
		}
		#endregion
		#region Unity Methods
		#endregion
		#region Public Methods
		#region Track Methods
		public override TrackTypeFlags GetRequiredTracks()
		{
			return TrackTypeFlags.ACTIVATION | TrackTypeFlags.ANIMATION;
		}
		#endregion//TrackMethods
		#region Control Flow Methods
		
		public override void Initialize()
		{
			restart();
		}

		public override void PrepForDestruction()
		{
			destroy_cast_member();
		}

		/// <summary>
		/// Stores the base name so create_cast_member can rebuild the "base [cast]" label.
		/// </summary>
		public override void SetName(string n)
		{
			m_base_name = n;
			base.SetName(n);
		}

		public override void Refresh()
		{
			restart();
		}

		public override void PreSave()
		{
			// Do not attempt to save a reference to scene data (e.g. 'Animator Controller'
			// on the Animation Component), so scrub the bindings on the tracks first.
			unbind_tracks_in_timeline<TrackAsset>();
			destroy_cast_member();
		}

		public override void PostSave()
		{
			restart();  
        }
		#endregion//ControlFlow
		#endregion//PublicMethods
	}
}
