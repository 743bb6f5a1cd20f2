/*
 * A string-valued league id that code can make from any string through FabricateLeagueId.
 */
using System;

[Serializable]
public class LeagueId : BaseIdType<string, LeagueId>
{
    // needed for serialization
    public LeagueId() {}
    private LeagueId(string val) : base(val) {}

    /// <summary>
    /// A single static instance, so every use of Invalid refers to the same object.
    /// </summary>
    public static readonly LeagueId Invalid = new LeagueId("INVALID");

    public static LeagueId FabricateLeagueId(string val) { return new LeagueId(val); }
}

public class LeagueIdAsset : BaseIdAsset<string, LeagueId> {}
