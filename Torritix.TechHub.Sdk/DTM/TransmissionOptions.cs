namespace Torritix.DTM.Common;

/// <summary>
/// Flags that change how a transmission is handled.
/// </summary>
[Flags]
public enum TransmissionOptions
{
    None = 0,
    PreAuthorized = 1,
    DtmOrchestrator = 2,
    SupportAssistMode = 4,
}
