/*
 * Keeps a lock-guarded map of app profiles keyed by id, built from a COM profile manager that is
 * reached through a logging COMProxy. The constructor loads the action metadata from JSON,
 * subscribes to the COM profile-created event, and then adds each existing profile. Later
 * creations take the same add path and raise AppProfileCreated. Saving and syncing are forwarded
 * to COM by id, and disposal disposes every held profile and releases the COM object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using PelneVio.Common;

namespace JalraRix.DPeM.Broker
{
	internal class ProfileManager : IDisposable
	{
		public Client Client => _client;
		public IEnumerable<AppProfile> AppProfiles
		{
			get
			{
				lock (_appProfilesMap)
				{
					// Returns a copy taken under the lock, so callers can enumerate it while
					// profiles are being added.
					return _appProfilesMap.Values.ToList();
				}
			}
		}
        public Metadata.IO.ActionsMetaData ActionsMetaData { get; private set; } = new();

        public event Action<AppProfile>? AppProfileCreated;

        public ProfileManager(Client client, dynamic comObject)
        {
            _client = client;
            _comObject = comObject;

            _comProxy = COMProxy<COM.IProfileManager>.CreateProxy(new COM.ProfileManager(comObject));

            ActionsMetaData = Util.DeserializeJson<Metadata.IO.ActionsMetaData>(_comProxy.ActionsMetaData);

            // The handler is attached before the existing profiles are enumerated, so both sources
            // feed the same TryAddProfile path.
            _comProxy.AppProfileCreated += OnAppProfileCreated;
            foreach (dynamic o in _comProxy.AppProfiles)
            {
                TryAddProfile(o);
            }
        }
		~ProfileManager()
		{
			Dispose(false);
		}
		public AppProfile? GetAppProfile(string id)
		{
            AppProfile? appProfile;
			lock (_appProfilesMap)
			{
				_appProfilesMap.TryGetValue(id, out appProfile);
            }

            return appProfile;
		}
        public void SyncAppProfilesDefault(string profileId, string pluginId)
        {
            _comProxy.SyncAppProfilesDefault(profileId, pluginId);
        }
		public void SaveProfile(AppProfile appProfile, string pluginId)
		{
			_comProxy.SaveProfile(appProfile.Id, pluginId);
		}
		private void OnAppProfileCreated(string id, dynamic comObject)
		{
			TryAddProfile(comObject);
		}
		private void TryAddProfile(dynamic comObject)
		{
            string guid = comObject.id;
            Logger.LogInformation($"Adding app profile with id: {guid}");

            AppProfile appProfile = new(this, comObject);
            try
			{
				lock (_appProfilesMap)
				{
					// Dictionary.Add throws on a duplicate id, and the catch then disposes the new
					// AppProfile while the existing entry stays in the map.
					_appProfilesMap.Add(appProfile.Id, appProfile);
				}
                AppProfileCreated?.Invoke(appProfile);
            }
            catch (Exception ex)
			{
				Logger.LogError($"Failed to add profile: " + ex.Message);
				appProfile.Dispose();
			}
		}
		#region Implement IDisposable
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// On the finalizer path only the flag is set; profiles and the COM object are touched only
		/// on an explicit Dispose.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					// Dispose managed resources
					lock (_appProfilesMap)
					{
						foreach (AppProfile o in _appProfilesMap.Values)
						{
							o.Dispose();
						}
					}
					// ReleaseComObject throws for objects that are not COM objects, so the check
					// guards the call.
					if (Marshal.IsComObject(_comObject)) Marshal.ReleaseComObject(_comObject);
				}
				_disposed = true;
			}
		}
		#endregion
		private bool _disposed = false;

		private readonly object _comObject;
		private readonly COM.IProfileManager _comProxy;
		private readonly Client _client;
		private readonly Dictionary<string, AppProfile> _appProfilesMap = [];
	}
}
