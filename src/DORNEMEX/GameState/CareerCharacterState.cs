/*
 * Holds the career player character's look as a singleton and saves it to the memory card. The
 * look is an outfit material index, a hat material index and an outfit definition. The constructor
 * fills the state from a preset file in streaming assets, or from a built-in default. It then
 * registers itself and a separate snapshot object with MemCardSystem under their type names.
 * Saving and loading go through a serializable block, and each side gets a fresh OutfitDefinition
 * filled by CopyOutfitDefinition rather than sharing one. The static accessors all reach the state
 * through the singleton instance.
 */
using DORNEMEX.CharacterManager;
using DORNEMEX.Types;
using DORNEMEX.UI.TextureBuilder;
using DORNEMEX.Utility.MemCard;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using Debug = UnityEngine.Debug;

namespace DORNEMEX.GameState
{
    public class CareerCharacterState : Singleton<CareerCharacterState>, IMemCardSavable
    {
        /// <summary>
        /// The constructor passes this one number for both registrations, so changing it changes
        /// the version given for the snapshot's save data as well.
        /// </summary>
        private const int MEMCARD_VERSION = 26;

        /// <summary>
        /// Built by GetSaveDataGameYearAgnostic and expected back by NotifyLoadGameYearAgnostic;
        /// its fields mirror the member fields one for one.
        /// </summary>
        [Serializable]
        private class CharacterStateMemcardBlock
        {
            public int outfitMatIdx;
            public int hatMatIdx;
            public TextureBuilder.OutfitDefinition outfit_def;
            public bool isValid;
            public bool isDefaultCharacter;
        }
        
        private TextureBuilder.OutfitDefinition m_outfit_def;
        private int m_outfit_mat_idx;
        private int m_hat_mat_idx;
        private bool m_is_valid;

        /// <summary>
        /// Starts true, and only SetCharacterState with is_default false or a loaded block can set
        /// it false.
        /// </summary>
        private bool m_is_default_character = true;

        /// <summary>
        /// Registered as its own savable in the constructor, so the snapshot's data is saved apart
        /// from the character block.
        /// </summary>
        private CareerSnapshot m_snapshot;

        //-------------------------------------------------------------------------
        private void reset_save_data()
        {
            // Load the preset if it exists - this is only done on a fresh state, after the save has been blown away
            bool loaded_preset = false;
            // The preset is looked for in a CharacterPresets folder under the common
            // streaming-assets path, and CharacterPreset000.txt is the only file name tried.
            string path = Path.Combine(PlatformStreamingAssetsHelper.GetPath(PlatformStreamingAssetsHelper.Location.Common), "CharacterPresets");
            if (Directory.Exists(path))
            {
                string preset_file = Path.Combine(path, "CharacterPreset000.txt");
                if (File.Exists(preset_file))
                {
                    // A loaded preset still counts as the default character, and SetCharacterState
                    // also marks the state valid.
                    SetCharacterState(CharacterState.LoadCharacterStateFromFile(preset_file), /*is_default_character*/true);
                    loaded_preset = true;
                }
            }

            if (!loaded_preset)
            {
                // Used when either the folder or the preset file is missing.
                SetCharacterState(CharacterState.GetDefaultCharacter(), /*is_default_character*/true);
            }
        }

        //-------------------------------------------------------------------------
        private void set_character_state(CharacterState character_state)
        {
            // Only the look is stored here; the validity and default flags are set by the static
            // SetCharacterState that calls this.
            m_outfit_mat_idx = character_state.OutfitMatIdx;
            m_hat_mat_idx = character_state.HatMatIdx;
            m_outfit_def = new TextureBuilder.OutfitDefinition();
            m_outfit_def.CopyOutfitDefinition(character_state.outfit_def);
        }

        //-------------------------------------------------------------------------
        public CareerCharacterState()
        {
            // The state is filled from the preset or the default before this object is registered.
            reset_save_data();
            MemCardSystem.RegisterSavable(this.GetType().Name, MEMCARD_VERSION, 0, this);

            m_snapshot = new CareerSnapshot();
            MemCardSystem.RegisterSavable(m_snapshot.GetType().Name, MEMCARD_VERSION, 0, m_snapshot);
        }

        /// <summary>
        /// Nothing year-dependent is kept. Reset does nothing, load accepts any data, and get
        /// returns null.
        /// </summary>
        void IMemCardSavable.ResetSaveDataGameYearDependent()
        {

        }

        void IMemCardSavable.ResetSaveDataGameYearAgnostic()
        {
            reset_save_data();
        }

        bool IMemCardSavable.NotifyLoadGameYearDependent(System.Object data)
        {
            return true;
        }

        bool IMemCardSavable.NotifyLoadGameYearAgnostic(System.Object data)
        {
            // A null block or one of another type returns false and leaves every field as it was.
            if (data == null)
            {
                return false;
            }

            CharacterStateMemcardBlock state = data as CharacterStateMemcardBlock;
            if (state == null)
            {
                return false;
            }

            m_outfit_mat_idx = state.outfitMatIdx;
            m_hat_mat_idx = state.hatMatIdx;
            m_outfit_def = new TextureBuilder.OutfitDefinition();
            m_outfit_def.CopyOutfitDefinition(state.outfit_def);
            // Both flags come from the saved block, whereas SetCharacterState always sets the
            // state valid.
            m_is_valid = state.isValid;
            m_is_default_character = state.isDefaultCharacter;

            return true;
        }

        System.Object IMemCardSavable.GetSaveDataGameYearDependent()
        {
            return null;
        }

        System.Object IMemCardSavable.GetSaveDataGameYearAgnostic()
        {
            // A new block is built on each call, with its own OutfitDefinition copied from the
            // stored one.
            CharacterStateMemcardBlock state = new CharacterStateMemcardBlock();
            state.outfitMatIdx = m_outfit_mat_idx;
            state.hatMatIdx = m_hat_mat_idx;
            state.outfit_def = new TextureBuilder.OutfitDefinition();
            state.outfit_def.CopyOutfitDefinition(m_outfit_def);
            state.isValid = m_is_valid;
            state.isDefaultCharacter = m_is_default_character;

            return state;
        }
        List<string> IMemCardSavable.GetRequiredUniqueUnlockableIds()
        {
            return null;
        }

        /// <summary>
        /// Replaces the look, marks the state valid and records whether it is the default
        /// character.
        /// </summary>
        public static void SetCharacterState(CharacterState character_state, bool is_default)
        {
            BaseSingleton<CareerCharacterState>.Instance.set_character_state(character_state);
            BaseSingleton<CareerCharacterState>.Instance.m_is_valid = true;
            BaseSingleton<CareerCharacterState>.Instance.m_is_default_character = is_default;
        }

        public static CharacterState GetCharacterState()
        {
            // Returns a new CharacterState on each call, so changing the result does not replace
            // the stored fields.
            CharacterState state = new CharacterState();
            state.OutfitMatIdx = BaseSingleton<CareerCharacterState>.Instance.m_outfit_mat_idx;
            state.HatMatIdx = BaseSingleton<CareerCharacterState>.Instance.m_hat_mat_idx;
            state.outfit_def = new TextureBuilder.OutfitDefinition();
            state.outfit_def.CopyOutfitDefinition(BaseSingleton<CareerCharacterState>.Instance.m_outfit_def);

            return state;
        }

        public static void SetCharacterSnapshot(Texture2D snapshot)
        {
            // The snapshot object is created in the constructor. This reads the m_instance field,
            // not the Instance property used by the other accessors.
            BaseSingleton<CareerCharacterState>.m_instance.m_snapshot.SetSnapshot(snapshot);
        }

        public static Sprite GetCharacterSnapshot()
        {
            return BaseSingleton<CareerCharacterState>.m_instance.m_snapshot.GetSnapshot();
        }

        public static bool IsValid()
        {
            return BaseSingleton<CareerCharacterState>.Instance.m_is_valid;
        }

        public static bool IsDefaultCharacter()
        {
            return BaseSingleton<CareerCharacterState>.Instance.m_is_default_character;
        }

        /// <summary>
        /// A null input gives null; any other input gives a new object made by the copy
        /// constructor.
        /// </summary>
        private static TextureBuilder.SpriteFinderData copy_sfd(TextureBuilder.SpriteFinderData sfd)
        {
            if (sfd != null)
            {
                TextureBuilder.SpriteFinderData copy = new TextureBuilder.SpriteFinderData(sfd);
                return copy;
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Same pattern as copy_sfd, applied to decal panel data.
        /// </summary>
        private static TextureBuilder.DecalPanelData copy_dpd(TextureBuilder.DecalPanelData dpd)
        {
            if (dpd != null)
            {
                TextureBuilder.DecalPanelData copy = new TextureBuilder.DecalPanelData(dpd);
                return copy;
            }
            else
            {
                return null;
            }

        }
    }
}
