using System.Runtime.InteropServices;

namespace Torritix.TechHub.Sdk.Common;

/// <summary>The architecture of the running operating system.</summary>
public static class OSArchitecture
{
    public static Architecture GetOSArchitecture() => RuntimeInformation.OSArchitecture;
}
