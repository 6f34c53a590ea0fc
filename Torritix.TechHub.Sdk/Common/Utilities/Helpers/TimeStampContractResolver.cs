using System.Reflection;
using Google.Protobuf.WellKnownTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Torritix.TechHub.Sdk.Common.Utilities.Helpers;

/// <summary>
/// Leaves the protobuf <see cref="Timestamp"/> members of a message out of JSON reading: their texts are free-form
/// dates that the caller parses and sets itself.
/// </summary>
public class TimeStampContractResolver : DefaultContractResolver
{
    protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
    {
        var property = base.CreateProperty(member, memberSerialization);
        if (property.PropertyType == typeof(Timestamp))
        {
            property.Ignored = true;
        }

        return property;
    }
}
