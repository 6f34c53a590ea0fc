namespace SOLTARIX.SA.Common
{
    public enum ALSFeatureQueryType
    {
        QUERY_CP_SUPPORTSALS,
        MultiMonitorSync,
        PrimaryMonitorSync,
        AutoBrightnessColorTemp,
        AutoBrightness,
        AutoBrightnessRangeLevel,
        AdvancedSync
    }

    public enum USBCPrioritizationType
    {
        Unknow,
        NONE_OF_USB,
        DataSpeed,
        Resolution
    }

    public enum DisplayOrientation
    {
        Unknown = 0,
        Landscape = 1,
        Portrait = 2,
        Landscape_flipped = 3,
        Portrait_flipped = 4
    }

    public enum Gaming_GameEnhancementMode
    {
        NOT_SUPPORTED = -1,
        OFF = 0,
        Timer = 1,
        FrameRate = 2,
        DisplayAlignment = 3
    }

    public enum Gaming_ResponseTime
    {
        NOT_SUPPORTED = -1,
        Normal = 0,
        Fast = 1,
        SuperFast = 2,
        Extreme = 3
    }

    public enum Gaming_DarkStabilizer
    {
        NOT_SUPPORTED = -1,
        OFF = 0,
        Level1 = 1,
        Level2 = 2,
        Level3 = 3
    }

    public enum Gaming_HDRType
    {
        NOT_SUPPPORTED = -1,
        OFF = 0,
        Compatibility = 1,
        Premium = 2
    }

    public enum Gaming_DualResolutionType
    {
        TYPE_2K = 0xF810,
        TYPE_4K = 0xF811
    }

    public enum Gaming_VisionEngineType
    {
        VA = 0,
        FPS = 1,
        MOBA = 2,
        RPG = 3,
        SPORTS = 4
    }
}
