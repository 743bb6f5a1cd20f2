using UnityEngine;
using DORNEMEX;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Draws the track map for one viewport: the focus car on its own element, one other car's number
/// stamp, and little dots from a pool of cloned images. If the track map data is missing or
/// invalid, Awake stops early and Update does nothing.
/// </summary>
public class VSTrackMap: MonoBehaviour, IVisualRequiringViewport
{
	void IVisualRequiringViewport.SetViewportIndex(int viewport_idx) { m_viewport_idx = viewport_idx; }
	
	// this form of serialization is a bit of a crutch, but it should
	// be ok as we don't change this stuff at runtime (we might
	// consider making these _readonly, but they must be assigned in
	// the inspector)
	[Tooltip("A generic map-dot asset.")]
	[SerializeField] private Sprite m_little_circle;
	[Tooltip("A link to the track image sub-object")]
	[SerializeField] private Image m_track_image;
	[Tooltip("A link to the sub object which can be cloned and used for map-dots")]
	[SerializeField] private Image m_template_dot_subobject;
	[Tooltip("A link to the object that represents the focus car on the trackmap")]
	[SerializeField] private RectTransform m_focus_car_map_element_xf;
	[Tooltip("A link to the Image that should contain the focus car's driver sprite, presumably somewhere inside the \"focus car map element\"")]
	[SerializeField] private Image m_focus_car_driver_image;
	
	private int m_viewport_idx;
	
	private bool m_enabled;
	private TrackMapData m_tmd;
	// index into car data which should get a little circle;
	// note that this is fixed _at scene creation time_, currently
	// so if cars start up late (which doesn't happen)
	// or are dynamically enabled & disabled (also doesn't happen) this will be a problem
	private int[] m_cars_requiring_little_circle;
	// Detect whether we've already drawn a given car's stamp (in one
	// of the multiple possible paths to doing so), so we don't
	// draw the same car twice.
	private bool[] m_drew_car;
	private List<DotData> m_child_dots;
	private int m_cur_dot;
	private RectTransform m_track_rt;
	
	private enum DrawSize
	{
		LittleDot,
		CarStamp,
	}
	
	struct DotData
	{
		public Image img;
		public RectTransform xf;
	}
	
	/// <summary>
	/// Only race mode draws the other car's number stamp.
	/// </summary>
	private static bool should_show_other_car(PhysType.RaceMode rm)
	{
		switch (rm)
		{
			// other cars are always shown in race mode
		    case PhysType.RaceMode.RM_RACE:
				return true;
		}
		// other cars should not be shown in the other modes, for the most part
		return false;
	}
	
	private static bool should_draw_circle_car(int c)
	{return DORNEMEXPhysXProvider.GetGlobal().IsCarEnabled(c);}
	
	/// <summary>
	/// In qualifying, dots appear only for points qualifying. Every other mode shows them.
	/// </summary>
	private static bool should_show_little_circle_cars(PhysType.RaceMode rm)
	{
		switch (rm)
		{
			case PhysType.RaceMode.RM_QUALIFY:
			if (DORNEMEXOptionsHub.GetGlobal().GetQualifyType() == DORNEMEXOptionsHub.QualifyType.QT_POINTS)
				return true;
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Returns the leader, or second place when the focus car leads. This expects the place list to
	/// hold at least two cars.
	/// </summary>
	private static int get_other_car(int focus_car)
	{
		PhysType.LPlaceList place_list;
		PhysDLL.LMPhysicsGetPlaceList(out place_list);
		int other_car = place_list.car_by_place[0];
		if (other_car != focus_car)
			return other_car;
		return place_list.car_by_place[1];
	}
	
	private static Vector3 get_car_loc(int car)
	{return DORNEMEXPhysXProvider.GetGlobal().GetCarTransform(car).position;}
	
	/// <summary>
	/// A negative car gives a null sprite, and draw_sprite_for_car then draws nothing.
	/// </summary>
	private static Sprite get_sprite(int car)
	{
		if (car < 0)
			return null;
		return DORNEMEX.CarAppearanceManager.GetCarAppearance(CarList.GetGlobal()[car].passport.appearance_id).car_number_sprite;
	}
	
	private static TrackMapData get_tmd()
	{
		IEventInfo ei = DORNEMEXOptionsHub.GetGlobal().GetEventInfo();
		return ei.track.trackMapData;
	}
	
	private static int[] get_playoff_cars()
	{
		var sps = DORNEMEX.GameState.GSProxy.gameState.GetSeasonProgressViewModel();
		if (sps == null)
			return null;
		CarList list = CarList.GetGlobal();
		int car_count = list.GetRacingCarCount();
		List<int> playoff_cars = new List<int>();
		for (int i = 0; i < car_count; ++i)
		{
			CarPassport passport = list[i].passport;
			if (sps.IsParticipantInPlayoffs(passport.participant_id))
				playoff_cars.Add(i);
		}
		return playoff_cars.ToArray();
	}
	
	private static int[] get_all_cars()
	{
		int car_count = CarList.GetGlobal().GetRacingCarCount();
		var car_ids = new int[car_count];
		for (int i = 0; i < car_count; ++i)
			car_ids[i] = i;
		return car_ids;
	}
	
	private static int[] get_cars_requiring_little_circle()
	{return get_all_cars();}
	
	private static List<RectTransform> cache_dot_xfs(List<Image> images)
	{
		var res = new List<RectTransform>(images.Count);
		for (int i = 0; i < images.Count; ++i)
		{
			var img = images[i];
			res.Add(img.GetComponent<RectTransform>());
		}
		return res;
	}
	
	/// <summary>
	/// The clones are siblings of the template. Draws past CLONE_DOT_COUNT in one frame are skipped
	/// by draw_sprite_at_world_loc.
	/// </summary>
	private static List<DotData> clone_child_dots(Image img)
	{
		const int CLONE_DOT_COUNT = 40;
		List<DotData> res = new List<DotData>();
		for (int i = 0; i < CLONE_DOT_COUNT; ++i)
		{
			Image dot_img = Object.Instantiate(img, img.gameObject.transform.parent);
			dot_img.gameObject.name = string.Format("VSTrackMap/cloned-dot:{0}", i);
			DotData dd = new DotData { img = dot_img, xf = dot_img.GetComponent<RectTransform>() };
			res.Add(dd);
		}
		return res;
	}
	
	/// <summary>
	/// Sizes are in the image's rect units: a dot is 10x10 and a car stamp is 70x35.
	/// </summary>
	private static void set_size(RectTransform rt, DrawSize ds)
	{
		switch (ds)
		{
		    case DrawSize.LittleDot:
				rt.sizeDelta = new Vector2(10, 10);
				return;
			case DrawSize.CarStamp:
				rt.sizeDelta = new Vector2(70, 35);
				return;
		}
	}
	
	/// <summary>
	/// Must run before any draw each frame. It clears the once-per-car marks and rewinds the pool
	/// cursor.
	/// </summary>
	private void begin_draw()
	{
		for (int i = 0; i < m_drew_car.Length; ++i)
			m_drew_car[i] = false;
		m_cur_dot = 0;
	}
	
	/// <summary>
	/// Hands out clones from the last one backwards. Later siblings render on top, so items drawn
	/// earlier in a frame sit above later dots.
	/// </summary>
	private DotData get_child_dot(int idx)
	{return m_child_dots[m_child_dots.Count - 1 - idx];}
	
	/// <summary>
	/// Hides every clone not used this frame, so a car that was not drawn loses last frame's dot.
	/// </summary>
	private void end_draw()
	{
		// ok, thinking about this. we want to *not* render cars that are no longer in the sim.
		while (m_cur_dot < m_child_dots.Count)
		{
			var dd = get_child_dot(m_cur_dot);
			dd.img.enabled = false;
			m_cur_dot += 1;
		}
	}
	
	/// <summary>
	/// Texel coordinates are scaled by the image rect, then y is flipped. For example, (0.25, 0.1)
	/// on a 400x300 rect gives (100, 30), then (100, 270).
	/// </summary>
	private Vector3 get_anchored_position_for_trackmap_pos(Vector3 world_loc)
	{
		Vector2 norm_loc = m_tmd.TransformWorldSpaceToTexel(world_loc);
		Rect rect = m_track_rt.rect;
		norm_loc.x *= rect.width;
		norm_loc.y *= rect.height;
		// track map origin is top-left, rmge2d is bottom-left (why?)
		norm_loc.y = rect.height - norm_loc.y;
		return new Vector3(norm_loc.x, norm_loc.y, 0);
	}
	
	private void draw_sprite_at_world_loc(Vector3 world_loc, Sprite spr, DrawSize ds)
	{
		if (m_cur_dot >= m_child_dots.Count)
			return;
		var dd = get_child_dot(m_cur_dot);
		var img = dd.img;
		var rt = dd.xf;
		rt.anchoredPosition = get_anchored_position_for_trackmap_pos(world_loc);
		set_size(rt, ds);
		img.sprite = spr;
		img.enabled = true;
		m_cur_dot += 1;
	}
	
	/// <summary>
	/// Each car is drawn at most once per frame. Whichever path reaches a car first keeps it.
	/// </summary>
	private void draw_sprite_for_car(int car, Sprite spr, DrawSize ds)
	{
		if (car < 0 || spr == null)
			return;
		if (m_drew_car[car])
			return;
		draw_sprite_at_world_loc(get_car_loc(car), spr, ds);
		m_drew_car[car] = true;
	}
	
	private void draw_carnumber_sprite_for_car(int car)
	{draw_sprite_for_car(car, get_sprite(car), DrawSize.CarStamp);}
	
	/// <summary>
	/// The focus car uses its dedicated element rather than the pool. When either link is
	/// unassigned the car is not marked, so it gets a little dot instead. The car index must be
	/// non-negative here.
	/// </summary>
	private void draw_focus_car_sprite(int car)
	{
		if (m_focus_car_driver_image == null || m_focus_car_map_element_xf == null)
			return;
		m_focus_car_driver_image.sprite = get_sprite(car);
		m_focus_car_map_element_xf.anchoredPosition = get_anchored_position_for_trackmap_pos(get_car_loc(car));
		// Marking the car here keeps the dot loop from also putting a dot under the focus element.
		m_drew_car[car] = true;
	}


	private void Awake()
	{
		var tmd = get_tmd();
		m_enabled = tmd != null && tmd.IsValid();
		if (!m_enabled)
			return;
		m_tmd = tmd;

		m_cars_requiring_little_circle = get_cars_requiring_little_circle();
		int car_count = CarList.GetGlobal().GetRacingCarCount();
		// Sized once from the racing car count. Any car index used later must be below this count.
		m_drew_car = new bool[car_count];
		m_cur_dot = 0;

		m_child_dots = clone_child_dots(m_template_dot_subobject);
		// The template is hidden only after cloning. If hidden first, the clones would copy the
		// inactive state, and enabling their Image would not show them.
		m_template_dot_subobject.gameObject.SetActive(false);

		// promote focus_car_car_subobject to be the last sibling in the canvas so that it's always on top
		if (m_focus_car_map_element_xf != null)
			m_focus_car_map_element_xf.SetAsLastSibling();

		// ok, now to set up the track image
		m_track_image.sprite = m_tmd.GetSprite();
		m_track_rt = m_track_image.GetComponent<RectTransform>();
	}

	private void Update()
	{
		if (!m_enabled) return;
		PhysType.RaceMode rm = PhysDLL.GetRaceMode();
		int focus_car = DORNEMEXGameMaster.GetGlobal().GetFocusCar(m_viewport_idx);
		// Order matters: the focus car, then the other car, claim their indices before the dot
		// loop runs.
		begin_draw();
		draw_focus_car_sprite(focus_car);

		if (should_show_other_car(rm))
			draw_carnumber_sprite_for_car(get_other_car(focus_car));

		if (m_cars_requiring_little_circle != null && should_show_little_circle_cars(rm))
			for (int i = 0; i < m_cars_requiring_little_circle.Length; ++i)
			{
				int car = m_cars_requiring_little_circle[i];
				if (should_draw_circle_car(car))
					draw_sprite_for_car(car, m_little_circle, DrawSize.LittleDot);
			}


		end_draw();
	}
}
