namespace Torritix.Client.Framework.UX.WPF;

/// <summary>
/// A console plugin that shows a page: the console creates PageType and shows it under HeaderText.
/// A plugin that follows its page is told when it is shown (with the parameter it was shown with),
/// activated and deactivated.
/// </summary>
public interface IConsolePagePlugin
{
    string HeaderText { get; }

    Type PageType { get; }

    void OnShown(string pluginParameter)
    {
    }

    void OnActivated()
    {
    }

    void OnDeactivated()
    {
    }
}
