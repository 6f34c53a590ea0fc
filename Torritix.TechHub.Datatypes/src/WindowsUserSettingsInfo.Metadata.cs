using System;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Metadata;

namespace Torritix.TechHub.Datatypes
{
    /// <summary>The metadata of WindowsUserSettingsInfo, the datatype of the Windows user settings collector (010).</summary>
    public sealed partial class WindowsUserSettingsInfo : IMetadataProvider<CollectionDatatypeMetadata>
    {
        private static readonly CollectionDatatypeMetadata _metadata = new
        (
            new DatatypeId("{c196c6a1-bb2d-4ba1-9798-78c5acd73af1}"),
            "WindowsUserSettingsInfo",
            CommonValues.Version1,
            CommodityType.General,
            "WindowsUserSettingsInfo.proto",
            DatatypeState.Preliminary,
            CollectionTrigger.PeriodicSnapshot,
            Volatility.Low,
            TimeSpan.FromDays(30),
            TimeSpan.FromDays(1)
        )
        {
            Description = "Windows user settings"
        };

        public CollectionDatatypeMetadata Metadata => _metadata;
    }
}
