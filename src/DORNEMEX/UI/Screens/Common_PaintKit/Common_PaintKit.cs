/*
 * Runs the car paint-kit editor screen. It builds one vertical menu of controls keyed by strings:
 * series, base paint, three stripes, up to six decal slots and the car number. It copies the
 * chosen values into a working PaintKitDefinition and asks the TextureBuilder singleton to rebuild
 * the car texture whenever a value changes. A screen handler drives it only through the named
 * messages registered in mach_init. mach_init must run first because it creates the menu entries
 * and the colour objects every later step reads, and update_car needs m_our_paint_kit_def, which
 * stays null until LoadPaintKit. Colour controls are one-element lists whose element is also
 * stored in m_color_picker_controls, so the menu, the colour picker and load_car_paint_kit all
 * edit the same object.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using TMPro;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.TextureBuilder;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.Input;
using DORNEMEX.GameState;

namespace DORNEMEX.UI.Screens.Common_PaintKit
{
	public class Common_PaintKit : AMachScreen
	{
		private const bool ALLOW_MAKE_SELECT = false;
		
		[SerializeField] private MachBasicVerticalListController m_menu_controller;
		[SerializeField] private Animator m_screen_animator = null;
		[SerializeField] private TextMeshProUGUI m_career_alt_1_text_prompt = null;
		[SerializeField] private GameObject m_decal_alt_1_button_prompt = null;
		[SerializeField] private ButtonPrompt m_decal_alt_1_mui_button_prompt = null;
		[SerializeField] private GameObject m_copy_alt_2_button_prompt = null;
		[SerializeField] private GameObject m_b_button_prompt = null;
		/// <summary>
		/// Not serialized; mach_init fetches it from the ButtonPrompt component on
		/// m_b_button_prompt, so it is null until mach_init has run.
		/// </summary>
		private ButtonPrompt m_b_mui_button_prompt = null;
		[SerializeField] private ButtonPrompt m_a_mui_button_prompt = null;
		
		[SerializeField] private VL_TitleBarPages m_title_bar = null;
		[SerializeField] private ColorPicker m_color_picker = null;
		[SerializeField] private DecalPicker m_decal_picker = null;
		[SerializeField] private SeriesMakePicker m_series_make_picker = null;

		[SerializeField] private GameObject m_change_series_selected_text = null;
		[SerializeField] private TextMeshProUGUI m_series_name = null;

		/// <summary>
		/// The camera view last chosen by update_car_cam; mach_init resets it to NONE, which means
		/// free rotation with no fixed camera target.
		/// </summary>
		private CameraViews m_future_cam_rotate_group;
		/// <summary>
		/// Set by get_screen_ready and read by get_decal_needs_mask and
		/// update_decal_placement_titles, which only flag sponsor slots in career mode.
		/// </summary>
		private bool m_career_mode = false;
		/// <summary>
		/// DECAL_1 to DECAL_6 follow the order of PK_Constants.DECAL_IDS and the decal slot indexes
		/// passed to GetCarDecalSlotInfo. NUMBER and RIM use the builder's dedicated camera
		/// positions, and NONE falls through to the free-rotation default.
		/// </summary>
		public enum CameraViews
		{
			DECAL_1 = 0,
			DECAL_2,
			DECAL_3,
			DECAL_4,
			DECAL_5,
			DECAL_6,
			RIM,
			NUMBER,
			NONE
		};

		/// <summary>
		/// init_settings_controller leaves each of these lists with exactly one element. That
		/// element is the object the menu control is built from and the same object registered in
		/// m_color_picker_controls, so each colour has one shared instance.
		/// </summary>
		private List<SeriesMakeChooserData> m_series_make = new List<SeriesMakeChooserData>();
		private List<DORNEMEXColorPickerColor> m_car_number_fill_color = new List<DORNEMEXColorPickerColor>();
		private List<DORNEMEXColorPickerColor> m_car_number_outline_color = new List<DORNEMEXColorPickerColor>();
		private List<DORNEMEXColorPickerColor> m_car_number_accent_color = new List<DORNEMEXColorPickerColor>();
		private List<DORNEMEXColorPickerColor> m_pinstripe_1_start = new List<DORNEMEXColorPickerColor>();
		private List<DORNEMEXColorPickerColor> m_pinstripe_1_end = new List<DORNEMEXColorPickerColor>();
		private List<DORNEMEXColorPickerColor> m_pinstripe_1_pattern_color = new List<DORNEMEXColorPickerColor>();
		private List<DORNEMEXColorPickerColor> m_pinstripe_2_start = new List<DORNEMEXColorPickerColor>();
		private List<DORNEMEXColorPickerColor> m_pinstripe_2_end = new List<DORNEMEXColorPickerColor>();
		private List<DORNEMEXColorPickerColor> m_pinstripe_2_pattern_color = new List<DORNEMEXColorPickerColor>();
		private List<DORNEMEXColorPickerColor> m_pinstripe_3_start = new List<DORNEMEXColorPickerColor>();
		private List<DORNEMEXColorPickerColor> m_pinstripe_3_end = new List<DORNEMEXColorPickerColor>();
		private List<DORNEMEXColorPickerColor> m_pinstripe_3_pattern_color = new List<DORNEMEXColorPickerColor>();
		private List<DORNEMEXColorPickerColor> m_base_color = new List<DORNEMEXColorPickerColor>();
		private List<DORNEMEXColorPickerColor> m_base_pattern_color = new List<DORNEMEXColorPickerColor>();

		/// <summary>
		/// One single-element list per entry in PK_Constants.DECAL_IDS. Its element is the chooser
		/// data that m_sprite_picker_controls hands out for that decal slot.
		/// </summary>
		private List<List<PaintKitSpriteChooserData>> m_decal_icon_lists = new List<List<PaintKitSpriteChooserData>>();

		/// <summary>
		/// Starting ranges for the menu switches. build_car_tables replaces them with the real
		/// counts from TextureBuilder once a paint kit is loaded.
		/// </summary>
		private const int MAX_PINSTRIPES = 50;
		private const int MAX_PATTERNS = 50;
		private const int MAX_NUMBER_PANEL_SETS = 50;
		private const int MAX_FONT_PATTERNS = 50;
		private const int MAX_FONT_CHOICE_SETS = 50;
		private const int MAX_FONT_SHEAR_SETS = 50;

		/// <summary>
		/// Maps a colour control id to its shared colour object; get_payload_has_color_swatch uses
		/// the key set to decide whether the selected row opens the colour picker.
		/// </summary>
		private Dictionary<string, DORNEMEXColorPickerColor> m_color_picker_controls = new Dictionary<string, DORNEMEXColorPickerColor>();
		/// <summary>
		/// Maps each decal control id to its chooser data; a key lookup for an id not in
		/// PK_Constants.DECAL_IDS throws, so decal handlers must only run while a decal row is
		/// selected.
		/// </summary>
		private Dictionary<string, PaintKitSpriteChooserData> m_sprite_picker_controls = new Dictionary<string, PaintKitSpriteChooserData>();

		/// <summary>
		/// Palette and shade indexes written into a stripe's end colour whenever that stripe has
		/// fewer than two colour layers.
		/// </summary>
		private const int BLACK_DEFAULT_COLOR_IDX = 22;
		private const int BLACK_DEFAULT_SHADE_IDX = 7;

		/// <summary>
		/// Holds the decal choice from just before modify_decal opens the picker, so
		/// cancel_decal_select can put it back. It is created once in init_settings_controller and
		/// then overwritten in place.
		/// </summary>
		private PaintKitSpriteChooserData m_original_decal_selected = null;

		private int m_original_color_modified_idx;
		private int m_original_shade_modified_idx;
		private int m_last_color_modified_idx;
		private int m_last_shade_modified_idx;

		/// <summary>
		/// Created in mach_init from states of m_screen_animator and played through m_anim_system
		/// on load and on transitions.
		/// </summary>
		private DORNEMEXAnimator m_paint_kit_start_offscreen;
		private DORNEMEXAnimator m_paint_kit_transition_on;
		private DORNEMEXAnimator m_paint_kit_transition_off;

		/// <summary>
		/// Working copy of the paint kit being edited. It is null until load_car_paint_kit copies
		/// the caller's definition into it, and save methods copy it out again instead of handing
		/// it over.
		/// </summary>
		private TextureBuilder.TextureBuilder.PaintKitDefinition m_our_paint_kit_def;
		/// <summary>
		/// A null id means the player's own default paint kit, saved through player state; any
		/// other id is saved to that persona's JSON file.
		/// </summary>
		private PersonaId m_persona_id;

		/// <summary>
		/// Once DontCopyCarTextureAnymore clears this, update_car returns at once and the car
		/// texture stops following menu changes; only mach_init sets it back to true.
		/// </summary>
		private bool m_update_car_with_camera = true;

		/// <summary>
		/// Moves the UI camera to a stored view. The car rotation is applied only when asked, and
		/// the camera position and rotation are always applied, each with the same immediate flag.
		/// </summary>
		private void update_cam_for_decal( CarCameraPositionInfo cam_pos_info, bool including_car_rotation, bool immediate )
		{
			UICar_ObjectAndCameraMovement movement = UICar.GetMovement();
			if( including_car_rotation )
			{
				movement.SetCarRotation( cam_pos_info.car_rotation, immediate );
			}
			movement.SetCameraPosition( cam_pos_info.cam_position, immediate );
			movement.SetCameraRotation( cam_pos_info.cam_rotation, immediate );
		}

		/// <summary>
		/// Reports whether the user currently has a custom zoom applied to the UI car camera.
		/// </summary>
		private bool get_user_cam_rotate()
		{
			return UICar.GetMovement().GetUsersCustomZoom();
		}

		/// <summary>
		/// True only in career mode when the selected row's decal slot is marked hide_for_career in
		/// the builder's slot info.
		/// </summary>
		private bool get_decal_needs_mask()
		{
			int a = get_decal_idx( m_menu_controller.GetCurrentSelectedID() );
			return m_career_mode && (TextureBuilder.TextureBuilder.Instance.GetCarDecalSlotInfo( a ).hide_for_career);
		}

		/// <summary>
		/// Picks a camera view from the selected menu id and moves the camera to it. Decal rows map
		/// to their own slot's camera, any car-number row maps to NUMBER, and every other row
		/// leaves NONE. A fixed view also clears the user's custom zoom.
		/// </summary>
		private void update_car_cam()
		{
			CameraViews new_cam_rotate_group = CameraViews.NONE;

			string current_id = m_menu_controller.GetCurrentSelectedID();
			if( current_id == PK_Constants.DECAL_IDS[0] )
			{
				new_cam_rotate_group = CameraViews.DECAL_1;
			}
			else if( current_id == PK_Constants.DECAL_IDS[1] )
			{
				new_cam_rotate_group = CameraViews.DECAL_2;
			}
			else if( current_id == PK_Constants.DECAL_IDS[2] )
			{
				new_cam_rotate_group = CameraViews.DECAL_3;
			}
			else if( current_id == PK_Constants.DECAL_IDS[3] )
			{
				new_cam_rotate_group = CameraViews.DECAL_4;
			}
			else if( current_id == PK_Constants.DECAL_IDS[4] )
			{
				new_cam_rotate_group = CameraViews.DECAL_5;
			}
			else if( current_id == PK_Constants.DECAL_IDS[5] )
			{
				new_cam_rotate_group = CameraViews.DECAL_6;
			}
			else if( current_id == "Number Fill" ||
			         current_id == "Number Accent" ||
			         current_id == "Number Outline" ||
			         current_id == "Number" ||
			         current_id == "Number Font" ||
			         current_id == "Number Style" ||
			         current_id == "Fill Pattern" ||
			         current_id == "Number Layout" )
			{
				// All eight car-number controls share one camera view, so moving between them
				// keeps the camera still.
				new_cam_rotate_group = CameraViews.NUMBER;
			}
			
			UICar_ObjectAndCameraMovement movement = UICar.GetMovement();
			
			m_future_cam_rotate_group = new_cam_rotate_group;
			switch( m_future_cam_rotate_group )
			{
				case CameraViews.DECAL_1:
					// DECAL_1 to DECAL_6 read slots 0 to 5 of the builder's decal slot info,
					// matching the enum's numeric values.
					update_cam_for_decal( TextureBuilder.TextureBuilder.Instance.GetCarDecalSlotInfo( 0 ).cam_pos, true, false );
					break;
				case CameraViews.DECAL_2:
					update_cam_for_decal( TextureBuilder.TextureBuilder.Instance.GetCarDecalSlotInfo( 1 ).cam_pos, true, false );
					break;
				case CameraViews.DECAL_3:
					update_cam_for_decal( TextureBuilder.TextureBuilder.Instance.GetCarDecalSlotInfo( 2 ).cam_pos, true, false );
					break;
				case CameraViews.DECAL_4:
					update_cam_for_decal( TextureBuilder.TextureBuilder.Instance.GetCarDecalSlotInfo( 3 ).cam_pos, true, false );
					break;
				case CameraViews.DECAL_5:
					update_cam_for_decal( TextureBuilder.TextureBuilder.Instance.GetCarDecalSlotInfo( 4 ).cam_pos, true, false );
					break;
				case CameraViews.DECAL_6:
					update_cam_for_decal( TextureBuilder.TextureBuilder.Instance.GetCarDecalSlotInfo( 5 ).cam_pos, true, false );
					break;
				case CameraViews.NUMBER:
					update_cam_for_decal( TextureBuilder.TextureBuilder.Instance.GetCarNumberCameraPos(), true, false );
					break;
				// RIM uses the tyre camera position; the id mapping above never assigns RIM, so
				// only a direct assignment of m_future_cam_rotate_group would reach it.
				case CameraViews.RIM:
					update_cam_for_decal( TextureBuilder.TextureBuilder.Instance.GetCarTireCameraPos(), true, false );
					break;
				// NONE: the car starts rotating again and the camera position and rotation go back
				// to zero offsets.
				default:
					movement.StartRotatingImmediateAnim();
					movement.SetCameraPosition( Vector3.zero, false );
					movement.SetCameraRotation( Vector3.zero, false );
					break;
			}
			
			// If we're not standing still, remove the user's ability to
			// custom-zoom the camera view
			if( m_future_cam_rotate_group != CameraViews.NONE )
			{
				movement.RemoveUsersCustomZoom();
			}
		}

		private void select_up()
		{
			m_menu_controller.SelectUp();
		}
		
		private void select_down()
		{
			m_menu_controller.SelectDown();
		}
		
		/// <summary>
		/// Waits for the menu controller to finish changing the switch value before rebuilding, so
		/// update_car reads the new value rather than the old one.
		/// </summary>
		private IEnumerator select_left()
		{
			yield return m_menu_controller.SelectLeft();

			update_car();
		}
		
		private IEnumerator select_right()
		{
			yield return m_menu_controller.SelectRight();
			
			update_car();
		}

		/// <summary>
		/// Each getter reads the current payload of one menu control by id; the id strings must
		/// match those given in init_settings_controller and get_screen_ready exactly.
		/// </summary>
		private int get_car_number_font_set()
		{
			return m_menu_controller.GetPayloadById<int>( "Number Font" );
		}

		private int get_car_number_font_shear()
		{
			return m_menu_controller.GetPayloadById<int>( "Number Style" );
		}
		
		private int get_car_number_pattern()
		{
			return m_menu_controller.GetPayloadById<int>( "Fill Pattern" );
		}
		
		private int get_car_panel_set()
		{
			return m_menu_controller.GetPayloadById<int>( "Number Layout" );
		}

		private DORNEMEXColorPickerColor get_car_number_fill_color()
		{
			return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>( "Number Fill" );
		}
		
		/// <summary>
		/// The outline colour comes from the "Number Accent" control and the accent colour, below,
		/// from "Number Outline". The same pairing is used in init_settings_controller and
		/// load_car_paint_kit, so all three places must change together.
		/// </summary>
		private DORNEMEXColorPickerColor get_car_number_outline_color()
		{
			return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>( "Number Accent" );
		}
		
		private DORNEMEXColorPickerColor get_car_number_accent_color()
		{
			return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>( "Number Outline" );
		}
		
		/// <summary>
		/// The Paint Scheme payload is -1 for no stripe scheme, otherwise an index into the
		/// builder's pinstripe sprites.
		/// </summary>
		private int get_pinstripe()
		{
			return m_menu_controller.GetPayloadById<int>( "Paint Scheme" );
		}
		
		private int get_base_pattern()
		{
			return m_menu_controller.GetPayloadById<int>( "Base Pattern" );
		}
		
		private int get_pinstripe_1_pattern()
		{
			return m_menu_controller.GetPayloadById<int>( "Stripe 1 Pattern" );
		}
		
		private int get_pinstripe_2_pattern()
		{
			return m_menu_controller.GetPayloadById<int>( "Stripe 2 Pattern" );
		}
		
		private int get_pinstripe_3_pattern()
		{
			return m_menu_controller.GetPayloadById<int>( "Stripe 3 Pattern" );
		}

		private DORNEMEXColorPickerColor get_pinstripe_1_start()
		{
			return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>( "Stripe 1 Start" );
		}
		
		private DORNEMEXColorPickerColor get_pinstripe_1_end()
		{
			return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>( "Stripe 1 End" );
		}
		
		private DORNEMEXColorPickerColor get_pinstripe_1_pattern_color()
		{
			return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>( "Stripe 1 Pattern Color" );
		}
		
		private DORNEMEXColorPickerColor get_pinstripe_2_start()
		{
			return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>( "Stripe 2 Start" );
		}
		
		private DORNEMEXColorPickerColor get_pinstripe_2_end()
		{
			return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>( "Stripe 2 End" );
		}
		
		private DORNEMEXColorPickerColor get_pinstripe_2_pattern_color()
		{
			return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>( "Stripe 2 Pattern Color" );
		}
		
		private DORNEMEXColorPickerColor get_pinstripe_3_start()
		{
			return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>( "Stripe 3 Start" );
		}
		
		private DORNEMEXColorPickerColor get_pinstripe_3_end()
		{
			return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>( "Stripe 3 End" );
		}
		
		private DORNEMEXColorPickerColor get_pinstripe_3_pattern_color()
		{
			return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>( "Stripe 3 Pattern Color" );
		}
		
		private DORNEMEXColorPickerColor get_base_color()
		{
			return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>( "Base Paint Color" );
		}
		
		private DORNEMEXColorPickerColor get_base_pattern_color()
		{
			return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>( "Base Pattern Color" );
		}
		
		/// <summary>
		/// Rebuilds the whole paint-kit definition from the menu's current payloads and has the
		/// builder render it. Every path that changes a value ends here, except decal edits, which
		/// also push their single decal to the builder. It does nothing after
		/// DontCopyCarTextureAnymore.
		/// </summary>
		private void update_car()
		{
			if( !m_update_car_with_camera ) return;
			
			// Clearing first means a -1 choice leaves the stripe empty instead of keeping the
			// sprite from the previous call.
			m_our_paint_kit_def.pinstripe.ClearData();
			int i = get_pinstripe();
			if( i >= 0 )
			{
				m_our_paint_kit_def.pinstripe = TextureBuilder.TextureBuilder.Instance.GetPinstripeSpriteFinder( i );
			}

			// All four pattern slots are cleared before any is set, so a -1 pattern on any of them
			// renders as no pattern.
			m_our_paint_kit_def.base_pattern.ClearData();
			m_our_paint_kit_def.pinstripe1_pattern.ClearData();
			m_our_paint_kit_def.pinstripe2_pattern.ClearData();
			m_our_paint_kit_def.pinstripe3_pattern.ClearData();
			int p = get_base_pattern();
			if( p >= 0 )
			{
				m_our_paint_kit_def.base_pattern = TextureBuilder.TextureBuilder.Instance.GetPatternSpriteFinder( p );
			}
			
			p = get_pinstripe_1_pattern();
			if( p >= 0 )
			{
				m_our_paint_kit_def.pinstripe1_pattern = TextureBuilder.TextureBuilder.Instance.GetPatternSpriteFinder( p );
			}

			p = get_pinstripe_2_pattern();
			if( p >= 0 )
			{
				m_our_paint_kit_def.pinstripe2_pattern = TextureBuilder.TextureBuilder.Instance.GetPatternSpriteFinder( p );
			}
			
			p = get_pinstripe_3_pattern();
			if( p >= 0 )
			{
				m_our_paint_kit_def.pinstripe3_pattern = TextureBuilder.TextureBuilder.Instance.GetPatternSpriteFinder( p );
			}

			// Colours and intensities are copied unconditionally, even for stripes or patterns
			// that are hidden or unused, so the definition always mirrors every control.
			m_our_paint_kit_def.base_color = get_base_color();
			m_our_paint_kit_def.base_pattern_color = get_base_pattern_color();
			m_our_paint_kit_def.base_pattern_intensity = m_menu_controller.GetPayloadById<int>( "Base Pattern Intensity" );

			m_our_paint_kit_def.pinstripe1_start = get_pinstripe_1_start();
			m_our_paint_kit_def.pinstripe1_end = get_pinstripe_1_end();
			m_our_paint_kit_def.pinstripe1_pattern_color = get_pinstripe_1_pattern_color();
			m_our_paint_kit_def.pinstripe1_pattern_intensity = m_menu_controller.GetPayloadById<int>( "Stripe 1 Pattern Intensity" );
			
			m_our_paint_kit_def.pinstripe2_start = get_pinstripe_2_start();
			m_our_paint_kit_def.pinstripe2_end = get_pinstripe_2_end();
			m_our_paint_kit_def.pinstripe2_pattern_color = get_pinstripe_2_pattern_color();
			m_our_paint_kit_def.pinstripe2_pattern_intensity = m_menu_controller.GetPayloadById<int>( "Stripe 2 Pattern Intensity" );
			
			m_our_paint_kit_def.pinstripe3_start = get_pinstripe_3_start();
			m_our_paint_kit_def.pinstripe3_end = get_pinstripe_3_end();
			m_our_paint_kit_def.pinstripe3_pattern_color = get_pinstripe_3_pattern_color();
			m_our_paint_kit_def.pinstripe3_pattern_intensity = m_menu_controller.GetPayloadById<int>( "Stripe 3 Pattern Intensity" );
			
			// The car number text comes from the "Number" control, whose element set_car_number
			// replaces whenever the text changes.
			m_our_paint_kit_def.car_number = get_car_number();
			m_our_paint_kit_def.car_number_font_style_idx = get_car_number_font_set();
			m_our_paint_kit_def.car_number_shear = get_car_number_font_shear();
			m_our_paint_kit_def.car_number_pattern = get_car_number_pattern();
			m_our_paint_kit_def.car_number_panel_set = get_car_panel_set();
			m_our_paint_kit_def.car_number_fill_color = get_car_number_fill_color();
			m_our_paint_kit_def.car_number_outline_color = get_car_number_outline_color();
			m_our_paint_kit_def.car_number_accent_color = get_car_number_accent_color();

			// Renders the texture from the filled definition; load_car_paint_kit waits one frame
			// after this before copying the result to the live texture.
			TextureBuilder.TextureBuilder.Instance.BuildCarTexture( m_our_paint_kit_def );
		}

		/// <summary>
		/// For each of the three stripe slots of the current scheme, asks the builder how many
		/// colour layers it has and whether it allows a pattern, then shows or hides that stripe's
		/// rows. It is skipped entirely when the scheme is -1, leaving hide_pinstripe_colors_mode
		/// to hide the rows.
		/// </summary>
		private void update_gradient_options()
		{
			if( get_pinstripe() >= 0 )
			{
				for( int idx = 0; idx < 3; idx++ )
				{
					int num_colors = TextureBuilder.TextureBuilder.Instance.GetCarColorLayersOfPinstripe( get_pinstripe(), idx );
					bool num_patterns = TextureBuilder.TextureBuilder.Instance.GetCarAllowPatternLayersOfPinstripe( get_pinstripe(), idx );
					setup_pinstripe_options( idx, num_colors, num_patterns );
				}
			}
		}

		/// <summary>
		/// Sets which rows of one stripe (0, 1 or 2) are visible. With zero layers every row is
		/// hidden. With one layer there is a single "Color" row and the end colour is forced to
		/// black. With two layers there are "Start Color" and end rows. Any other layer count
		/// changes only the car-number rows.
		/// </summary>
		private void setup_pinstripe_options( int pinstripe, int total_layers, bool allows_patterns )
		{
			string stripe_start_id = "Stripe 1 Start";
			string stripe_end_id = "Stripe 1 End";
			string stripe_pattern_id = "Stripe 1 Pattern";
			string stripe_pattern_color = "Stripe 1 Pattern Color";
			string stripe_pattern_intensity = "Stripe 1 Pattern Intensity";
			int stripe_pattern_idx = get_pinstripe_1_pattern();
			// The stripe's end-colour object, taken from the shared list so changes below reach
			// the menu and m_color_picker_controls.
			DORNEMEXColorPickerColor second_color = m_pinstripe_1_end[0];

			if( pinstripe == 1 )
			{
				stripe_start_id = "Stripe 2 Start";
				stripe_end_id = "Stripe 2 End";
				stripe_pattern_id = "Stripe 2 Pattern";
				stripe_pattern_color = "Stripe 2 Pattern Color";
				stripe_pattern_intensity = "Stripe 2 Pattern Intensity";
				second_color = m_pinstripe_2_end[0];
				stripe_pattern_idx = get_pinstripe_2_pattern();
			}
			else if( pinstripe == 2 )
			{
				stripe_start_id = "Stripe 3 Start";
				stripe_end_id = "Stripe 3 End";
				stripe_pattern_id = "Stripe 3 Pattern";
				stripe_pattern_color = "Stripe 3 Pattern Color";
				stripe_pattern_intensity = "Stripe 3 Pattern Intensity";
				second_color = m_pinstripe_3_end[0];
				stripe_pattern_idx = get_pinstripe_3_pattern();
			}

			// A stripe the scheme does not use loses all five of its rows.
			if( total_layers == 0 )
			{
				set_as_hidden( stripe_start_id );
				set_as_hidden( stripe_end_id );
				set_as_hidden( stripe_pattern_id );
				set_as_hidden( stripe_pattern_color );
				set_as_hidden( stripe_pattern_intensity );
			}
			else if( total_layers == 1 )
			{
				// Titles are 1-based: stripe slot 0 is shown as "1)".
				m_menu_controller.SetTitle( stripe_start_id, (pinstripe + 1).ToString() + ")<pos=25%>Color" );
				set_as_visible( stripe_start_id );
				set_as_hidden( stripe_end_id );

				if( allows_patterns )
				{
					set_as_visible( stripe_pattern_id );
					// A chosen pattern that does not force its own colour needs a fill colour. A
					// pattern that forces colour needs an intensity instead. No pattern (-1) needs
					// neither.
					if( stripe_pattern_idx >= 0 && !TextureBuilder.TextureBuilder.Instance.PatternForcesColor( stripe_pattern_idx ) )
					{
						set_as_visible( stripe_pattern_color );
						set_as_hidden( stripe_pattern_intensity );
					}
					else
					{
						set_as_hidden( stripe_pattern_color );
						if( stripe_pattern_idx >= 0 && TextureBuilder.TextureBuilder.Instance.PatternForcesColor( stripe_pattern_idx ) )
						{
							set_as_visible( stripe_pattern_intensity );
						}
						else
						{
							set_as_hidden( stripe_pattern_intensity );
						}
					}
				}
				else
				{
					set_as_hidden( stripe_pattern_id );
					set_as_hidden( stripe_pattern_color );
					set_as_hidden( stripe_pattern_intensity );
				}

				// Resets the hidden end colour to the black default in place, so a single-colour
				// stripe does not carry a stale end colour into update_car.
				second_color.color_idx = BLACK_DEFAULT_COLOR_IDX;
				second_color.shading_idx = BLACK_DEFAULT_SHADE_IDX;
				second_color.rainbow_color = false;
			}
			else if( total_layers == 2 )
			{
				m_menu_controller.SetTitle( stripe_start_id, (pinstripe + 1).ToString() + ")<pos=25%>Start Color" );
				set_as_visible( stripe_start_id );
				set_as_visible( stripe_end_id );
				if( allows_patterns )
				{
					set_as_visible( stripe_pattern_id );
					if( stripe_pattern_idx >= 0 && !TextureBuilder.TextureBuilder.Instance.PatternForcesColor( stripe_pattern_idx ) )
					{
						set_as_visible( stripe_pattern_color );
						set_as_hidden( stripe_pattern_intensity );
					}
					else
					{
						set_as_hidden( stripe_pattern_color );
						if( stripe_pattern_idx >= 0 && TextureBuilder.TextureBuilder.Instance.PatternForcesColor( stripe_pattern_idx ) )
						{
							set_as_visible( stripe_pattern_intensity );
						}
						else
						{
							set_as_hidden( stripe_pattern_intensity );
						}
					}
				}
				else
				{
					set_as_hidden( stripe_pattern_id );
					set_as_hidden( stripe_pattern_color );
					set_as_hidden( stripe_pattern_intensity );
				}
			}

			// The three car-number colour rows are made visible on every call, whatever the stripe
			// layout.
			set_as_visible( "Number Fill" );
			set_as_visible( "Number Accent" );
			set_as_visible( "Number Outline" );
		}

		/// <summary>
		/// Backs the "GetPayloadById" request; it only reads integer payloads.
		/// </summary>
		private int get_payload_by_id( string id )
		{
			return m_menu_controller.GetPayloadById<int>( id );
		}

		/// <summary>
		/// A null or empty text hides the A-button prompt instead of showing a blank one.
		/// </summary>
		private void set_a_button_text( string text )
		{
			if( text != null && text != "" )
			{
				m_a_mui_button_prompt.SetButtonPromptText( text );
				m_a_mui_button_prompt.gameObject.SetActive( true );
			}
			else
			{
				m_a_mui_button_prompt.gameObject.SetActive( false );
			}
		}
		
		/// <summary>
		/// Sets the alt-1 prompt to the current decal layout and the number of layouts for the
		/// selected slot. Example: builder panel set index 1 with 3 styles gives "Decal
		/// Layout[2/3]". A slot with no sprite finder gives "Decal Layout[-/3]", and a null chooser
		/// leaves the prompt unchanged.
		/// </summary>
		private void update_alt_1_decal_button( PaintKitSpriteChooserData our_sprite_picker )
		{
			int decal_idx = get_decal_idx( m_menu_controller.GetCurrentSelectedID() );
			if( our_sprite_picker != null )
			{
				if( our_sprite_picker.sfd != null )
				{
					m_decal_alt_1_mui_button_prompt.SetButtonPromptText( "Decal Layout[" + (TextureBuilder.TextureBuilder.Instance.GetPanelSetIdx()+1) + "/" + TextureBuilder.TextureBuilder.Instance.GetCarTotalDecalStyles( decal_idx ) + "]" );
				}
				else
				{
					m_decal_alt_1_mui_button_prompt.SetButtonPromptText( "Decal Layout[-/" + TextureBuilder.TextureBuilder.Instance.GetCarTotalDecalStyles( decal_idx ) + "]" );
				}
			}
		}

		/// <summary>
		/// Opens the decal picker for the selected slot at the selected row's screen height,
		/// starting on the style the builder reports for that slot.
		/// </summary>
		private IEnumerator popup_decal_picker()
		{
			PaintKitSpriteChooserData our_sprite_picker = m_sprite_picker_controls[m_menu_controller.GetCurrentSelectedID()];
			int decal_idx = get_decal_idx( m_menu_controller.GetCurrentSelectedID() );
			int cur_set = TextureBuilder.TextureBuilder.Instance.GetCarDecalStyleFromPanel( decal_idx );
			update_alt_1_decal_button( our_sprite_picker );
			yield return m_decal_picker.Show( our_sprite_picker, cur_set, m_menu_controller.GetSelectVisualPosition().y );
		}
		
		/// <summary>
		/// Same inputs as popup_decal_picker, but redraws the already-open picker with the
		/// builder's new set or style instead of opening it.
		/// </summary>
		private void switch_decal_sets()
		{
			PaintKitSpriteChooserData our_sprite_picker = m_sprite_picker_controls[m_menu_controller.GetCurrentSelectedID()];
			int decal_idx = get_decal_idx( m_menu_controller.GetCurrentSelectedID() );
			int cur_set = TextureBuilder.TextureBuilder.Instance.GetCarDecalStyleFromPanel( decal_idx );
			update_alt_1_decal_button( our_sprite_picker );
			m_decal_picker.ChangeDecalSets( our_sprite_picker, cur_set, m_menu_controller.GetSelectVisualPosition().y, m_anim_system );
		}

		/// <summary>
		/// Before opening the picker, copies the slot's current sprite finder, sprite and panel set
		/// into m_original_decal_selected for cancel_decal_select. It then points the builder at
		/// the decal's own set, or at the builder's current set when the decal has none (null or
		/// set below 0).
		/// </summary>
		private IEnumerator modify_decal()
		{
			int decal_idx = get_decal_idx( m_menu_controller.GetCurrentSelectedID() );
			PaintKitSpriteChooserData sel_data = m_sprite_picker_controls[m_menu_controller.GetCurrentSelectedID()];
			m_original_decal_selected.sfd = sel_data.sfd;
			m_original_decal_selected.sprite = sel_data.sprite;
			m_original_decal_selected.panel_set = sel_data.panel_set;
			int cur_set = (sel_data.sfd != null && sel_data.sfd.set >= 0) ? sel_data.sfd.set : (TextureBuilder.TextureBuilder.Instance.GetCurrentDecalSet());
			int cur_panel_set = sel_data.panel_set;
			TextureBuilder.TextureBuilder.Instance.SetCurrentDecalSetAndPanelSet( decal_idx, cur_set, cur_panel_set, true );
			yield return popup_decal_picker();
		}
		
		/// <summary>
		/// Restores the slot to the choice saved by modify_decal, both in the chooser data and in
		/// m_our_paint_kit_def.decals, and pushes that one decal back to the builder. It hides the
		/// picker only after this, then resets the B prompt to "Exit".
		/// </summary>
		private IEnumerator cancel_decal_select( )
		{
			PaintKitSpriteChooserData our_sprite_picker = m_sprite_picker_controls[m_menu_controller.GetCurrentSelectedID()];
			if( our_sprite_picker != null )
			{
				our_sprite_picker.sfd = m_original_decal_selected.sfd;
				int decal_idx = get_decal_idx( m_menu_controller.GetCurrentSelectedID() );
				m_our_paint_kit_def.decals[decal_idx].sfd_set = m_original_decal_selected.sfd.set;
				m_our_paint_kit_def.decals[decal_idx].sfd_idx_in_set = m_original_decal_selected.sfd.idx_in_set;
				m_our_paint_kit_def.decals[decal_idx].panel_set = m_original_decal_selected.panel_set;
				TextureBuilder.TextureBuilder.Instance.SetOneCarDecal( get_decal_idx( m_menu_controller.GetCurrentSelectedID() ), m_our_paint_kit_def.decals[decal_idx] );
				set_decal_sprite_data( m_menu_controller.GetCurrentSelectedID(), m_original_decal_selected.sfd );
			}
			yield return m_decal_picker.HideDecals(false);
			m_b_mui_button_prompt.SetButtonPromptText( "Exit" );
		}

		/// <summary>
		/// Closes the picker first, then copies the decal already stored in
		/// m_our_paint_kit_def.decals into the chooser and the builder. It relies on
		/// save_decal_slot having written the picked decal there while the user browsed.
		/// </summary>
		private IEnumerator accept_decal_select( )
		{
			int decal_slot_idx = get_decal_idx( m_menu_controller.GetCurrentSelectedID() );

			yield return m_decal_picker.HideDecals(true);
			m_b_mui_button_prompt.SetButtonPromptText( "Exit" );
			set_decal_sprite_data( m_menu_controller.GetCurrentSelectedID(), m_our_paint_kit_def.decals[decal_slot_idx] );
			TextureBuilder.TextureBuilder.Instance.SetOneCarDecal( get_decal_idx( m_menu_controller.GetCurrentSelectedID() ), m_our_paint_kit_def.decals[decal_slot_idx] );
		}
		
		/// <summary>
		/// Returns the position of the id in PK_Constants.DECAL_IDS, or -1 for any non-decal id.
		/// </summary>
		private int get_decal_idx( string control_name )
		{
			for( int idx = 0; idx < PK_Constants.DECAL_IDS.Length; idx++ )
			{
				if( control_name == PK_Constants.DECAL_IDS[idx] )
				{
					return idx;
				}
			}
			return -1;
		}

		/// <summary>
		/// Stores the picker's highlighted decal as the selected slot's decal. It replaces the
		/// definition entry with a new DecalPanelData stamped with the builder's current panel set,
		/// updates the chooser name and the alt-1 prompt, pushes the decal to the builder and then
		/// rebuilds the whole car. The rebuild runs even when the slot has no chooser.
		/// </summary>
		private void save_decal_slot()
		{
			string current_id = m_menu_controller.GetCurrentSelectedID();
			PaintKitSpriteChooserData our_sprite_picker = m_sprite_picker_controls[m_menu_controller.GetCurrentSelectedID()];
			
			if( our_sprite_picker != null )
			{
				MachDecalListDataElement selected_decal = m_decal_picker.GetSelectedPayload();
				our_sprite_picker.name = selected_decal.GetLabel();

				int decal_slot_idx = get_decal_idx( current_id );

				m_our_paint_kit_def.decals[decal_slot_idx] = new TextureBuilder.TextureBuilder.DecalPanelData( selected_decal.decal );
				m_our_paint_kit_def.decals[decal_slot_idx].panel_set = TextureBuilder.TextureBuilder.Instance.GetPanelSetIdx();
				
				set_decal_sprite_data( m_menu_controller.GetCurrentSelectedID(), selected_decal.decal.sfd );

				update_alt_1_decal_button( our_sprite_picker );

				TextureBuilder.TextureBuilder.Instance.SetOneCarDecal( get_decal_idx( m_menu_controller.GetCurrentSelectedID() ), m_our_paint_kit_def.decals[decal_slot_idx] );
			}

			update_car();
		}
		
		/// <summary>
		/// Advances the builder to the slot's next decal style, redraws the open picker and saves,
		/// so the car shows the new layout at once.
		/// </summary>
		private void switch_decal_style()
		{
			int decal_style_idx = get_decal_idx( m_menu_controller.GetCurrentSelectedID() );
			TextureBuilder.TextureBuilder.Instance.NextCarDecalStyle( decal_style_idx );
			
			switch_decal_sets();
			save_decal_slot();
		}
		
		/// <summary>
		/// next_decal_set and prev_decal_set follow the same order: change the builder's set,
		/// redraw the picker, then save the highlighted decal into the slot.
		/// </summary>
		private void next_decal_set()
		{
			TextureBuilder.TextureBuilder.Instance.NextDecalSet();
		
			switch_decal_sets();
			save_decal_slot();
		}
		
		private void prev_decal_set()
		{
			TextureBuilder.TextureBuilder.Instance.PrevDecalSet();
		
			switch_decal_sets();
			save_decal_slot();
		}

		/// <summary>
		/// Opens the series/make picker at the selected row's height, starting from the kit's
		/// current chassis and manufacturer.
		/// </summary>
		private IEnumerator popup_make_series_picker()
		{
			yield return m_series_make_picker.Show( m_menu_controller.GetSelectVisualPosition().y, m_our_paint_kit_def.chassis, m_our_paint_kit_def.manufacturer );
		}

		/// <summary>
		/// Back may only step back inside the picker; the picker is hidden and the B prompt reset
		/// only once it reports that picking is done.
		/// </summary>
		private IEnumerator cancel_series_select( )
		{
			yield return m_series_make_picker.BackButtonPressed();
			if( m_series_make_picker.DonePicking() )
			{
				yield return m_series_make_picker.HideSeries();
				m_b_mui_button_prompt.SetButtonPromptText( "Exit" );
			}
		}
		
		/// <summary>
		/// Accept may advance the picker to another step; the B prompt returns to "Exit" only when
		/// picking is done, and the picker itself is not hidden here.
		/// </summary>
		private IEnumerator accept_series_select( )
		{
			yield return m_series_make_picker.AcceptButtonPressed();
			if( m_series_make_picker.DonePicking() )
			{
				m_b_mui_button_prompt.SetButtonPromptText( "Exit" );
			}
		}

		/// <summary>
		/// Moves the colour picker to the selected row's height, keeping its x and z, then lets it
		/// edit the row's shared colour object.
		/// </summary>
		private IEnumerator modify_paint_color()
		{
			Vector3 color_picker_pos = m_color_picker.transform.position;
			color_picker_pos.y = m_menu_controller.GetSelectVisualPosition().y;
			m_color_picker.transform.position = color_picker_pos;

			yield return m_color_picker.ModifyPaintColor( m_color_picker_controls[m_menu_controller.GetCurrentSelectedID()] );
		}
		
		/// <summary>
		/// Copies the picker's colour into the selected row's shared colour object, so the menu
		/// control sees it too, and rebuilds the car.
		/// </summary>
		private void update_color()
		{
			DORNEMEXColorPickerColor our_color = m_color_picker.GetColor();
			m_color_picker_controls[m_menu_controller.GetCurrentSelectedID()].CopyColor( our_color );

			update_car();
		}

		/// <summary>
		/// The four predicates below tell the handler which editor the selected row opens: text
		/// entry, decal picker, colour picker or series picker.
		/// </summary>
		private bool get_payload_has_text_entry()
		{
			return m_menu_controller.GetCurrentSelectedID() == "Number";
		}

		private bool get_payload_has_sprite_picker()
		{
			return m_sprite_picker_controls.ContainsKey( m_menu_controller.GetCurrentSelectedID() );
		}

		private bool get_payload_has_color_swatch()
		{
			return m_color_picker_controls.ContainsKey( m_menu_controller.GetCurrentSelectedID() );
		}

		private bool get_payload_is_series_make_select()
		{
			return m_menu_controller.GetCurrentSelectedID() == "Series / Manufacturer";
		}

		/// <summary>
		/// Builds every menu control and the lookup tables that point at them. The order in
		/// vlist_subdata is the menu's display order, and its first entry becomes the initial
		/// selection. The colour lists and decal lists must be filled before the controls are
		/// created from them, and the dictionaries are registered afterwards with the same element
		/// objects.
		/// </summary>
		private void init_settings_controller()
		{
			// A fresh holder for the pre-edit decal; modify_decal overwrites its fields instead of
			// replacing the object.
			m_original_decal_selected = new PaintKitSpriteChooserData();

			PaletteType pt = PaletteType.Car;
			
			m_series_make.Clear();
			m_series_make.Add( new SeriesMakeChooserData() );

			m_car_number_fill_color.Clear();
			// Every colour starts from the same palette entry; load_car_paint_kit later overwrites
			// each one in place with the loaded kit's colours.
			m_car_number_fill_color.Add( new DORNEMEXColorPickerColor( 7, 7, pt ) );
			
			m_car_number_outline_color.Clear();
			m_car_number_outline_color.Add( new DORNEMEXColorPickerColor( 7, 7, pt ) );

			m_car_number_accent_color.Clear();
			m_car_number_accent_color.Add( new DORNEMEXColorPickerColor( 7, 7, pt ) );

			m_pinstripe_1_start.Clear();
			m_pinstripe_1_start.Add( new DORNEMEXColorPickerColor( 7, 7, pt ) );

			m_pinstripe_1_end.Clear();
			m_pinstripe_1_end.Add( new DORNEMEXColorPickerColor( 7, 7, pt ) );

			m_pinstripe_1_pattern_color.Clear();
			m_pinstripe_1_pattern_color.Add( new DORNEMEXColorPickerColor( 7, 7, pt ) );

			m_pinstripe_2_start.Clear();
			m_pinstripe_2_start.Add( new DORNEMEXColorPickerColor( 7, 7, pt ) );

			m_pinstripe_2_end.Clear();
			m_pinstripe_2_end.Add( new DORNEMEXColorPickerColor( 7, 7, pt ) );

			m_pinstripe_2_pattern_color.Clear();
			m_pinstripe_2_pattern_color.Add( new DORNEMEXColorPickerColor( 7, 7, pt ) );

			m_pinstripe_3_start.Clear();
			m_pinstripe_3_start.Add( new DORNEMEXColorPickerColor( 7, 7, pt ) );

			m_pinstripe_3_end.Clear();
			m_pinstripe_3_end.Add( new DORNEMEXColorPickerColor( 7, 7, pt ) );

			m_pinstripe_3_pattern_color.Clear();
			m_pinstripe_3_pattern_color.Add( new DORNEMEXColorPickerColor( 7, 7, pt ) );

			m_base_color.Clear();
			m_base_color.Add( new DORNEMEXColorPickerColor( 7, 7, pt ) );

			m_base_pattern_color.Clear();
			m_base_pattern_color.Add( new DORNEMEXColorPickerColor( 7, 7, pt ) );

			m_decal_icon_lists.Clear();
			for( int idx = 0; idx < PK_Constants.DECAL_IDS.Length; idx++ )
			{
				// Each decal slot starts with one empty chooser, which m_sprite_picker_controls
				// shares and set_decal_sprite_data fills on load.
				m_decal_icon_lists.Add( new List<PaintKitSpriteChooserData>() { new PaintKitSpriteChooserData() } );
			}
			
			List<MachVListSubDataElement> vlist_subdata = new List<MachVListSubDataElement>();

			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Series / Manufacturer", "Series",
				MachDataElementUtil.CreateControlNodes( m_series_make.ToArray() ),
				m_series_make[0].ToString() ) );

			vlist_subdata.Add( (MachVListSubDataElement)MachDataElementUtil.MakeVListCategory( "Base Paint" ) );
			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Base Paint Color", "Color",
				MachDataElementUtil.CreateControlNodes( m_base_color.ToArray() ),
				m_base_color[0].ToString() ) );
				
			// Pattern controls start at -1, the value update_car treats as no pattern;
			// build_car_tables later sets their real range.
			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Base Pattern", "Pattern",
				MachDataElementUtil.CreateControlNodes( -1, MAX_PATTERNS, 1 ),
				"-1" ) );
			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Base Pattern Color", "Fill",
				MachDataElementUtil.CreateControlNodes( m_base_pattern_color.ToArray() ),
				m_base_pattern_color[0].ToString() ) );
			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Base Pattern Intensity", "<pos=25%>Intensity",
				MachDataElementUtil.CreateControlNodes( 0, 10, 1 ),
				"0" ) );

			vlist_subdata.Add( (MachVListSubDataElement)MachDataElementUtil.MakeVListCategory( "Stripes Spacer" ) );
			vlist_subdata.Add( (MachVListSubDataElement)MachDataElementUtil.MakeVListCategory( "Stripes" ) );
			// Paint Scheme starts at 0 rather than -1, so before a kit is loaded the first stripe
			// scheme is selected.
			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Paint Scheme", "Style",
				MachDataElementUtil.CreateControlNodes( -1, MAX_PINSTRIPES, 1 ),
				"0" ) );
			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Stripe 1 Start", "1)<pos=25%>Color",
				MachDataElementUtil.CreateControlNodes( m_pinstripe_1_start.ToArray() ),
				m_pinstripe_1_start[0].ToString() ) );
			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Stripe 1 End", "<pos=25%>End Color",
				MachDataElementUtil.CreateControlNodes( m_pinstripe_1_end.ToArray() ),
				m_pinstripe_1_end[0].ToString() ) );
			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Stripe 1 Pattern", "<pos=25%>Pattern",
				MachDataElementUtil.CreateControlNodes( -1, MAX_PATTERNS, 1 ),
				"-1" ) );
			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Stripe 1 Pattern Color", "<pos=25%>Fill",
				MachDataElementUtil.CreateControlNodes( m_pinstripe_1_pattern_color.ToArray() ),
				m_pinstripe_1_pattern_color[0].ToString() ) );
			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Stripe 1 Pattern Intensity", "<pos=25%>Intensity",
				MachDataElementUtil.CreateControlNodes( 0, 10, 1 ),
				"0" ) );
				
			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Stripe 2 Start", "2)<pos=25%>Color",
				MachDataElementUtil.CreateControlNodes( m_pinstripe_2_start.ToArray() ),
				m_pinstripe_2_start[0].ToString() ) );
			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Stripe 2 End", "<pos=25%>End Color",
				MachDataElementUtil.CreateControlNodes( m_pinstripe_2_end.ToArray() ),
				m_pinstripe_2_end[0].ToString() ) );
			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Stripe 2 Pattern", "<pos=25%>Pattern",
				MachDataElementUtil.CreateControlNodes( -1, MAX_PATTERNS, 1 ),
				"-1" ) );
			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Stripe 2 Pattern Color", "<pos=25%>Fill",
				MachDataElementUtil.CreateControlNodes( m_pinstripe_2_pattern_color.ToArray() ),
				m_pinstripe_2_pattern_color[0].ToString() ) );
			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Stripe 2 Pattern Intensity", "<pos=25%>Intensity",
				MachDataElementUtil.CreateControlNodes( 0, 10, 1 ),
				"0" ) );
				
			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Stripe 3 Start", "3)<pos=25%>Color",
				MachDataElementUtil.CreateControlNodes( m_pinstripe_3_start.ToArray() ),
				m_pinstripe_3_start[0].ToString() ) );
			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Stripe 3 End", "<pos=25%>End Color",
				MachDataElementUtil.CreateControlNodes( m_pinstripe_3_end.ToArray() ),
				m_pinstripe_3_end[0].ToString() ) );
			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Stripe 3 Pattern", "<pos=25%>Pattern",
				MachDataElementUtil.CreateControlNodes( -1, MAX_PATTERNS, 1 ),
				"-1" ) );
			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Stripe 3 Pattern Color", "<pos=25%>Fill",
				MachDataElementUtil.CreateControlNodes( m_pinstripe_3_pattern_color.ToArray() ),
				m_pinstripe_3_pattern_color[0].ToString() ) );
			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Stripe 3 Pattern Intensity", "<pos=25%>Intensity",
				MachDataElementUtil.CreateControlNodes( 0, 10, 1 ),
				"0" ) );
				
			vlist_subdata.Add( (MachVListSubDataElement)MachDataElementUtil.MakeVListCategory( "Decals" ) );
			for( int idx = 0; idx < PK_Constants.DECAL_IDS.Length; idx++ )
			{
				// Decal rows are given no separate title here; update_decal_placement_titles names
				// them from the builder's slot info after loading.
				vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( PK_Constants.DECAL_IDS[idx],
					MachDataElementUtil.CreateControlNodes( m_decal_icon_lists[idx].ToArray() ),
					m_decal_icon_lists[idx][0].ToString() ) );
			}
				
			vlist_subdata.Add( (MachVListSubDataElement)MachDataElementUtil.MakeVListCategory( "Car Number" ) );
			// Starting text for the Number control; load_car_paint_kit replaces the whole control
			// through set_car_number.
			var number = new string[] { "XX" };
			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Number", "Number",
				MachDataElementUtil.CreateControlNodes( number ),
				number[0] ) );
			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Number Font", "Font",
				MachDataElementUtil.CreateControlNodes( 0, MAX_FONT_CHOICE_SETS, 1 ),
				"0" ) );
			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Number Style", "Style",
				MachDataElementUtil.CreateControlNodes( 0, MAX_FONT_SHEAR_SETS, 1 ),
				"0" ) );
			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Number Layout", "Layout",
				MachDataElementUtil.CreateControlNodes( 0, MAX_NUMBER_PANEL_SETS, 1 ),
				"0" ) );
			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Number Fill", "Fill",
				MachDataElementUtil.CreateControlNodes( m_car_number_fill_color.ToArray() ),
				m_car_number_fill_color[0].ToString() ) );
			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Fill Pattern", "Pattern",
				MachDataElementUtil.CreateControlNodes( 0, MAX_FONT_PATTERNS, 1 ),
				"0" ) );
			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Number Accent", "Accent",
				MachDataElementUtil.CreateControlNodes( m_car_number_outline_color.ToArray() ),
				m_car_number_outline_color[0].ToString() ) );
			vlist_subdata.Add( MachDataElementUtil.MakeVListSubDataElement( "Number Outline", "Outline",
				MachDataElementUtil.CreateControlNodes( m_car_number_accent_color.ToArray() ),
				m_car_number_accent_color[0].ToString() ) );
				
			for( int i = 0; i < 18; i++ )
			{
				vlist_subdata.Add( (MachVListSubDataElement)MachDataElementUtil.MakeVListBlankLine() );	//to fill up a page
			}
			
			// The first added element, "Series / Manufacturer", is the row the menu starts on.
			string first_option_id = ((IMachMenuButtonDisplayable)vlist_subdata[0]).GetId();
			m_menu_controller.Initialize( vlist_subdata, first_option_id, m_anim_system );


			// Registered after the menu is built, using each list's single element, so the colour
			// picker edits exactly the objects the controls display. "Number Accent" maps to the
			// outline list and "Number Outline" to the accent list, matching the getters above.
			m_color_picker_controls.Clear();
			m_color_picker_controls.Add( "Number Fill", m_car_number_fill_color[0] );
			m_color_picker_controls.Add( "Number Accent", m_car_number_outline_color[0] );
			m_color_picker_controls.Add( "Number Outline", m_car_number_accent_color[0] );
			m_color_picker_controls.Add( "Stripe 1 Start", m_pinstripe_1_start[0] );
			m_color_picker_controls.Add( "Stripe 1 End", m_pinstripe_1_end[0] );
			m_color_picker_controls.Add( "Stripe 1 Pattern Color", m_pinstripe_1_pattern_color[0] );
			m_color_picker_controls.Add( "Stripe 2 Start", m_pinstripe_2_start[0] );
			m_color_picker_controls.Add( "Stripe 2 End", m_pinstripe_2_end[0] );
			m_color_picker_controls.Add( "Stripe 2 Pattern Color", m_pinstripe_2_pattern_color[0] );
			m_color_picker_controls.Add( "Stripe 3 Start", m_pinstripe_3_start[0] );
			m_color_picker_controls.Add( "Stripe 3 End", m_pinstripe_3_end[0] );
			m_color_picker_controls.Add( "Stripe 3 Pattern Color", m_pinstripe_3_pattern_color[0] );
			m_color_picker_controls.Add( "Base Paint Color", m_base_color[0] );
			m_color_picker_controls.Add( "Base Pattern Color", m_base_pattern_color[0] );

			// Each decal id maps to its slot's single chooser in m_decal_icon_lists.
			m_sprite_picker_controls.Clear();
			for( int idx = 0; idx < PK_Constants.DECAL_IDS.Length; idx++ )
			{
				m_sprite_picker_controls.Add( PK_Constants.DECAL_IDS[idx], m_decal_icon_lists[idx][0] );
			}
		}
		/// <summary>
		/// The driver is shown and the car set rotating before the screen animates on.
		/// </summary>
		protected override IEnumerator mach_transition_on()
		{
			UICar.ShowDriver( true );

			UICar.GetMovement().StartRotatingImmediateAnim();
			yield return m_anim_system.PlayTransition( m_paint_kit_transition_on );
		}
		
		/// <summary>
		/// The driver is hidden only after the off animation has finished playing.
		/// </summary>
		protected override IEnumerator mach_transition_off()
		{
			yield return m_anim_system.PlayTransition( m_paint_kit_transition_off );

			UICar.ShowDriver( false );
		}

		/// <summary>
		/// set_as_visible and set_as_hidden act only on ids that m_title_bar reports for its page;
		/// any other id is left as it is. Each changes enabled, selectable and visible together.
		/// </summary>
		private void set_as_visible( string id )
		{
			if( m_title_bar.PageHasThisOption( id ) )
			{
				m_menu_controller.SetIsEnabledById( id, true );
				m_menu_controller.SetIsSelectableById( id, true );
				m_menu_controller.SetIsVisibleById( id, true );
			}
		}
		
		private void set_as_hidden( string id )
		{
			if( m_title_bar.PageHasThisOption( id ) )
			{
				m_menu_controller.SetIsEnabledById( id, false );
				m_menu_controller.SetIsSelectableById( id, false );
				m_menu_controller.SetIsVisibleById( id, false );
			}
		}
		
		private void hide_decals()
		{
			for( int idx = 0; idx < PK_Constants.DECAL_IDS.Length; idx++ )
			{
				set_as_hidden( PK_Constants.DECAL_IDS[idx] );
			}
		}
		
		/// <summary>
		/// Shows one row per decal slot the current car has and hides the rest. Example: with 4
		/// slots, DECAL_IDS[4] and [5] are hidden.
		/// </summary>
		private void show_decals()
		{
			for( int idx = 0; idx < PK_Constants.DECAL_IDS.Length; idx++ )
			{
				if( idx < TextureBuilder.TextureBuilder.Instance.GetTotalCarDecalSlots() )
				{
					set_as_visible( PK_Constants.DECAL_IDS[idx] );
				}
				else
				{
					set_as_hidden( PK_Constants.DECAL_IDS[idx] );
				}
			}
		}

		/// <summary>
		/// Refreshes the visibility of the Decals and Style rows for the current choices, then
		/// resets the scroll window. The base pattern rows follow the same rule as stripe patterns:
		/// fill colour for a pattern that does not force colour, intensity for one that does,
		/// neither for -1.
		/// </summary>
		private void show_decal_mode()
		{
			show_decals();

			set_as_visible( "Paint Scheme" );
			
			int p = get_base_pattern();
			if( p >= 0 && !TextureBuilder.TextureBuilder.Instance.PatternForcesColor( p ) )
			{
				set_as_visible( "Base Pattern Color" );
				set_as_hidden( "Base Pattern Intensity" );
			}
			else
			{
				set_as_hidden( "Base Pattern Color" );
				if( p >= 0 && TextureBuilder.TextureBuilder.Instance.PatternForcesColor( p ) )
				{
					set_as_visible( "Base Pattern Intensity" );
				}
				else
				{
					set_as_hidden( "Base Pattern Intensity" );
				}
			}

			// A scheme of -1 hides all fifteen stripe rows; any other scheme asks the builder
			// which stripe rows apply.
			if( get_payload_by_id( "Paint Scheme" ) == -1 )
			{
				hide_pinstripe_colors_mode();
			}
			else
			{
				show_pinstripe_colors_mode();
			}

			m_menu_controller.ResetScrollWindow();
		}

		private void show_pinstripe_colors_mode()
		{
			update_gradient_options();

			m_menu_controller.ResetScrollWindow();
		}

		private void hide_pinstripe_colors_mode()
		{
			set_as_hidden( "Stripe 1 Start" );
			set_as_hidden( "Stripe 1 End" );
			set_as_hidden( "Stripe 1 Pattern" );
			set_as_hidden( "Stripe 1 Pattern Color" );
			set_as_hidden( "Stripe 1 Pattern Intensity" );

			set_as_hidden( "Stripe 2 Start" );
			set_as_hidden( "Stripe 2 End" );
			set_as_hidden( "Stripe 2 Pattern" );
			set_as_hidden( "Stripe 2 Pattern Color" );
			set_as_hidden( "Stripe 2 Pattern Intensity" );

			set_as_hidden( "Stripe 3 Start" );
			set_as_hidden( "Stripe 3 End" );
			set_as_hidden( "Stripe 3 Pattern" );
			set_as_hidden( "Stripe 3 Pattern Color" );
			set_as_hidden( "Stripe 3 Pattern Intensity" );

			m_menu_controller.ResetScrollWindow();
		}

		/// <summary>
		/// Wraps the controller's switch-options setter: id, title, lowest value, number of values,
		/// selected value and display labels.
		/// </summary>
		private void update_switch( string menu_option_id, string menu_option_label, int min_value, int total_values, int cur_value, string[] labels )
		{
			m_menu_controller.UpdateSwitchOptions( new MachBasicVerticalListController.SwitchOptionsSetter(
				menu_option_id, menu_option_label, min_value, total_values, cur_value, labels ) );
		}

		/// <summary>
		/// Replaces the starting switch ranges with the real counts and names from the builder for
		/// the loaded car, selects the kit's current values, then sets the camera's series-specific
		/// x rotation and the chassis camera offset. It must run before load_car_paint_kit selects
		/// values, or the saved values may fall outside the old ranges.
		/// </summary>
		private void build_car_tables()
		{
			// Adds one choice to the builder's count so the scheme list also holds the blank
			// entry.
			int total_pinstripes =  TextureBuilder.TextureBuilder.Instance.GetTotalPinstripes() + 1;   //include blank entry
			m_menu_controller.SetSubControlNumberOfChoices( "Paint Scheme", total_pinstripes );

			string[] available_font_set_names = TextureBuilder.TextureBuilder.Instance.GetFontStyleSetNames(); 
			update_switch( "Number Font", "Font", 0, TextureBuilder.TextureBuilder.Instance.GetFontStyleSets(),
							m_our_paint_kit_def.car_number_font_style_idx, available_font_set_names );

			string[] available_font_shear_names = TextureBuilder.TextureBuilder.Instance.GetFontShearStyleNames(); 
			update_switch( "Number Style", "Style", 0, TextureBuilder.TextureBuilder.Instance.GetFontShearStyles(),
							m_our_paint_kit_def.car_number_shear, available_font_shear_names );


			string[] available_font_patterns = TextureBuilder.TextureBuilder.Instance.GetFontPatternNames();
			update_switch( "Fill Pattern", "Pattern", 0, TextureBuilder.TextureBuilder.Instance.GetFontTotalPatterns(),
							m_our_paint_kit_def.car_number_pattern, available_font_patterns );

			string[] available_number_panel_sets = TextureBuilder.TextureBuilder.Instance.GetNumberPanelSetNames();
			update_switch( "Number Layout", "Layout", 0, TextureBuilder.TextureBuilder.Instance.GetCurrentCarNumberPanelSets(),
							m_our_paint_kit_def.car_number_panel_set, available_number_panel_sets );


			// Example: 4 patterns gives max_patterns 5 and a starting value of 0. No patterns
			// gives max_patterns 1 and a starting value of -1, so only the blank entry exists.
			int max_patterns = TextureBuilder.TextureBuilder.Instance.GetTotalPatterns() + 1//include blank entry
								, min_available_pattern = max_patterns > 1 ? 0 : -1//blank entry if it exists, if not, there is nothing to display
								;
			string[] available_patterns = TextureBuilder.TextureBuilder.Instance.GetPatternNames();
			// All four pattern switches start at -1 and share the same count and names, so they
			// offer the same choices.
			update_switch( "Base Pattern", "Pattern", -1, max_patterns, min_available_pattern, available_patterns );

			update_switch( "Stripe 1 Pattern", "<pos=25%>Pattern", -1, max_patterns, min_available_pattern, available_patterns );
			update_switch( "Stripe 2 Pattern", "<pos=25%>Pattern", -1, max_patterns, min_available_pattern, available_patterns );
			update_switch( "Stripe 3 Pattern", "<pos=25%>Pattern", -1, max_patterns, min_available_pattern, available_patterns );

			// Lets the builder choose its decal set from the loaded kit before decal slots are
			// read.
			TextureBuilder.TextureBuilder.Instance.SelectDesiredDecalSet( m_our_paint_kit_def );

			UICar_ObjectAndCameraMovement movement = UICar.GetMovement();
			movement.SetPaintKitSeriesSpecificXRot( TextureBuilder.TextureBuilder.Instance.GetDefaultCarCameraXRot() );
			MiscChassisData misc_data = ChassisManager.GetChassisInfo( m_our_paint_kit_def.chassis ).GetMiscData();
			movement.SetCameraOffset( misc_data.GetUICarCameraOffset() );
		}

		/// <summary>
		/// Copies the kit to every series. With no persona it writes a copy to player state for all
		/// series. For a persona it writes only when running in the editor, producing one paint-kit
		/// file and one outfit file per valid league.
		/// </summary>
		private void save_car_paint_kit_to_all_series()
		{
			if( m_persona_id == null )
			{ // Default Player Paint Kit
				var saving_paint_kit_def = new TextureBuilder.TextureBuilder.PaintKitDefinition( m_our_paint_kit_def.manufacturer, m_our_paint_kit_def.chassis );
				saving_paint_kit_def.CopyPaintKitDefinition( m_our_paint_kit_def );

				GSProxy.playerState.SetPaintKitDefinitionOnAllSeries( saving_paint_kit_def );

				return;
			}

			if( Application.isEditor )
			{
				string pkdef_path = TextureBuilder.TextureBuilder.Instance.GetPersonaPaintKitDefPath( m_persona_id );
				// We will save out the new default paint kit for every season, so use the current League for comparison
				string current_leagues_string = LeagueManager.Instance.GetCurrentLeagueInfo().resourceId.ToString();
				var saving_paint_kit_def = new TextureBuilder.TextureBuilder.PaintKitDefinition( m_our_paint_kit_def.manufacturer, m_our_paint_kit_def.chassis );
				saving_paint_kit_def.CopyPaintKitDefinition( m_our_paint_kit_def );

				// For each valid league, swaps the current league's resource id in the file name
				// for that league's. Example: with current id A, a path ending
				// "\A_x_Paintjob.json" becomes "\B_x_Paintjob.json" for league B.
				LeagueManager.ForAllValidLeagues( lt => {
					var chassis = LeagueManager.GetChassisForLeague( lt );
					// Since we will be using the current League as the search string, we will also
					// be using it as the replacement when processing the current LeagueId
					string new_pkdef_path = pkdef_path.Replace( "\\" + current_leagues_string + "_", "\\" + LeagueManager.Instance.GetLeagueInfo( lt ).resourceId.ToString() + "_" );
					// Each league gets its own copy with that league's chassis and only as many
					// decals as the chassis lists starting decal indexes, validated before it is
					// serialized.
					var league_paint_kit_def = new TextureBuilder.TextureBuilder.PaintKitDefinition();
					league_paint_kit_def.CopyPaintKitDefinition( saving_paint_kit_def );
					league_paint_kit_def.chassis = chassis.id;
					league_paint_kit_def.CopyDecals( chassis.GetMiscData().GetStartingPaintkitDecalIndexes().Length, saving_paint_kit_def.decals );
					league_paint_kit_def.ValidateAfterCopy();
					if( DORNEMEXFileUtil.CanWriteFile( new_pkdef_path ) )
					{
						string pkdef_path_json = league_paint_kit_def.SerializeToJSON();
						System.IO.File.WriteAllBytes( new_pkdef_path, System.Text.Encoding.UTF8.GetBytes( pkdef_path_json ) );
					}

					// The outfit file sits beside the paint-kit file with "_Outfit.json" in place
					// of "_Paintjob.json". An existing outfit is loaded so that only its paint-kit
					// colours and decals are replaced; a missing one starts from a new definition.
					string outfit_path = new_pkdef_path.Replace( "_Paintjob.json", "_Outfit.json" );
					TextureBuilder.TextureBuilder.OutfitDefinition outfit_def = null;
					if( System.IO.File.Exists( outfit_path ) ) {
						string outfit_file_data = System.Text.Encoding.UTF8.GetString( System.IO.File.ReadAllBytes( outfit_path ) );
						outfit_def = TextureBuilder.TextureBuilder.OutfitDefinition.DeserializeFromJSON( outfit_file_data );
					}
					else {
						outfit_def = new TextureBuilder.TextureBuilder.OutfitDefinition();
					}
					outfit_def.CopyPaintKitColorsAndDecals( league_paint_kit_def );
					if( DORNEMEXFileUtil.CanWriteFile( outfit_path ) )
					{
						string json_outfit_data = outfit_def.SerializeToJSON();
						System.IO.File.WriteAllBytes( outfit_path, System.Text.Encoding.UTF8.GetBytes( json_outfit_data ) );
					}
				} );
			}
		}
		
		/// <summary>
		/// Saves a copy of the working kit: to player state when there is no persona, or to the
		/// persona's JSON file when it can be written. It then resets the change snapshot, so
		/// HaveMadeChanges reports false, and has the builder save its camera and number target
		/// textures.
		/// </summary>
		private void save_car_paint_kit()
		{
			var paint_kit = new TextureBuilder.TextureBuilder.PaintKitDefinition( m_our_paint_kit_def.manufacturer, m_our_paint_kit_def.chassis );
			paint_kit.CopyPaintKitDefinition( m_our_paint_kit_def );

			if( m_persona_id == null )
			{ // Default Player Paint Kit
				GSProxy.playerState.SetPaintKitDefinition( paint_kit );
			}
			else
			{
				string pkdef_path = TextureBuilder.TextureBuilder.Instance.GetPersonaPaintKitDefPath( m_persona_id );
				if( DORNEMEXFileUtil.CanWriteFile( pkdef_path ) )
				{
					string pkdef_path_json = paint_kit.SerializeToJSON();
					System.IO.File.WriteAllBytes( pkdef_path, System.Text.Encoding.UTF8.GetBytes( pkdef_path_json ) );
				}
			}

			// (Save new state of menu buttons for when we exit)
			m_menu_controller.SaveSnapshot();

			TextureBuilder.TextureBuilder.Instance.SaveCarPaintKitCamTargetTexture( m_our_paint_kit_def );
			TextureBuilder.TextureBuilder.Instance.SaveCarNumberTargetTexture( m_our_paint_kit_def );
		}

		/// <summary>
		/// Copies the colour index, shade and rainbow flag into the existing object instead of
		/// replacing it, so the list, the dictionary and the menu control keep sharing one
		/// instance. Nothing happens if the id maps to null.
		/// </summary>
		private void modify_paint_shade( string control_id, DORNEMEXColorPickerColor color )
		{
			DORNEMEXColorPickerColor cur_color = m_color_picker_controls[control_id];
			if( cur_color != null )
			{
				cur_color.color_idx = color.color_idx;
				cur_color.shading_idx = color.shading_idx;
				cur_color.rainbow_color = color.rainbow_color;
			}
		}

		private PaintKitSpriteChooserData get_decal_sprite_data( string control_id )
		{
			return m_sprite_picker_controls[control_id];
		}
		
		/// <summary>
		/// Sets the slot's sprite finder and the name shown for it. A null finder or a set below 0
		/// clears the name, which also clears the chooser's id and label.
		/// </summary>
		private void set_decal_sprite_data( string control_id, TextureBuilder.TextureBuilder.SpriteFinderData sprite_finder )
		{
			PaintKitSpriteChooserData psc = m_sprite_picker_controls[control_id];
			if( psc != null )
			{
				psc.sfd = sprite_finder;
				if( sprite_finder != null && sprite_finder.set >= 0 )
				{
					psc.name = m_decal_picker.GetDecalName( sprite_finder );
				}
				else
				{
					psc.name = null;
				}
			}
		}
		
		/// <summary>
		/// Builds a new sprite finder from the panel data, copies the panel set, and names the
		/// decal only when the resulting set is 0 or higher.
		/// </summary>
		private void set_decal_sprite_data( string control_id, TextureBuilder.TextureBuilder.DecalPanelData decal_panel_data )
		{
			PaintKitSpriteChooserData psc = m_sprite_picker_controls[control_id];
			if( psc != null )
			{
				psc.sfd = new TextureBuilder.TextureBuilder.SpriteFinderData( decal_panel_data );
				psc.panel_set = decal_panel_data.panel_set;
				if( decal_panel_data != null && psc.sfd.set >= 0 )
				{
					psc.name = m_decal_picker.GetDecalName( psc.sfd );
				}
				else
				{
					psc.name = null;
				}
			}
		}
		
		/// <summary>
		/// Turns a stored sprite finder back into a switch index through the builder and selects it
		/// in the menu; find_pattern_selector does the same for patterns.
		/// </summary>
		private void find_pinstripe_selector( string control_id, TextureBuilder.TextureBuilder.SpriteFinderData sprite_finder )
		{
			m_menu_controller.SetSubControlSelectedById( control_id,
				TextureBuilder.TextureBuilder.Instance.FindPinstripeSpriteIdx( m_our_paint_kit_def, sprite_finder ).ToString() );
		}
		
		private void find_pattern_selector( string control_id, TextureBuilder.TextureBuilder.SpriteFinderData sprite_finder )
		{
			m_menu_controller.SetSubControlSelectedById( control_id,
				TextureBuilder.TextureBuilder.Instance.FindPatternSpriteIdx( m_our_paint_kit_def, sprite_finder ).ToString() );
		}

		/// <summary>
		/// Titles each decal row with the builder's slot name, adding " (Sponsor)" in career mode
		/// for slots marked hide_for_career. Rows past the car's slot count read "---".
		/// </summary>
		private void update_decal_placement_titles()
		{
			for( int idx = 0; idx < PK_Constants.DECAL_IDS.Length; idx++ )
			{
				if( idx < TextureBuilder.TextureBuilder.Instance.GetTotalCarDecalSlots() )
				{
					string tag = m_career_mode && (TextureBuilder.TextureBuilder.Instance.GetCarDecalSlotInfo( idx ).hide_for_career) ? " (Sponsor)" : "";
					m_menu_controller.SetTitle( PK_Constants.DECAL_IDS[idx], TextureBuilder.TextureBuilder.Instance.GetCarDecalSlotInfo( idx ).name + tag );
				}
				else
				{
					m_menu_controller.SetTitle( PK_Constants.DECAL_IDS[idx], "---" );
				}
			}
		}

		/// <summary>
		/// Shows the chassis display name in the selected-text colour.
		/// </summary>
		private void set_make_and_series( ChassisId chassis )
		{
			m_series_name.text = ChassisManager.GetChassisInfo( chassis ).displayName;
			m_series_name.color = MachStyleSupplier.verticalListSelectedTextColor;
		}

		/// <summary>
		/// Loads a kit into the screen in a fixed order. It copies the definition, sets the car
		/// number, rebuilds the switch ranges, selects every saved value and colour, and fills the
		/// decal slots. It then sets visibility, renders the texture, plays the off-screen
		/// animation, titles the slots, resets the change snapshot, waits a frame and hands the
		/// live texture to the UI car.
		/// </summary>
		private IEnumerator load_car_paint_kit( CommonPaintKitParams paint_kit_params )
		{
			m_our_paint_kit_def = new TextureBuilder.TextureBuilder.PaintKitDefinition( paint_kit_params.manufacturer, paint_kit_params.chassis );
			m_our_paint_kit_def.CopyPaintKitDefinition( paint_kit_params.pkd );
			// The manufacturer from the parameters replaces whatever the copied definition held.
			m_our_paint_kit_def.manufacturer = paint_kit_params.manufacturer;
			m_persona_id = paint_kit_params.persona_id;
			set_make_and_series( m_our_paint_kit_def.chassis );

			set_car_number( paint_kit_params.pkd.car_number );

			build_car_tables();

			m_menu_controller.SetSubControlSelectedById( "Number Font", m_our_paint_kit_def.car_number_font_style_idx.ToString() );
			m_menu_controller.SetSubControlSelectedById( "Number Style", m_our_paint_kit_def.car_number_shear.ToString() );
			m_menu_controller.SetSubControlSelectedById( "Fill Pattern", m_our_paint_kit_def.car_number_pattern.ToString() );
			m_menu_controller.SetSubControlSelectedById( "Number Layout", m_our_paint_kit_def.car_number_panel_set.ToString() );

			modify_paint_shade( "Base Paint Color", m_our_paint_kit_def.base_color );
			modify_paint_shade( "Base Pattern Color", m_our_paint_kit_def.base_pattern_color );
			m_menu_controller.SetSubControlSelectedById( "Base Pattern Intensity", m_our_paint_kit_def.base_pattern_intensity.ToString() );

			PaletteType pt = PaletteType.Car;
			find_pinstripe_selector( "Paint Scheme", m_our_paint_kit_def.pinstripe );
			modify_paint_shade( "Stripe 1 Start", m_our_paint_kit_def.pinstripe1_start );
			// A stripe's saved end colour is kept only when its layer has exactly two colours;
			// otherwise the end colour is reset to the black default, matching
			// setup_pinstripe_options.
			if( TextureBuilder.TextureBuilder.Instance.GetCarColorLayersOfPinstripe( get_pinstripe(), 0 ) == 2 )
			{
				modify_paint_shade( "Stripe 1 End", m_our_paint_kit_def.pinstripe1_end );
			}
			else
			{
				modify_paint_shade( "Stripe 1 End", new DORNEMEXColorPickerColor( BLACK_DEFAULT_COLOR_IDX, BLACK_DEFAULT_SHADE_IDX, pt ) );
			}
			modify_paint_shade( "Stripe 1 Pattern Color", m_our_paint_kit_def.pinstripe1_pattern_color );
			m_menu_controller.SetSubControlSelectedById( "Stripe 1 Pattern Intensity", m_our_paint_kit_def.pinstripe1_pattern_intensity.ToString() );

			modify_paint_shade( "Stripe 2 Start", m_our_paint_kit_def.pinstripe2_start );
			if( TextureBuilder.TextureBuilder.Instance.GetCarColorLayersOfPinstripe( get_pinstripe(), 1 ) == 2 )
			{
				modify_paint_shade( "Stripe 2 End", m_our_paint_kit_def.pinstripe2_end );
			}
			else
			{
				modify_paint_shade( "Stripe 2 End", new DORNEMEXColorPickerColor( BLACK_DEFAULT_COLOR_IDX, BLACK_DEFAULT_SHADE_IDX, pt ) );
			}
			modify_paint_shade( "Stripe 2 Pattern Color", m_our_paint_kit_def.pinstripe2_pattern_color );
			m_menu_controller.SetSubControlSelectedById( "Stripe 2 Pattern Intensity", m_our_paint_kit_def.pinstripe2_pattern_intensity.ToString() );
			
			modify_paint_shade( "Stripe 3 Start", m_our_paint_kit_def.pinstripe3_start );
			if( TextureBuilder.TextureBuilder.Instance.GetCarColorLayersOfPinstripe( get_pinstripe(), 2 ) == 2 )
			{
				modify_paint_shade( "Stripe 3 End", m_our_paint_kit_def.pinstripe3_end );
			}
			else
			{
				modify_paint_shade( "Stripe 3 End", new DORNEMEXColorPickerColor( BLACK_DEFAULT_COLOR_IDX, BLACK_DEFAULT_SHADE_IDX, pt ) );
			}
			modify_paint_shade( "Stripe 3 Pattern Color", m_our_paint_kit_def.pinstripe3_pattern_color );
			m_menu_controller.SetSubControlSelectedById( "Stripe 3 Pattern Intensity", m_our_paint_kit_def.pinstripe3_pattern_intensity.ToString() );
			
			modify_paint_shade( "Number Fill", m_our_paint_kit_def.car_number_fill_color );
			modify_paint_shade( "Number Accent", m_our_paint_kit_def.car_number_outline_color );
			modify_paint_shade( "Number Outline", m_our_paint_kit_def.car_number_accent_color );
			
			find_pattern_selector( "Base Pattern", m_our_paint_kit_def.base_pattern );
			find_pattern_selector( "Stripe 1 Pattern", m_our_paint_kit_def.pinstripe1_pattern );
			find_pattern_selector( "Stripe 2 Pattern", m_our_paint_kit_def.pinstripe2_pattern );
			find_pattern_selector( "Stripe 3 Pattern", m_our_paint_kit_def.pinstripe3_pattern );
			
			for( int idx = 0; idx < PK_Constants.DECAL_IDS.Length; idx++ )
			{
				// Slots past the end of the kit's decal list get an empty DecalPanelData, so every
				// decal row is reset on load.
				TextureBuilder.TextureBuilder.DecalPanelData decal_panel_data = ( idx < m_our_paint_kit_def.decals.Count )
					? new TextureBuilder.TextureBuilder.DecalPanelData( m_our_paint_kit_def.decals[idx] )
					: new TextureBuilder.TextureBuilder.DecalPanelData();
				set_decal_sprite_data( PK_Constants.DECAL_IDS[idx], decal_panel_data );
			}

			// Visibility is set before update_car, so the rows match the loaded choices before the
			// first render.
			show_decal_mode();
			
			//force update of UI car with best guess texture
			update_car();
			
			yield return m_anim_system.PlayTransition( m_paint_kit_start_offscreen );

			//update decal placement titles
			update_decal_placement_titles();
			
			// Pushes every decal of the loaded kit to the builder, since update_car does not send
			// decals itself.
			TextureBuilder.TextureBuilder.Instance.UpdateCarAllDecals( m_our_paint_kit_def );
			update_gradient_options();

			// Snapshot after all loading steps, so the loaded state counts as unchanged for
			// HaveMadeChanges.
			m_menu_controller.SaveSnapshot();

			yield return null; //need a wait for the update of update_car() to finish...
			
			//update UI car with correctly created texture
			TextureBuilder.TextureBuilder.Instance.CopyRenderTextureToLiveTexture();
			Material paint_material = null;
			UICar.Instance.SetupPaintKitCar( m_our_paint_kit_def.chassis, m_our_paint_kit_def.manufacturer,
				TextureBuilder.TextureBuilder.Instance.GetLiveCarTexture(), paint_material );
		}
		
		private void show_series_select_text( bool enable )
		{
			m_change_series_selected_text.SetActive( enable );
		}

		/// <summary>
		/// Stops update_car from rebuilding the texture until mach_init runs again.
		/// </summary>
		private void dont_copy_car_texture_anymore()
		{
			m_update_car_with_camera = false;
		}

		/// <summary>
		/// Replaces the "Number" control with a one-choice control whose only value is the given
		/// text, which is how get_car_number later reads it back.
		/// </summary>
		private void set_car_number( string car_number_text )
		{
			var number = new string[] { car_number_text };
			m_menu_controller.UpdateDataElement( "Number", MachDataElementUtil.MakeVListSubDataElement( "Number", "Number",
				MachDataElementUtil.CreateControlNodes( number ),
				number[0] ) );
		}
		
		private string get_car_number()
		{
			return m_menu_controller.GetPayloadById<string>( "Number" );
		}

		/// <summary>
		/// Sets up the screen for a mode. It records career mode, initialises the decal picker and
		/// title bar, and adds four pages of row ids and category ids: Series, Style, Decals and
		/// Car Number. The Series page is enabled only outside career mode. The screen starts on
		/// page 1, Style, and shows the cancel prompt outside career mode and the continue prompt
		/// only in career mode.
		/// </summary>
		private void get_screen_ready( bool is_career_mode )
		{
			m_career_mode = is_career_mode;

			m_decal_picker.Init(m_anim_system);
			show_series_select_text( false );

			m_title_bar.Init( m_anim_system, m_menu_controller );
			m_title_bar.AddPage( new VL_TitleBarPages.PageDisplayInfo( !is_career_mode,
				"Series",
				new string[] { "Series / Manufacturer" },
				new string[] {} ) );
			m_title_bar.AddPage( new VL_TitleBarPages.PageDisplayInfo( true,
				"Style",
				new string[] { "Base Paint Color",
							   "Base Pattern",
							   "Base Pattern Color",
							   "Base Pattern Intensity",
							   "Paint Scheme",
							   "Stripe 1 Start",
							   "Stripe 1 End",
							   "Stripe 1 Pattern",
							   "Stripe 1 Pattern Color",
							   "Stripe 1 Pattern Intensity",
							   "Stripe 2 Start",
							   "Stripe 2 End",
							   "Stripe 2 Pattern",
							   "Stripe 2 Pattern Color",
							   "Stripe 2 Pattern Intensity",
							   "Stripe 3 Start",
							   "Stripe 3 End",
							   "Stripe 3 Pattern",
							   "Stripe 3 Pattern Color",
							   "Stripe 3 Pattern Intensity"
				},
				new string[] { "Base Paint", "Stripes", "Stripes Spacer" } ) );
			m_title_bar.AddPage( new VL_TitleBarPages.PageDisplayInfo( true,
				"Decals",
				new string[] { PK_Constants.DECAL_IDS[0],
							   PK_Constants.DECAL_IDS[1],
							   PK_Constants.DECAL_IDS[2],
							   PK_Constants.DECAL_IDS[3],
							   PK_Constants.DECAL_IDS[4],
							   PK_Constants.DECAL_IDS[5] },
				new string[] { "Decals" } ) );
			m_title_bar.AddPage( new VL_TitleBarPages.PageDisplayInfo( true,
				"Car Number",
				new string[] { "Number", "Number Style", "Fill Pattern", "Number Font", "Number Layout", "Number Fill", "Number Accent", "Number Outline" },
				new string[] { "Car Number" } ) );
			m_title_bar.SetStartingPage( 1 );

			show_cancel_button( !is_career_mode );
			show_career_alt1_button( is_career_mode );
		}

		private bool have_made_changes()
		{
			return m_menu_controller.ChangedFromSnapshot();
		}

		private void clear_changes_have_been_made()
		{
			m_menu_controller.SaveSnapshot();
		}

		private void show_cancel_button( bool show )
		{
			m_b_button_prompt.SetActive( show );
		}

		private void show_career_alt1_button( bool show )
		{
			// Builds the prompt text from the platform button tag for the UI_ALT_1 control.
			m_career_alt_1_text_prompt.text =
				string.Format( "Press {0} to Continue", MachStyleSupplier.GetButtonTag( GameDigitalControlType.UI_ALT_1 ) );
			m_career_alt_1_text_prompt.gameObject.SetActive( show );
		}
		
		/// <summary>
		/// The decal-layout prompt appears only when asked to show and the selected slot has more
		/// than one decal style.
		/// </summary>
		private void show_decal_alt1_button( bool show )
		{
			if( show )
			{
				int decal_style_idx = get_decal_idx( m_menu_controller.GetCurrentSelectedID() );
				if( TextureBuilder.TextureBuilder.Instance.GetCarTotalDecalStyles( decal_style_idx ) > 1 )
				{
					m_decal_alt_1_button_prompt.SetActive( true );
				}
				else
				{
					m_decal_alt_1_button_prompt.SetActive( false );
				}
			}
			else
			{
				m_decal_alt_1_button_prompt.SetActive( false );
			}
		}

		private void show_alt2_button( bool show )
		{
			m_copy_alt_2_button_prompt.SetActive( show );
		}

		/// <summary>
		/// Resets the screen's flags, builds the menu, then registers every message the handler may
		/// send. Immediate actions take plain methods and RegisterAction takes coroutines. Several
		/// messages are bound straight to the title bar, menu controller and picker methods, so
		/// those serialized references must be set before this runs.
		/// </summary>
		protected override void mach_init()
		{
			m_update_car_with_camera = true;
			m_future_cam_rotate_group = CameraViews.NONE;
			m_our_paint_kit_def = null;

			m_b_mui_button_prompt = ( m_b_button_prompt.GetComponent<ButtonPrompt>() );

			init_settings_controller();

			m_msg_handler_registry.RegisterImmediateAction<bool>( "ShowCancelButton", show_cancel_button );
			m_msg_handler_registry.RegisterImmediateAction<bool>( "ShowCareerAlt1Button", show_career_alt1_button );
			m_msg_handler_registry.RegisterImmediateAction<bool>( "ShowDecalAlt1Button", show_decal_alt1_button );
			m_msg_handler_registry.RegisterImmediateAction<bool>( "ShowAlt2Button", show_alt2_button );

			m_msg_handler_registry.RegisterImmediateAction( "SelectUp", select_up );
			m_msg_handler_registry.RegisterImmediateAction( "SelectDown", select_down );
			m_msg_handler_registry.RegisterAction( "SelectLeft", select_left );
			m_msg_handler_registry.RegisterAction( "SelectRight", select_right );
			m_msg_handler_registry.RegisterImmediateAction( "ForceCarUpdate", update_car );
			m_msg_handler_registry.RegisterRequest<bool>( "GetUsersCustomZoom", get_user_cam_rotate );
			m_msg_handler_registry.RegisterImmediateAction( "UpdateCarCam", update_car_cam );

			m_msg_handler_registry.RegisterRequest<string, int>( "GetPayloadById", get_payload_by_id );

			m_msg_handler_registry.RegisterRequest<bool>( "DecalNeedsMask", get_decal_needs_mask );

			m_msg_handler_registry.RegisterImmediateAction( "ShowDecalMode", show_decal_mode );
			m_msg_handler_registry.RegisterImmediateAction( "ShowPinstripeColors", show_pinstripe_colors_mode );
			m_msg_handler_registry.RegisterImmediateAction( "HidePinstripeColors", hide_pinstripe_colors_mode );
			
			m_msg_handler_registry.RegisterRequest<bool>( "DoesCurrentSelectionHaveTextEntry", get_payload_has_text_entry );
			m_msg_handler_registry.RegisterRequest<bool>( "DoesCurrentSelectionHaveSpriteSelector", get_payload_has_sprite_picker );
			m_msg_handler_registry.RegisterRequest<bool>( "DoesCurrentSelectionHaveColorSwatch", get_payload_has_color_swatch );
			m_msg_handler_registry.RegisterRequest<bool>( "DoesCurrentSelectionHaveSeriesMakeSelect", get_payload_is_series_make_select );

			m_msg_handler_registry.RegisterImmediateAction( "SavePaintKit", save_car_paint_kit );
			m_msg_handler_registry.RegisterImmediateAction( "SavePaintKitToAllSeries", save_car_paint_kit_to_all_series );
			m_msg_handler_registry.RegisterAction<CommonPaintKitParams>( "LoadPaintKit", load_car_paint_kit );
			m_msg_handler_registry.RegisterRequest<bool>( "HaveMadeChanges", have_made_changes );
			m_msg_handler_registry.RegisterImmediateAction( "ClearChangesHaveBeenMade", clear_changes_have_been_made );
			m_msg_handler_registry.RegisterImmediateAction<bool>( "GetScreenReady", get_screen_ready );

			m_msg_handler_registry.RegisterImmediateAction<bool>( "ShowSeriesSelectText", show_series_select_text );

			m_msg_handler_registry.RegisterImmediateAction( "DontCopyCarTextureAnymore", dont_copy_car_texture_anymore );

			m_msg_handler_registry.RegisterImmediateAction<string>( "SetCarNumberText", set_car_number );
			m_msg_handler_registry.RegisterRequest<string>( "GetCarNumberText", get_car_number );

			// The bumpers page through the title bar; the handler passes a System.Action,
			// presumably a completion callback.
			m_msg_handler_registry.RegisterImmediateAction<System.Action>( "RightBumper", m_title_bar.NextPage);
			m_msg_handler_registry.RegisterImmediateAction<System.Action>( "LeftBumper", m_title_bar.PrevPage);
			m_msg_handler_registry.RegisterRequest<int>( "GetPage", m_title_bar.GetPage );
			m_msg_handler_registry.RegisterImmediateAction( "StartMenu", m_title_bar.StartMenu );
			m_msg_handler_registry.RegisterImmediateAction( "SelectTopSelectable", m_title_bar.SelectTopSelectable );
			m_msg_handler_registry.RegisterImmediateAction<MachBasicVerticalListController.SwitchOptionsSetter>( "UpdateSwitchOptions", m_menu_controller.UpdateSwitchOptions );
			m_msg_handler_registry.RegisterImmediateAction<string>( "SetAButtonPrompt", set_a_button_text );

			m_msg_handler_registry.RegisterAction( "ModifyDecal", modify_decal );
			m_msg_handler_registry.RegisterImmediateAction( "PickDecalUp", m_decal_picker.SelectUp );
			m_msg_handler_registry.RegisterImmediateAction( "PickDecalDown", m_decal_picker.SelectDown );

			m_msg_handler_registry.RegisterImmediateAction( "SwitchDecalStyle", switch_decal_style );
			
			m_msg_handler_registry.RegisterImmediateAction( "NextDecalSet", next_decal_set );
			m_msg_handler_registry.RegisterImmediateAction( "PrevDecalSet", prev_decal_set );
			
			m_msg_handler_registry.RegisterAction( "CancelDecalSelect", cancel_decal_select ); 
			m_msg_handler_registry.RegisterAction( "AcceptDecalSelect", accept_decal_select ); 
			m_msg_handler_registry.RegisterImmediateAction( "SaveDecalSlot", save_decal_slot );

			m_msg_handler_registry.RegisterAction( "ChangeSeriesAndMake", popup_make_series_picker );
			m_msg_handler_registry.RegisterImmediateAction( "ChangeSeriesUp", m_series_make_picker.SelectUp );
			m_msg_handler_registry.RegisterImmediateAction( "ChangeSeriesDown", m_series_make_picker.SelectDown );
			m_msg_handler_registry.RegisterAction( "CancelSeriesSelect", cancel_series_select );
			m_msg_handler_registry.RegisterAction( "AcceptSeriesSelect", accept_series_select );
			m_msg_handler_registry.RegisterRequest<bool>( "SeriesSelectDone", m_series_make_picker.DonePicking );
			m_msg_handler_registry.RegisterRequest<ChassisId>( "GetSelectedChassis", m_series_make_picker.GetSelectedChassis );
			m_msg_handler_registry.RegisterRequest<ManufacturerInfo>( "GetSelectedManufacturer", m_series_make_picker.GetSelectedManufacturer );
			m_msg_handler_registry.RegisterImmediateAction( "SeriesSelectResume", m_series_make_picker.Resume );

			m_msg_handler_registry.RegisterAction( "ModifyPaintColor", modify_paint_color );
			m_msg_handler_registry.RegisterAction( "PickColorAcceptButton", m_color_picker.AcceptButtonPressed );
			m_msg_handler_registry.RegisterAction( "PickColorBackButton", m_color_picker.BackButtonPressed );
			m_msg_handler_registry.RegisterImmediateAction( "PickColorUp", m_color_picker.UpPressed );
			m_msg_handler_registry.RegisterImmediateAction( "PickColorDown", m_color_picker.DownPressed );
			m_msg_handler_registry.RegisterRequest<bool>( "PickColorDone", m_color_picker.DonePicking );
			m_msg_handler_registry.RegisterImmediateAction( "PickColorUpdateColor", update_color );
			
			// Animator wrappers for three named states of the screen's Animator.
			m_paint_kit_start_offscreen = new DORNEMEXAnimator( m_screen_animator, "PaintKit_OffScreen" );
			m_paint_kit_transition_on = new DORNEMEXAnimator( m_screen_animator, "PaintKit_TransitionOn" );
			m_paint_kit_transition_off = new DORNEMEXAnimator( m_screen_animator, "PaintKit_TransitionOff" );

			m_color_picker.Init( m_anim_system );

			m_series_make_picker.Init( m_anim_system );
		}
	}
}
