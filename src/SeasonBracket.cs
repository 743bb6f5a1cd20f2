using UnityEngine;

using DORNEMEX;
using DORNEMEX.GameState; // for ISeasonBracket

/// <summary>
/// One stage of a season: race count, playoff thresholds, points rules and how drivers advance.
/// </summary>
[System.Serializable]
[CreateAssetMenu(fileName = "New Season Bracket.asset", menuName = "DORNEMEX/Season/Season Bracket")]
public class SeasonBracket : ScriptableObject, ISeasonBracket
{
    /// <summary>
    /// Flags combine bitwise, e.g. FINISH_POSITION | STAGE_POINTS stores 3. Each value must stay a
    /// distinct power of two because assets save the combined integer.
    /// </summary>
    [System.Flags]
    public enum PointsRulesFlags
    {
        NONE = 0,

        // Regular Season
        FINISH_POSITION = 1 << 0, // Award winner's current finish position as the points for the race
        STAGE_POINTS = 1 << 1, // Award points for the stage winner of each stage in this race

        // Chase
        PLAYOFF_POINTS = 1 << 2, // If set, award a flat amount of points to a driver for advancing in the playoffs.
        PLAYOFF_STAGE_WINS = 1 << 3, // If set, award points for each stage won in the playoff race.
        PLAYOFF_RACE_WIN = 1 << 4, // If set, award a win to the driver in a playoff race that crosses finish line in first place.

        // Playoff Tiebreakers
        PLAYOFF_END_BRACKET_POS = 1 << 5, // Teak rankings using a driver's finish position at the end of the bracket (only applied to drivers that have the same number of points at end of bracket!)
        PLAYOFF_INCOMING_FROM_PREV_BRACKET = 1 << 6, // Teak rankings using a driver's finish position at the end of the PREVIOUS bracket (again, only if that driver has the same number of points in this bracket as another driver)

    };

    /// <summary>
    /// Unity saves the enum as its integer, so inserting or reordering entries changes what
    /// existing assets mean.
    /// </summary>
    public enum AdvancementRules
    {
        WIN_THEN_POINTS_WITH_POINTS_LEADER_GUARANTEED, // Drivers advance before the race until the bracket is full by wins; after the race, qualifying race winner gets in and lowest point-getter above threshold gets knocked out.
        WIN_THEN_POINTS, // Drivers advance before the race until the bracket is full by wins, then if bracket is still full, driver with the lowest driver points gets knocked out.
        POINTS_BASED, // Drivers are only eligible to advance after the race and then only determined by points
    };

    [SerializeField] private string m_display_name;
    [SerializeField] private Sprite m_bracket_sprite;
    /// <summary>
    /// For the last bracket of a SeasonInfo, play mode overwrites this with the count of events
    /// left over after the earlier brackets.
    /// </summary>
    [SerializeField] private int m_num_races;
    [SerializeField] private int m_num_chase_drivers;
    [SerializeField] private int m_upper_needs_wins_threshold; // should be >= num_chase_drivers * 0.5f
    [SerializeField] private int m_lower_needs_wins_threshold; // should be >= m_upper_needs_wins_threshold
    [SerializeField] private int m_upper_needs_points_threshold; // should be >=bracket_threshold // if tied on points after a race, driver with more wins breaks tie
    [SerializeField] private int m_base_points; // points player starts with when seeding a bracket
    [SerializeField] private bool m_is_chase;
    [SerializeField] private PointsRulesFlags m_points_rules;

    [SerializeField] private AdvancementRules m_advancement_rules;
    [SerializeField] private PointsSchedule m_points_schedule;

	/// <summary>
	/// Setters write to the shared asset, so every holder of this bracket sees the change.
	/// </summary>
	public string displayName
	{
        get { return m_display_name; }
        set { m_display_name = value; }
	}

	public Sprite bracketSprite
	{
	    get { return m_bracket_sprite; }
	    set { m_bracket_sprite = value; }
	}

	public int numRaces
	{
        get { return m_num_races; }
        set { m_num_races = value; }
	}

	public int numChaseDrivers
	{
        get { return m_num_chase_drivers; }
        set { m_num_chase_drivers = value; }
	}

    public int upperNeedsWinsThreshold
	{
        get { return m_upper_needs_wins_threshold; }
        set { m_upper_needs_wins_threshold = value; }
	}

    public int lowerNeedsWinsThreshold
	{
        get { return m_lower_needs_wins_threshold; }
        set { m_lower_needs_wins_threshold = value; }
	}

    public int upperNeedsPointsThreshold
	{
        get { return m_upper_needs_points_threshold; }
        set { m_upper_needs_points_threshold = value; }
	}

    public int basePoints
	{
        get { return m_base_points; }
        set { m_base_points = value; }
	}

	public bool isChase
	{
	    get { return m_is_chase; }
	    set { m_is_chase = value; }
	}
	
	public PointsRulesFlags pointsRules
	{
	    get { return m_points_rules; }
	    set { m_points_rules = value; }
	}

	public AdvancementRules advancementRules
	{
	    get { return m_advancement_rules; }
	    set { m_advancement_rules = value; }
	}

	public PointsSchedule pointsSchedule
	{
	    get { return m_points_schedule; }
	    set { m_points_schedule = value; }
	}

}
