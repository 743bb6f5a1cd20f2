/*
 * Layout styles for news messages; SINGLE is explicitly zero and the default.
 */
namespace DORNEMEX
{
    public enum NewsMessageStyle
    {
        SINGLE = 0,
        DOUBLE,
        BIG_PHOTO,
    }

}
