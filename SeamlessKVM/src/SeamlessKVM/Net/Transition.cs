namespace SeamlessKVM.Net
{
    /// <summary>
    /// What started an auto-connect request.
    /// </summary>
    public enum Transition
    {
        SkvmOn,
        PowerStateResume,
        MonitorChanged,
        NetworkChange,
        UserSelect,
        ResumeAll,
        ResumeSelect,
        Finish,
    }

    /// <summary>
    /// A request handed to the resume state machine.
    /// </summary>
    public interface IAutoConnectRequest
    {
        Transition transition { get; }
    }
}
