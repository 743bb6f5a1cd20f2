using System.Collections;

namespace DORNEMEX
{
    /// <summary>
    /// Call CheckPrivilege first, then read the result with HasPrivilege.
    /// </summary>
    public interface IPlatformPrivilegeChecker
    {
        // This yield statement returns when the privilege check completes:
        IEnumerator CheckPrivilege(PlatformPrivilegeTypes type);

        // Returns true if the user has the specified privilege
        bool HasPrivilege();
    }
}
