using System;

namespace Torritix.TechHub.Commodity.Peripheral
{
    /// <summary>
    /// This identifier string binds the global preferences contract. These settings are not tied to
    /// any one device.
    /// </summary>
    [CommodityInterface("{92D2632F-8517-4CED-A2DD-E51F0770A715}")]
    public interface IGlobalPeripheralCommodity : ICommodity
    {
        /// <summary>
        /// Each notification toggle is get/set and has a matching ...Changed event. Listeners
        /// should follow the event rather than poll.
        /// </summary>
        bool IsLockKeyNotificationsEnabled { get; set; }

        bool IsBatteryNotificationsEnabled { get; set; }

        /// <summary>
        /// The misspelled "Sensnor" is part of the member name and the args type name. Renaming one
        /// without the other breaks the pairing.
        /// </summary>
        bool IsPresenceDetectionSensnorStateNotificationsEnabled { get; set; }

        bool IsMuteStatusNotificationsEnabled { get; set; }

        /// <summary>
        /// IsAnalyticsEnabled is a preference like the others here, with its own change event.
        /// </summary>
        bool IsAnalyticsEnabled { get; set; }

        bool IsQuickAccessMenuEnabled { get; set; }

        /// <summary>
        /// The OSD toggle is separate from IsQuickAccessMenuEnabled. The contract does not say
        /// which one takes priority.
        /// </summary>
        bool IsQuickAccessMenuOSDEnabled { get; set; }

        /// <summary>
        /// The meeting flags are read-only. The app can observe them but never set them.
        /// </summary>
        bool IsZoomMeetingActive { get; }

        bool IsTeamsMeetingActive { get; }

        /// <summary>
        /// Event occurs when peripheral service is disconnected/service status change events will be notified.
        /// </summary>
        event EventHandler<PeripheralServiceStatusChangedArgs> PeripheralServiceStatusChanged;

        /// <summary>
        /// Event occurs when IsLockKeyNotificationsEnabled changes.
        /// </summary>
        event EventHandler<IsLockKeyNotificationsEnabledChangedArgs> IsLockKeyNotificationsEnabledChanged;

        /// <summary>
        /// Event occurs when IsBatteryNotificationsEnabled changes.
        /// </summary>
        event EventHandler<IsBatteryNotificationsEnabledChangedArgs> IsBatteryNotificationsEnabledChanged;

        /// <summary>
        /// Event occurs when IsPresenceDetectionSensnorStateNotificationsEnabled changes.
        /// </summary>
        event EventHandler<IsPresenceDetectionSensnorStateNotificationsEnabledChangedArgs> IsPresenceDetectionSensnorStateNotificationsEnabledChanged;

        /// <summary>
        /// Event occurs when IsMuteStatusNotificationsEnabled changes.
        /// </summary>
        event EventHandler<IsMuteStatusNotificationsEnabledChangedArgs> IsMuteStatusNotificationsEnabledChanged;

        /// <summary>
        /// Event occurs when IsAnalyticsEnabled changes.
        /// </summary>
        event EventHandler<IsAnalyticsEnabledChangedArgs> IsAnalyticsEnabledChanged;

        /// <summary>
        /// Event occurs when IsQuickAccessMenuEnabled changes.
        /// </summary>
        event EventHandler<IsQuickAccessMenuEnabledChangedArgs> IsQuickAccessMenuEnabledChanged;

        /// <summary>
        /// Event occurs when IsQuickAccessMenuOSDEnabled changes.
        /// </summary>
        event EventHandler<IsQuickAccessMenuOSDEnabledChangedArgs> IsQuickAccessMenuOSDEnabledChanged;

        /// <summary>
        /// Event occurs when IsZoomMeetingActive changes.
        /// </summary>
        event EventHandler<IsZoomMeetingActiveChangedArgs> IsZoomMeetingActiveChanged;

        /// <summary>
        /// Event occurs when IsTeamsMeetingActive changes.
        /// </summary>
        event EventHandler<IsTeamsMeetingActiveChangedArgs> IsTeamsMeetingActiveChanged;
    }
}
