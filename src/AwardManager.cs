/*
 * Reports earned achievements to the platform achievement service and pushes cumulative race stats
 * after each race. CheckForGenericAwards is the per-race entry point. It first checks race-count
 * awards: having raced every base-set track in some valid league, and finishing a full-length
 * race. It then checks win-count awards: total-win thresholds, winning on every track of a
 * category, and winning a full-length race. Last, it sends races, wins and miles to the platform
 * stats. Every award passes through NotifyAwardCompleted, which filters the award value and the
 * application state before calling the platform.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using DORNEMEX.GameState;
using DORNEMEX.Game;
using DORNEMEX.Types;
using DORNEMEX.Utility;
using DORNEMEX;

public static class AwardManager {
	/// <summary>
	/// Index of the local player, used for every track record and win-total lookup here.
	/// </summary>
	private const int PLAYER_IDX = 0;
	/// <summary>
	/// Awards whose integer value exceeds this are dropped by NotifyAwardCompleted and never reach
	/// the platform.
	/// </summary>
	private const int TOP_EARNABLE_AWARD = 39;
	/// <summary>
	/// Every dirt track type is folded into this single category index, which is also the last slot
	/// of the five-element per-category arrays.
	/// </summary>
	private const int DIRT_TRACK_CATEGORY = 4;

	/// <summary>
	/// The award is sent only when it is within the ceiling, is not INVALID, and both
	/// ApplicationState.ShouldReturnToScreen() and GameTrial.IsTrial() are false. Nothing is queued
	/// here, so an award filtered out in those states is not retried by this class.
	/// </summary>
	static public void NotifyAwardCompleted(AwardType award) {
		if((int) award > TOP_EARNABLE_AWARD) {
			return;
		}
		if(award == AwardType.INVALID) {
			return;
		}

		bool loading_replay = ApplicationState.ShouldReturnToScreen();
		bool is_trial       = GameTrial.IsTrial();
        
        if(!loading_replay && !is_trial) {
            PlatformProxy.platformUserFeatures.GetAchievements().NotifyAchievementCompleted(award);
        }
    }

	/// <summary>
	/// If the league's award map has no entry for the category, the INVALID result is silently
	/// dropped by NotifyAwardCompleted.
	/// </summary>
	static public void NotifyLeagueAwardCompleted(LeagueAwardCategory cat, LeagueId league) {
		NotifyAwardCompleted(get_league_specific_award(cat, league));
	}

	/// <summary>
	/// Order: race-count awards, then win-count awards, then the stats upload; each step reads the
	/// player state independently.
	/// </summary>
	public static void CheckForGenericAwards(PlayerRaceResult raceReturn) {
		check_for_race_count_awards(raceReturn);
		check_for_win_count_awards(raceReturn);
		update_game_stats();
	}

	/// <summary>
	/// Linear scan that returns the first mapping whose category matches; a null map or no match
	/// yields INVALID.
	/// </summary>
	private static AwardType get_league_specific_award(LeagueAwardCategory cat, LeagueId league) {
		ReadOnlyCollection<LeagueAwardMapping> ret = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(league).miscData.GetAwardMap();
		if(ret != null) {
			foreach(LeagueAwardMapping m in ret) {
				if(m.GetAwardCategory() == cat) {
					return m.GetAward();
				}
			}
		}
		return AwardType.INVALID;
	}

	/// <summary>
	/// RACE_ALL_TRACKS needs every base-set track to have at least one race in some valid league.
	/// The scan stops at the first track with none; if the base track list is empty, the loop does
	/// nothing and the award is reported.
	/// </summary>
	private static void check_for_race_count_awards(PlayerRaceResult raceReturn) {

		//All the awards can be earned after one race
		if(raceReturn.GetRacesIncrease() >= 1) {
			bool race_all_tracks = true;
			foreach(ITrackInfo ti in get_all_base_tracks()) {
				bool race_found = false;

				// The || short-circuits, so once a race is found in one league, GetTrackRecord is
				// not called for the remaining leagues.
				LeagueManager.ForAllValidLeagues(lt => race_found = race_found || GSProxy.playerState.GetTrackRecord(lt, ti.id, PLAYER_IDX).races > 0);

				if(!race_found) {
					race_all_tracks = false;
					break;
				}
			}

			if(race_all_tracks) {
				NotifyAwardCompleted(AwardType.RACE_ALL_TRACKS);
			}

            // Track settings may be null; in that case the full-race award is skipped.
            var settings = GSProxy.gameState.GetTrackSettingsData();
            if(settings != null) {
                if(settings.raceLength == TrackSettingsConfig.RaceLengthType.LENGTH_FULL && raceReturn.GetRacesIncrease() > 0) {
                    NotifyAwardCompleted(AwardType.COMPLETE_FULL_RACE);
                }
            }
		}
	}

	/// <summary>
	/// Each threshold is tested independently against the cumulative total, so reaching 60 wins
	/// re-reports WIN_RACE through WIN_FIFTY_RACES on every new win.
	/// </summary>
	private static void check_for_win_count_awards(PlayerRaceResult raceReturn) {
		if(raceReturn.GetWinsIncrease() >= 1) {
			int total_wins = GSProxy.playerState.GetPlayerTotalWinsAcrossLeagues(PLAYER_IDX);

			if(total_wins >= 1) {
				NotifyAwardCompleted(AwardType.WIN_RACE);
			}
			if(total_wins >= 10) {
				NotifyAwardCompleted(AwardType.WIN_TEN_RACES);
			}
			if(total_wins >= 25) {
				NotifyAwardCompleted(AwardType.WIN_TWENTY_FIVE_RACES);
			}
			if(total_wins >= 50) {
				NotifyAwardCompleted(AwardType.WIN_FIFTY_RACES);
			}
			if(total_wins >= 75) {
				NotifyAwardCompleted(AwardType.WIN_SEVENTY_FIVE_RACES);
			}
			if(total_wins >= 100) {
				NotifyAwardCompleted(AwardType.WIN_ONE_HUNDRED_RACES);
			}
			if(total_wins >= 200) {
				NotifyAwardCompleted(AwardType.WIN_TWO_HUNDRED_RACES);
			}

			// Slots 0–3 take the integer value of a non-dirt track type and slot 4 collects all
			// dirt types. Per category, this counts tracks and tracks won at least once across all
			// valid leagues.
			int[] wins_per_track_cat = new int[5];
			int[] races_per_track_cat = new int[5];
			ITrackList tl = GSProxy.gameState.GetGameDataProvider().trackList;
			// Uses the current data provider's track list, not the base-set list that the
			// race-count check uses.
			for(int track_place = 0; track_place < tl.Count; track_place++) {
				ITrackInfo ti = tl[track_place];
				int track_type = (int)ti.trackType;
				if (TrackDataUtil.IsTrackTypeDirt(ti.trackType)) {
					track_type = DIRT_TRACK_CATEGORY;
				}

				int wins = 0;
				LeagueManager.ForAllValidLeagues(lt => wins += GSProxy.playerState.GetTrackRecord(lt, ti.id, PLAYER_IDX).wins);
				if(wins > 0) {
					wins_per_track_cat[track_type]++;
				}
				races_per_track_cat[track_type]++;
			}

			// A category counts as complete when its track count equals its won-track count. For
			// example, 6 short tracks with 6 won reports WIN_ALL_SHORT_TRACKS; a category with 0
			// tracks also compares equal (0 == 0).
			for(int i = 0; i < DIRT_TRACK_CATEGORY + 1; i++) {
				if(races_per_track_cat[i] == wins_per_track_cat[i]) {
					// Non-dirt indices are cast back to TrackType to pick an award; a type not
					// listed in the switch reports nothing.
					DORNEMEX.TrackData.TrackType t = (DORNEMEX.TrackData.TrackType)i;
					if(i == DIRT_TRACK_CATEGORY) {
						NotifyAwardCompleted(AwardType.WIN_ALL_DIRT_TRACKS);
					}
					else {
						switch (t) {
							case DORNEMEX.TrackData.TrackType.SHORT:
								NotifyAwardCompleted(AwardType.WIN_ALL_SHORT_TRACKS);
								break;
							case DORNEMEX.TrackData.TrackType.SPEEDWAY:
								NotifyAwardCompleted(AwardType.WIN_ALL_SPEEDWAY_TRACKS);
								break;
							case DORNEMEX.TrackData.TrackType.SUPERSPEEDWAY:
								NotifyAwardCompleted(AwardType.WIN_ALL_SUPERSPEEDWAY_TRACKS);
								break;
							case DORNEMEX.TrackData.TrackType.ROAD:
								NotifyAwardCompleted(AwardType.WIN_ALL_ROAD_TRACKS);
								break;
						}
					}
				}
			}
            
            // Same null-settings guard as the full-race check, but keyed on a win increase.
            var settings = GSProxy.gameState.GetTrackSettingsData();
            if(settings != null) {
                if(settings.raceLength == TrackSettingsConfig.RaceLengthType.LENGTH_FULL && raceReturn.GetWinsIncrease() > 0) {
                    NotifyAwardCompleted(AwardType.WIN_FULL_RACE);
                }
            }
        }
	}

	/// <summary>
	/// Skipped when ShouldReturnToScreen() is true, but unlike awards it still runs in a trial.
	/// </summary>
	private static void update_game_stats() {
		if (ApplicationState.ShouldReturnToScreen()) {
			return;
		}
		GameYearAgnosticStats stats = GSProxy.playerState.GetGameYearAgnosticStats();
		PlatformProxy.platformUserFeatures.GetStats().UpdateStats(stats.races, stats.wins, stats.miles_raced);
	}

    /// <summary>
    /// Gathers the distinct tracks of base-set events across all valid leagues, in first-seen
    /// order. List.Contains keeps a track shared by several leagues to one entry.
    /// </summary>
    private static List<ITrackInfo> get_all_base_tracks() {
		List<ITrackInfo> full_track_list = new List<ITrackInfo>();

		LeagueManager.ForAllValidLeagues(series => {
												 foreach(IEventInfo ei in InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueDataProvider(series).eventList) {
													 if(EventUtil.IsEventFromBaseSet(ei) && !full_track_list.Contains(ei.track)) {
														 full_track_list.Add(ei.track);
													 }
												 }
											 });

		return full_track_list;
	}
}
