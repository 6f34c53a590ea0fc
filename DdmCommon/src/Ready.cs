namespace DdmCommon;

/// <summary>
/// Keyboard-Video-Mouse Ready to use.
/// </summary>
public class Ready : IStateMachInput
{
}
