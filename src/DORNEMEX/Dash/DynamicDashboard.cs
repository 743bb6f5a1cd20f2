/*
 * Drives dashboard widgets from gauge and car-physics data each frame: a tach bar whose width
 * tracks the gauge, text readouts, a needle with a matching fill, a draft indicator that fades in
 * and out, and a flashing redline alert. Most components obtain an ADashGauge for their GaugeType
 * and viewport once, then poll it in Update. The draft and redline widgets instead read the
 * physics packet of their viewport's focus car. Viewport-aware components get their index through
 * SetViewportIndex. Gauges are created in OnEnable, so the index only reaches a gauge if it is set
 * before the component is enabled.
 */
using UnityEngine;
using TMPro;
using CalmeNo;
using DORNEMEX.Types;
using DORNEMEX.Dash;

namespace DORNEMEX.Dash
{
using UI = UnityEngine.UI;
	/// <summary>
	/// Always reads viewport 0 and resizes only the width of its own RectTransform; the height
	/// keeps whatever it was at Start.
	/// </summary>
	public class DashSweepTach : MonoBehaviour
	{
		[SerializeField]
		private float m_min_width;

		[SerializeField]
		private float m_max_width;

		[SerializeField]
		private float m_min_val;

		[SerializeField]
		private float m_max_val;

		const int VIEWPORT = 0;

		private ADashGauge m_gauge;
		private RectTransform m_xform;
		private Vector2 m_size_delta;

		void Start() 
		{
			m_xform = GetComponent<RectTransform>();
			// Cached so that Update overwrites only x and reuses the y from Start on every frame.
			m_size_delta = m_xform.sizeDelta;

			m_gauge = ADashGauge.CreateDashGauge( 
				GaugeType.TACH, 
				VIEWPORT );
		}

		void Update() 
		{
			// Skips every frame if the factory returned no gauge.
			if ( m_gauge == null )
			{
				return;
			}

			// GetRotation is given the width range where the other widgets pass an angle range, so
			// its result is used directly as the width.
			m_size_delta.x = m_gauge.GetRotation( m_min_width, m_max_width, m_min_val, m_max_val );
			m_xform.sizeDelta = m_size_delta;
		}
	}

	public class OverlayAlphaNumeric : MonoBehaviour, IVisualRequiringViewport
	{
		[SerializeField]
		private GaugeType m_gauge_type;

		private TextMeshProUGUI m_text;
		private ADashGauge m_gauge;
		private int m_viewport_idx;

		void IVisualRequiringViewport.SetViewportIndex( int viewport_idx ) 
		{
			m_viewport_idx = viewport_idx;
		}

		/// <summary>
		/// Only SPEED is formatted: values shorter than three characters get leading zeros drawn at
		/// alpha #30, so the digit layout stays fixed. For example, "7" becomes
		/// "&lt;alpha=#30&gt;00&lt;alpha=#FF&gt;7" and "42" gets one faint zero; longer values and
		/// other gauge types pass through unchanged.
		/// </summary>
		private static string format_text( GaugeType gt, string value )
		{
			switch( gt )
			{
				default:
				{
					return value;
				}

				case GaugeType.SPEED:
				{
					if ( value.Length >= 3 )
					{
						return value;
					}

					var pad_amt = 3 - value.Length;
					var pad_str = new string( '0', pad_amt );
					return string.Format( "<alpha=#30>{0}<alpha=#FF>{1}", pad_str, value );
				}
			}
		}

		void OnEnable()
		{
			// Uses whatever viewport index was set before enabling, which is 0 by default;
			// changing it later has no effect until the component is re-enabled.
			m_gauge = ADashGauge.CreateDashGauge( m_gauge_type, m_viewport_idx );
			m_text = GetComponent<TextMeshProUGUI>();
		}

		void Update()
		{
			if ( m_gauge == null )
			{
				return;
			}

			// m_text is fetched in OnEnable, so this needs a TextMeshProUGUI on the same object.
			m_text.text = format_text( m_gauge_type, m_gauge.GetValueString() );
		}
	}

	/// <summary>
	/// Fades a CanvasGroup in while the focus car is drafting and out when it stops, with
	/// hysteresis on the aero value and a short hold before any change starts.
	/// </summary>
	public class OverlayDraft : MonoBehaviour, IVisualRequiringViewport
	{
		private CanvasGroup m_canvas_group;
		private int m_viewport_idx;

		private bool m_draft_is_on;
		private bool m_fill_in_draft;
		private bool m_remove_draft;

		/// <summary>
		/// Seconds since the last fade ended; it is reset to 0 on every frame of a fade, so a new
		/// change must wait TIME_TO_WAIT_BEFORE_ANIMATING_DRAFT after the previous fade finishes.
		/// </summary>
		private float m_time_it_has_been_at_extent;
		private const float TIME_TO_WAIT_BEFORE_ANIMATING_DRAFT = 0.2f;

		//This is the actual spline value of when draft effects kick in.
		//The game initializes the draft_amt to 0.17 at spawn so the static threshold needs to be adjusted up
		private const float LOW_AERO_THRESHOLD = 0.167f;

		//adding a little bit for hysteresis for HIGH_AERO_THRESHOLD to prevent animations from wavering back and forth between on and off due to noise
		private const float HIGH_AERO_THRESHOLD = 0.217f;

		void IVisualRequiringViewport.SetViewportIndex( int viewport_idx ) 
		{
			m_viewport_idx = viewport_idx;
		}

		// Start is called before the first frame update
		void Start() 
		{
			m_canvas_group = GetComponent<CanvasGroup>();
		}

		void OnEnable() 
		{
			m_canvas_group = GetComponent<CanvasGroup>();
			// Re-enabling always starts hidden with no fade pending, whatever the state was when
			// the component was disabled.
			m_canvas_group.alpha = 0;

			m_draft_is_on = false;
			m_fill_in_draft = false;
			m_remove_draft = false;
			m_time_it_has_been_at_extent = 0;
		}

        // Update is called once per frame
        void Update() 
		{
			if ( m_canvas_group == null )
			{
				return;
			}

			var focus_car = DORNEMEXGameMaster.GetGlobal().GetFocusCar(m_viewport_idx);
			PhysType.LCarPacket cp = DORNEMEXProviderManager.GetGlobal().GetPhysXProvider().GetCarPacket(focus_car);

			var draft_amt = cp.draft_gauge;
			var speed = CalmeNo.Util.Length( cp.velocity );

			// Turning on needs an aero value above 0.217, but once on it stays on until the value
			// drops to 0.167 or below, so values between the two never flip the state.
			bool should_have_draft = DORNEMEXRumbleController.GetAero(draft_amt, speed) > (m_draft_is_on ? LOW_AERO_THRESHOLD : HIGH_AERO_THRESHOLD);

			m_time_it_has_been_at_extent += Time.deltaTime;
			// A change starts only when no fade is running, so fill and remove are never set
			// together.
			if ( should_have_draft != m_draft_is_on && m_time_it_has_been_at_extent > TIME_TO_WAIT_BEFORE_ANIMATING_DRAFT && !m_fill_in_draft && !m_remove_draft )
			{
				if ( should_have_draft )
				{
					m_fill_in_draft = true;
				}
				else
				{
					m_remove_draft = true;
				}
			}

			if ( m_fill_in_draft )
			{
				m_time_it_has_been_at_extent = 0;
				// Alpha moves 2 per second, so a full fade takes about 0.5 s.
				m_canvas_group.alpha += Time.deltaTime * 2;
				if ( m_canvas_group.alpha >= 1 )
				{
					m_canvas_group.alpha = 1;
					m_fill_in_draft = false;
					// The on state flips only when the fade completes, so the threshold in use
					// switches at the end of the fade, not at its start.
					m_draft_is_on = true;
				}
			}

			if ( m_remove_draft )
			{
				m_time_it_has_been_at_extent = 0;
				m_canvas_group.alpha -= Time.deltaTime * 2;
				if ( m_canvas_group.alpha <= 0 )
				{
					m_canvas_group.alpha = 0;
					m_remove_draft = false;
					m_draft_is_on = false;
				}
			}
		}
	}

	public class OverlayNeedle : MonoBehaviour, IVisualRequiringViewport
	{
		[SerializeField]
		private GaugeType m_gauge_type;

		[SerializeField]
		private GameObject m_needle;
		[SerializeField]
		private UI.Image m_fill;

		[SerializeField]
		private float m_min_angle;

		[SerializeField]
		private float m_max_angle;

		[SerializeField]
		private float m_min_val;

		[SerializeField]
		private float m_max_val;

		[SerializeField]
		private float m_min_fill;

		[SerializeField]
		private float m_max_fill;

		private ADashGauge m_gauge;
		private int m_viewport_idx;

		void IVisualRequiringViewport.SetViewportIndex( int viewport_idx ) 
		{
			m_viewport_idx = viewport_idx;
		}

		void OnEnable()
		{
			m_gauge = ADashGauge.CreateDashGauge( m_gauge_type, m_viewport_idx );
		}

		void Update() 
		{
			if ( m_gauge == null )
			{
				return;
			}

			var angle = transform.localRotation.eulerAngles;
			// Keeps the x and y euler angles of this object's own rotation and applies them to
			// m_needle, replacing only z with the gauge-derived angle.
			angle.z = m_gauge.GetRotation( m_min_angle, m_max_angle, m_min_val, m_max_val );
			m_needle.transform.localRotation = Quaternion.Euler( angle );

			// The same gauge call, given the fill range, drives fillAmount, so the needle and the
			// fill follow one value.
			m_fill.fillAmount = m_gauge.GetRotation( m_min_fill, m_max_fill, m_min_val, m_max_val );
		}
	}

	/// <summary>
	/// While the focus car's REDLINE status flag is set, flashes the redline images and hides the
	/// regular ones in alternation. Otherwise the regular images show and the redline images stay
	/// hidden.
	/// </summary>
	public class RedlineAlert : MonoBehaviour, IVisualRequiringViewport
	{
		[SerializeField]
		private UI.Image[] m_regular_images;

		[SerializeField]
		private UI.Image[] m_redline_images;

		[SerializeField]
		private UI.Image m_regular_marks;
		[SerializeField]
		private UI.Image m_redline_marks;

		[SerializeField]
		private float m_min_fill;

		[SerializeField]
		private float m_max_fill;

		[SerializeField]
		private float m_min_val;

		[SerializeField]
		private float m_max_val;

		[SerializeField]
		private float m_flash_rate = 0.1f;

		private int m_viewport_idx;

		void IVisualRequiringViewport.SetViewportIndex( int viewport_idx ) 
		{
			m_viewport_idx = viewport_idx;
		}

		private static PhysType.LCarPacket get_focus_car_packet( int viewport_idx ) 
		{
			var focus_car = DORNEMEXGameMaster.GetGlobal().GetFocusCar( viewport_idx );
			return DORNEMEXProviderManager.GetGlobal().GetPhysXProvider().GetCarPacket( focus_car );
		}

		void Awake()
		{
			// Read once in Awake, so the marks reflect the chassis of the league that is current
			// when the component wakes.
			var chassis_info = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().chassisInfo;
			var chassis = chassis_info.chassis;
			var physics_asset = chassis.GetCarPhysicsAsset();
			var engine = physics_asset.engine;
			// Rounds the engine's ui_damage_redline up to the next multiple of 333.333333, then
			// backs off half a step. For example, 6900 gives ceil(20.7) = 21, 21 * 333.33 = 7000,
			// and 7000 minus 166.67 = 6833.33.
			var fill = Mathf.Ceil( engine.ui_damage_redline / 333.333333f ) * 333.333333f - 166.6666666f;
			// Mapped into the mark images' fill range; the redline marks take the remainder, so
			// the two fill amounts add up to 1.
			var fill_val = DORNEMEXMath.Map( m_min_val, m_max_val, m_min_fill, m_max_fill, fill );
			m_regular_marks.fillAmount = fill_val;
			m_redline_marks.fillAmount = 1 - fill_val;
		}

		void Update() 
		{
			var on_state = false;
			if ( ( get_focus_car_packet( m_viewport_idx ).status_flags & PhysType.LCarStatusFlags.REDLINE ) != 0 )
			{
				// A square wave with period 2*m_flash_rate: at 0.1 the images are on for 0.1 s,
				// then off for 0.1 s.
				on_state = Time.time % ( 2 * m_flash_rate ) < m_flash_rate;
			}

			for ( var i = 0; i < m_redline_images.Length; i++ ) 
			{
				if ( m_redline_images[i] != null )
				{
					// enabled is written only when it differs, and null entries are skipped.
					if ( on_state != m_redline_images[i].enabled )
					{
						m_redline_images[i].enabled = on_state;
					}
				}
			}

			for ( var i = 0; i < m_regular_images.Length; i++ ) 
			{
				if ( m_regular_images[i] != null )
				{
					// Regular images are kept opposite to on_state, so during redline they blink
					// inversely to the redline images.
					if ( on_state == m_regular_images[i].enabled )
					{
						m_regular_images[i].enabled = !on_state;
					}
				}
			}
		}
	}
}
