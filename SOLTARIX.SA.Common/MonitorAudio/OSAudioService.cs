using System;
using System.Linq;
using NAudio.CoreAudioApi;

namespace SOLTARIX.SA.Common.MonitorAudio
{
    /// <summary>
    /// The operating system's volume of a monitor's audio endpoints (Windows Core Audio).
    /// </summary>
    public static class OSAudioService
    {
        /// <summary>
        /// Sets the volume (0-100) of the active render endpoint whose name holds the model name,
        /// its headphone endpoint when isHeadphone.
        /// </summary>
        public static bool SetSpeakerVolumebyName(string modelName, int level, bool isHeadphone)
        {
            if (!OperatingSystem.IsWindows() || string.IsNullOrEmpty(modelName))
            {
                return false;
            }
            using var enumerator = new MMDeviceEnumerator();
            var device = enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active)
                .Where(d => d.FriendlyName.Contains(modelName, StringComparison.OrdinalIgnoreCase))
                .FirstOrDefault(d => d.FriendlyName.Contains("Headphone", StringComparison.OrdinalIgnoreCase) == isHeadphone);
            if (device == null)
            {
                return false;
            }
            device.AudioEndpointVolume.MasterVolumeLevelScalar = Math.Clamp(level, 0, 100) / 100f;
            return true;
        }
    }
}
