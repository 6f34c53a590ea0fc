/*
 * Holds data for one programmable key: its ids, name, default action GUID and suggested action
 * GUIDs, with the strings and the list defaulting to empty.
 */
using System.Collections.Generic;

namespace JalraRix.DPeM.Broker
{
    internal class ProgrammableKey : IProgrammableKey
    {
        public int Id { get; set; }
        public string DefaultActionGuid { get; set; } = string.Empty;
        public IList<string> SuggestedActionsGuidList { get; set; } = [];
        public int ButtonOrKeyId { get; set; }
        public string Name { get; set; } = string.Empty;
    }
}
