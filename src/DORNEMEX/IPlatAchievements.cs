/*
 * Lets the game report a completed achievement as an AwardType value.
 */
namespace DORNEMEX
{
    public interface IPlatAchievements
    {
        void NotifyAchievementCompleted(AwardType ach);
    }
}
