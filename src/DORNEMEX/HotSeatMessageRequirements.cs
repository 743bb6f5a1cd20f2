/*
 * Three-way message filters. Their zero defaults differ: HotSeatMessageRequirement reads as
 * IS_NOT_A_HOT_SEAT, and WinMessageRequirement as DOESNT_MATTER.
 */
namespace DORNEMEX
{
    public enum HotSeatMessageRequirement
    {
        IS_NOT_A_HOT_SEAT,
        IS_A_HOT_SEAT,
        DOESNT_MATTER
    }

    public enum WinMessageRequirement
    {
        DOESNT_MATTER,
    	DID_WIN,
    	DID_NOT_WIN
    }

    public enum IncidentComparison
    {
    	EQUAL_OR_WORSE,
    	EXACTLY,
    	EQUAL_OR_BETTER
    }
}
