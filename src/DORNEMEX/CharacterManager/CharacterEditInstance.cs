/*
 * Drives the character-editor model by forwarding appearance updates to an instance manager,
 * together with this object's animator and material manager. SetEditInstanceManager must run
 * before any animator-based call, because that is where the animator and its trigger list are
 * fetched. A side head turn is delayed: TurnHeadSide starts a short countdown, and Update counts
 * it down each frame. When the countdown ends, every known trigger is reset, the snapshot trigger
 * is set, and the head is recorded as not forward. TurnHeadFront only cancels a countdown that is
 * still running.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DORNEMEX.Utility;

namespace DORNEMEX.CharacterManager
{
    public class CharacterEditInstance : MonoBehaviour, ICharacterEditInstance
    {
        bool m_head_is_forward = true;

        MaterialManager<SkinnedMeshRenderer> m_material_manager;
        ICharacterInstanceManager m_character_instance_manager;

        const int HEAD_TURN_LAYER = 0;
        const float TURN_HEAD_DELAY = 0.2f;
        const string TRIGGER_TAKE_SNAPSHOT = "TAKE_SNAPSHOT";
        const string BOOL_ARMS_DOWN = "ARMS_DOWN";

        /// <summary>
        /// Name hashes of every Trigger parameter on the animator, collected once so all of them
        /// can be reset before a new trigger is set.
        /// </summary>
        List<int> m_animator_triggers = new List<int>();
        Animator m_animator;
        /// <summary>
        /// Seconds left before a pending side turn fires; zero means no turn is pending.
        /// </summary>
        float m_delay_turn_side;

        public void SetMaterialManager(MaterialManager<SkinnedMeshRenderer> material_manager)
        {
            m_material_manager = material_manager;
        }

        public void SetEditInstanceManager(ICharacterInstanceManager character_instance_manager)
        {
            m_character_instance_manager = character_instance_manager;
            m_animator = gameObject.GetComponent<Animator>();

            // Work around unity bug
            m_animator_triggers.Clear();
            for(int i = 0; i < m_animator.parameterCount; ++i)
            {
                if(m_animator.parameters[i].type == UnityEngine.AnimatorControllerParameterType.Trigger)
                {
                    m_animator_triggers.Add(m_animator.parameters[i].nameHash);
                }
            }

            // A new instance manager starts with no side turn pending.
            m_delay_turn_side = 0.0f;
        }

        void ICharacterEditInstance.Hide()
        {
            gameObject.SetActive(false);
        }

        void ICharacterEditInstance.Show()
        {
            gameObject.SetActive(true);
        }

        void ICharacterEditInstance.UpdateCharacter(CharacterState character_state)
        {
            UpdateCharacterParams update_params = new UpdateCharacterParams();
            {
                update_params.characterState = character_state;
                update_params.materialManager = m_material_manager;
                update_params.animator = m_animator;
            }
            m_character_instance_manager.UpdateCharacter(update_params);
        }

        void Update()
        {
            if(m_delay_turn_side > 0.0f)
            {
                m_delay_turn_side -= Time.deltaTime;

                // Example: TurnHeadSide sets 0.2, so at 60 frames per second about twelve frames
                // pass before this is reached. Clamping the countdown to zero stops it from firing
                // again on later frames.
                if(m_delay_turn_side <= 0.0f)
                {
                    m_delay_turn_side = 0.0f;
                    turn_immediate(TRIGGER_TAKE_SNAPSHOT, false);
                }
            }
        }

        void ICharacterEditInstance.ArmsDown(bool put_arms_down)
        {
            m_animator.SetBool(BOOL_ARMS_DOWN, put_arms_down);
        }

        void ICharacterEditInstance.TurnHeadSide()
        {
            m_delay_turn_side = TURN_HEAD_DELAY;
        }

        void ICharacterEditInstance.TurnHeadFront()
        {
            // Only cancels a pending side turn; it does not set the head-forward flag back, so
            // isHeadForward stays false after a side turn has completed.
            m_delay_turn_side = 0.0f;
        }

        void ICharacterEditInstance.IntroAnimation()
        {
            m_animator.Play("CharacterCreator_HeadTurnR", HEAD_TURN_LAYER, TURN_HEAD_DELAY);
        }

        bool ICharacterEditInstance.isHeadForward()
        {
            return m_head_is_forward;
        }

        void clear_cam_animator_triggers()
        {
               // Skipped when no animator has been fetched yet, which happens when
               // SetEditInstanceManager has not run.
               if( m_animator != null ) {
                   for( int ix = 0; ix < m_animator_triggers.Count; ix++ ) {
                       m_animator.ResetTrigger(m_animator_triggers[ix]);
                   }
               }
        }

        void turn_immediate(string trigger_name, bool head_is_forward)
        {
               // Clearing first stops any earlier trigger that is still pending from firing
               // together with the new one.
               clear_cam_animator_triggers();

               m_head_is_forward = head_is_forward;
               m_animator.SetTrigger(trigger_name);
        }

        UnityEngine.GameObject ICharacterEditInstance.GetGameObject()
        {
               return gameObject;
        }

        void OnDestroy()
        {
            // Assumes this object is deleted on scene change
            m_material_manager.DestroyMaterials();
            // Runs after the materials are destroyed, so the assets they used can be released.
            Resources.UnloadUnusedAssets();
        }
    }
}
