/*
 * Chooses race stories for a race by weighted random draws, first over eligible categories and
 * then over that category's unused definitions, and applies them at each apply time.
 * BeginRaceStories must run before the query and apply methods, since it creates the lists they
 * read and EndRaceStories sets them to null. Stories that find a target car move into the active
 * list, and fast or slow effects record their car so CarHasEffect can answer per car.
 */
using DORNEMEX; 
using System;
using UnityEngine;
using System.Collections.Generic;
using DORNEMEX.GameState;
using DORNEMEX.Types;

namespace DORNEMEX
{
public class RaceStoryManager : Singleton<RaceStoryManager>
{
    /// <summary>
    /// Returns the integer weight of an item for the weighted draws.
    /// </summary>
    private delegate int get_chance_fn<T>(T x);

   
    private const int MIN_STORIES = 3; 
    private const int MAX_STORIES = 3; 

    List<RaceStory> m_stories;
    List<RaceStory> m_active_stories;
    List<int>       m_fast_cars;
    List<int>       m_slow_cars;

    static bool race_stories_are_enabled()
    {
        return false; 
    }

    static IRaceStoryAssetManager get_asset_manager()
    {
        return GSProxy.gameState.GetGameDataProvider().raceStoryAssetManager; 
    }

    int find_total_chance<T>(IList<T> lst, get_chance_fn<T> get_fn)
    {
        int count = 0;
        for (int i = 0, i_end = lst.Count; i < i_end; i++)
        {
            T x = lst[i];

            count += get_fn(x);
        }
        return count; 
    }

    T pick<T>(IList<T> lst, get_chance_fn<T> get_fn)
    {
        int total_chance = find_total_chance<T>(lst, get_fn);

        // Integer Range excludes its maximum, so pick lies in 0 to total-1 and each item owns a
        // span as wide as its weight. With weights 2, 5, 3 and pick 4, the first span ends at 2
        // and the second at 7, so the second item is returned.
        int pick = UnityEngine.Random.Range(0, total_chance);
        int count = lst.Count;
        int tot = 0; 
        for (int i = 0; i < count; i++)
        {
            T item = lst[i];

            int end = tot + get_fn(item);
            if (pick < end)
            {
                return item;
            }
            tot = end; 
        }
        // Reached when the total is zero, since a pick of 0 is not below any end of 0; callers
        // then get null.
        return default(T);
    }

    IRaceStoryCategory pick_category(IList<IRaceStoryCategory> lst)
    {
        return pick<IRaceStoryCategory>(
            lst, 
            x => x.GetChance()
            );
    }

    IRaceStoryDefinition pick_def(IList<IRaceStoryDefinition> lst)
    {
        return pick<IRaceStoryDefinition>(
            lst,
            x => x.GetChance() 
            );
    }

    IList<IRaceStoryDefinition> get_free_defs(IList<IRaceStoryDefinition> lst)
    {
        List<IRaceStoryDefinition> ret = new List<IRaceStoryDefinition>(lst.Count);
        for (int i = 0; i < lst.Count; i++)
        {
            IRaceStoryDefinition def = lst[i];

            // Definitions already used by any story this race are excluded, so one definition
            // appears at most once per race.
            RaceStory already_used = m_stories.Find(x => x.GetDef() == def);
            if (already_used == null)
            {
                ret.Add(def);
            }
        }
        return ret; 
    }

	/// <summary>
	/// Filters by requirement flags: rival and friend categories need such cars in the field, and
	/// official-league categories need the current league to be official.
	/// </summary>
	List<IRaceStoryCategory> get_valid_categories(IList<IRaceStoryCategory> res_lst)
	{
		List<IRaceStoryCategory> clst = new List<IRaceStoryCategory>(res_lst.Count);

		ILeagueInfo league_info = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo(); 

		for (int i = 0, n = res_lst.Count; i < n; i++)
		{
			IRaceStoryCategory cat = res_lst[i]; 

			if (cat.HasFlag(RaceStoryCategoryFlags.REQ_RIVAL))
			{
				if (RaceStoryUtil.PlayerHasAngryCars() == false)
				{
					// if this story requires there exist angry cars in the pack
					// and there are no angry cars then ignore this story
					continue;
				}
			}

			if (cat.HasFlag(RaceStoryCategoryFlags.REQ_FRIEND))
			{
				if (RaceStoryUtil.PlayerHasFriendCars() == false)
				{
					// if this story requires there exist friends in the pack
					// and there are no friends then ignore this story
					continue; 
				}
			}

			if (cat.HasFlag(RaceStoryCategoryFlags.REQ_OFFICIAL_LEAGUE))
			{
				// if this story requires an official league and we are not in one...
				// then ignore this story
				if (league_info.isOfficialLeague == false)
				{
					continue; 
				}
			}

			clst.Add(cat); 
		}

		return clst; 
	}

    void assign_to_effect_lists(RaceStory r)
    {
        // Cast to the interface because GetTargetCar is implemented explicitly on RaceStory.
        IRaceStory def = r;
        int car = def.GetTargetCar();
        if (car >= 0)
        {
            switch (r.GetDef().GetEffect())
            {
                case RaceStoryEffect.FAST_CAR:
                    // Each car is listed once even if several stories target it.
                    if (m_fast_cars.Contains(car) == false)
                    {
                        m_fast_cars.Add(car);
                    }
                    break;

                case RaceStoryEffect.SLOW_CAR:
                    if (m_slow_cars.Contains(car) == false)
                    {
                        m_slow_cars.Add(car);
                    }
                    break;
            }
        }
    }

    public void BeginRaceStories()
    {
        // Both bounds are 3 and the upper bound is exclusive, so this yields 3.
        int story_count = UnityEngine.Random.Range(MIN_STORIES, MAX_STORIES + 1);

        if (CutSceneSupport.forceAllRaceStories)
        {
            story_count = 3; 
        }

        bool is_legacy_standalone = (Globals.AppManager.AppRunModeIsGameProject() == false); 

        // Any disabled switch, legacy standalone run or policy refusal sets the count to zero; the
        // lists are still created below, so later calls find empty lists.
        if (false == race_stories_are_enabled() || is_legacy_standalone || !GSProxy.gameState.GetGameStatePolicy().allowRaceStories) 
        {
            story_count = 0;
        }

        IList<IRaceStoryCategory> defs = get_asset_manager().GetCategories();
		List<IRaceStoryCategory> valid_categories = get_valid_categories(defs); 

        m_stories = new List<RaceStory>(story_count);
        m_active_stories = new List<RaceStory>(story_count);
        m_fast_cars = new List<int>(MAX_STORIES);
        m_slow_cars = new List<int>(MAX_STORIES);

        if (valid_categories.Count > 0)
        {
	        for (int i = 0; i < story_count; i++)
	        {
	            bool found = false;
	            int pick_tries = 100; 
	            // Each story gets up to 100 draws; the search ends once a definition is added, or
	            // early when no categories remain.
	            while (found == false && pick_tries-- > 0 && valid_categories.Count > 0)
	            {
	                IRaceStoryCategory cat = pick_category(valid_categories);
	                if (cat != null)
	                {
	                    IList<IRaceStoryDefinition> cat_defs = cat.GetStoryDefs();
	                    IList<IRaceStoryDefinition> free_cat_defs = get_free_defs(cat_defs);
	                    if (free_cat_defs.Count > 0)
	                    {
	                        IRaceStoryDefinition def = pick_def(free_cat_defs);
	                        m_stories.Add(new RaceStory(def));
                            int cat_max_inst = cat.GetMaximumInstances();
                            // A maximum of 999 or more is treated as unlimited; otherwise a
                            // category that already has that many stories leaves the pool, e.g. a
                            // maximum of 1 removes it right after its first story.
                            if (cat_max_inst < 999)
                            {
                                int used_instances = m_stories.FindAll(x => x.GetDef().GetCategory() == cat).Count;
                                if (used_instances >= cat_max_inst)
                                {
                                    valid_categories.Remove(cat);
                                }
                            }
	                        found = true;
	                    }
	                    else
	                    {
	                        // A category with no unused definitions can never yield more, so it is
	                        // dropped to avoid wasting draws.
	                        valid_categories.Remove(cat);
	                    }
	                }
				}
	        }
        }
    }

    public void EndRaceStories()
    {
        m_stories = null;
        m_active_stories = null;
        m_fast_cars = null; 
        m_slow_cars = null; 
    }

    public void Reset()
    {
        EndRaceStories();
        BeginRaceStories(); 
    }

    public int GetNumActiveStories()
    {
        return m_active_stories.Count; 
    }

    public IRaceStory GetActiveStory(int idx)
    {
        return m_active_stories[idx]; 
    }

    public void ApplyStories(RaceStoryApplyTime t)
    {
        // Active stories are skipped, so a later apply time never retargets them; an inactive
        // story may still activate at a later apply time if its category matches.
        for (int i = 0; i < m_stories.Count; i++)
        {
            if (m_stories[i].IsActive()==false)
            {
                m_stories[i].Apply(t);
                if (m_stories[i].IsActive())
                {
                    m_active_stories.Add(m_stories[i]);
                    assign_to_effect_lists(m_stories[i]);
                }
            }
        }
    }

    /// <summary>
    /// Only fast and slow effects are tracked per car; every other effect answers false.
    /// </summary>
    public bool CarHasEffect(int car, RaceStoryEffect effect)
    {
        switch(effect)
        {
            case RaceStoryEffect.FAST_CAR: 
                return m_fast_cars.Contains(car);

            case RaceStoryEffect.SLOW_CAR:
                return m_slow_cars.Contains(car); 
        }

        return false; 
    }
}
}
