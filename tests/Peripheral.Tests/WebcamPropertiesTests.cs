using JalraRix.DPeM.Broker;
using JalraRix.DPeM.Broker.Metadata.Webcam;

namespace Peripheral.Tests;

public class WebcamPropertiesTests
{
    [Fact]
    public void Setting_a_value_on_a_preset_without_that_property_leaves_the_factory_preset_alone()
    {
        var preset = new Properties();

        Assert.True(preset.Consume(new WebcamPresetPropertiesArgs { Priority = 1, Pan = 10 }));

        Assert.Equal((1, 10), (preset.KSPROPERTY_CAMERACONTROL_AUTO_EXPOSURE_PRIORITY.DefaultValue, preset.KSPROPERTY_CAMERACONTROL_PAN.DefaultValue));
        Assert.Equal((0, 0), (Properties.Default.KSPROPERTY_CAMERACONTROL_AUTO_EXPOSURE_PRIORITY.DefaultValue, Properties.Default.KSPROPERTY_CAMERACONTROL_PAN.DefaultValue));
    }
}
