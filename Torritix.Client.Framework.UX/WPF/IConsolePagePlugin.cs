namespace Torritix.Client.Framework.UX.WPF;

/// <summary>
/// A console plugin that shows a page: the console creates PageType and shows it under HeaderText.
/// </summary>
public interface IConsolePagePlugin
{
    string HeaderText { get; }

    Type PageType { get; }
}
