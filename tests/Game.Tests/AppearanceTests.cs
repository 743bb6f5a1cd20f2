/*
 * Checks car looks per persona, unlock and age fallbacks, AI skill and pit tuning, difficulty
 * presets, the player's own car look, character preset files, decal copying, saving a paint kit to
 * all series, and palette colours. Each test builds the game objects it needs straight from JSON
 * or by setting their fields through reflection, then asserts on what the game's own lookups
 * return. Tests that change shared state (the appearance map, the league manager, the player's
 * save) either replace it wholesale at their start or record the old values and put them back in a
 * finally block.
 */
using System.Collections.Generic;
using System.Reflection;
using DORNEMEX;
using DORNEMEX.GameState;
using DORNEMEX.Globals;
using DORNEMEX.TrackData;
using DORNEMEX.UI.TextureBuilder;
using DORNEMEX.Utility.MemCard;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class AppearanceTests
{
	/// <summary>
	/// Swaps every single quote for a double quote, so test JSON can be written inline without
	/// escaping; any apostrophe meant as text would turn into a quote too. It fills the given
	/// object in place and returns that same object so a call can be nested in an expression.
	/// </summary>
	static T asset<T>(T obj, string json)
	{
		TestGame.Populate(json.Replace('\'', '"'), obj);
		return obj;
	}

	static CarAppearanceId look(string id) { return CarAppearanceId.FabricateCarAppearanceId(id); }
	static PersonaId persona(string id) { return PersonaId.FabricatePersonaId(id); }
	/// <summary>
	/// Builds an id value by deserializing the {"m_val": ...} shape that the game's id types are
	/// written in; the value is pasted in unescaped, so it must contain no quotes or backslashes.
	/// </summary>
	static T id<T>(string val) { return JsonConvert.DeserializeObject<T>("{\"m_val\":\"" + val + "\"}"); }

	// A fresh manager holding the persona map that its setup would load from the car appearance
	// bundle (the stand-in engine has no bundles).
	static void load_map(string json)
	{
		// The entries array is wrapped under 'm_map', the field the map asset reads its personas
		// from.
		var map = asset(ScriptableObject.CreateInstance<MasterCarAppearanceMap>(), "{'m_map':" + json + "}");
		// The map is written into the private m_map field of a newly made manager, which is not
		// kept here; the tests then query through CarAppearanceManager's static methods.
		typeof(CarAppearanceManager).GetField("m_map", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(new CarAppearanceManager(), map);
	}

	static string entry(string app, string event_only = null, string unlock = "", bool age = false)
	{
		// A null event_only writes JSON null, giving a regular look; otherwise the look is only
		// for that event. For example entry("ace_gold", "Finale") gives
		// {'appearance':{'m_val':'ace_gold'},'eventOnly':{'m_val':'Finale'},'unlockKey':'','ageRestricted':false}.
		return "{'appearance':{'m_val':'" + app + "'},'eventOnly':" + (event_only == null ? "null" : "{'m_val':'" + event_only + "'}")
			+ ",'unlockKey':'" + unlock + "','ageRestricted':" + (age ? "true" : "false") + "}";
	}

	// The game's start and its player state, then a fresh unlock manager as the UI start makes it.
	static DLCUnlockManager start()
	{
		TestGame.Start();
		return new DLCUnlockManager();
	}

	[Fact]
	public void APersonaDrivesItsRegularLooksFirstOneDefaultAndItsEventLookOnlyAtThatEvent()
	{
		// Ace has three looks with the event-only one in the middle, so the asserts below show it
		// being skipped in the regular list and in the choice of default.
		load_map("[{'personaId':{'m_val':'Ace'},'appearances':[" + entry("ace_blue") + "," + entry("ace_gold", "Finale") + "," + entry("ace_red") + "]},"
			+ "{'personaId':{'m_val':'Rook'},'appearances':[" + entry("rook_green") + "]}]");

		// Only regular looks are listed, in map order; ace_gold is left out because it is tied to
		// the Finale event.
		Assert.Equal(new[] { look("ace_blue"), look("ace_red") }, CarAppearanceManager.GetCarAppearancesForPersona(persona("Ace")));
		Assert.Equal(look("ace_blue"), CarAppearanceManager.GetDefaultCarAppearanceForPersona(persona("Ace")));
		Assert.Equal(look("ace_gold"), CarAppearanceManager.GetEventCarAppearanceForPersona(persona("Ace"), EventId.FabricateEventId("Finale")));
		// At an event with no look of its own, the persona's default (its first regular look) is
		// returned.
		Assert.Equal(look("ace_blue"), CarAppearanceManager.GetEventCarAppearanceForPersona(persona("Ace"), EventId.FabricateEventId("Opener")));
		// The player driving another look of the persona gets the persona's event look too.
		Assert.Equal(look("ace_gold"), CarAppearanceManager.GetEventCarAppearanceForCarAppearance(look("ace_red"), EventId.FabricateEventId("Finale")));

		// The reverse lookup finds event-only looks as well as regular ones.
		Assert.Equal(persona("Ace"), CarAppearanceManager.GetPersonaForCarAppearance(look("ace_gold")));
		Assert.Null(CarAppearanceManager.GetDefaultCarAppearanceForPersona(persona("Nobody")));
		Assert.False(CarAppearanceManager.IsValidCarAppearanceForAnyPersona(look("retired_look")));
		// The career and the player's own looks belong to their own personas, outside the map.
		Assert.Equal(new[] { CarAppearanceId.CAREER_ID }, CarAppearanceManager.GetCarAppearancesForPersona(PersonaId.CAREER_PERSONA_ID));
		Assert.Equal(PersonaId.CUSTOM_PLAYER_ID, CarAppearanceManager.GetPersonaForCarAppearance(look("CUSTOM_PLAYER-Cup")));
		// A net custom appearance id made from slot 3 maps to the multiplayer custom persona, not
		// to the single-player one.
		Assert.Equal(PersonaId.MULTIPLAYER_CUSTOM_PLAYER_ID, CarAppearanceManager.GetPersonaForCarAppearance(CarAppearanceId.CreateNetCustomAppearanceId(3)));
	}

	[Fact]
	public void ALockedOrAgeRestrictedLookFallsBackToThePersonasDefaultUntilItMayBeDriven()
	{
		DLCUnlockManager dlc = start();
		// The random suffix keeps the unlock key unique, so a key unlocked elsewhere in the same
		// process can't make the look start unlocked.
		string key = "Chrome_" + System.IO.Path.GetRandomFileName();
		load_map("[{'personaId':{'m_val':'Ace'},'appearances':[" + entry("ace_blue") + "," + entry("ace_chrome", unlock: key) + "," + entry("ace_promo", age: true) + "]}]");

		Assert.True(CarAppearanceManager.IsCarAppearanceLocked(look("ace_chrome")));
		// Passing true includes locked looks, so all three entries count, the age-restricted one
		// among them.
		Assert.Equal(3, CarAppearanceManager.GetCarAppearancesForPersona(persona("Ace"), true).Count);
		Assert.DoesNotContain(look("ace_chrome"), CarAppearanceManager.GetCarAppearancesForPersona(persona("Ace"), false));
		// The fallback is the persona's default, ace_blue, which the first test showed is its
		// first regular look.
		Assert.Equal(look("ace_blue"), CarAppearanceManager.FixupUnavailableCarAppearance("test", look("ace_chrome"), persona("Ace")));
		// A look of another persona is not the persona's to drive.
		Assert.Equal(look("ace_blue"), CarAppearanceManager.FixupUnavailableCarAppearance("test", look("rook_green"), persona("Ace")));
		Assert.Equal(look("ace_blue"), CarAppearanceManager.FixupAgeRestrictedCarAppearance(look("ace_promo"), persona("Ace")));

		// Unlocking under the "CarAppearance" category with the same key clears the lock, and the
		// fixup then keeps the requested look.
		dlc.SetUnlocked("CarAppearance", key);
		Assert.False(CarAppearanceManager.IsCarAppearanceLocked(look("ace_chrome")));
		Assert.Equal(look("ace_chrome"), CarAppearanceManager.FixupUnavailableCarAppearance("test", look("ace_chrome"), persona("Ace")));
	}

	[Fact]
	public void ADriversRatingAndHighLineAreReadForTheTracksCategoryWithShortTrackAsFallback()
	{
		// Only some categories get values; the asserts below show which fallback applies to the
		// missing ones.
		var skill = asset(new AISkill(), "{'_short_rating':4,'_road_rating':9,'_dirt_road_rating':2,'_special_e_rating':7,"
			+ "'_short_highline':3,'_dirt_highline':2,'_special_b_highline':1,'_chase_weight':350}");

		Assert.Equal(9, skill.GetRank(DriverRankingCategory.DRC_ROAD));
		Assert.Equal(7, skill.GetRank(DriverRankingCategory.DRC_SPECIAL_E));
		// A known category that was never set reads 0, while an unknown category (99) falls back
		// to the short track rating of 4, so the fallback covers only categories outside the known
		// set.
		Assert.Equal(0, skill.GetRank(DriverRankingCategory.DRC_SPEEDWAY));
		Assert.Equal(4, skill.GetRank((DriverRankingCategory)99));
		// The dirt high line value 2 is expected to read as VERY_RARELY, and unknown category 99
		// uses the short track value 3, expected as ALMOST_ALWAYS.
		Assert.Equal(PhysType.AIHighLinePreference.HLP_VERY_RARELY, skill.GetHighlinePreference(HighLineCategory.HLC_DIRT));
		Assert.Equal(PhysType.AIHighLinePreference.HLP_ALMOST_ALWAYS, skill.GetHighlinePreference((HighLineCategory)99));
		// A track with the high line disabled ignores the driver's preference.
		Assert.Equal(PhysType.AIHighLinePreference.HLP_NEVER, skill.GetHighlinePreference(HighLineCategory.HLC_DISABLED));
		Assert.Equal(350, skill.chaseWeight);
		// A bogus skill made without data carries a chase weight of 200.
		Assert.Equal(200, AISkill.CreateBogus().chaseWeight);
	}

	[Fact]
	public void TheAIMayPitUnlessTheTracksTuningForTheChassisOrItsWildcardForbidsIt()
	{
		var no_pit = ScriptableObject.CreateInstance<AITuningAsset>();
		no_pit.can_pit = false;
		// The first tuning has no chassis id and so acts as the wildcard; the second is bound to
		// the Cup chassis and forbids pitting.
		var tunings = new List<RaceTrackData.AITuningData> {
			new RaceTrackData.AITuningData { ai_tuning = ScriptableObject.CreateInstance<AITuningAsset>() },
			new RaceTrackData.AITuningData { ai_tuning = no_pit, chassis_id = asset(ScriptableObject.CreateInstance<ChassisIdAsset>(), "{'m_id':{'m_val':'Cup'}}") } };

		// Cup matches its own entry and can't pit; Trucks has no entry and takes the wildcard,
		// which allows it.
		Assert.False(D2DConvertedDataWarehouse.AI.Make(RaceTrackData.GetChassisData(tunings, id<ChassisId>("Cup"))).can_pit);
		Assert.True(D2DConvertedDataWarehouse.AI.Make(RaceTrackData.GetChassisData(tunings, id<ChassisId>("Trucks"))).can_pit);
		// Making the wildcard forbid pitting now stops Trucks as well, since it has no tuning of
		// its own.
		tunings[0].ai_tuning = no_pit;
		Assert.False(D2DConvertedDataWarehouse.AI.Make(RaceTrackData.GetChassisData(tunings, id<ChassisId>("Trucks"))).can_pit);
		// A track with no AI tuning at all keeps the defaults.
		Assert.True(D2DConvertedDataWarehouse.AI.Make(RaceTrackData.GetChassisData(new List<RaceTrackData.AITuningData>(), id<ChassisId>("Cup"))).can_pit);
	}

	[Fact]
	public void EachDifficultySetsTheAIToItsPresetStrengthAndACustomStrengthEarnsTrophiesAtThePresetItReaches()
	{
		// One data object is reused, so each SetDefaultsForExperience call overwrites both the
		// preset and the custom strength.
		var data = new TrackSettings.Data();
		TrackSettingsDefaults.SetDefaultsForExperience(data, Settings.Experience.Casual);
		Assert.Equal(TrackSettingsConfig.AIFactorType.EASY, data.aiFactor);
		Assert.Equal(85, data.custom_ai);
		TrackSettingsDefaults.SetDefaultsForExperience(data, Settings.Experience.Skilled);
		Assert.Equal(TrackSettingsConfig.AIFactorType.HARD, data.aiFactor);
		Assert.Equal(95, data.custom_ai);
		TrackSettingsDefaults.SetDefaultsForExperience(data, Settings.Experience.Advanced);
		Assert.Equal(TrackSettingsConfig.AIFactorType.LEGEND, data.aiFactor);
		Assert.Equal(105, data.custom_ai);

		// For CUSTOM the trophy level is the highest preset the strength reaches: 97 is past
		// HARD's 95 but short of 100, so it counts as HARD.
		Assert.Equal(TrackSettingsConfig.AIFactorType.HARD, TrackSettingsConfig.GetTrophyDifficultyLevel(TrackSettingsConfig.AIFactorType.CUSTOM, 97));
		Assert.Equal(TrackSettingsConfig.AIFactorType.EXPERT, TrackSettingsConfig.GetTrophyDifficultyLevel(TrackSettingsConfig.AIFactorType.CUSTOM, 100));
		Assert.Equal(TrackSettingsConfig.AIFactorType.LEGEND, TrackSettingsConfig.GetTrophyDifficultyLevel(TrackSettingsConfig.AIFactorType.CUSTOM, 105));
		// A preset counts as itself whatever custom strength is left over from before.
		Assert.Equal(TrackSettingsConfig.AIFactorType.EASY, TrackSettingsConfig.GetTrophyDifficultyLevel(TrackSettingsConfig.AIFactorType.EASY, 105));
	}

	[Fact]
	public void ThePlayersOwnCarLookIsMadeFromItsPaintKitWithTheNumberMadeSafeForText()
	{
		// The car number holds markup tags and format braces, so the assert on carNumber shows
		// which characters are kept.
		var kit = new TextureBuilder.PaintKitDefinition { chassis = id<ChassisId>("Cup"), manufacturer = id<ManufacturerId>("Make"), car_number = "<b>4{2}</b>" };
		var number = new Texture2D(64, 32);

		// Only the kit, the id and the number texture are given; the three nulls leave the
		// remaining inputs out.
		CarAppearance car = CarAppearanceLoader.MakeCustomCarAppearance(kit, look("CUSTOM_PLAYER-Cup"), null, null, null, number);

		Assert.Equal(look("CUSTOM_PLAYER-Cup"), car.id);
		Assert.Equal(kit.manufacturer, car.manufacturer);
		// The angle brackets, slash and braces are dropped and the letters and digits kept in
		// order, so "<b>4{2}</b>" becomes "b42b".
		Assert.Equal("b42b", car.carNumber);
		Assert.Equal(CarAppearanceLoader.DEFAULT_SPOILER_COLOR, car.spoilerColor);
		// The sprite is built over the very texture passed in.
		Assert.Same(number, car.car_number_sprite.texture);
	}

	[Fact]
	public void ACharacterPresetSavedByTheCreatorLoadsBackAndAMissingOrBrokenOneIsNull()
	{
		// A random file name keeps parallel or repeated runs from sharing one preset file.
		string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "CharacterPreset" + System.IO.Path.GetRandomFileName() + ".txt");
		var state = new DORNEMEX.CharacterManager.CharacterState { HatMatIdx = 2, HeadIsForward = false };
		state.outfit_def.hat_fill2.color_idx = 5;
		// DecalPanelData's second argument is read back below as sfd_idx_in_set.
		state.outfit_def.decals[1] = new TextureBuilder.DecalPanelData(3, 4, 1);

		Assert.True(DORNEMEX.CharacterManager.CharacterState.WriteCharacterStateToFile(state, path));
		var loaded = DORNEMEX.CharacterManager.CharacterState.LoadCharacterStateFromFile(path);

		Assert.Equal(2, loaded.HatMatIdx);
		Assert.False(loaded.HeadIsForward);
		Assert.Equal(5, loaded.outfit_def.hat_fill2.color_idx);
		Assert.Equal(4, loaded.outfit_def.decals[1].sfd_idx_in_set);
		// Broken JSON makes the load return null rather than throw; the file is then deleted, and
		// a missing file is null as well.
		System.IO.File.WriteAllText(path, "{ not json");
		Assert.Null(DORNEMEX.CharacterManager.CharacterState.LoadCharacterStateFromFile(path));
		System.IO.File.Delete(path);
		Assert.Null(DORNEMEX.CharacterManager.CharacterState.LoadCharacterStateFromFile(path));
	}

	[Fact]
	public void CopyingDecalsToAnotherSeriesRepeatsTheSourceInTurnOnTheFirstPanelSet()
	{
		var kit = new TextureBuilder.PaintKitDefinition();
		var src = new List<TextureBuilder.DecalPanelData> { new TextureBuilder.DecalPanelData(1, 5, 2), new TextureBuilder.DecalPanelData(3, 7, 1) };

		// Three slots are filled from a two-item source by going round it in turn, giving items 0,
		// 1, 0.
		kit.CopyDecals(3, src);

		// Set and index follow the source (5,7,5 and 1,3,1) while panel_set is forced to 0; src[0]
		// still has panel_set 2, so the source items are not changed.
		Assert.Equal(new[] { 5, 7, 5 }, kit.decals.ConvertAll(d => d.sfd_idx_in_set));
		Assert.Equal(new[] { 1, 3, 1 }, kit.decals.ConvertAll(d => d.sfd_set));
		Assert.All(kit.decals, d => Assert.Equal(0, d.panel_set));
		Assert.Equal(2, src[0].panel_set);
	}

	// Sets a field of the game's object as the engine does when it loads the asset or scene.
	const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	/// <summary>
	/// Walks up the base types until one declares the field; the loop has no other exit, so the
	/// field must exist somewhere in the hierarchy.
	/// </summary>
	static void set(object o, string field, object v)
	{
		for (var t = o.GetType(); ; t = t.BaseType)
			if (t.GetField(field, FIELDS) is FieldInfo f) { f.SetValue(o, v); return; }
	}

	/// <summary>
	/// Unlike set, this doesn't walk base types, so a private field declared on a base class isn't
	/// found.
	/// </summary>
	static object get(object o, string field) { return o.GetType().GetField(field, FIELDS).GetValue(o); }

	[Fact]
	public void APaintKitSavedToAllSeriesGivesANewSeriesOneDecalPerSlotOfItsOwnCar()
	{
		TestGame.Start();
		var lm = (LeagueManager)LeagueManager.Instance;
		var go = new GameObject("TextureBuilder");
		var builder = go.AddComponent<TextureBuilder>();
		var make = ScriptableObject.CreateInstance<ManufacturerInfo>();
		make.id_asset = asset(ScriptableObject.CreateInstance<ManufacturerIdAsset>(), "{'m_id':{'m_val':'Make'}}");
		// PaintKitDecalSet is looked up by name, and its array is made by reflection so that its
		// element type matches the builder's m_decal_sets field.
		System.Type set_type = typeof(TextureBuilder).Assembly.GetType("DORNEMEX.PaintKitDecalSet");
		var sets = System.Array.CreateInstance(set_type, 2);
		var leagues = go.AddComponent<LeagueInfoWarehouse>();
		var infos = new List<LeagueInfo>();
		// The cup car has two decal slots, the truck three.
		foreach (var (name, slots) in new[] { ("Cup", 2), ("Trucks", 3) })
		{
			var chassis_id = asset(ScriptableObject.CreateInstance<ChassisIdAsset>(), "{'m_id':{'m_val':'" + name + "'}}");
			var chassis = ScriptableObject.CreateInstance<ChassisInfo>();
			set(chassis, "id_asset", chassis_id);
			set(chassis, "_manufacturers", new List<ManufacturerInfo> { make });
			set(chassis, "_misc_data", asset(ScriptableObject.CreateInstance<MiscChassisData>(), "{'m_startingPaintkitDecalIdx':" + JsonConvert.SerializeObject(new int[slots]) + "}"));
			var info = ScriptableObject.CreateInstance<LeagueInfo>();
			set(info, "_id_asset", asset(ScriptableObject.CreateInstance<LeagueIdAsset>(), "{'m_id':{'m_val':'" + name + "'}}"));
			set(info, "_chassis_info", chassis);
			infos.Add(info);
			var decal_set = go.AddComponent(set_type);
			set(decal_set, "m_manufacturer", make.id_asset);
			set(decal_set, "m_chassis", chassis_id);
			set(decal_set, "m_decals", System.Array.ConvertAll(new int[slots], _ => new DecalSlotInfo()));
			set(decal_set, "m_number_panel_sets", new NumberPanelSet[0]);
			// Each decal set goes in at the index of the league just added: 0 for Cup, 1 for
			// Trucks.
			sets.SetValue(decal_set, infos.Count - 1);
		}
		set(leagues, "m_leagues", infos);
		set(builder, "m_decal_sets", sets);
		set(builder, "m_decal_sets_future", sets);
		// put records a field's old value at the front of the list before setting it, so the
		// finally block restores in reverse order and the earliest change is undone last.
		var was = new List<(object, string, object)>();
		void put(object o, string f, object v) { was.Insert(0, (o, f, get(o, f))); set(o, f, v); }
		put(lm, "m_valid_ids", infos.ConvertAll(i => i.id));
		put(lm, "m_present_league_warehouse", leagues);
		put(lm, "m_future_league_warehouse", leagues);
		// The player state's save object is reached through its private m_save field, so the saved
		// kit lists can be swapped and read.
		object save = get(GSProxy.playerState, "m_save");
		// Both lists start empty, so the assert counts only kits written by this test.
		put(save, "custom_pkd", new List<TextureBuilder.PaintKitDefinition>());
		put(save, "career_pkd", new List<TextureBuilder.PaintKitDefinition>());
		try
		{
			// The same save runs once in custom mode and once in career mode; each mode writes to
			// its own list in the save.
			foreach (bool career in new[] { false, true })
			{
				builder.SwitchToCareerMode(career);
				// The kit is made for the Cup chassis, yet the saved counts 2 and 3 show each
				// series getting one decal per slot of its own car.
				GSProxy.playerState.SetPaintKitDefinitionOnAllSeries(new TextureBuilder.PaintKitDefinition(make.id, infos[0].chassisInfo.id));
				var saved = (List<TextureBuilder.PaintKitDefinition>)get(save, career ? "career_pkd" : "custom_pkd");
				Assert.Equal(new[] { 2, 3 }, saved.ConvertAll(p => p.decals.Count));
			}
		}
		finally
		{
			foreach (var (o, f, v) in was)
				set(o, f, v);
			// The whole test object, with every component added to it, is destroyed at once.
			Object.DestroyImmediate(go);
		}
	}

	[Fact]
	public void AColourIsItsPaletteEntryShadedAndAnOutOfRangeOneFallsBackToTheLastEntryUnshaded()
	{
		// The car defaults palette holds red then blue; the paint kit palette holds only green.
		asset(MachStyleSupplier.Instance, "{'m_car_defaults_palette':[{'r':1,'g':0,'b':0,'a':1},{'r':0,'g':0,'b':1,'a':1}],"
			+ "'m_paint_kit_palette':[{'r':0,'g':1,'b':0,'a':1}]}");

		// Entry 1 with shading 7 shows plain blue, so shade 7 leaves the entry as it is.
		Assert.Equal(new Color(0, 0, 1, 1), new DORNEMEXColorPickerColor(1, 7, PaletteType.Car).GetColorDisplay());
		// Entry 0 with shading 0 shows red scaled to 0.3, the darkest shade of that entry.
		Assert.Equal(new Color(0.3f, 0, 0, 1), new DORNEMEXColorPickerColor(0, 0, PaletteType.Car).GetColorDisplay());
		// The rainbow flag reads the shared paint kit palette.
		Assert.Equal(new Color(0, 1, 0, 1), new DORNEMEXColorPickerColor(0, 7, PaletteType.Car, true).GetColorDisplay());

		// Colour 9 and shading 18 are both past the ends of their ranges; by the time it has been
		// displayed it has become entry 1 at SHADE_STEPS, shows unshaded blue and counts as valid.
		var stale = new DORNEMEXColorPickerColor(9, 18, PaletteType.Car);
		Assert.Equal(new Color(0, 0, 1, 1), stale.GetColorDisplay());
		Assert.Equal(1, stale.color_idx);
		Assert.Equal(DORNEMEXColorPickerColor.SHADE_STEPS, stale.shading_idx);
		Assert.True(stale.IsValid());
	}
}
