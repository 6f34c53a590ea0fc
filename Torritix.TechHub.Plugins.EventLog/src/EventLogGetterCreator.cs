/*
 * Hands out a new EventLogGetter on each call, each with its own EventReader, all sharing the log
 * given at construction.
 */
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Plugins
{
    internal class EventLogGetterCreator : IEventLogGetterCreator
    {
        private readonly IDtpLog _dtpLog;

        public EventLogGetterCreator(IDtpLog dtpLog)
        {
            _dtpLog = dtpLog;
        }

        public EventLogGetter Create()
        {
            return new EventLogGetter(_dtpLog);
        }
    }
}
