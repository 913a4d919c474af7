using System.Security.Principal;
using System.Threading;

namespace QuadaRio.Utils
{
    public static class NetworkUtils
    {
        /// <summary>
        /// Describes who the current thread runs as (thread principal and Windows identity), for logs.
        /// </summary>
        public static string GetPrincipalIdentityStringForCurrentThread()
        {
            IIdentity identity = Thread.CurrentPrincipal?.Identity;
            string principal = identity == null ? "none" : identity.Name + " (" + identity.AuthenticationType + ", authenticated: " + identity.IsAuthenticated + ")";
            using (WindowsIdentity windowsIdentity = WindowsIdentity.GetCurrent())
            {
                return "Principal: " + principal + ", Windows identity: " + windowsIdentity.Name;
            }
        }
    }
}
