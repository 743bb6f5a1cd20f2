/*
 * Grants every privilege: the check coroutine ends at once, and HasPrivilege returns true whatever
 * type was checked.
 */
using System.Collections;

namespace DORNEMEX.Platform.Null
{
    public class NullPlatformPrivilegeChecker : IPlatformPrivilegeChecker
    {
        public IEnumerator CheckPrivilege(PlatformPrivilegeTypes type)
        {
            yield break;
        }

        public bool HasPrivilege()
        {
            return true;
        }
    }
}
