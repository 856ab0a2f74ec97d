/*
 * Builds a new identity and principal on every read and checks membership in the built-in
 * Administrators role, so each call reflects the current token.
 */
using System.Security.Principal;

namespace SharedUtils
{
    class ElevatedPermissionsHelper
    {
        internal static bool IsAdmin
        {
            get
            {
                WindowsIdentity identity = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(identity);
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
        }
    }
}
