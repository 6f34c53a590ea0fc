/*
 * Wraps a COM object as an IAppProfile, reading its id, name and device profiles through late
 * binding and passing subscriptions to the deviceProfileAdded event straight through to the
 * object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;

namespace JalraRix.DPeM.Broker.COM
{
    internal class AppProfile : IAppProfile
    {
        /// <summary>
        /// Member access on this field is resolved at run time, so a member the COM object lacks
        /// only fails when it is used.
        /// </summary>
        private readonly dynamic _comObject;

        public AppProfile(object comObject)
            => _comObject = comObject;

        public string Id => _comObject.id;
        public string Name => _comObject.name;
        public IEnumerable<object> DeviceProfiles => _comObject.deviceProfiles;

        public event Action<string, object> DeviceProfileAdded
        {
            add => _comObject.deviceProfileAdded += value;
            remove => _comObject.deviceProfileAdded -= value;
        }
    }
}
