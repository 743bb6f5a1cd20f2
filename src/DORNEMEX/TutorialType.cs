/*
 * Tutorial kinds; EVENT is zero, so an unset value reads as EVENT.
 */
namespace DORNEMEX
{
    public enum TutorialType
    {
        EVENT,
        INCENTIVES,
        HOT_SEAT_COMPLETE,
    	MANAGERS,
    	MANAGER_TAB
    };
}
