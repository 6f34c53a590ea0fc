/*
 * Serializable pair of an integer default value and integer flags, both zero unless set; Clone
 * copies both into a new, separate instance.
 */
using System.Text.Json.Serialization;

namespace JalraRix.DPeM.Broker.Metadata.Webcam;

public class Property : ICloneable
{
    [JsonPropertyName("defaultValue")]
    public int DefaultValue { get; set; } = 0;
    [JsonPropertyName("capsFlags")] 
    public int CapsFlags { get; set; } = 0;
    
    /// <summary>
    /// Shared and mutable: setting a property here changes it for every holder of this reference.
    /// </summary>
    public static readonly Property Default = new()
    {
        DefaultValue = 0,
        CapsFlags = 0
    };
    
    public object Clone()
    {
        return new Property
        {
            DefaultValue = this.DefaultValue,
            CapsFlags = this.CapsFlags
        };
    }

    public override string ToString()
    {
        return $"( DefaultValue = {DefaultValue}, CapsFlags = {CapsFlags} )";
    }
}
