using DDMextension.SeamlessKVM;

namespace DdmCommon;

/// <summary>
/// System resumed event
/// </summary>
public class Resume : ISystemEvent, IStateMachInput
{
}
