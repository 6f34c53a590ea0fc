/*
 * Keeps a cached view of Zoom and Teams collaboration status that comes from volatile settings,
 * and folds it into a single CollaborationMsg flag value. The constructor subscribes to
 * SettingsManager change notifications, loads each setting, and then computes the flag once. Each
 * later notification for a known key updates the matching property, raises that property's own
 * event, then rebuilds the combined flag and raises CollaborationMsgChanged. Unknown keys change
 * nothing. Disposal only sets a flag that makes later notifications return at once.
 */
using System;
using PelneVio.Common;
using PelneVio.Common.Enums;

namespace JalraRix.DPeM.Broker
{
    internal class CTKMessageHelper : ICTKMessageHelper
    {
        private bool _disposed;
        private readonly Client _client;
        private readonly SettingsManager _settingsManager;

        /// <summary>
        /// Backing store that UpdateCTKflag rebuilds from zero on each call; outside code can read
        /// it through CollaborationMsg but cannot set it.
        /// </summary>
        private CollaborationMsg _collaborationMsg { get; set; }
        public CollaborationMsg CollaborationMsg => _collaborationMsg;
        public bool IsZoomClientInstalled { get; set; }
        public bool IsZoomVersionSupported { get; set; }
        public bool IsZoomCallbacksRegistered { get; set; }
        public bool IsZoomMultipleCallsDetected { get; set; }
        public SDKState TeamsSDKState { get; set; }
        public bool IsMSTeamsInstalled { get; set; }
        public bool IsZoomInstalled { get; set; }
        public bool IsSkypeForBusinessInstalled { get; set; }
        public bool IsCollabMultipleCallsDetected { get; set; }
        /// <summary>
        /// Each per-setting event fires before UpdateCTKflag runs, so a handler that reads
        /// CollaborationMsg at that moment still sees the previous combined value.
        /// </summary>
        public event Action<bool>? IsZoomClientInstalledChanged;
        public event Action<bool>? IsZoomVersionSupportedChanged;
        public event Action<bool>? IsZoomCallbacksRegisteredChanged;
        public event Action<bool>? IsZoomMultipleCallsDetectedChanged;
        public event Action<SDKState>? TeamsSdkStateChanged;
        public event Action<bool>? CollabMultipleCallsDetectedChanged;
        public event Action<CollaborationMsg>? CollaborationMsgChanged;

        public CTKMessageHelper(Client client, SettingsManager settingsManager)
        {
            Logger.LogDebug("Enter");

            _client = client;
            _settingsManager = settingsManager;
            // The handler is subscribed before the initial reads below, so a change that arrives
            // while they run is still delivered to it.
            _settingsManager.VolatileSettingsChanged += OnVolatileSettingsChanged;

            Logger.LogDebug("Retrieving initial volatile settings");

            // These six key strings are matched again by name in OnVolatileSettingsChanged, so
            // renaming a key means changing both places.
            IsZoomMultipleCallsDetected = _settingsManager.GetVolatileSetting<bool>(false, "ZoomSDK_isMultipleCallsDetected",false);
            IsZoomClientInstalled = _settingsManager.GetVolatileSetting<bool>(false, "ZoomSDK_isClientInstalled", false);
            IsZoomVersionSupported = _settingsManager.GetVolatileSetting<bool>(false, "ZoomSDK_isVersionSupported", false);
            IsZoomCallbacksRegistered = _settingsManager.GetVolatileSetting<bool>(false, "ZoomSDK_isCallbacksRegistered", false);
            IsCollabMultipleCallsDetected = _settingsManager.GetVolatileSetting<bool>(false, "CollabMultipleCallsDetected", false);
            TeamsSDKState = _settingsManager.GetVolatileSetting<SDKState>(false, "TeamsSDKState", SDKState.None);

            Logger.LogDebug("Initial settings retrieved, updating CTK flag");

            // Computing the flag here means CollaborationMsg already holds a value once
            // construction finishes, even if no setting ever changes.
            UpdateCTKflag();
            
            Logger.LogDebug("Exit");
        }

        /// <summary>
        /// key is the setting name and value its new value as text; isGlobal is only logged.
        /// </summary>
        private void OnVolatileSettingsChanged(bool isGlobal, string key, string value)
        {
            // Dispose does not remove the constructor's subscription, so notifications keep
            // arriving after disposal and this check turns them into no-ops.
            if (_disposed)
                return;
            
            Logger.LogInformation($"Enter arg1: {isGlobal}, arg2: {key}, arg3: {value}");

            switch (key)
            {
                case "ZoomSDK_isClientInstalled":
                    // Convert.ToBoolean accepts "True" or "False" in any letter case and throws
                    // FormatException for other text, which would propagate out of this handler. A
                    // value equal to the current one raises no event.
                    var isZoomClientInstalled = Convert.ToBoolean(value);
                    if (IsZoomClientInstalled != isZoomClientInstalled)
                    {
                        IsZoomClientInstalled = isZoomClientInstalled;
                        IsZoomClientInstalledChanged?.Invoke(isZoomClientInstalled);
                        Logger.LogInformation($"ZoomSDK_isClientInstalled changed to: {isZoomClientInstalled}");
                    }
                    break;

                case "ZoomSDK_isVersionSupported":
                    var isZoomVersionSupported = Convert.ToBoolean(value);
                    if (IsZoomVersionSupported != isZoomVersionSupported)
                    {
                        IsZoomVersionSupported = isZoomVersionSupported;
                        IsZoomVersionSupportedChanged?.Invoke(isZoomVersionSupported);
                        Logger.LogInformation($"ZoomSDK_isVersionSupported changed to: {isZoomVersionSupported}");
                    }
                    break;

                case "ZoomSDK_isCallbacksRegistered":
                    var isZoomCallbacksRegistered = Convert.ToBoolean(value);
                    if (IsZoomCallbacksRegistered != isZoomCallbacksRegistered)
                    {
                        IsZoomCallbacksRegistered = isZoomCallbacksRegistered;
                        IsZoomCallbacksRegisteredChanged?.Invoke(isZoomCallbacksRegistered);
                        Logger.LogInformation($"ZoomSDK_isCallbacksRegistered changed to: {isZoomCallbacksRegistered}");
                    }
                    break;

                case "ZoomSDK_isMultipleCallsDetected":
                    // Reads the stored value back instead of parsing value, and raises the event on
                    // every notification without comparing to the previous value.
                    var isZoomMultipleCallsDetected = _settingsManager.GetVolatileSetting<bool>(false, "ZoomSDK_isMultipleCallsDetected",false);
                    IsZoomMultipleCallsDetected = isZoomMultipleCallsDetected;
                    IsZoomMultipleCallsDetectedChanged?.Invoke(isZoomMultipleCallsDetected);
                    Logger.LogInformation($"ZoomSDK_isMultipleCallsDetected changed to: {isZoomMultipleCallsDetected}");
                    break;

                case "TeamsSDKState":
                    // The constructor reads the Teams state as SDKState, but this case reads it as
                    // an int and casts it. An int with no matching SDKState member still casts and
                    // later falls to the Unknown branch.
                    var teamsSDKState = (SDKState)_settingsManager.GetVolatileSetting<int>(false, "TeamsSDKState", (int)SDKState.None);
                    if (TeamsSDKState != teamsSDKState)
                    {
                        TeamsSDKState = teamsSDKState;
                        TeamsSdkStateChanged?.Invoke(teamsSDKState);
                        Logger.LogInformation($"TeamsSDKState changed to: {teamsSDKState}");
                    }
                    break;

                case "CollabMultipleCallsDetected":
                    // Like the Zoom multiple-calls case, this reads the stored value back and
                    // raises its event even when the value has not changed.
                    var collabMultipleCallsDetected = _settingsManager.GetVolatileSetting<bool>(false, "CollabMultipleCallsDetected",false);
                    IsCollabMultipleCallsDetected = collabMultipleCallsDetected;
                    CollabMultipleCallsDetectedChanged?.Invoke(collabMultipleCallsDetected);
                    Logger.LogInformation($"CollabMultipleCallsDetected changed to: {collabMultipleCallsDetected}");
                    break;

                default:
                    Logger.LogInformation("Unhandled setting change: " + key);
                    // Returning instead of breaking skips UpdateCTKflag, so an unrelated key
                    // neither rebuilds the flag nor raises CollaborationMsgChanged.
                    return;
            }

            // Reached for every handled key, even when the value did not change, so
            // CollaborationMsgChanged can fire with the same value as before.
            UpdateCTKflag();

            Logger.LogInformation("Exit");
        }

        /// <summary>
        /// ORs one Zoom member and one Teams member into a cleared value. For example, Zoom
        /// installed with an unsupported version and Teams NotPaired gives ZClientIncompatible |
        /// TClientUnpaired. Zoom installed with an unsupported version and Teams None gives
        /// ZClientAvailable | Unknown.
        /// </summary>
        private void UpdateCTKflag()
        {
            // x & ~x is zero for any x, so every bit is cleared and the result depends only on the
            // current properties, never on the previous message.
            _collaborationMsg &= ~_collaborationMsg;

            // A missing client takes priority, so the version and Teams checks are not consulted
            // for the Zoom part when IsZoomClientInstalled is false.
            if (!IsZoomClientInstalled)
            {
                _collaborationMsg |= CollaborationMsg.ZClientMissing;
                Logger.LogInformation("Zoom client not installed");
            }
            else if (!IsZoomVersionSupported && TeamsSDKState != SDKState.None) // Zoom is installed , if state is None on my SDK fine to not set this.
            {
                _collaborationMsg |= CollaborationMsg.ZClientIncompatible;
                Logger.LogInformation("Zoom version incompatible");
            }
            else
            {
                _collaborationMsg |= CollaborationMsg.ZClientAvailable;
                Logger.LogInformation("Zoom client is up to date");
            }

            switch (TeamsSDKState)
            {
                case SDKState.SdkMissing:
                    _collaborationMsg |= CollaborationMsg.TClientMissing;
                    Logger.LogInformation("Teams SDK not installed");
                    break;
                case SDKState.ServerOffline:
                    _collaborationMsg |= CollaborationMsg.TServerOffline;
                    Logger.LogInformation("Teams SDK server offline");
                    break;
                case SDKState.NotAllowed:
                    _collaborationMsg |= CollaborationMsg.TClientBlocked;
                    Logger.LogInformation("Teams SDK client blocked");
                    break;
                case SDKState.NotPaired:
                    _collaborationMsg |= CollaborationMsg.TClientUnpaired;
                    Logger.LogInformation("Teams SDK client unpaired");
                    break;
                case SDKState.Available:
                    _collaborationMsg |= CollaborationMsg.TClientPaired;
                    Logger.LogInformation("Teams SDK application paired");
                    break;
                // Covers SDKState.None and any other value not listed above.
                default:
                    _collaborationMsg |= CollaborationMsg.Unknown;
                    Logger.LogWarning("Teams SDK application is in None State");
                    break;
            }

            // Raised after every rebuild, including the one during construction and the ones where
            // the combined value is unchanged.
            CollaborationMsgChanged?.Invoke(_collaborationMsg);

            Logger.LogInformation($"Collaboration message updated: {_collaborationMsg}");

        }

        /// <summary>
        /// The finalizer passes false; because Dispose(bool) ignores its argument, both paths do
        /// the same work.
        /// </summary>
        ~CTKMessageHelper()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Repeated calls return after the first. No resources are released here; the only effect
        /// is the _disposed flag that OnVolatileSettingsChanged checks.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            _disposed = true;
        }
    }
}
