/*
 * Input types passed to the state machine's Handle; states tell them apart by runtime type, and of
 * these only ConnectSOLTARIX and UpdateSupportedMonitorList carry data.
 */
using DdmCommon;
using SoltarixJsonCommon;
using System.Collections.Generic;
using System.Linq;

namespace DalroVan.StateMachine
{
    public class ConnectSOLTARIX : IStateMachInput
    {
        public string NamedPipeName { get; set; }
    }

    public class DisconnectSOLTARIX : IStateMachInput
    {
    }

    public class UpdateSupportedMonitorList : IStateMachInput
    {
        public List<string> Monitors { get; set; }
        public UpdateSupportedMonitorList()
        {
            Monitors = new List<string>();
        }

        public UpdateSupportedMonitorList(UPDATE_SUPPORTED_MONITOR_LIST list)
        {
            // Copies the monitor names into a new list; a null message or null Monitors gives an
            // empty list.
            Monitors = list?.Monitors?.ToList() ?? new List<string>();
        }
    }

    public class JustUpdateConnectedMonitorCount : IStateMachInput { }

    public class DDPMisReady : IStateMachInput { }

}
