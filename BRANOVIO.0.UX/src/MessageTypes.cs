namespace BRANOVIO._0_UX
{
    /// <summary>The kinds of VCP request that ClassMessageBroker queues for the monitor.</summary>
    public enum MessageTypes
    {
        VcpCommand_Set,
        VcpCommand_Get,
    }

    /// <summary>A colour preset that an application in the app list is set to.</summary>
    public class ColorPreset
    {
    }
}
