/*
 * Wraps a COM application profile and hands out per-plugin device profile wrappers on demand. The
 * constructor builds a typed proxy, copies Id and Name, subscribes to device-profile
 * notifications, feeds the profiles already present through the same handler, and then fills
 * AssignableActions from the parent's action metadata. GetDeviceProfile builds a wrapper from a
 * stored COM object when it can. Otherwise it registers a handler on the private
 * DeviceProfileComAdded event, asks the parent to sync, and returns null. OnDeviceProfileComAdded
 * stores each incoming COM object and raises that private event, which creates the wrapper and
 * raises DeviceProfileAdded.
 */
using PelneVio.Common;
using JalraRix.DPeM.Broker.COM;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace JalraRix.DPeM.Broker;

internal class AppProfile : IDisposable
{
    private bool _disposed;
    /// <summary>
    /// The raw COM object is kept separately from the proxy so Dispose can release it.
    /// </summary>
    private readonly object _comObject;
    private readonly IAppProfile _comProxy;
    private readonly Dictionary<string, object> _deviceProfiles = new();
    /// <summary>
    /// Maps pluginId to the raw COM device profile, while _deviceProfiles maps pluginId to the
    /// wrapper built by the caller's constructor delegate.
    /// </summary>
    private readonly Dictionary<string, object> _deviceProfilesCom = new();
    private readonly ProfileManager _profileManager;

    public ProfileManager Parent => _profileManager;

    public static string GlobalProfileId => @"{76824745-CE06-4358-835D-7BB991CB71A0}";

    public string Id { get; private set; }

    public string Name { get; private set; }

    public IList<IAssignableAction> AssignableActions { get; private set; } = new List<IAssignableAction>();

    public event Action<string, object> DeviceProfileAdded;

    private event Action<string, object> DeviceProfileComAdded;

    public AppProfile(ProfileManager profileManager, object comObject)
    {
        Logger.LogDebug("AppProfile enter");

        _profileManager = profileManager;
        _comObject = comObject;
        _comProxy = COMProxy<IAppProfile>.CreateProxy(new COM.AppProfile((dynamic)_comObject));
        Id = _comProxy.Id;
        Name = _comProxy.Name;
        // The subscription comes before the loop over existing profiles. A profile reported by
        // both the event and the loop is rejected by TryAdd, and the extra COM object is released.
        _comProxy.DeviceProfileAdded += OnDeviceProfileComAdded;
        foreach (dynamic dp in _comProxy.DeviceProfiles)
        {
            OnDeviceProfileComAdded(dp.pluginId, dp);
        }

        //
        // Register application actions
        //
        if (Id == GlobalProfileId)
        {
            // The global profile takes every metadata action except those whose category parses to
            // Application.
            var actionLists = Parent.ActionsMetaData.Actions;
            foreach (var action in actionLists)
            {
                var actionAs = new AssignableAction(action);
                if (actionAs.CategoryId != ActionCategory.Application)
                {
                     AssignableActions.Add(actionAs);
                }
            }
        }
        else
        {
            //
            // Register app specfic actions
            //
            var parser = new ActionCategoryParser(Parent.Client.SettingsManager.GetAppInfoList());
            var actionLists = Parent.ActionsMetaData.Actions;
            foreach (var action in actionLists)
            {
                // An action is added when this profile's Id appears among the app GUIDs parsed
                // from the action's category string.
                foreach (var appGuid in parser.ParseAppGuidList(action.Category))
                {
                    if (Id == appGuid)
                    {
                        var actionAs = new AssignableAction(action);
                        AssignableActions.Add(actionAs);
                    }
                }
            }
        }

        Logger.LogDebug("AppProfile exit");

    }

    ~AppProfile()
    {
        Dispose(false);
    }

    /// <summary>
    /// Both methods take _deviceProfiles before _deviceProfilesCom, so their lock order cannot
    /// cross. A cached wrapper is returned directly, and a stored COM object is wrapped once and
    /// cached.
    /// </summary>
    public object GetDeviceProfile(string pluginId, Func<AppProfile, object, object> constructor)
    {
        lock (_deviceProfiles)
        {
            if (!_deviceProfiles.ContainsKey(pluginId))
            {
                lock (_deviceProfilesCom)
                {
                    if (!_deviceProfilesCom.TryGetValue(pluginId, out object? deviceProfileCom))
                    {
                        //
                        // Subscribe to device profile added events so we know when to create
                        // the wrapper on demand
                        //
                        Logger.LogInformation($"Syncing device profile for pluginId : {pluginId}");
                        // This handler runs inside OnDeviceProfileComAdded while both locks are
                        // held. TryAdd skips building a wrapper when one already exists for the
                        // plugin. Each miss adds another handler, and none is ever removed.
                        DeviceProfileComAdded += (newPluginId, newDeviceProfileCom) =>
                        {
                            if (newPluginId == pluginId)
                            {
                                Logger.LogInformation($"Got device profile COM for pluginId : {newPluginId}");

                                if (_deviceProfiles.TryAdd(newPluginId, constructor(this, newDeviceProfileCom)))
                                {
                                    DeviceProfileAdded?.Invoke(newPluginId, _deviceProfiles[newPluginId]);
                                }
                            }
                        };
                        // A caller that gets null receives the wrapper later through
                        // DeviceProfileAdded, once the synced COM object arrives.
                        Parent.SyncAppProfilesDefault(Id, pluginId);
                        return null;
                    }
                    else
                    {
                        Logger.LogInformation($"Found device profile COM for pluginId : {pluginId}");

                        //
                        // Device profile exists, ready to create a wrapper on demand
                        //
                        _deviceProfiles.Add(pluginId, constructor(this, deviceProfileCom));
                    }
                }
            }

            return _deviceProfiles[pluginId];
        }
    }

    void OnDeviceProfileComAdded(string pluginId, object comObject)
    {
        Logger.LogDebug($"OnDeviceProfileComAdded enter, pluginId : {pluginId}");

        lock(_deviceProfiles)
        lock(_deviceProfilesCom)
        {
            // On a duplicate pluginId the first COM object is kept, the new one is released, and
            // no event fires.
            if (!_deviceProfilesCom.TryAdd(pluginId, comObject))
            {
                Logger.LogWarning($"Failed to add device profile COM for pluginId : {pluginId}");
                if (Marshal.IsComObject(comObject)) Marshal.ReleaseComObject(comObject);
            }
            else
            {
                // Copying the delegate to a local means the invocation uses a single snapshot of
                // the subscribers.
                var action = DeviceProfileComAdded;
                action?.Invoke(pluginId, comObject);
            }
        }

        Logger.LogDebug($"OnDeviceProfileComAdded exit");
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            // On the finalizer path (disposing false) no COM objects are released; only the flag
            // is set.
            if (disposing)
            {
                lock(_deviceProfilesCom)
                {
                    foreach (var comObj in _deviceProfilesCom.Values)
                    {
                        if (Marshal.IsComObject(comObj)) Marshal.ReleaseComObject(comObj);
                    }
                }
                if (Marshal.IsComObject(_comObject)) Marshal.ReleaseComObject(_comObject);
            }

            _disposed = true;
        }
    }
}
