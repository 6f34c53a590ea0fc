namespace Torritix.TechHub.Common.Utilities.UserSession;

/// <summary>
/// Marks a collector method that reads per-user state, with the user session it must run in.
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
public class UserSessionAttribute(UserSessionAttribute.UserIdentity identity) : Attribute
{
    public enum UserIdentity
    {
        ActiveConsole,
        ArbitraryInteractive,
    }

    public UserIdentity Identity { get; } = identity;
}
