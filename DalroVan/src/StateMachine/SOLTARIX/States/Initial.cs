/*
 * Starting state of the SOLTARIX machine: it ignores every input except Ready, which picks
 * ServiceMode, SettingsNkvmOff or NoSOLTARIX from the context's flags.
 */
using DdmCommon;
using DorreTia;
using SoltarixJsonCommon;

namespace DalroVan.StateMachine.SOLTARIX.States
{
    public class Initial : State
    {
        public Initial(IContext context) : base(context)
        {
        }

        public override void Handle(IStateMachInput input)
        {
            IState nextState = null;
            switch (input)
            {
                // Service mode wins over the network KVM setting; only when not in service mode
                // does the setting decide between SettingsNkvmOff and NoSOLTARIX.
                case Ready r:
                    LogHandle(input);
                    // The setting is read here for logging and again below, so each Ready queries
                    // it twice.
                    Logger.LogLine(LogLevel.Normal, $"[SKVM][SOLTARIX] IsSystemServiceMode={Context.IsSystemServiceMode} IsSettingsNetworkKVMOn={Context.IsSettingsNetworkKVMOn()}");
                    if (Context.IsSystemServiceMode)
                    {
                        nextState = new ServiceMode(Context);
                    }
                    else if (!Context.IsSettingsNetworkKVMOn())
                    {
                        nextState = new SettingsNkvmOff(Context);
                    }
                    else
                    {
                        nextState = new NoSOLTARIX(Context);
                    }
                    break;
                default:
                    break;
            }
            // Ready becomes the Entry input of the chosen state; NoSOLTARIX's Entry checks for it
            // specifically, while the other two ignore the input type.
            if (nextState != null) Context.SetState(nextState, input);
        }
    }
}
