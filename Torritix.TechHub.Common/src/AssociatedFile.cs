namespace Torritix.TechHub.Common;

/// <summary>
/// A file with an <see cref="AssociatedFileOptions"/>
/// </summary>
[Serializable]
public class AssociatedFile
{
    /// <summary>
    /// The path to the file
    /// </summary>
    public string FilePath { get; set; } = string.Empty;

    /// <summary>
    /// Options associated with the file 
    /// </summary>
    public AssociatedFileOptions Options { get; set; } = new AssociatedFileOptions();

    /// <inheritdoc />
    public AssociatedFile() { }

    /// <inheritdoc />
    public AssociatedFile(string filePath, AssociatedFileOptions? options = null)
    {
        FilePath = filePath;
        // Options is never null after construction, so UploadRequired defaults to false.
        Options = options ?? new AssociatedFileOptions();
    }
}
