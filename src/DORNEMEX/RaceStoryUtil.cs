/*
 * Chooses target cars for race stories. It builds candidate lists of car indices from the global
 * CarList, using the game state's anger coordinator, career friends or player flags, then drops
 * cars already targeted by an active story in the RaceStoryManager singleton. Candidates are
 * picked at random, and -1 means no car qualified. The indices are positions 0 up to
 * GetRacingCarCount in the CarList.
 */
using DORNEMEX.GameState;
using DORNEMEX.Types;
using System.Collections.Generic;
using UnityEngine;

namespace DORNEMEX {

public static class RaceStoryUtil
{
    /// <summary>
    /// Returns the indices of cars whose participant starts this race mad. If there is no anger
    /// coordinator, the list is empty.
    /// </summary>
    private static List<int> get_angry_cars()
    {
        CarList list = CarList.GetGlobal();
        var angerCoordinator = GSProxy.gameState.GetParticipantAngerCoordinator();
        var count = list.GetRacingCarCount();
        var angry_car_idxs = new List<int>( count );
        if (angerCoordinator != null)
        {
            for (int idx = 0; idx < count; ++idx)
            {
                var participantId = list[idx].passport.participant_id;
                if ( angerCoordinator.IsParticipantStartingThisRaceMad( participantId ) ) {
                    angry_car_idxs.Add( idx );
                }
            }
        }
        return angry_car_idxs;
    }

    /// <summary>
    /// Returns the indices of cars whose persona is a career friend. If there is no career
    /// progress, the list is empty.
    /// </summary>
    private static List<int> get_friend_cars()
    {
        CarList list = CarList.GetGlobal();
        var count = list.GetRacingCarCount();
        var car_idxs = new List<int>( count );
        var careerProgress = GSProxy.gameState.GetCareerProgress();
        if (careerProgress != null)
        {
            for (int idx = 0; idx < count; ++idx)
            {
                var personaId = list[idx].passport.persona_id;
                if ( careerProgress.IsFriend( personaId ) ) {
                    car_idxs.Add( idx );
                }
            }
        }
        return car_idxs;
    }

    /// <summary>
    /// Scans the list once, starting at a random offset and wrapping, so every entry is checked.
    /// With 4 cars and a start of 2, the order is 2, 3, 0, 1. It returns the first car not already
    /// targeted by a story with effect e. An empty list returns -1 without looping.
    /// </summary>
    private static int get_unstoried_car( RaceStoryEffect e, 
                                          List<int> cars )
    {
        int len = cars.Count;

        int start_idx = UnityEngine.Random.Range( 0, len );
        for ( int i = 0; i < len; ++i )
        {
            int idx    = (start_idx + i) % len;
            int car    = cars[idx];
            if (!AnyActiveStoryWithEffectHasTarget( e, car )) {
                return car;
            }
        }
        return -1;
    }

    /// <summary>
    /// Linear scan of the active stories; only the first story targeting the car is returned.
    /// </summary>
    public static IRaceStory GetActiveStoryWithTarget( int car )
    {
        var mgr = BaseSingleton<RaceStoryManager>.Instance;
        var activeCount = mgr.GetNumActiveStories();
        for (int i = 0; i < activeCount; ++i)
        {
            var story = mgr.GetActiveStory(i);
            if (car == story.GetTargetCar()) {
                return story;
            } 
        }
        return null;
    }

    public static bool AnyActiveStoryHasTarget( int car )
    {
        return ( null != GetActiveStoryWithTarget( car ) );
    }

    /// <summary>
    /// Only the first active story targeting the car is compared with e, so a car targeted by a
    /// story with a different effect still counts as free.
    /// </summary>
    public static bool AnyActiveStoryWithEffectHasTarget( RaceStoryEffect e, int car )
    {
        var story = GetActiveStoryWithTarget( car );
        if (null != story &&
            e     == story.GetEffect()) {
            return true;
        } 
        return false;
    }

    /// <summary>
    /// Unlike FindAngryCar and FindFriendCar, this excludes a car targeted by any active story,
    /// whatever its effect, and it also excludes player cars.
    /// </summary>
    public static int GetRandomFreshNonplayerCar()
    {
        var count = CarList.GetGlobal ().GetRacingCarCount ();
        var non_player_idxs = new List<int>( count );
        CarList list = CarList.GetGlobal();
        for (int idx = 0; idx < count; ++idx)
        {
            if (!list[idx].IsPlayerCar() && 
                !AnyActiveStoryHasTarget( idx )) {
                non_player_idxs.Add( idx );
            }
        }
        
        if (non_player_idxs.Count > 0)
        {
            int rand_idx = UnityEngine.Random.Range( 0, non_player_idxs.Count );
            return non_player_idxs[rand_idx];
        }
        return -1;
    }

    /// <summary>
    /// Asks the physics DLL for each car's qualifying result and returns the first car whose valid
    /// result has the given place, or -1.
    /// </summary>
    public static int FindCarByQualifyPos( int pos )
    {
        var count = CarList.GetGlobal ().GetRacingCarCount ();
        for (int idx = 0; idx < count; ++idx)
        {
            PhysType.DetailedQualifyResult result;
            PhysDLL.QMGetQualifyResult (out result, idx);
            if (result.is_valid && 
                result.place == pos) {
                return idx;
            }
        }

        return -1;
    }

    public static int FindAngryCar()
    {
        var angry_cars = get_angry_cars();
        var chosen_car = get_unstoried_car( RaceStoryEffect.RIVAL, angry_cars );
        return chosen_car;
    }

    /// <summary>
    /// Counts every angry car, including cars already targeted by a story, so a positive count does
    /// not guarantee that FindAngryCar finds a car.
    /// </summary>
    public static int GetAngryCarCount()
    {
        var angry_cars = get_angry_cars();
        var car_count = angry_cars.Count;
        return car_count;
    }

    public static bool PlayerHasAngryCars()
    {
        return GetAngryCarCount() > 0;
    }

    public static int FindFriendCar()
    {
        var friend_cars = get_friend_cars();
        var chosen_car = get_unstoried_car( RaceStoryEffect.FRIEND, friend_cars );
        return chosen_car;
    }

    /// <summary>
    /// Like GetAngryCarCount, this includes friend cars already used by stories.
    /// </summary>
    public static int GetFriendCarCount()
    {
        var friend_cars = get_friend_cars();
        var car_count = friend_cars.Count;
        return car_count;
    }

    public static bool PlayerHasFriendCars()
    {
        return GetFriendCarCount() > 0;
    }
}
} // namespace DORNEMEX
