/*
 * Shows a horizontal carousel of car cards, one per CarInfo, each carrying its league id as
 * payload. A CarInfo bundles a league's display stats and, when constructed, creates a
 * SnapshotLoader for that league and appends it to a list the caller supplies. That list is how
 * the handler later drives each loader's DoLoad coroutine, and the same loader object sits on the
 * card's data element.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.UI.MachUI;

using DORNEMEX.Utility;
using DORNEMEX.Utility.Coroutines;

using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements.MachElements;

using DORNEMEX.GameState;

namespace DORNEMEX.UI.Screens.CareerCompany_MyCars
{
	public class CareerCompany_MyCars : AMachScreen
	{	
		[SerializeField] MyCarsHorizontalMenuController m_controller = null;
		[SerializeField] GameObject m_button_to_dupe = null;

		protected override void mach_init()
		{
			m_msg_handler_registry.RegisterImmediateAction<List<CarInfo>>("InitializeCarCards", init_controller);
			m_msg_handler_registry.RegisterImmediateAction("SelectLeft", m_controller.ScrollLeft);
			m_msg_handler_registry.RegisterImmediateAction("SelectRight", m_controller.ScrollRight);
		}

		private void init_controller(List<CarInfo> car_info_list)
		{
			List<CarInfoCardDataElement> htmyc_data_elements = new List<CarInfoCardDataElement>();

			foreach(var i in car_info_list)
			{
				htmyc_data_elements.Add(make_data_element(i));
			}

			// One clone of the template per data element, so buttons and data stay the same
			// length.
			for (int i = 0; i < htmyc_data_elements.Count; i++)
			{
				GameObject htmyc_local = GameObject.Instantiate(m_button_to_dupe);
				m_controller.AddButton(htmyc_local);
			}

			// The first car starts selected, which needs a non-empty list; the handler sends
			// InitializeCarCards only when it has at least one car.
			string htmyc_starting_id = htmyc_data_elements[0].GetId();

			m_controller.Initialize(htmyc_data_elements, htmyc_starting_id, m_anim_system);
		}

		private CarInfoCardDataElement make_data_element(CarInfo ci)
		{
			CarInfoCardDataElement htmyc_element = 
				new CarInfoCardDataElement(ci.leagueInfo.shortName,
											ci.defaultCarImage,
											ci.upgradePercent,
											ci.carPerformancePacket.totalInstalled,
											ci.carPerformancePacket.maxInstalled,
											ci.carPerformancePacket.maxPossible,
											ci.winRate,
											ci.snapshotLoader);

			htmyc_element.SetPayload(ci.leagueInfo.id);

			return htmyc_element;
		}
	}

	public struct CarInfo
	{
		public ILeagueInfo leagueInfo;
		public Sprite defaultCarImage;
		public CarPerformanceDisplayPacket carPerformancePacket;
		public float upgradePercent;
		public float winRate;

		public SnapshotLoader snapshotLoader;

		/// <summary>
		/// Besides copying fields, the constructor adds its new loader to snloaders, so the
		/// caller's list gains exactly one loader per CarInfo, in creation order.
		/// </summary>
		public CarInfo(ILeagueInfo league_info, Sprite car_photo, CarPerformanceDisplayPacket car_perf, float upgrade_percent, float win_rate, List<SnapshotLoader> snloaders)
		{
			leagueInfo = league_info;
			defaultCarImage = car_photo;
			carPerformancePacket = car_perf;
			upgradePercent = upgrade_percent;
			winRate = win_rate;
			snapshotLoader = new SnapshotLoader(league_info.id);
			snloaders.Add(snapshotLoader);
		}
	}

	public class SnapshotLoader
	{
		LeagueId m_league;
		Sprite m_sprite;
		bool m_is_tex_ready;

		public bool isTextureReady => m_is_tex_ready;

		public Sprite GetSprite()
		{
			return m_sprite;
		}

		public SnapshotLoader(LeagueId league)
		{
			m_league = league;
		}

		/// <summary>
		/// Steps the snapshot coroutine one frame at a time through NestedCoroutineIterator until
		/// it finishes. If no texture comes back, m_sprite stays null and isTextureReady stays
		/// false.
		/// </summary>
		public IEnumerator DoLoad()
		{
			Texture2D t = null;
			IEnumerator snap_load_coroutine = SnapshotHelper.GetSnapshot(CarAppearanceId.CAREER_ID, m_league);
			ProductiveCoroutine<Texture2D> gen = new ProductiveCoroutine<Texture2D>(snap_load_coroutine);
			NestedCoroutineIterator nest = new NestedCoroutineIterator(gen);
			while (nest.Update())
			{
				yield return null;
			}

			if (gen.HasValue())
			{
				t = gen.Value();
			}

			if (t != null)
			{
				// The sprite spans the whole texture, and Vector2.zero puts its pivot at the
				// bottom-left corner.
				m_sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.zero);
				m_is_tex_ready = true;
			}
		}
	}
}
