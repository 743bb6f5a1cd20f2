/// <summary>
/// Three incentive difficulty levels, ordered easy to hard, with implicit values 0, 1 and 2.
/// </summary>
public enum IncentiveDifficulty
{
    ID_EASY,
    ID_MEDIUM,
    ID_HARD,
}
