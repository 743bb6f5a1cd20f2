using System.Collections;
using System.Collections.Generic;

namespace DORNEMEX
{
    /// <summary>
    /// Age check; call UserBegin before asking whether age is verified.
    /// </summary>
    public interface IPlatformAgeGate
    {
        // Announces the user's intent to actually use the age gate.
        IEnumerator UserBegin();

        // Returns true if the platform has a functioning age gate,
        // otherwise false. It's possible that the age gate just fails
        // to function sometimes, not sure how to handle this yet.
        bool PlatformHasAgeGate();

        // Returns true if the player's age is verified. Returns false
        // otherwise.
        bool PlayerAgeIsVerified();
    }
}
