/*
 * Holds the save-data format version number, 2.
 */
namespace DORNEMEX.Utility.MemCard {
    public static class MemCardDataVersion {
        public const int VERSION = 2;
    }
}
