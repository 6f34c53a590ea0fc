/*
 * Numbers device kinds and gives some values second names, so that every name maps onto one of the
 * twelve base values, Unknown through Card.
 */
namespace Torritix.TechHub.Peripheral.Common;

public enum CloudDeviceType
{
    Unknown = 0,
    Audio = 1,
    Headset = 2,
    Webcam = 3,
    Monitor = 4,
    Dock = 5,
    SmartDock = 6,
    ActivePen = 7,
    Keyboard = 8,
    Mouse = 9,
    Speaker = 10,
    Card = 11,

    // The same types under the names that the plugins use
    None = Unknown,
    UnknowPeripheral = Unknown,
    AirAudio = Audio,
    Wired_Headset = Headset,
    Webcams = Webcam,
    Monitors = Monitor,
    DocKV2 = Dock,
    DDC_K2 = SmartDock,
    Pen = ActivePen,
    Speakers = Speaker,
}
