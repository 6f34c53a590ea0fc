namespace DDMextension.SeamlessKVM
{
    public partial interface ISystemEvent { }
    public partial interface ISystemEventNotification { }
    public partial interface ISKvmNetworkHelper { }
    public enum GearPosition { }
    public enum ConnectDisconnectIconPosition { }
}
namespace DDMextension.SeamlessKVM.StateMachines.RepositionScreens
{
    public partial interface IStateMachine { }
    public partial interface IContext { }
}
namespace DDMextension.SeamlessKVM.StateMachines.RepositionScreens.States
{
    public partial interface IState { }
}
namespace DDMextension.SeamlessKVM.StateMachines.KvmusbSwitch { }
namespace DDMextension.SeamlessKVM.StateMachines.KvmusbSwitch.States { }
namespace DDMextension.SeamlessKVM.StateMachines.ForceHubUsbSwitch.States { }
