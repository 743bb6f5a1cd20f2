/*
 * Drives a per-viewport car status HUD that reads the focused car's component status once per
 * frame and writes it into five text rows and a colored damage diagram. Awake caches child text
 * fields, damage images and critical-indicator objects by child name, and decides once whether the
 * fuel row is shown. Each Update fetches status for the car in focus in this viewport, writes the
 * fuel, temperature and damage percentages, then tints the body, engine and radiator images. The
 * same step toggles each part's critical indicator. The damage_amount indices used are fixed: 0 is
 * radiator, 1 is engine, and 6 to 9 are body panels.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using TMPro;
using Overlay;
using PhysType;
using DORNEMEX;
using DORNEMEX.AudioSystem;
using DORNEMEX.GameState;

public class VSCarStatusPanel : MonoBehaviour, IVisualRequiringViewport
{
	/// <summary>
	/// Holds the label and value text for one row; make_rows fills index i from the children named
	/// "Label{i+1}" and "Value{i+1}".
	/// </summary>
	private class Row
	{
		public TextMeshProUGUI val;

		public TextMeshProUGUI label;
	}

	/// <summary>
	/// Because m_damage_display is a struct held in a field, make_damage_display assigns its
	/// members in place rather than into a copy.
	/// </summary>
	private struct damage_display
	{
		public Image body_front;

		public Image body_left;

		public Image body_right;

		public Image body_rear;

		public Image engine;

		public Image radiator;

		public GameObject body_front_critical;

		public GameObject body_left_critical;

		public GameObject body_right_critical;

		public GameObject body_rear_critical;

		public GameObject tire_lf_critical;

		public GameObject tire_rf_critical;

		public GameObject tire_lr_critical;

		public GameObject tire_rr_critical;

		public GameObject engine_critical;

		public GameObject radiator_critical;
	}

	private Row[] m_row;
	private damage_display m_damage_display;
	private bool m_disable_fuel_display;

	/// <summary>
	/// RowID values index m_row directly, so the order must match the child numbering:
	/// EstimatedFuel is Label1/Value1 and WaterTemp is Label5/Value5.
	/// </summary>
	private enum RowID
	{
		EstimatedFuel,
		Radiator,
		Engine,
		Aero,
		WaterTemp
	}

	private enum Damage
	{
		Radiator,
		Engine,
		Aero,
		Max,
		First = Radiator
	}

	private Damage m_dmg_state = Damage.First;

	[SerializeField]
	private UnityEngine.Color m_damage_none;

	[SerializeField]
	private UnityEngine.Color m_damage_light;

	[SerializeField]
	private UnityEngine.Color m_damage_medium;

	[SerializeField]
	private UnityEngine.Color m_damage_heavy;

	[SerializeField]
	private float m_light_damage_threshold;

	[SerializeField]
	private float m_medium_damage_threshold;

	[SerializeField]
	private float m_heavy_damage_threshold;

	[SerializeField]
	private float m_critical_damage_threshold;

	private LayoutElement m_car_damage_layout_element;

	private int m_viewport_idx;

	//////////////////////////////////////////////////////////////////////////////

	void IVisualRequiringViewport.SetViewportIndex(int viewport_idx)
	{
		m_viewport_idx = viewport_idx;
	}

	/// <summary>
	/// Steps cyclically through the three parts: Aero (2) plus one gives 3, which wraps back to
	/// Radiator, so Max is never returned.
	/// </summary>
	private static Damage next_damage_state(Damage d)
	{
		int num = (int)(d + 1);
		if (num >= 3)
		{
			return Damage.Radiator;
		}
		return (Damage)num;
	}

	private static string get_damage_label(Damage d)
	{
		switch (d)
		{
		case Damage.Radiator:
			return "Radiator";
		case Damage.Engine:
			return "Engine";
		case Damage.Aero:
			return "Aero";
		default:
			return "";
		}
	}

	/// <summary>
	/// Shows the remaining share rather than the damage, truncating toward zero: 0.257 becomes
	/// 25.7, cast to 25, giving "75".
	/// </summary>
	private static string format_pct_damage(float f)
	{
		return string.Format("{0}", 100 - (int)(f * 100f));
	}

	private static float get_wheel_damage(ref LCarComponentStatus cs)
	{
		return (cs.damage_amount[2] + cs.damage_amount[3] + cs.damage_amount[4] + cs.damage_amount[5]) / 4f;
	}

	private static float get_aero_damage(ref LCarComponentStatus cs)
	{
		// Averages the four body entries 6 to 9; for example 0.2, 0.4, 0.0 and 0.2 average to 0.2,
		// which format_pct_damage shows as "80".
		return (cs.damage_amount[6] + cs.damage_amount[7] + cs.damage_amount[8] + cs.damage_amount[9]) / 4f;
	}

	private static string get_damage_value(Damage d, ref LCarComponentStatus cs)
	{
		switch (d)
		{
		case Damage.Radiator:
			return format_pct_damage(cs.damage_amount[0]);
		case Damage.Engine:
			return format_pct_damage(cs.damage_amount[1]);
		case Damage.Aero:
			return format_pct_damage(get_aero_damage(ref cs));
		default:
			return "";
		}
	}

	/// <summary>
	/// Indexes m_row without checks, so it requires Awake to have built all five rows.
	/// </summary>
	private void set_val(RowID r, string s)
	{
		m_row[(int)r].val.text = s;
	}

	private void set_label(RowID r, string s)
	{
		m_row[(int)r].label.text = s;
	}

	private Row[] make_rows()
	{
		Row[] array = new Row[5];
		for (int i = 0; i < array.Length; i++)
		{
			array[i] = new Row();
			array[i].label = VSUtil.FindChildComponent<TextMeshProUGUI>(base.gameObject, "Label" + (i + 1));
			array[i].val = VSUtil.FindChildComponent<TextMeshProUGUI>(base.gameObject, "Value" + (i + 1));
		}
		return array;
	}

	private void make_damage_display()
	{
		m_damage_display.body_front = VSUtil.FindChildComponent<Image>(base.gameObject, "BodyFront");
		m_damage_display.body_left = VSUtil.FindChildComponent<Image>(base.gameObject, "BodyLeft");
		m_damage_display.body_right = VSUtil.FindChildComponent<Image>(base.gameObject, "BodyRight");
		m_damage_display.body_rear = VSUtil.FindChildComponent<Image>(base.gameObject, "BodyRear");
		m_damage_display.engine = VSUtil.FindChildComponent<Image>(base.gameObject, "Engine");
		m_damage_display.radiator = VSUtil.FindChildComponent<Image>(base.gameObject, "Radiator");
		m_damage_display.body_front_critical = VSUtil.FindChildComponent<Transform>(base.gameObject, "BodyFrontAnim").gameObject;
		m_damage_display.body_left_critical = VSUtil.FindChildComponent<Transform>(base.gameObject, "BodyLeftAnim").gameObject;
		m_damage_display.body_right_critical = VSUtil.FindChildComponent<Transform>(base.gameObject, "BodyRightAnim").gameObject;
		m_damage_display.body_rear_critical = VSUtil.FindChildComponent<Transform>(base.gameObject, "BodyRearAnim").gameObject;
		m_damage_display.tire_lf_critical = VSUtil.FindChildComponent<Transform>(base.gameObject, "TireLFAnim").gameObject;
		m_damage_display.tire_rf_critical = VSUtil.FindChildComponent<Transform>(base.gameObject, "TireRFAnim").gameObject;
		m_damage_display.tire_lr_critical = VSUtil.FindChildComponent<Transform>(base.gameObject, "TireLRAnim").gameObject;
		m_damage_display.tire_rr_critical = VSUtil.FindChildComponent<Transform>(base.gameObject, "TireRRAnim").gameObject;
		m_damage_display.engine_critical = VSUtil.FindChildComponent<Transform>(base.gameObject, "EngineAnim").gameObject;
		m_damage_display.radiator_critical = VSUtil.FindChildComponent<Transform>(base.gameObject, "RadiatorAnim").gameObject;
	}

	/// <summary>
	/// Bands are checked from heaviest down, so a value above several thresholds gets the heaviest
	/// one: with light 0.2, medium 0.5 and heavy 0.8, a value of 0.6 is medium.
	/// </summary>
	private UnityEngine.Color get_damage_color(float damage_val)
	{
		if (damage_val >= m_heavy_damage_threshold)
		{
			return m_damage_heavy;
		}
		if (damage_val >= m_medium_damage_threshold)
		{
			return m_damage_medium;
		}
		if (damage_val >= m_light_damage_threshold)
		{
			return m_damage_light;
		}
		return m_damage_none;
	}

	/// <summary>
	/// The critical cutoff is separate from the color bands, so a part can blink while its tint is
	/// in any band.
	/// </summary>
	private bool is_critical(float damage_val)
	{
		return damage_val >= m_critical_damage_threshold;
	}

	private void update_damage_display_colors(LCarComponentStatus cs)
	{
		// Body entries map 6 front, 7 rear, 8 left and 9 right; the same mapping drives the
		// critical indicators below.
		m_damage_display.body_front.color = get_damage_color(cs.damage_amount[6]);
		m_damage_display.body_left.color = get_damage_color(cs.damage_amount[8]);
		m_damage_display.body_right.color = get_damage_color(cs.damage_amount[9]);
		m_damage_display.body_rear.color = get_damage_color(cs.damage_amount[7]);
		m_damage_display.engine.color = get_damage_color(cs.damage_amount[1]);
		m_damage_display.radiator.color = get_damage_color(cs.damage_amount[0]);
	}

	private void update_damage_display_animations(LCarComponentStatus cs)
	{
		m_damage_display.body_front_critical.SetActive(is_critical(cs.damage_amount[6]));
		m_damage_display.body_left_critical.SetActive(is_critical(cs.damage_amount[8]));
		m_damage_display.body_right_critical.SetActive(is_critical(cs.damage_amount[9]));
		m_damage_display.body_rear_critical.SetActive(is_critical(cs.damage_amount[7]));
		m_damage_display.engine_critical.SetActive(is_critical(cs.damage_amount[1]));
		m_damage_display.radiator_critical.SetActive(is_critical(cs.damage_amount[0]));
	}

	private LayoutElement get_car_damage_layout_element()
	{
		return VSUtil.FindChildComponent<LayoutElement>(base.gameObject, "CarTotal");
	}

	private void Awake()
	{
		m_row = make_rows();
		make_damage_display();
		m_car_damage_layout_element = get_car_damage_layout_element();
		// Evaluated only once per Awake; when the player cannot pit, the fuel row shows "- -" for
		// the life of this panel.
		m_disable_fuel_display = !VSTireInfoPanel.SlowlyCalculateWhetherPlayerCanPit();
	}

	private string get_fuel_display(float est_fuel_laps)
	{
		if (m_disable_fuel_display)
		{
			return "- -";
		}
		// Rounds to the nearest whole lap: 30 fuel at 4.2 per lap is 7.14, shown as "7 Laps".
		return string.Format("{0} Laps", Mathf.RoundToInt(est_fuel_laps));
	}

	private void Update()
	{
		// m_viewport_idx stays 0 until SetViewportIndex is called, so the panel follows viewport
		// 0's focus car until then.
		PhysDLL.LMPhysicsGetCarComponentStatus(out var cs, DORNEMEXGameMaster.GetGlobal().GetFocusCar(m_viewport_idx));
		set_val(RowID.EstimatedFuel, get_fuel_display(cs.fuel / cs.est_fuel_per_lap));
		// The WaterTemp row is filled from oil_temp, rounded to whole degrees.
		set_val(RowID.WaterTemp, string.Format("{0}°", Mathf.RoundToInt(cs.oil_temp)));
		// Labels are rewritten every frame with fixed strings, so any text set on these label
		// children in the scene is overwritten.
		set_label(RowID.Radiator, get_damage_label(Damage.Radiator));
		set_val(RowID.Radiator, string.Format("{0}%", get_damage_value(Damage.Radiator, ref cs)));
		set_label(RowID.Engine, get_damage_label(Damage.Engine));
		set_val(RowID.Engine, string.Format("{0}%", get_damage_value(Damage.Engine, ref cs)));
		set_label(RowID.Aero, get_damage_label(Damage.Aero));
		set_val(RowID.Aero, string.Format("{0}%", get_damage_value(Damage.Aero, ref cs)));
		update_damage_display_colors(cs);
		update_damage_display_animations(cs);
	}

	private void NotifySlideOutComplete()
	{
	}
}
