using Google.Protobuf;
using Torritix.Serdes;
using Torritix.Serdes.Nvme;
using Xunit;

namespace Torritix.TechHub.Common.Tests;

public class NvmeDatatypeTests
{
    [Fact]
    public void Nvme_messages_round_trip_through_the_files_their_descriptors_import()
    {
        var controller = new ControllerLore
        {
            Prelude = new Prelude(),
            IdentifyControllerData = new IdentifyControllerData
            {
                SerialNumber = "S4EWNX0R",
                FOptionalAdminCommandSupport = new IdentifyControllerData.Types.OptionalAdminCommandSupport { SupportFormatNvm = true },
            },
        };
        var events = new PersistentEventNewsSample
        {
            Data = new PersistentEventNews { PageHeader = new PersistentEventLog.Types.Header { PowerCycleCount = 12 } },
            Gugid = new Gugid(),
        };

        var parsedController = ControllerLore.Parser.ParseFrom(controller.ToByteArray());
        var parsedEvents = PersistentEventNewsSample.Parser.ParseFrom(events.ToByteArray());

        Assert.Equal(controller, parsedController);
        Assert.True(parsedController.IdentifyControllerData.FOptionalAdminCommandSupport.SupportFormatNvm);
        Assert.Equal(events, parsedEvents);
        Assert.Same(PreludeReflection.Descriptor, ControllerLore.Descriptor.FindFieldByName("Prelude").MessageType.File);
        Assert.Same(PreludeReflection.Descriptor, PersistentEventLogLore.Descriptor.FindFieldByName("Prelude").MessageType.File);
        Assert.Same(GugidReflection.Descriptor, PersistentEventNewsSample.Descriptor.FindFieldByName("Gugid").MessageType.File);
        Assert.Contains("\"PowerCycleCount\": \"12\"", JsonFormatter.Default.Format(parsedEvents));
    }
}
