using System;

namespace NGA.ThickClient.PreferencesPlugin
{
  /// <summary>
  /// The privacy notice, written as an HTML file that the console can show.
  /// </summary>
  public interface IPrivacyHtmlStorage : IDisposable
  {
    string FilePath { get; }

    bool Locked { get; }

    string Write(string desiredPath);

    void Cleanup();
  }
}
