/*
 * Wraps a COM device profile for one app profile and presents it as programmable keys plus an
 * index of the actions assigned to them. The constructor uses the plugin id reported by COM to
 * pick a table of button or key ids. From each entry it builds a ProgrammableKey with its default
 * action, suggested actions and name, and records the button-or-key-id to key-id pair in a
 * translation map. After that it indexes the assigned actions COM already holds. AssignAction and
 * the delete methods only forward to COM and save the profile; the local index changes solely
 * through the COM added/removed events, which translate COM's button or key id through the map
 * built at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalraRix.DPeM.Broker
{
    /// <summary>
    /// Only the assigned-action index is guarded by a lock; the key map and the ProgrammableKeys
    /// list are written only in the constructor and read afterwards.
    /// </summary>
    internal class DeviceProfileIO : IDeviceProfileIO
    {
        /// <summary>
        /// Source of the profile id and the assignable actions, and the route to the parent that
        /// saves the profile after every change.
        /// </summary>
        AppProfile _appProfile;
        /// <summary>
        /// Read once from the COM proxy; it selects the key table in _buttonOrKeyIndexMap and is
        /// passed to every SaveProfile call.
        /// </summary>
        string _pluginId;

        /// <summary>
        /// The instance of the proxy to COM's DeviceProfile object.
        /// </summary>
        readonly COM.IDeviceProfile _comProxy;

        /// <summary>
        /// Translates COM's button or key id into the programmable key id (the int value of a
        /// PKID); filled only by the constructor's key loop and read by TryAddAssignedAction and
        /// TryRemoveAssignedAction.
        /// </summary>
        Dictionary<int, int> _buttonOrKeyIdToPkIdMap = new Dictionary<int, int>();

        #region property:ProfileGuid

        /// <summary>
        /// The guid of this app profile.
        /// </summary>
        public string ProfileGuid { get; private set; }

        #endregion

        #region property:ProgrammableKeys

        /// <summary>
        /// Collection of programmable keys.
        /// </summary>
        public IList<IProgrammableKey> ProgrammableKeys { get; private set; } = new List<IProgrammableKey>();

        #endregion

        #region property:AssignableActions

        /// <summary>
        /// Collection of assignable actions.
        /// </summary>
        public IList<IAssignableAction> AssignableActions
        {
            get
            {
                // Read through to the app profile on each access rather than held by this class.
                return _appProfile.AssignableActions;
            }
        }

        #endregion

        #region property:AssignedActions

        /// <summary>
        /// Collection of assigned actions.
        /// </summary>
        public IList<IAssignedAction> AssignedActions
        {
            get
            {
                // Locks the dictionary object itself, the same lock TryAddAssignedAction and
                // TryRemoveAssignedAction take, so a read never overlaps an event-driven add or
                // remove.
                lock (_assignedActions)
                {
                    // ToList builds a snapshot, so callers can enumerate it after the lock is
                    // released; later adds or removes do not show up in a list already returned.
                    return _assignedActions.Select(o => o.Value).ToList();
                }
            }
        }

        #endregion

        /// <summary>
        /// Index of assigned actions by programmable key id.
        /// </summary>
        IDictionary<int, IAssignedAction> _assignedActions = new Dictionary<int, IAssignedAction>();
        
        /// <summary>
        /// Event for when an assigned action is added.
        /// </summary>
        public event Action<IAssignedAction> AssignedActionAdded;

        /// <summary>
        /// Event for when an assigned action is removed.
        /// </summary>
        public event Action<int> AssignedActionRemoved;
        #region constructor

        /// <summary>
        /// Creates a new instance of the DeviceProfileIO class.
        /// </summary>
        /// <param name="appProfile">Instance of AppProfile.</param>
        /// <param name="comObject">Reference to a COM DeviceProfile object.</param>
        public DeviceProfileIO(AppProfile appProfile, dynamic comObject)
        {
            // Must be set before AssignableActions is read further down, since that property reads
            // through this field.
            _appProfile = appProfile;

            // get a reference to COM's DeviceProfile
            _comProxy = COMProxy<COM.IDeviceProfile>.CreateProxy(new COM.DeviceProfile(comObject));

            // Read before any lookup in _buttonOrKeyIndexMap; instance field initializers run
            // before the constructor body, so that table is already filled here.
            _pluginId = _comProxy.PluginId;

            // hook the AssignedActionAdded event
            _comProxy.AssignedActionAdded += (buttonOrKeyId, id) =>
            {
                // The first event argument is dropped; TryAddAssignedAction reads the button or
                // key id again from the assigned action it wraps. Because the handler is hooked
                // before the key loop, an add raised before the loop finishes would miss the
                // still-empty map and only be logged.
                TryAddAssignedAction(id);
            };

            // hook the AssignedActionRemoved event
            _comProxy.AssignedActionRemoved += TryRemoveAssignedAction;

            // load device profile Id
            ProfileGuid = _appProfile.Id;
            
            // Index the assignable actions
            SuggestedActionsIndex sugg = new SuggestedActionsIndex(AssignableActions);

            // Index the default actions
            DefaultActionsIndex defl = new DefaultActionsIndex(_comProxy.DefaultActions);

            // Receives the plugin's table of button or key id to PKID; left null when the plugin
            // id is unknown.
            IDictionary<int, PKID> items;
            // An unknown plugin id leaves ProgrammableKeys empty, and every assigned action loaded
            // afterwards then fails its lookup and is logged. A known plugin with an empty table,
            // such as the MS700 entry, also yields no keys, but without the "not found" log.
            if (_buttonOrKeyIndexMap.TryGetValue(_pluginId, out items))
            {
                // load the programmable keys for this device profile
                foreach (int loopKey in items.Keys)
                {
                    // Example for the KB3121W table: entry {369098978, PKID.F1} gives
                    // ButtonOrKeyId 369098978, Id equal to (int)PKID.F1 and Name "F1 Key".
                    ProgrammableKey programmableKey = new ProgrammableKey();
                    // The PKID is stored as its int value; this Id is the key used by the
                    // suggested-action lookup, the name lookup and the assigned-action index.
                    programmableKey.Id = (int)items[loopKey];
                    // The table key is COM's own id for the button or key, which AssignAction and
                    // DeleteAssignedAction pass back to COM.
                    programmableKey.ButtonOrKeyId = loopKey;

                    // lookup the programmable key's default action
                    programmableKey.DefaultActionGuid = defl.Lookup(programmableKey.ButtonOrKeyId);

                    // lookup the programmable key's suggested actions
                    programmableKey.SuggestedActionsGuidList = sugg.Lookup(programmableKey.Id);

                    // lookup the programmable key's name
                    programmableKey.Name = _pkNameMap.TryGetValue((PKID)programmableKey.Id, out string name) ? name : "";

                    // add this programmable key to this device profile's list of programmable
                    // keys.
                    try
                    {
                        // Dictionary.Add throws ArgumentException on a duplicate button or key id.
                        // Because it runs before the list add, a duplicate is logged and left out
                        // of ProgrammableKeys as well, so the list and the map stay in step.
                        _buttonOrKeyIdToPkIdMap.Add(programmableKey.ButtonOrKeyId, programmableKey.Id);
                        // Reached only after the map add succeeds, so every listed key can be
                        // found by its button or key id.
                        ProgrammableKeys.Add(programmableKey);
                    }
                    catch (ArgumentException e)
                    {
                        // Only a duplicate key is caught here; construction goes on with the
                        // remaining keys.
                        PelneVio.Common.Logger.LogError("Failed to add programmable key: " + e.Message);
                    }
                }
            }
            else
            {
                // Construction continues without keys instead of throwing, so the profile still
                // loads.
                PelneVio.Common.Logger.LogError("Button index map not found for pluginId = " + _pluginId);
            }
            
            // load the assigned actions for this device profile
            foreach (dynamic _comObject in _comProxy.AssignedActions)
            {
                // Runs after the key loop because TryAddAssignedAction needs
                // _buttonOrKeyIdToPkIdMap filled. An action whose button or key id has no key, or
                // a second action on the same key, is logged and skipped.
                TryAddAssignedAction(_comObject);
            }
        }

        #endregion

        #region method:AssignAction
        
        /// <summary>
        /// Assigns an action to a programmable key.
        /// </summary>
        /// <param name="iPk">Programmable key.</param>
        /// <param name="iAction">Assignable action.</param>
        /// <param name="displayData">File or folder path to be of an action.</param>
        public void AssignAction(IProgrammableKey iPk, IAssignableAction iAction, string displayData = "")
        {
            // The cast throws InvalidCastException if the caller passes another IProgrammableKey
            // implementation; the same holds for the action cast below.
            ProgrammableKey pk = (ProgrammableKey)iPk;
            AssignableAction action = (AssignableAction)iAction;
            PelneVio.Common.Logger.LogInformation($"Assigning action Guid = {action.Guid} at pkId = {pk.Id}");
            // The action's Guid chooses where the press, release and display data come from. Each
            // branch then saves the profile; the local assigned-action index is not touched here.
            if (action.Guid == AssignableAction.AssignKeystrokeActionGuid)
            {
                // For keystroke actions, the press, release and display data come from the
                // client's RawInputManager rather than from the action.
                RawInputManager rim = (RawInputManager)_appProfile.Parent.Client.RawInputManager;
                // COM addresses the key by ButtonOrKeyId, not by the programmable key id, and also
                // receives the key's name.
                _comProxy.AssignAction(
                    pk.ButtonOrKeyId,
                    action.Guid,
                    rim.DataOnPress,
                    rim.DataOnRelease,
                    rim.DisplayData,
                    pk.Name
                );
                // Each branch saves right after its COM call, so a successful assignment is
                // persisted by this method.
                _appProfile.Parent.SaveProfile(_appProfile, _pluginId);
            }
            else if (action.Guid == AssignableAction.OpenFileActionGuid ||
                action.Guid == AssignableAction.OpenFolderActionGuid ||
                action.Guid == AssignableAction.OpenWebPageActionGuid)
            {
                // For file, folder and web page actions, the caller's displayData is sent as both
                // the press data and the display data, with the action's own release data. With
                // the default empty displayData, both are sent empty.
                _comProxy.AssignAction(
                    pk.ButtonOrKeyId,
                    action.Guid,
                    displayData,
                    action.DataOnRelease,
                    displayData,
                    pk.Name
                );
                // Saved the same way as the keystroke branch.
                _appProfile.Parent.SaveProfile(_appProfile, _pluginId);
            }
            else
            {
                // Every other action sends its own press, release and display data unchanged;
                // displayData is ignored here.
                _comProxy.AssignAction(
                    pk.ButtonOrKeyId,
                    action.Guid,
                    action.DataOnPress,
                    action.DataOnRelease,
                    action.DisplayData,
                    pk.Name
                );
                // Saved the same way as the other branches.
                _appProfile.Parent.SaveProfile(_appProfile, _pluginId);
            }
        }

        #endregion

        #region method:DeleteAssignedAction

        /// <summary>
        /// Deletes an existing assigned action.
        /// </summary>
        /// <param name="iPk">Programmable key.</param>
        public void DeleteAssignedAction(IProgrammableKey iPk)
        {
            // The cast throws InvalidCastException for any other IProgrammableKey implementation.
            ProgrammableKey pk = (ProgrammableKey)iPk;
            PelneVio.Common.Logger.LogInformation($"Deleting assigned action at pkId = {pk.Id}");
            // COM is asked by ButtonOrKeyId; the entry leaves the local index only if COM raises
            // AssignedActionRemoved, which is handled by TryRemoveAssignedAction.
            _comProxy.DeleteAssignedAction(pk.ButtonOrKeyId);
            // Saved regardless of whether the key had an assigned action.
            _appProfile.Parent.SaveProfile(_appProfile, _pluginId);
        }

        #endregion

        #region method:DeleteAllAssignedActions

        /// <summary>
        /// Deletes all existing assigned actions.
        /// </summary>
        public void DeleteAllAssignedActions()
        {
            // No local entries are cleared here; the index only shrinks through
            // AssignedActionRemoved events.
            PelneVio.Common.Logger.LogInformation($"Deleting all assigned actions");
            // Forwarded to COM without a key; per-key removals reach this class only through COM's
            // events.
            _comProxy.DeleteAllAssignedActions();
            // Saved after the COM call, as in the other mutating methods.
            _appProfile.Parent.SaveProfile(_appProfile, _pluginId);
        }

        #endregion
        
        #region method:TryAddAssignedAction
        
        /// <summary>
        /// Invoked when an assigned action has been added.
        /// </summary>
        /// <param name="comObject">COM assigned action object.</param>
        private void TryAddAssignedAction(dynamic comObject)
        {
            // get the assigned action that was added (by comObject - not by id)
            AssignedAction assignedAction = new AssignedAction(comObject);

            // dispose comObj
            if (System.Runtime.InteropServices.Marshal.IsComObject(comObject)) System.Runtime.InteropServices.Marshal.ReleaseComObject(comObject);

            // Every failure below is caught and logged, so neither the constructor loop nor the
            // COM event handler sees an exception from this method.
            try
            {
                // Gets the programmable key id for the button or key id the wrapped action
                // reports.
                int pkId;
                // A button or key id with no programmable key, for example on a plugin with an
                // empty table, goes to the throw in the else branch and ends up logged.
                if (_buttonOrKeyIdToPkIdMap.TryGetValue(assignedAction.ButtonOrKeyId, out pkId))
                {
                    // The wrapper is built from the COM object at the top of this method, before
                    // that object is released.
                    PelneVio.Common.Logger.LogInformation($"Adding assigned action baseGuid = {assignedAction.BaseGuid} at pkId = {pkId}");
                    // Set before the action is indexed or handed to subscribers, so both see the
                    // programmable key id rather than COM's id.
                    assignedAction.ProgrammableKeyId = pkId;
                    // Same lock as the AssignedActions getter and TryRemoveAssignedAction.
                    lock (_assignedActions)
                    {
                        // Add throws ArgumentException if the key already has an action. The
                        // existing entry is kept, the error is logged, and AssignedActionAdded is
                        // not raised.
                        _assignedActions.Add(pkId, assignedAction);
                    }
                    // Raised outside the lock, so a handler that reads AssignedActions does not
                    // nest inside this method's lock.
                    AssignedActionAdded?.Invoke(assignedAction);
                }
                else
                {
                    // Thrown only to reach the shared catch below, which logs it.
                    throw new Exception($"No programmable key exists for buttonOrKeyId = {assignedAction.ButtonOrKeyId}");
                }
            }
            catch (Exception e)
            {
                // Catches every exception type, including the duplicate-key ArgumentException from
                // the index add.
                PelneVio.Common.Logger.LogError("Failed to add assigned action: " + e.Message);
            }
        }

        #endregion

        #region method:TryRemoveAssignedAction

        /// <summary>
        /// Invoked when an assigned action has been removed.
        /// </summary>
        /// <param name="buttonOrKeyId">Id of key that was removed.</param>
        private void TryRemoveAssignedAction(int buttonOrKeyId)
        {
            // As with adding, every failure is logged rather than thrown back to the COM event
            // source.
            try
            {
                // Filled by the lookup below when COM's id is known.
                int pkId;
                // The removed entry is found by programmable key id, since the index is keyed by
                // pkId, not by COM's id.
                if (_buttonOrKeyIdToPkIdMap.TryGetValue(buttonOrKeyId, out pkId))
                {
                    // Logged before the removal is tried, so this line also appears when no action
                    // exists.
                    PelneVio.Common.Logger.LogInformation($"Removing assigned action at pkId = {pkId}");
                    // Same lock as the getter and TryAddAssignedAction.
                    lock (_assignedActions)
                    {
                        // Remove returns false if the key had no indexed action, for example when
                        // the earlier add failed; that case is logged and no event is raised.
                        if (!_assignedActions.Remove(pkId))
                        {
                            // Thrown inside the lock; the lock is released as the exception leaves
                            // the block.
                            throw new Exception($"No assigned action exists at pkId = {pkId}");
                        }
                    }
                    // Subscribers receive the programmable key id, not the button or key id COM
                    // reported.
                    AssignedActionRemoved?.Invoke(pkId);
                }
                else
                {
                    // Thrown only to reach the shared catch below.
                    throw new Exception($"No programmable key exists for buttonOrKeyId = {buttonOrKeyId}");
                }
            }
            catch (Exception e)
            {
                // Logging is the only outcome of a failed removal; the index and subscribers are
                // left unchanged.
                PelneVio.Common.Logger.LogError("Failed to remove action: " + e.Message);
            }
        }

        /// <summary>
        /// A mapping of programmable key id (PKID) to its name. 
        /// </summary>
        static IDictionary<PKID, string> _pkNameMap = new Dictionary<PKID, string> {
            { PKID.F1, "F1 Key" },
            { PKID.F2, "F2 Key" },
            { PKID.F3, "F3 Key" },
            { PKID.F4, "F4 Key" },
            { PKID.F5, "F5 Key" },
            { PKID.F6, "F6 Key" },
            { PKID.F7, "F7 Key" },
            { PKID.F8, "F8 Key" },
            { PKID.F9, "F9 Key" },
            { PKID.F10, "F10 Key" },
            { PKID.F11, "F11 Key" },
            { PKID.F12, "F12 Key" },
            { PKID.K1, "K1 Key" },
            { PKID.K2, "K2 Key" },
            { PKID.K3, "K3 Key" },
            { PKID.M1, "M1 Key" },
            { PKID.M2, "M2 Key" },
            { PKID.M3, "M3 Key" },
            { PKID.M4, "M4 Key" },
            { PKID.M5, "M5 Key" },
            { PKID.D1, "D1 Key" },
            { PKID.SIDE_LEFT, "Side Left Button" },
            { PKID.SIDE_RIGHT, "Side Right Button" },
            { PKID.TOP_MIDDLE, "Top Middle Button" },
            { PKID.TOP_TILT_LEFT, "Left Tilt Button" },
            { PKID.TOP_TILT_RIGHT, "Right Tilt Button" }
        };

        #endregion

        /// <summary>
        /// Map of plugin id to its button or key ids and their programmable key ids.
        /// </summary>
        IDictionary<string, IDictionary<int, PKID>> _buttonOrKeyIndexMap =
           new Dictionary<string, IDictionary<int, PKID>>() {
               { "com.torritix.DPM.Plugin.LogicalDevice.KB3121W", new Dictionary<int, PKID>()
               {
                   { 369098978, PKID.F1 },
                   { 369098986, PKID.F2 },
                   { 369098985, PKID.F3 },
                   { 369164036, PKID.F4 },
                   { 369098934, PKID.F5 },
                   { 369098957, PKID.F6 },
                   { 369098933, PKID.F7 },
                   { 369164040, PKID.F8 },
                   { 302514191, PKID.F9 },
                   { 302514219, PKID.F10 },
                   { 302514183, PKID.F11 },
                   { 369099297, PKID.F12 },
               } },
               { "com.torritix.DPM.Plugin.LogicalDevice.KB526", new Dictionary<int, PKID>()
               {
                   { 369098978, PKID.F1 },
                   { 369098986, PKID.F2 },
                   { 369098985, PKID.F3 },
                   { 302579737, PKID.F4 },
                   { 302514187, PKID.F5 },
                   { 369098957, PKID.F6 },
                   { 369098933, PKID.F7 },
                   { 369164040, PKID.F8 },
                   { 302514191, PKID.F9 },
                   { 302514219, PKID.F10 },
                   { 302514183, PKID.F11 },
                   { 369099297, PKID.F12 },
               } },
               { "com.torritix.DPM.Plugin.LogicalDevice.KB7120W", new Dictionary<int, PKID>()
               {
                   { 369098978, PKID.F1 },
                   { 369098986, PKID.F2 },
                   { 369098985, PKID.F3 },
                   { 369098934, PKID.F4 },
                   { 369098957, PKID.F5 },
                   { 369098933, PKID.F6 },
                   { 369099297, PKID.F7 },
                   { 369099299, PKID.F8 },
                   { 302514191, PKID.F9 },
                   { 301989958, PKID.F10 },
                   { 301989962, PKID.F11 },
                   { 301989965, PKID.F12 }
               } },
               { "com.torritix.DPM.Plugin.LogicalDevice.KB7221W", new Dictionary<int, PKID>()
               {
                   { 369098978, PKID.F1 },
                   { 369098986, PKID.F2 },
                   { 369098985, PKID.F3 },
                   { 369099299, PKID.F4 },
                   { 369098934, PKID.F5 },
                   { 369098957, PKID.F6 },
                   { 369098933, PKID.F7 },
                   { 369099300, PKID.F8 },
                   { 302514191, PKID.F9 },
                   { 302514219, PKID.F10 },
                   { 302514183, PKID.F11 },
                   { 369099297, PKID.F12 },
               } },
               { "com.torritix.DPM.Plugin.LogicalDevice.KB525C", new Dictionary<int, PKID>()
               {
                   { 369098978, PKID.F1 },
                   { 369098986, PKID.F2 },
                   { 369098985, PKID.F3 },
                   { 369098934, PKID.F4 },
                   { 369098957, PKID.F5 },
                   { 369098933, PKID.F6 },
                   { 302645270, PKID.F7 },
                   { 369099154, PKID.F8 },
                   { 302514191, PKID.F9 },
                   { 302514219, PKID.F10 },
                   { 302514183, PKID.F11 },
                   { 369099297, PKID.F12 },
                   { 301989958, PKID.M1 },
                   { 301989959, PKID.M2 },
                   { 301989960, PKID.M3 },
               } },
               { "com.torritix.DPM.Plugin.LogicalDevice.KB555", new Dictionary<int, PKID>()
               {
                   { 369098978, PKID.F1 },
                   { 369098986, PKID.F2 },
                   { 369098985, PKID.F3 },
                   { 369098934, PKID.F4 },
                   { 369098957, PKID.F5 },
                   { 369098933, PKID.F6 },
                   { 302645270, PKID.F7 },
                   { 369099299, PKID.F8 },
                   { 302514191, PKID.F9 },
                   { 302514219, PKID.F10 },
                   { 302514183, PKID.F11 },
                   { 369099297, PKID.F12 },
                   { 301989958, PKID.M1 },
                   { 301989962, PKID.M2 },
                   { 301989965, PKID.M3 },
                   { 301989963, PKID.M4 },
                   { 301989966, PKID.M5 },
                   { 369099154, PKID.D1 },
               } },
               { "com.torritix.DPM.Plugin.LogicalDevice.KB726", new Dictionary<int, PKID>()
               {
                   { 369098978, PKID.F1 },
                   { 369098986, PKID.F2 },
                   { 369098985, PKID.F3 },
                   { 302579737, PKID.F4 },
                   { 302514187, PKID.F5 },
                   { 369098934, PKID.F6 },
                   { 369098957, PKID.F7 },
                   { 369098933, PKID.F8 },
                   { 302514191, PKID.F9 },
                   { 302645270, PKID.K1 },
                   { 301989959, PKID.K2 },
                   { 301989960, PKID.K3 },
               } },
               { "com.torritix.DPM.Plugin.LogicalDevice.KB900", new Dictionary<int, PKID>()
               {
                   { 369098978, PKID.F1 },
                   { 369098986, PKID.F2 },
                   { 369098985, PKID.F3 },
                   { 369098934, PKID.F4 },
                   { 369098957, PKID.F5 },
                   { 369098933, PKID.F6 },
                   { 302645270, PKID.F7 },
                   { 302514191, PKID.F9 },
                   { 302514219, PKID.F10 },
                   { 302514183, PKID.F11 },
                   { 369099297, PKID.F12 },
                   { 301989958, PKID.M1 },
                   { 301989959, PKID.M2 },
                   { 301989960, PKID.M3 },
                   { 369099154, PKID.D1 },
               } },
               { "com.torritix.DPM.Plugin.LogicalDevice.MS355", new Dictionary<int, PKID>()
               {
                   { 3, PKID.TOP_MIDDLE },
               } },
               { "com.torritix.DPM.Plugin.LogicalDevice.MS700", new Dictionary<int, PKID>()
               {
               } },
               { "com.torritix.DPM.Plugin.LogicalDevice.MS900", new Dictionary<int, PKID>()
               {
                   { 5, PKID.SIDE_LEFT },
                   { 4, PKID.SIDE_RIGHT },
                   { 3, PKID.TOP_MIDDLE },
               } },
               { "com.torritix.DPM.Plugin.LogicalDevice.MS3121W", new Dictionary<int, PKID>()
               {
                   { 3, PKID.TOP_MIDDLE },
               } },
               { "com.torritix.DPM.Plugin.LogicalDevice.MS326", new Dictionary<int, PKID>()
               {
                   { 3, PKID.TOP_MIDDLE },
               } },
               { "com.torritix.DPM.Plugin.LogicalDevice.MS3220", new Dictionary<int, PKID>()
               {
                   { 5, PKID.SIDE_LEFT },
                   { 4, PKID.SIDE_RIGHT },
                   { 3, PKID.TOP_MIDDLE },
               } },
               { "com.torritix.DPM.Plugin.LogicalDevice.MS3320W", new Dictionary<int, PKID>()
               {
                   { 3, PKID.TOP_MIDDLE },
               } },
               { "com.torritix.DPM.Plugin.LogicalDevice.MS5120W", new Dictionary<int, PKID>()
               {
                   { 5, PKID.SIDE_LEFT },
                   { 4, PKID.SIDE_RIGHT },
                   { 3, PKID.TOP_MIDDLE },
                   { 6, PKID.TOP_TILT_LEFT },
                   { 7, PKID.TOP_TILT_RIGHT },
               } },
               { "com.torritix.DPM.Plugin.LogicalDevice.MS5320W", new Dictionary<int, PKID>()
               {
                   { 5, PKID.SIDE_LEFT },
                   { 4, PKID.SIDE_RIGHT },
                   { 3, PKID.TOP_MIDDLE },
                   { 6, PKID.TOP_TILT_LEFT },
                   { 7, PKID.TOP_TILT_RIGHT },
               } },
               { "com.torritix.DPM.Plugin.LogicalDevice.MS7421W", new Dictionary<int, PKID>()
               {
                   { 5, PKID.SIDE_LEFT },
                   { 4, PKID.SIDE_RIGHT },
                   { 3, PKID.TOP_MIDDLE },
                   { 6, PKID.TOP_TILT_LEFT },
                   { 7, PKID.TOP_TILT_RIGHT },
               } },
               { "com.torritix.DPM.Plugin.LogicalDevice.MS726", new Dictionary<int, PKID>()
               {
                   { 5, PKID.SIDE_LEFT },
                   { 4, PKID.SIDE_RIGHT },
                   { 3, PKID.TOP_MIDDLE },
               } }
           };
    }
}
