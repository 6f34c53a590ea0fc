namespace ReceiveKMEventWinLogon.Properties {
    
    
    /// <summary>
    /// The logon helper's stored settings (user scope): the two client ids, the network KVM
    /// switch and the key expiry, all kept as text.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LocalClientId {
            get {
                return ((string)(this["LocalClientId"]));
            }
            set {
                this["LocalClientId"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LocalSystemClientId {
            get {
                return ((string)(this["LocalSystemClientId"]));
            }
            set {
                this["LocalSystemClientId"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("false")]
        public string isNetworkKVMOn {
            get {
                return ((string)(this["isNetworkKVMOn"]));
            }
            set {
                this["isNetworkKVMOn"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string AuthenticationKeyExpiryDate {
            get {
                return ((string)(this["AuthenticationKeyExpiryDate"]));
            }
            set {
                this["AuthenticationKeyExpiryDate"] = value;
            }
        }
    }
}
