/*
 * Input messages for the state machines, each carrying the one value that changed. Context.SetFlag
 * copies IsRunning and IsGot into its flags; the other classes carry a setup type, a
 * picture-in-picture mode and a source list.
 */
using System.Collections.Generic;
using DdmCommon;
using SeamlessKVM.Common.Proto;

namespace DDMextension.SeamlessKVM.StateMachines
{
    public class SkvmSetupTypeChanged : IStateMachInput
    {
        public SetupType SetupType { get; set; }
    }


    public class SKVMRunningChanged: IStateMachInput
    {
        public bool IsRunning { get; set; }
    }

    public class PipPbpModeChanged : IStateMachInput
    {
        public DdmCommon.VCP.Enums.PxPModeNames PipPbpMode { get; set; }
    }
    public class SourcesChanged : IStateMachInput
    {
        public List<DdmCommon.VCP.Enums.InputSelectName> Sources { get; set; }
    }


    public class SkvmServiceRunningChanged : IStateMachInput
    {
        public bool IsRunning { get; set; }
    }

    public class SoltarixMonitorInfoGot : IStateMachInput
    {
        public bool IsGot { get; set; }
    }
}
