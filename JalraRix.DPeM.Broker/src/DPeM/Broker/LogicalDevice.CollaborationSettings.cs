/*
 * Applies per-device plugin setting changes to a logical device's collaboration flags. A handler
 * receives each changed setting, skips global ones and those of other plugins, and maps one of
 * seven known keys to its boolean property. Each flag is written, logged and announced through its
 * change event only when the parsed value differs from the current one, so repeated notifications
 * with the same value do nothing.
 */
using System;
using PelneVio.Common;

namespace JalraRix.DPeM.Broker;

internal partial class LogicalDevice : Device, ILogicalDevice3
{
    /// <summary>
    /// Keys are compared with ordinal, case-sensitive string equality, so a key such as
    /// "collaboration" matches no branch.
    /// </summary>
    private void OnDevicePluginSettingsChanged(bool isGlobal, string pluginId, string key, string value)
    {
        // Global settings are skipped even when the plugin id matches; only settings scoped to
        // this device's own plugin are applied.
        if (!isGlobal && pluginId == _pluginId)
        {
            if (key == "Collaboration")
            {
                // Convert.ToBoolean accepts "True" or "False" in any case, trimming surrounding
                // whitespace, and returns false for null. It throws FormatException for other text
                // such as "1", and that exception leaves this handler.
                bool enable = Convert.ToBoolean(value);
                if (IsCollaborationKeyEnable != enable)
                {
                    Logger.LogInformation($"Updating {nameof(IsCollaborationKeyEnable)} = {enable}");
                    // The property is set before the event fires, so handlers that read it see the
                    // new value; every branch below keeps the same order.
                    IsCollaborationKeyEnable = enable;
                    IsCollaborationKeyEnableChanged?.Invoke(this, enable);
                }
            }
            else if (key == "Collaboration_Camera")
            {
                bool enable = Convert.ToBoolean(value);
                if (IsCollaborationCameraEnable != enable)
                {
                    Logger.LogInformation($"Updating {nameof(IsCollaborationCameraEnable)} = {enable}");
                    IsCollaborationCameraEnable = enable;
                    IsCollaborationCameraEnableChanged?.Invoke(this, enable);
                }
            }
            else if (key == "Collaboration_ScreenShare")
            {
                bool enable = Convert.ToBoolean(value);
                if (IsCollaborationScreenShareEnable != enable)
                {
                    Logger.LogInformation($"Updating {nameof(IsCollaborationScreenShareEnable)} = {enable}");
                    IsCollaborationScreenShareEnable = enable;
                    IsCollaborationScreenShareEnableChanged?.Invoke(this, enable);
                }
            }
            else if (key == "Collaboration_Chat")
            {
                bool enable = Convert.ToBoolean(value);
                if (IsCollaborationChatEnable != enable)
                {
                    Logger.LogInformation($"Updating {nameof(IsCollaborationChatEnable)} = {enable}");
                    IsCollaborationChatEnable = enable;
                    IsCollaborationChatEnableChanged?.Invoke(this, enable);
                }
            }
            else if (key == "Collaboration_Mic")
            {
                bool enable = Convert.ToBoolean(value);
                if (IsCollaborationMicEnable != enable)
                {
                    Logger.LogInformation($"Updating {nameof(IsCollaborationMicEnable)} = {enable}");
                    IsCollaborationMicEnable = enable;
                    IsCollaborationMicEnableChanged?.Invoke(this, enable);
                }
            }
            else if (key == "BlinkEffect")
            {
                // This key and DoubleTap have no Collaboration prefix, yet they still drive
                // collaboration flags.
                bool enable = Convert.ToBoolean(value);
                if (IsCollaborationBlinkEffectEnable != enable)
                {
                    Logger.LogInformation($"Updating {nameof(IsCollaborationBlinkEffectEnable)} = {enable}");
                    IsCollaborationBlinkEffectEnable = enable;
                    IsCollaborationBlinkEffectEnableChanged?.Invoke(this, enable);
                }
            }
            else if (key == "DoubleTap")
            {
                bool enable = Convert.ToBoolean(value);
                if (IsCollaborationDoubleTapEnable != enable)
                {
                    Logger.LogInformation($"Updating {nameof(IsCollaborationDoubleTapEnable)} = {enable}");
                    IsCollaborationDoubleTapEnable = enable;
                    // This is the last branch, so any other key for this plugin is ignored with no
                    // log and no event.
                    IsCollaborationDoubleTapEnableChanged?.Invoke(this, enable);
                }
            }
        }
    }
}
