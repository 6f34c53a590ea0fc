/*
 * Declares two responses, carrying Timeout or Reason, and an empty command class and event class
 * on the DDM base types.
 */
using SoltarixJsonCommon;


namespace DdmCommon.JSON
{
    public class TIMEOUT_RESPONSE : DDM_RESPONSE
    {
        public int Timeout { get; set; }
    }

    public class INVALID_RESPONSE : DDM_RESPONSE
    {
        public string Reason { get; set; }

    }

    public class INVALID_COMMAND : DDM_COMMAND
    {
    }

    public class INVALID_EVENT : DDM_EVENT
    {
    }
}
