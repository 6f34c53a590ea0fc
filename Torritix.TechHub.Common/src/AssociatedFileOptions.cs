namespace Torritix.TechHub.Common;

/// <summary>
/// Options for <see cref="AssociatedFile"/>
/// </summary>
[Serializable]
public class AssociatedFileOptions
{
    /// <summary>
    /// Whether the file must be uploaded
    /// </summary>
    public bool UploadRequired { get; set; }
}
