/*
 * Marker events with no data that serve both as system events and as state-machine inputs. States
 * react to the class alone, so any instance of a class is handled the same.
 */
using DDMextension.SeamlessKVM.StateMachines.SKVM;
using DdmCommon;

namespace DDMextension.SeamlessKVM
{
    public class Suspend : ISystemEvent, IStateMachInput
    {
    }

    public class SessionLock : ISystemEvent, IStateMachInput
    {
    }

    public class SessionUnlock : ISystemEvent, IStateMachInput
    {
    }

    public class ConsoleDisconnect : ISystemEvent, IStateMachInput
    {
    }

    public class ConsoleConnect : ISystemEvent, IStateMachInput
    {
    }

    public class DisplaySettingsChanged : ISystemEvent, IStateMachInput
    {
    }
}
