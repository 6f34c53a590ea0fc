/*
 * Service-mode state: Entry fetches native monitor info and reports DDM launch ready whatever the
 * monitor count; having no Handle, inputs cause no transitions.
 */
using DdmCommon;
using DorreTia;
using System.Timers;

namespace DalroVan.StateMachine.SOLTARIX.States
{
    public class ServiceMode : State
    {
        public ServiceMode(IContext context) : base(context)
        {
        }

        public override void Entry(IStateMachInput input)
        {
            Logger.LogLine(LogLevel.Normal, $"[SKVM][SOLTARIX] {Name} entry({input})");
            Context.FetchNativeMonitorInfo();
            Context.NotifyDDMLaunchReady();
        }
    }
}
