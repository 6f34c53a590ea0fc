/*
 * Contract for a component switched on and off that maps commands to responses.
 */
namespace DdmCommon
{
    public interface INkvmAccess
    {
        bool IsOn { get; }
        bool On();
        bool Off();
        SoltarixJsonCommon.IDDM_RESPONSE ProcessCommand(SoltarixJsonCommon.IDDM_COMMAND command);
    }
}
