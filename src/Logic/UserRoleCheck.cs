using System.Security.Principal;

namespace MerchServerConnector.Logic
{
    /// <summary>
    /// An abstract class to handle operations with user roles - whether we are deploying a receiver isntance or an administrator ist trying to change the server
    /// </summary>
    public abstract class UserRoleCheck
    {

        /// <summary>
        /// Returns a status representting that the current user is an administrator.
        /// </summary>
        /// <returns>`true` when the current user is an administrator, otherwise returns `false`</returns>
        public static bool IsAnAdministrator()
        {

            // Checks the current process token. Under UAC an administrator account without
            // elevation returns false, so changes need an elevated process.
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
