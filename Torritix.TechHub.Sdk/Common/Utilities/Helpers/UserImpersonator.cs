using System.Security.Principal;

namespace Torritix.TechHub.Sdk.Common.Utilities.Helpers;

/// <summary>
/// Runs code as the user logged on to the console. In Windows, it runs impersonating the current identity; elsewhere
/// the process already runs as that user.
/// </summary>
public static class UserImpersonator
{
    public static T RunAsLoggedOnUser<T>(Func<T> func)
    {
        if (OperatingSystem.IsWindows())
        {
            using var identity = WindowsIdentity.GetCurrent();
            return WindowsIdentity.RunImpersonated(identity.AccessToken, func);
        }

        return func();
    }
}
