using System.Collections.Generic;

namespace SOLTARIX.SA.Common.MonitorAudio
{
    /// <summary>
    /// Audio profile, VCP 0x69.
    /// </summary>
    public enum AudioProfiles
    {
        Standard = 0,
        Music = 1,
        Movie = 2,
        Game = 3
    }

    /// <summary>
    /// Audio output, VCP 0x63.
    /// </summary>
    public enum AudioSource
    {
        Speaker = 0,
        Headphone = 1
    }

    /// <summary>
    /// Audio processor, VCP 0x94.
    /// </summary>
    public enum AudioProcessor
    {
        Off = 0,
        On = 1
    }

    /// <summary>
    /// Speaker volume of current firmware, VCP 0x62: the low seven bits are the level, bit 7 turns the speaker off.
    /// </summary>
    public enum AudioVolume : uint
    {
        UnMute = 0x00,
        Mute = 0x80
    }

    /// <summary>
    /// Speaker volume of older firmware, VCP 0x62: 0-100 is the level, 0xFE and 0xFF turn the speaker on and off.
    /// </summary>
    public enum AudioVolume_OldFW : uint
    {
        UnMute = 0xFE,
        Mute = 0xFF
    }

    /// <summary>
    /// Microphone control, VCP 0x8D: 0x01 on, 0x02 off, bit 6 noise cancellation, bit 7 beam forming.
    /// </summary>
    public enum AudioMic : uint
    {
        On = 0x01,
        Off = 0x02,
        NoiseCancellation = 0x40,
        BeamForming = 0x80
    }

    public abstract class AudioVolumeInfo
    {
        protected AudioVolumeInfo((bool supported, bool whiteListed, bool muteControl) support)
        {
            IsSupported = support.supported;
            IsWhiteListed = support.whiteListed;
            IsSupportedMuteControl = support.muteControl;
        }

        public bool IsSupported { get; }
        public bool IsWhiteListed { get; }
        public bool IsSupportedMuteControl { get; }
        public int Level { get; protected set; }
        public bool IsSpeakerOn { get; protected set; }

        /// <summary>
        /// The 0x62 value that sets the level and keeps the speaker state.
        /// </summary>
        public abstract uint SetSpeakerVolume(int level);

        /// <summary>
        /// The 0x62 value that turns the speaker on or off.
        /// </summary>
        public abstract uint SetSpeakerVolume(bool speaker);
    }

    public class AudioVolumeInfo_Latest : AudioVolumeInfo
    {
        public AudioVolumeInfo_Latest(AudioVolume value, (bool, bool, bool) support) : base(support)
        {
            Level = (int)((uint)value & 0x7F);
            IsSpeakerOn = ((uint)value & (uint)AudioVolume.Mute) == 0;
        }

        public override uint SetSpeakerVolume(int level) => (uint)level | (IsSpeakerOn ? 0 : (uint)AudioVolume.Mute);

        public override uint SetSpeakerVolume(bool speaker) => (uint)Level | (speaker ? 0 : (uint)AudioVolume.Mute);
    }

    public class AudioVolumeInfo_Old : AudioVolumeInfo
    {
        public AudioVolumeInfo_Old(AudioVolume_OldFW value, (bool, bool, bool) support) : base(support)
        {
            Level = (uint)value <= 100 ? (int)value : 0;
            IsSpeakerOn = value != AudioVolume_OldFW.Mute;
        }

        public override uint SetSpeakerVolume(int level) => (uint)level;

        public override uint SetSpeakerVolume(bool speaker) => (uint)(speaker ? AudioVolume_OldFW.UnMute : AudioVolume_OldFW.Mute);
    }

    public class AudioMicInfo
    {
        private readonly uint _value;

        public AudioMicInfo(AudioMic value, (bool micControl, bool noiseCancellation, bool beamForming, bool muteControl) support)
        {
            _value = (uint)value;
            IsSupported_MicControl = support.micControl;
            IsSupported_NoiseCancellation = support.noiseCancellation;
            IsSupported_BeamForming = support.beamForming;
            IsSupported_MuteControl = support.muteControl;
        }

        public bool IsSupported_MicControl { get; }
        public bool IsSupported_NoiseCancellation { get; }
        public bool IsSupported_BeamForming { get; }
        public bool IsSupported_MuteControl { get; }
        public bool IsMicOn => (_value & 0x03) == (uint)AudioMic.On;
        public bool IsNoiseCancellation => (_value & (uint)AudioMic.NoiseCancellation) != 0;
        public bool IsBeamForming => (_value & (uint)AudioMic.BeamForming) != 0;

        public uint SetDisplayMic(bool mic) => (_value & 0xC0) | (uint)(mic ? AudioMic.On : AudioMic.Off);

        public uint SetDisplayMicNoiseCancellation(bool on) => on ? _value | (uint)AudioMic.NoiseCancellation : _value & ~(uint)AudioMic.NoiseCancellation;

        public uint SetDisplayMicBeamForming(bool on) => on ? _value | (uint)AudioMic.BeamForming : _value & ~(uint)AudioMic.BeamForming;
    }

    public class MonitorAudioInfo
    {
        public string DisplayName { get; set; } = string.Empty;
        public bool IsSupported_AudioProfiles { get; set; }
        public List<AudioProfiles> Supported_AudioProfiles_List { get; set; } = new List<AudioProfiles>();
        public AudioProfiles Current_AudioProfiles { get; set; }
        public bool IsSupports_SpeakerVolume { get; set; }
        public AudioVolumeInfo Current_AudioVolume { get; set; }
        public bool IsSupports_MicControl { get; set; }
        public AudioMicInfo Current_AudioMic { get; set; }
        public bool IsSupports_AudioSource { get; set; }
        public bool IsSupports_AudioSourceSelection { get; set; }
        public bool IsSupports_AudioSourcePxP { get; set; }
        public List<AudioSource> Supported_AudioSource_List { get; set; } = new List<AudioSource>();
        public AudioSource Current_AudioSource { get; set; }
        public bool IsSupports_AudioProcessor { get; set; }
        public AudioProcessor Current_AudioProcessorEnable { get; set; }
    }
}
