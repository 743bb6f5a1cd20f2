/*
 * Team logo ids are strings; each CustomTeamLogo reads its id through the CustomTeamLogoIdAsset it
 * holds.
 */
using System;

[Serializable]
public class CustomTeamLogoId : BaseIdType<string, CustomTeamLogoId>
{
    // needed for serialization
    public CustomTeamLogoId() {}
    private CustomTeamLogoId(string val) : base(val) {}
}

public class CustomTeamLogoIdAsset : BaseIdAsset<string, CustomTeamLogoId> {}
