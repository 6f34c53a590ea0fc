/*
 * Declares the broker's contracts for client and device features. IClient is the root that hands
 * out the managers, IDeviceManager holds the device list, and the profile interfaces edit key
 * assignments and webcam presets. State changes are pushed through events, and each event carries
 * the new value or the affected identifier. Only interfaces and one enum are declared here, so
 * when events fire is decided by the implementers.
 */
namespace JalraRix.DPeM.Broker
{

    public interface IAssignableAction
    {
        string Guid { get; }
        ActionCategory CategoryId { get; }
    }

    /// <summary>
    /// Unknown is 0, so a default-initialised category reads as Unknown.
    /// </summary>
    public enum ActionCategory
    {
        Unknown,
        WindowsActions,
        ProductivityActions,
        MultimediaActions,
        OtherActions,
        Application,
    }

    public interface IAssignedAction
    {
        string BaseGuid { get; }
        int ProgrammableKeyId { get; }
        string DisplayData { get; }
    }

    /// <summary>
    /// Each state property has a matching event of the same type. The setters are public, so the
    /// implementer decides whether an assignment raises that event. CollaborationMsg is read-only
    /// yet still has a change event.
    /// </summary>
    public interface ICTKMessageHelper
    {
        PelneVio.Common.Enums.CollaborationMsg CollaborationMsg { get; }
        bool IsZoomClientInstalled { get; set; }
        bool IsZoomVersionSupported { get; set; }
        bool IsZoomCallbacksRegistered { get; set; }
        bool IsZoomMultipleCallsDetected { get; set; }
        PelneVio.Common.Enums.SDKState TeamsSDKState { get; set; }
        bool IsCollabMultipleCallsDetected { get; set; }

        event Action<bool> IsZoomClientInstalledChanged;
        event Action<bool> IsZoomVersionSupportedChanged;
        event Action<bool> IsZoomCallbacksRegisteredChanged;
        event Action<bool> IsZoomMultipleCallsDetectedChanged;
        event Action<PelneVio.Common.Enums.SDKState> TeamsSdkStateChanged;
        event Action<bool> CollabMultipleCallsDetectedChanged;
        event Action<PelneVio.Common.Enums.CollaborationMsg> CollaborationMsgChanged;
    }

    public interface IClient
    {
        int APIVersion { get; }
        PelneVio.Common.Enums.ServiceStatus ServiceStatus { get; }
        IDeviceManager DeviceManager { get; }
        IUpdateManager UpdateManager { get; }
        IOverlayManager OverlayManager { get; }
        IRawInputManager RawInputManager { get; }
        ICTKMessageHelper CTKMessageHelper { get; }
        ISettingsManager SettingsManager { get; }
    }
    public interface IDevice
    {
        IDeviceManager DeviceManager { get; }
        PelneVio.Common.Enums.DeviceInterfaceType InterfaceType { get; }
        PelneVio.Common.Enums.DeviceType Type { get; }
        string Name { get; }
        Guid Id { get; }
        uint FirmwareVersion { get; }
        string PluginId { get; }
        int ODMId { get; }
        string ModelNumber { get; }

        event Action<uint> FirmwareVersionChanged;
        event Action<string> NameChanged;
    }

    public interface IDeviceManager
    {
        IClient Client { get; }
        IReadOnlyList<IPhysicalDevice> Devices { get; }

        event Action<IPhysicalDevice> DeviceAddedEvent;
        /// <summary>
        /// Removal carries only the Guid, so handlers must find the device they track by its id
        /// rather than receive the device object.
        /// </summary>
        event Action<Guid> DeviceRemovedEvent;

        void LaunchUI();
        bool IsMultipleAudioDonglesConnected { get; }
        event Action<bool> IsMultipleAudioDonglesConnectedChanged;
    }

    public interface IDeviceProfileIO
    {
        string ProfileGuid { get; }
        IList<IProgrammableKey> ProgrammableKeys { get; }
        IList<IAssignableAction> AssignableActions { get; }
        IList<IAssignedAction> AssignedActions { get; }

        /// <summary>
        /// If the caller passes no display data, displayData defaults to an empty string.
        /// </summary>
        void AssignAction(IProgrammableKey pk, IAssignableAction action, string displayData = "");
        void DeleteAssignedAction(IProgrammableKey pk);
        void DeleteAllAssignedActions();

        event Action<IAssignedAction> AssignedActionAdded;
        /// <summary>
        /// Unlike AssignedActionAdded, removal reports only an int, not the action object.
        /// </summary>
        event Action<int> AssignedActionRemoved;
    }

    public interface IDeviceProfileWebcam
    {
        IList<IWebcamPreset> PredefinedPresets { get; }
        IList<IWebcamPreset> CustomPresets { get; }
        string CurrentSelectedPresetId { get; }
        void SetCurrentSelectedPresetId(string presetId);

        string CreateCustomPreset();
        void DeleteCustomPreset(string presetId);
        void SetCustomPresetProperties(string presetId, WebcamPresetArgs args);

        event Action<IWebcamPreset> CustomPresetAdded;
        event Action<string> CustomPresetRemoved;
        event Action<string> CurrentSelectedPresetIdChanged;
    }
}
