/*
 * Contract for gathering peripheral data as a list of PeripheralInfoEx records.
 */
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;

using System.Collections.Generic;

namespace Torritix.TechHub.Plugins {
    public interface IPeripheralRetriever {

        List<PeripheralInfoEx> GetAllPeripheralData();
    }
}
