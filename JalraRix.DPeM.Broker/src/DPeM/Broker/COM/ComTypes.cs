/*
 * Wraps late-bound COM objects behind the broker's interfaces by forwarding each property, method
 * and event through a dynamic reference to a camel-cased counterpart. Members are resolved only at
 * run time, so one the COM object lacks fails on first use rather than at compile time.
 */
namespace JalraRix.DPeM.Broker.COM
{
    internal class ProfileManager(object comObject) : IProfileManager
    {
        private dynamic _comObject = comObject;
        public byte[] ActionsMetaData => _comObject.actionMetadata;
        public IEnumerable<object> AppProfiles => _comObject.appProfiles;
        public event Action<string, object> AppProfileCreated
        {
            // The caller's delegate is attached directly to the COM object's event, so the COM
            // side invokes it with no wrapper in between.
            add => _comObject.appProfileCreated += value;
            remove => _comObject.appProfileCreated -= value;
        }

        public void SyncAppProfilesDefault(string profileId, string pluginId)
        {
            _comObject.syncAppProfilesDefault(profileId, pluginId);
        }

        public void SaveProfile(string profileId, string pluginId)
        {
            _comObject.saveProfile(profileId, pluginId);
        }
    }

    internal class DefaultAction(object comObject) : IDefaultAction
    {
        private dynamic _comObject = comObject;
        public string Id => _comObject.id;
        public int ButtonOrKeyId => _comObject.buttonOrKeyId;
    }
}
