/*
 * Supplies an SKvmSystemManager singleton that reports one monitor with no picture-by-picture
 * layout and forwards language lookups to LanguageLibrary. Its setter and notification methods do
 * nothing, and its query methods return empty arrays or lists. The file also declares an empty
 * SKvmDisplayManager subclass outside the namespace. The events are field-like overrides that
 * nothing in this class raises; GetEventHandlersSubscribeCount reads their backing fields by
 * reflection to count the handlers on each one. RefreshBoundarys is the only member that touches
 * other state, passing SelectedDisplayId to PositionManager.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using DdmCommon;

using DorreTia;
using DorreTia.Utility;
using SeamlessKVM;
using SeamlessKVM.Common;
using SeamlessKVM.Monitor;


/// <summary>
/// Adds nothing to SKvmDisplayManager and is declared in the global namespace, not in
/// ReceiveKMEventWinLogon.
/// </summary>
internal class EngineeringDropSKvmDisplayManager : SKvmDisplayManager
{
    public EngineeringDropSKvmDisplayManager()
    {
    }
}

namespace ReceiveKMEventWinLogon
{
    /// <summary>
    /// Only one instance can exist: the constructor is private and GetInstance creates the instance
    /// lazily.
    /// </summary>
    public class EngineeringDropSKvmSystemManager : SKvmSystemManager
    {
        /// <summary>
        /// As field-like overrides, these events each get a private backing field with the same
        /// name, which GetEventHandlersSubscribeCount relies on.
        /// </summary>
        public override event EventHandler DDMOnline;
        public override event EventHandler DDMOffline;
        public override event EventHandler Disconnect;
        public override event EventHandler<DisplayChangedItem> DisplayChanged;
        public override event EventHandler<bool> SOLTARIXConnectChanged;
        public override event EventHandler UpdateAll;
        public override event EventHandler<SeamlessKVM.Utils.NetworkItem> NetworkChanged;
        public override event EventHandler SOLTARIXMonitorInfoGot;
        public override event EventHandler SOLTARIXReady;

        /// <summary>
        /// changeLanguage, FindResourceString and GetLocalizationString delegate directly to
        /// LanguageLibrary, so their results depend only on it.
        /// </summary>
        public override SKVMLanguages changeLanguage(SKVMLanguages language, bool save = true)
        {
            return LanguageLibrary.changeLanguage(language, save);
        }

        public override string FindResourceString(string key)
        {
            return LanguageLibrary.FindResourceString(key);
        }

        public override string GetLocalizationString(string key, SKVMLanguages language)
        {
            return LanguageLibrary.GetLocalizationString(key, language);
        }

        /// <summary>
        ///  Singleton
        /// </summary>
        /// <returns></returns>
        public static EngineeringDropSKvmSystemManager GetInstance()
        {
            // The lock is taken on every call, so two threads racing on the first call still get
            // the same instance.
            lock (_padlock)
            {
                if (_instance == null)
                {
                    _instance = new EngineeringDropSKvmSystemManager();
                }
                return _instance;
            }
        }
        private static readonly object _padlock = new object();
        private static volatile EngineeringDropSKvmSystemManager _instance;

        private EngineeringDropSKvmSystemManager() : base()
        {

        }

        public override string ModelName
        {
            get
            {
                return string.Empty;
            }
        }

        public override string SerialNumber
        {
            get
            {
                return string.Empty;
            }
        }

        public override string ServiceTag
        {
            get
            {
                return "WWWWWW8";
            }
        }

        public override int PbpLayout
        {
            get
            {
                // This value of 0 drives PbpLayoutCount below.
                return 0;
            }
        }

        /*
         * return the corresponding window count of `PbpLayout`
         */
        public override int PbpLayoutCount
        {
            get
            {
                // Every lookup step falls back to 1: an undefined enum value, a missing PIPPBPMode
                // entry, a null entry or a windowCount of zero or less. For example, an entry with
                // windowCount 0 yields 1, and one with 4 yields 4.
                InputSelectStructure.PxPModeNames pbpLayout = (InputSelectStructure.PxPModeNames)PbpLayout;

                if (!Enum.IsDefined(typeof(InputSelectStructure.PxPModeNames), pbpLayout))
                {
                    return 1;
                }

                if (!InputSelectStructure.PIPPBPMode.TryGetValue((int)pbpLayout, out var structure))
                {
                    return 1;
                }
                if (structure == null || structure.windowCount <= 0)
                {
                    return 1;
                }

                return structure.windowCount;
            }
        }

        public override int PbpWindow
        {
            get
            {
                return -1;
            }
        }

        public override int PcInputSource
        {
            get
            {
                return default;
            }
        }

        public override string DeviceName
        {
            get
            {
                return string.Empty;
            }
        }

        public override int PrimarySource
        {
            get
            {
                return default;
            }
        }

        public override int MonitorCt
        {
            get
            {
                return 1;

            }
        }

        public override uint MonitorCountAll
        {
            get
            {
                return 1;
            }
        }

        public override uint SupportMoniterCount
        {
            get
            {
                return 1;
            }
        }

        public override bool LimitedSW
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Null until something sets it; RefreshBoundarys passes it on unchanged.
        /// </summary>
        public string SelectedDisplayId { get; set; }

        public override void RefreshBoundarys()
        {
            PositionManager.GetInstance().SetSelectedMonitor(SelectedDisplayId);
        }

        public override int[] GetPBPPosition(int Source)
        {
            // Callers get an empty array, never null; GetInputSources does the same.
            return Array.Empty<int>();
        }

        public override void Update()
        {
        }

        public override void StopScreenSaver()
        {
        }

        public override int[] GetInputSources()
        {
            return Array.Empty<int>();
        }

        public override void SetPipPbpMode(int pipPbpMode)
        {
        }

        public override void SetPipPbpSources(int[] pipPbpSources)
        {
        }

        public override void SwapSingleDisplayPositions(int X, int Y)
        {
        }

        public override void SetSingleDisplayPosition(int position, int source)
        {
        }

        public override void SetMainSource(int mainSource)
        {

        }

        public override void PipPbpSourcesIsChanged(int[] pipPbpSources)
        {

        }

        public override void PipPbpModeIsChanged(int pipPbpMode)
        {

        }

        public override Dictionary<string, int> GetEventHandlersSubscribeCount()
        {
            // Looks up the backing field on the runtime type by the event's name. GetField
            // searches only non-public instance members, so an event with no same-named field
            // declared on this type is skipped.
            FieldInfo EventInfo2FieldInfo(EventInfo eventInfo)
            {
                return this.GetType().GetField(eventInfo.Name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField);
            }

            var events = new Dictionary<string, int>();
            // GetEvents returns public events, including inherited ones.
            foreach (var eventInfo in this.GetType().GetEvents())
            {
                try
                {
                    if (eventInfo == null)
                    {
                        continue;
                    }

                    var fieldInfo = EventInfo2FieldInfo(eventInfo);
                    if (fieldInfo == null)
                    {
                        continue;
                    }

                    // A null backing field means no subscribers and is counted as 0. For example,
                    // DDMOnline with two handlers attached produces the entry DDMOnline = 2.
                    var eventDelegate = (Delegate)fieldInfo.GetValue(this);
                    // Add throws on a duplicate name; that exception is caught and logged like any
                    // other, and the loop goes on.
                    events.Add(eventInfo.Name, eventDelegate?.GetInvocationList()?.Length ?? 0);
                }
                catch (Exception e)
                {
                    Logger.LogLine(LogLevel.Warning, $"[SKVM] list EventHandler failed {e}");
                }
            }
            return events;

        }

        public override List<SeamlessKVM.Common.Proto.HotkeyInfo> SkipOcuppiedHotkeys(List<SeamlessKVM.Common.Proto.HotkeyInfo> hotkeyInfos)
        {
            // Returns a new empty list whatever is passed in, not a filtered copy of the input.
            return new List<SeamlessKVM.Common.Proto.HotkeyInfo>();
        }

        public override bool IsMstOn()
        {
            return false;
        }

        public override bool IsHybridPBP()
        {
            return false;
        }

        public override void NetworkIsChanged(SeamlessKVM.Utils.NetworkItem e)
        {
        }


        public override void UpdateVCP()
        {
        }
    }
}
