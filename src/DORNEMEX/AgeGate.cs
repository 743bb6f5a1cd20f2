using System;

namespace DORNEMEX
{
    /// <summary>
    /// The game's own age check, for platforms without one. The code names no minimum age; this
    /// one is the value chosen for it. The birthday picker offers years up to the default
    /// birthday's, so a birthday it allows is at least that old.
    /// </summary>
    public static class AgeGate
    {
        const int MINIMUM_AGE = 13;

        public static DateTime GetDefaultBirthday()
        {
            return DateTime.Today.AddYears(-MINIMUM_AGE);
        }

        public static bool IsValidAge(DateTime birthday)
        {
            return birthday <= DateTime.Today.AddYears(-MINIMUM_AGE);
        }
    }
}
