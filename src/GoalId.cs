/*
 * A string-valued id type for goals, with a matching asset type.
 */
using System;

[Serializable]
public class GoalId : BaseIdType<string, GoalId>
{
    // needed for serialization
    public GoalId() {}
    private GoalId(string val) : base(val) {}
}

public class GoalIdAsset : BaseIdAsset<string, GoalId> {}
