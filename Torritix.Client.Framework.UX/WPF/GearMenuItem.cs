using System.Windows.Input;

namespace Torritix.Client.Framework.UX.WPF;

/// <summary>
/// An entry of the console's gear menu: its text, what it does, and its UI automation id.
/// </summary>
public class GearMenuItem
{
    public GearMenuItem(string header, ICommand command, string automationId)
    {
        Header = header;
        Command = command;
        AutomationId = automationId;
    }

    public string Header { get; }

    public ICommand Command { get; }

    public string AutomationId { get; }
}
