namespace SOLTARIX.UI.Common;

/// <summary>
/// The assignable actions by id, with the section each belongs to.
/// </summary>
public static class Actions
{
    public static Dictionary<int, KnMAction> KnMActions { get; } = new Dictionary<int, KnMAction>();
}

public class KnMAction
{
    public string Name { get; set; }

    public ActionCategory? Category { get; set; }
}

public enum ActionCategory
{
    None,
    MediaAction,
    CallAction,
    SystemAction,
}
