/*
 * Reports whether the process's current Windows identity is in the built-in Administrators role,
 * checked again on each read of IsAdmin.
 */
using System.Security.Principal;

namespace SharedUtils
{
    internal class ElevatedPermissionsHelper
    {
        internal static bool IsAdmin
        {
            get
            {
                var user_identity = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                return user_identity.IsInRole(WindowsBuiltInRole.Administrator);
            }
        }        
    }
}
