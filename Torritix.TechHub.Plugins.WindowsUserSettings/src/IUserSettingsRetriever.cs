/*
 * Declares the one call that builds the current user's Windows settings snapshot.
 */
namespace Torritix.TechHub.Plugins
{
    public interface IUserSettingsRetriever
    {
        WindowsUserSettings GetUserSetting();
    }
}
