/*
 * Defines the serializable character description, made of an outfit definition, outfit and hat
 * material indices and head direction. It can load it from a JSON file, a JSON string or a
 * persona, and write it to a file. Every JSON loader swallows exceptions and returns null on
 * failure, so callers must check the result. Helpers also map between a UI selection position and
 * the stored index, through label pairs or plain int arrays.
 */
using System;
using System.IO;
using DORNEMEX.UI.TextureBuilder;
using Newtonsoft.Json;
using UnityEngine;

namespace DORNEMEX.CharacterManager
{
	// these just make setting the material index in the UI a little easier
	public struct CC_LabelMapPair
	{
	  public int idx;
	  public string label;
	  public CC_LabelMapPair(int index, string our_label)
	  {
	    idx = index;
	    label = our_label;
	  }
	}

	static public class CharacterStateConsts
	{
		/// <summary>
		/// Maps a position to its stored index, and an out-of-range position throws; e.g. with
		/// pairs {5,"a"},{2,"b"}, selection 1 gives 2.
		/// </summary>
		public static int convert_selection_to_array_idx( int idx, CC_LabelMapPair[] array )
		{
			return array[idx].idx;
		}

		public static int convert_selection_to_array_idx( int idx, int[] array )
		{
			return array[idx];
		}

		/// <summary>
		/// Reverse lookup returning the first position holding idx, or -1; with the pairs above, 5
		/// gives 0 and 7 gives -1.
		/// </summary>
		public static int convert_array_idx_to_selection( int idx, CC_LabelMapPair[] array )
		{
	    for (int i = 0 ; i < array.Length ; ++i)
	    {
				if (array[i].idx == idx)
				{
					return i;
				}
			}
	    return -1;
		}

		public static int convert_array_idx_to_selection( int idx, int[] array )
		{
	    for (int i = 0 ; i < array.Length ; ++i)
	    {
				if (array[i] == idx)
				{
					return i;
				}
			}
	    return -1;
		}
	}
		
	[Serializable]
	public class CharacterState
	{
		public TextureBuilder.OutfitDefinition outfit_def;

		public int OutfitMatIdx;
		public int HatMatIdx;
		public bool HeadIsForward = true;

		public CharacterState()
		{
			outfit_def = new TextureBuilder.OutfitDefinition();

			OutfitMatIdx = 0;
			HatMatIdx = 0;
    }

		public static CharacterState GetDefaultCharacter()
		{
			var retVal = new CharacterState();

			return retVal;
		}

		public static CharacterState LoadCharacterStateFromFile(string path)
		{
			CharacterState cs = null;

			if (File.Exists(path))
			{
				try
				{
					string file_contents = File.ReadAllText(path);
					// Read and parse errors both end in null, and a missing file returns null
					// without a read.
					cs = JsonConvert.DeserializeObject<CharacterState>(file_contents, new JsonSerializerSettings{TypeNameHandling = TypeNameHandling.None});
				}
				catch (Exception)
				{
				}
			}
			
			return cs;
		}

		public static bool is_custom_driver( IPersona persona )
		{
		    return persona.assetId == PersonaId.CUSTOM_PLAYER_ID || persona.assetId == PersonaId.CAREER_PERSONA_ID;
		}
		public static CharacterState LoadCharacterStateFromIPersona(IPersona persona)
		{
			// Custom and career drivers take the career state; preset personas parse their preset,
			// which is null if parsing fails; any other persona gets defaults.
			if (is_custom_driver(persona))
			{
				return GameState.CareerCharacterState.GetCharacterState();
			}

			if (persona.characterPreset != null)
			{
				return LoadCharacterStateFromString(persona.characterPreset.ToString());
			}
			
			return GetDefaultCharacter();
		}

		public static CharacterState LoadCharacterStateFromString(string input_string)
		{
			CharacterState cs = null;

			try
			{
				cs = JsonConvert.DeserializeObject<CharacterState>(input_string, new JsonSerializerSettings{TypeNameHandling = TypeNameHandling.None});
			}
			catch (Exception)
			{
			}

			return cs;
		}

		public static bool WriteCharacterStateToFile(CharacterState d, string path)
		{
			try
			{
				// Writes with type names embedded, while the loaders read with
				// TypeNameHandling.None; any serialization or IO exception returns false.
				string file_text = JsonConvert.SerializeObject(d, Formatting.Indented, new JsonSerializerSettings{TypeNameHandling = TypeNameHandling.All});
				File.WriteAllText(path, file_text);
				return true;
			}
			catch (Exception)
			{
			}
			return false;
		}
  }
}
