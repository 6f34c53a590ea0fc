/*
 * Tracks raw-input recording state by listening for volatile setting changes from the client's
 * settings manager. Start and stop write the SDK_KeystrokeRecording setting. IsRecordingInProgress
 * changes only when that key arrives in OnVolatileSettingsChanged, which also stores the display,
 * press and release data under their own keys.
 */
using System;
using PelneVio.Common;

namespace JalraRix.DPeM.Broker
{
    internal class RawInputManager : IRawInputManager
    {
        private Client _client;

        public bool IsRecordingInProgress { get; private set; }
        public string DisplayData { get; private set; } = string.Empty;
        public string DataOnPress { get; private set; } = string.Empty;
        public string DataOnRelease { get; private set; } = string.Empty;

        public event Action<bool>? IsRecordingInProgressChanged;
        public event Action<string>? DisplayDataChanged;

        public RawInputManager(Client client) 
        { 
            _client = client;
            _client.SettingsManager.VolatileSettingsChanged += OnVolatileSettingsChanged;
        }
        public void StartKeystrokeRecording()
        {
            Logger.LogInformation("Enter");
            _client.SettingsManager.SetVolatileSetting(false, "SDK_KeystrokeRecording", "1");
            Logger.LogInformation("Exit");
        }
        public void StopKeystrokeRecording()
        {
            Logger.LogInformation("Enter");
            _client.SettingsManager.SetVolatileSetting(false, "SDK_KeystrokeRecording", "0");
            Logger.LogInformation("Exit");
        }

        private void OnVolatileSettingsChanged(bool isGlobal, string key, string value)
        {
            Logger.LogInformation($"Enter key {key} value {value}");

            if (key == "RawInputModel_DisplayDataChanged")
            {
                DisplayData = value;
                // Only display data raises an event; press and release data are just stored.
                DisplayDataChanged?.Invoke(value);
            }
            else if (key == "RawInputModel_DataOnPressChanged")
            {
                DataOnPress = value;
            }
            else if (key == "RawInputModel_DataOnReleaseChanged")
            {
                DataOnRelease = value;
            }
            else if (key == "SDK_KeystrokeRecording")
            {
                // The value is parsed as an integer and then mapped to bool, so "1" gives true and
                // "0" gives false; a non-numeric value throws FormatException.
                bool isRecording = Convert.ToBoolean(Convert.ToInt32(value));
                // The event is raised only on an actual change, so repeated identical values stay
                // silent.
                if (IsRecordingInProgress != isRecording)
                {
                    IsRecordingInProgress = isRecording;
                    IsRecordingInProgressChanged?.Invoke(isRecording);
                }
            }

            Logger.LogInformation("Exit");
        }
    }
}
