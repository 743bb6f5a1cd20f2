/*
 * Serializable ScriptableObject asset, created from the DORNEMEX/Misc Chassis Data menu, that
 * stores one chassis's cockpit, paint-kit defaults, UI animation, camera, garage placement and
 * engine audio settings. Values are edited in the Unity Inspector, where the Header attributes
 * only group fields under labels. At runtime they are read back through getter methods that return
 * each field as stored, with no checks or conversion. Value-type results such as vectors and the
 * nested structs come back as copies, while the two int arrays come back as the asset's own array
 * instances.
 */
using UnityEngine;

namespace DORNEMEX
{
	[System.Serializable]
	[CreateAssetMenu(fileName = "New Misc Chassis Data.asset", menuName = "DORNEMEX/Misc Chassis Data")]
	public class MiscChassisData : ScriptableObject
	{
		[Header("CarManager")]

		[SerializeField] GameObject m_cockpit = null;
		[SerializeField] Vector3 m_cockpitNudge = default;

		/// <summary>
		/// Stays null unless filled in the Inspector, unlike the five-element decal style array
		/// further down, so callers of GetStartingPaintkitDecalIndexes must handle null.
		/// </summary>
		[SerializeField] int[] m_startingPaintkitDecalIdx = null;
		[SerializeField] bool m_lockBackDecalsToTheSameShape = false;

		/// <summary>
		/// A pair of indexes, one for color and one for shade; with the default initializers below,
		/// every layer starts at color 0 and shade 0.
		/// </summary>
		[System.Serializable]
		public struct PaintKitColorSpecification
		{
			public int color_idx;
			public int shade_idx;
		}
		/// <summary>
		/// Base colour and three stripe colours; their getters return struct copies, so changing a
		/// returned value leaves the asset unchanged.
		/// </summary>
		[SerializeField] PaintKitColorSpecification m_baseColor = default;
		[SerializeField] PaintKitColorSpecification m_stripe1Color = default;
		[SerializeField] PaintKitColorSpecification m_stripe2Color = default;
		[SerializeField] PaintKitColorSpecification m_stripe3Color = default;
		[SerializeField] int m_carNumberFontStyle = 0;
		[SerializeField] int m_carNumberFontShear = 0;
		[SerializeField] int m_carNumberPanelSet = 0;

		[Header("UICar")]

		[SerializeField] RuntimeAnimatorController m_driver_chooser_anim = null;
		[SerializeField] RuntimeAnimatorController m_championship_anim = null;
		[SerializeField] bool m_driverKneels = false;

		[Header("DORNEMEXEngineSoundController")]

		[SerializeField] bool m_audioUsesOpenCockpitFilter = false;

		[Header("TextureBuilder")]

		[SerializeField] int[] m_startingPaintkitDecalStyles = new int[5];
		[SerializeField] int m_defaultPinStripeIdx = 1;
		/// <summary>
		/// The base layer and each of the three stripe layers has a pattern index defaulting to -1
		/// and an intensity defaulting to 3, read back in the same pairs by the getters below.
		/// </summary>
		[SerializeField] int m_basePatternIdx = -1;
		[SerializeField] int m_basePatternIntensity = 3;
		[SerializeField] int m_stripe1PatternIdx = -1;
		[SerializeField] int m_stripe1PatternIntensity = 3;
		[SerializeField] int m_stripe2PatternIdx = -1;
		[SerializeField] int m_stripe2PatternIntensity = 3;
		[SerializeField] int m_stripe3PatternIdx = -1;
		[SerializeField] int m_stripe3PatternIntensity = 3;
		[SerializeField] int m_carNumberPattern = 1; // Car number decal sticker pattern index

		/// <summary>
		/// Paint job sizes per mode default to 4096 square for live single-player, 2048 for
		/// single-player capture and 1024 for multiplayer, and each asset can change them.
		/// </summary>
		[SerializeField] Vector2Int m_singleplayerLivePaintjobResolution = new Vector2Int(4096, 4096);
		[SerializeField] Vector2Int m_singleplayerCapturePaintjobResolution = new Vector2Int(2048, 2048);
		[SerializeField] Vector2Int m_multiplayerPaintjobResolution = new Vector2Int(1024, 1024);

		[SerializeField]
		Vector3 m_uiCarCameraOffset = new Vector3(0, 0, 0);

		[SerializeField]
		Vector3 m_cameraZoomOffset = new Vector3(0, 0, 0);

		/// <summary>
		/// Zoom limits default to a symmetric range from -1.75 to 1.75 and are returned as stored.
		/// </summary>
		[SerializeField]
		float m_cameraZoomMin = -1.75f;

		[SerializeField]
		float m_cameraZoomMax = 1.75f;

		[Header("DriverSelect")]

		[SerializeField]
		Vector3 m_driverSelectPos = new Vector3(0, 0, 0);

		[SerializeField]
		Vector3 m_driverSelectRot = new Vector3(0, 0, 0);

		/// <summary>
		/// Each garage group of position, rotation and scale is read through the GetGarage getters,
		/// which return the stored values whether or not the matching override flag is set.
		/// </summary>
		[SerializeField] Vector3 m_carPos = new Vector3(0.700000f, -0.690000f, 6.24f);
		[SerializeField] Vector3 m_carRot = new Vector3(1.550000f, -175.000000f, -1.550000f);
		[SerializeField] Vector3 m_carScale = new Vector3(1.0f, 1.0f, 1.0f);

		[SerializeField] Vector3 m_carShadowPos = new Vector3(0.48f, -0.633f, 6.153f);
		[SerializeField] Vector3 m_carShadowRot = new Vector3(-0.069f, 91.741f, -1.364f);
		[SerializeField] Vector3 m_carShadowScale = new Vector3(0.48f, 1f, 0.34f);

		[SerializeField] Vector3 m_driverPos = new Vector3(0.83f, -0.7f, 4.12f);
		[SerializeField] Vector3 m_driverRot = new Vector3(-0.98f, -123f, -3.4f);
		[SerializeField] Vector3 m_driverScale = new Vector3(1.0f, 1.0f, 1.0f);

		[SerializeField] Vector3 m_driverShadowPos = new Vector3(0.75f, -0.677f, 4.271f);
		[SerializeField] Vector3 m_driverShadowRot = new Vector3(3.553f, -88.131f, 0.442f);
		[SerializeField] Vector3 m_driverShadowScale = new Vector3(0.244288f, 1.0f, 0.118000f);

		[Header("GarageSceneAtTrack")]

		[SerializeField] bool m_overrideCarPos = false;
		[SerializeField] bool m_overrideCarShadowPos = false;

		[SerializeField] bool m_overrideDriverPos = false;
		[SerializeField] bool m_overrideDriverShadowPos = false;

		/// <summary>
		/// The shake factor defaults to 1.0. The cosmetic roll stays zero unless assigned,
		/// and its getter returns it as is.
		/// </summary>
		[Header("Misc")]

		[SerializeField] float m_carShakeFactor = 1.0f;
		[SerializeField] CosmeticRollSettings m_cosmeticRoll;

		/// <summary>
		/// Engine pitch tuning made of a pitch factor range and an RPM range.
		/// </summary>
		[System.Serializable]
		public struct EngineAudioSettings
		{
			public float pitchFactorMin;
			public float pitchFactorMax;
			public float pitchFactorRpmMin;
			public float pitchFactorRpmMax;

			/// <summary>
			/// Sets all four values to 1.0; the field initializer below uses it so a new asset
			/// starts at 1.0 instead of the struct's all-zero default.
			/// </summary>
			public static EngineAudioSettings CreateDefault()
			{
				return new EngineAudioSettings
				{
					pitchFactorMin = 1.0f,
					pitchFactorMax = 1.0f,
					pitchFactorRpmMin = 1.0f,
					pitchFactorRpmMax = 1.0f,
				};
			}
		}
		[Header("Audio")]
		[SerializeField] EngineAudioSettings m_engineAudio = EngineAudioSettings.CreateDefault();


		public GameObject GetCockpit() { return m_cockpit; }
		public Vector3 GetCockpitNudge() { return m_cockpitNudge; }

		public RuntimeAnimatorController GetDriverChooserAnim() { return m_driver_chooser_anim; }
		public RuntimeAnimatorController GetChampionshipAnim() { return m_championship_anim; }

		public Vector3 GetUICarCameraOffset() { return m_uiCarCameraOffset; }
		public Vector3 GetDriverSelectPos() { return m_driverSelectPos; }
		public Vector3 GetDriverSelectRot() { return m_driverSelectRot; }
		public bool GetDriverSelectKneels() { return m_driverKneels; }

		public bool GetAudioUsesOpenCockpitFilter() { return m_audioUsesOpenCockpitFilter; }

		/// <summary>
		/// Both array getters hand out the asset's own array, so writing into it changes the values
		/// that every later caller sees.
		/// </summary>
		public int[] GetStartingPaintkitDecalStyles() { return m_startingPaintkitDecalStyles; }
		public int[] GetStartingPaintkitDecalIndexes() { return m_startingPaintkitDecalIdx; }
		public bool GetLockBackDecalsToTheSameShape() { return m_lockBackDecalsToTheSameShape; }
		public int GetDefaultPinstripeIdx() { return m_defaultPinStripeIdx;  }
		public PaintKitColorSpecification GetBaseColor() { return m_baseColor; }
		public PaintKitColorSpecification GetStripe1Color() { return m_stripe1Color; }
		public PaintKitColorSpecification GetStripe2Color() { return m_stripe2Color; }
		public PaintKitColorSpecification GetStripe3Color() { return m_stripe3Color; }
		public int GetBasePatternIdx() { return m_basePatternIdx; }
		public int GetBasePatternIntensity() { return m_basePatternIntensity; }
		public int GetStripe1PatternIdx() { return m_stripe1PatternIdx; }
		public int GetStripe1PatternIntensity() { return m_stripe1PatternIntensity; }
		public int GetStripe2PatternIdx() { return m_stripe2PatternIdx; }
		public int GetStripe2PatternIntensity() { return m_stripe2PatternIntensity; }
		public int GetStripe3PatternIdx() { return m_stripe3PatternIdx; }
		public int GetStripe3PatternIntensity() { return m_stripe3PatternIntensity; }
		public int GetCarNumberPattern() { return m_carNumberPattern; }
		public int GetCarNumberFontStyle() { return m_carNumberFontStyle; }
		/// <summary>
		/// Reads m_carNumberFontShear despite the shorter getter name.
		/// </summary>
		public int GetCarNumberShear() { return m_carNumberFontShear; }
		public int GetCarNumberPanelSet() { return m_carNumberPanelSet; }

		public Vector2Int GetSingleplayerLivePaintjobResolution() { return m_singleplayerLivePaintjobResolution; }
		public Vector2Int GetSingleplayerCapturePaintjobResolution() { return m_singleplayerCapturePaintjobResolution; }
		public Vector2Int GetMultiplayerPaintjobResolution() { return m_multiplayerPaintjobResolution; }

		public Vector3 GetCameraZoomOffset() { return m_cameraZoomOffset; }
		public float GetCameraZoomMin() { return m_cameraZoomMin; }
		public float GetCameraZoomMax() { return m_cameraZoomMax; }

		public bool GetGarageShouldOverideCarShadowPos() { return m_overrideCarShadowPos; }
		public Vector3 GetGarageCarShadowPos() { return m_carShadowPos; }
		public Vector3 GetGarageCarShadowRot() { return m_carShadowRot; }
		public Vector3 GetGarageCarShadowScale() { return m_carShadowScale; }

		public bool GetGarageShouldOverideCarPos() { return m_overrideCarPos; }
		public Vector3 GetGarageCarPos() { return m_carPos; }
		public Vector3 GetGarageCarRot() { return m_carRot; }
		public Vector3 GetGarageCarScale() { return m_carScale; }

		public bool GetGarageShouldOverideDriverShadowPos() { return m_overrideDriverShadowPos; }
		public Vector3 GetGarageDriverShadowPos() { return m_driverShadowPos; }
		public Vector3 GetGarageDriverShadowRot() { return m_driverShadowRot; }
		public Vector3 GetGarageDriverShadowScale() { return m_driverShadowScale; }

		public bool GetGarageShouldOverideDriverPos() { return m_overrideDriverPos; }
		public Vector3 GetGarageDriverPos() { return m_driverPos; }
		public Vector3 GetGarageDriverRot() { return m_driverRot; }
		public Vector3 GetGarageDriverScale() { return m_driverScale; }

		public float GetCarShakeFactor() { return m_carShakeFactor; }
		public CosmeticRollSettings GetCosmeticRollSettings() { return m_cosmeticRoll; }

		/// <summary>
		/// Returns a copy of the audio struct.
		/// </summary>
		public EngineAudioSettings GetEngineAudioSettings() { return m_engineAudio; }

		
	}
}
