/*
 * Builds a map from button or key id to default action id out of a sequence of COM action objects,
 * then answers lookups against it.
 */
using PelneVio.Common;
using PelneVio.Common.Enums;
using JalraRix.DPeM.Broker.COM;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using Action = System.Action;

namespace JalraRix.DPeM.Broker
{
    internal class DefaultActionsIndex
    {
        private IDictionary<int, string> _index = new Dictionary<int, string>();

        public DefaultActionsIndex(IEnumerable<object> defaultActions)
        {
            foreach (dynamic defaultActionIndex in defaultActions)
            {
                // Actions are COM wrappers - need to clean up eventually.

                var defaultAction = COMProxy<IDefaultAction>.CreateProxy(
                              new DefaultAction(defaultActionIndex));

                var buttonOrKeyId = defaultAction.ButtonOrKeyId;
                var id = defaultAction.Id;

                // Dictionary.Add throws ArgumentException if two actions share a ButtonOrKeyId,
                // which aborts construction.
                _index.Add(buttonOrKeyId, id);

                // Both values are already copied into locals, so releasing the raw COM reference
                // here leaves the stored index intact.
                if (Marshal.IsComObject(defaultActionIndex)) Marshal.ReleaseComObject(defaultActionIndex);
            }
        }

        public string Lookup(int buttonOrKeyId)
        {
            // Ids with no entry return an empty string, never null.
            return _index.TryGetValue(buttonOrKeyId, out var id) ? id : "";
        }
    }
}
