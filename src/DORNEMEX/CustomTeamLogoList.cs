/*
 * Typed read-only list of custom team logos built over a CustomTeamLogoResourceList asset and
 * exposed as ICustomTeamLogoList.
 */
namespace DORNEMEX
{
    public class CustomTeamLogoList : IdDataList
        <CustomTeamLogoResourceList, CustomTeamLogo, ICustomTeamLogo, CustomTeamLogoId>,
        ICustomTeamLogoList
    {
        public CustomTeamLogoList(CustomTeamLogoResourceList ctlrl) : base(ctlrl) {}
    }
}
