/*
 * Contract for getting, replacing and appending to a list of supported monitor strings.
 */
using System;
using System.Collections.Generic;

namespace DdmCommon
{
    public interface IDDMUserSettingsService
    {
        List<String> GetSupportedMonitorList();
        void SetSupportedMonitorList(List<String> list);
        void AppendSupportedMonitorList(List<String> list);
    }

}
