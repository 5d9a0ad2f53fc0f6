// Stand-in for the maker's framework: whether the service process may stop its own service
// (it runs with administrator rights: root under Mono).
using System.Security.Principal;

namespace B
{
    public static class ServiceControl
    {
        public static bool HaveAllAccess()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
