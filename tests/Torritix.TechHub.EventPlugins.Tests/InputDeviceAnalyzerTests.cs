using Google.Protobuf.WellKnownTypes;
using Torritix.TechHub.AnalyticsDatatypes;
using Torritix.TechHub.Common;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Exceptions;
using Torritix.TechHub.Plugins;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Xunit;

namespace Torritix.TechHub.EventPlugins.Tests;

[Collection("agent")]
public class InputDeviceAnalyzerTests
{
    private static readonly DatatypeId Analysis = new InputDeviceAnalysis().Metadata.DatatypeId;
    private static readonly DateTimeOffset T0 = new(2026, 12, 1, 8, 0, 0, TimeSpan.Zero);

    private static CollectionDatatypeItem<T> At<T>(T value, int minutes) where T : class, Google.Protobuf.IMessage<T>, new() =>
        new(value, new ItemId(typeof(T).Name), T0.AddMinutes(minutes));

    private static RawInputUsageInfo Usage(params (RawInputType Type, int Seconds)[] usage) => new()
    {
        SamplingInterval = Duration.FromTimeSpan(TimeSpan.FromMinutes(5)),
        Data = { usage.Select(u => new RawInputUsageData { Type = u.Type, TotalUsage = Duration.FromTimeSpan(TimeSpan.FromSeconds(u.Seconds)) }) },
    };

    private static DriverInfo Driver(string device, uint error, int day, string version) => new()
    {
        DeviceID = device, ConfigManagerErrorCode = error, Version = version, InstallDate = Timestamp.FromDateTimeOffset(T0.AddDays(day)),
    };

    private static async Task<InputDeviceAnalysis> Analyze(InputDeviceAnalyzer analyzer, params IDatatypeItem[] items) =>
        Assert.IsType<AnalysisDatatypeItem<InputDeviceAnalysis>>(Assert.Single(
            await analyzer.AnalyzeAsync(Analysis, ItemId.All, T0, T0.AddDays(1), items, CancellationToken.None))).Value;

    [Fact]
    public async Task UsageDriverCableAndBiosIqErrorsAndSettingsAreAnalyzed()
    {
        using var agent = new EventAgent("Torritix.TechHub.Plugins.InputDeviceAnalyzer.dll");
        var analyzer = agent.Plugin<InputDeviceAnalyzer>();

        var biosAttributes = new BiosAttributes { BiosVersion = "1.2.3" };
        biosAttributes.EnumerationAttributes.Add(new EnumerationAttribute { Name = "numlock", CurrentValue = "Enabled" });
        biosAttributes.EnumerationAttributes.Add(new EnumerationAttribute { Name = "BootMode", CurrentValue = "Uefi" });
        var unrelatedAttributes = new BiosAttributes { BiosVersion = "1.2.3" };
        unrelatedAttributes.EnumerationAttributes.Add(new EnumerationAttribute { Name = "BootMode", CurrentValue = "Uefi" });

        var result = await Analyze(analyzer,
            At(Usage((RawInputType.Keyboard, 30), (RawInputType.Unknown, 9)), 0),
            At(Usage((RawInputType.Keyboard, 10), (RawInputType.Mouse, 4)), 5),
            At(new MouseData { DeviceID = "HID\\MOUSE\\1" }, 0),
            At(Driver("hid\\mouse\\1", 28, 1, "old"), 0),
            At(Driver("HID\\MOUSE\\1", 28, 3, "new"), 1),
            At(Driver("HID\\MOUSE\\1", 0, 4, "fine"), 2),
            At(Driver("HID\\OTHER\\2", 10, 4, "unseen"), 3),
            At(new CableInfo { Name = CableName.KbdKeyboard, CurrentState = CableState.Connected }, 0),
            At(new CableInfo { Name = CableName.KbdKeyboard, CurrentState = CableState.Disconnected, Description = "unplugged" }, 9),
            At(new CableInfo { Name = CableName.Tpdtuch, CurrentState = CableState.Disconnected }, 0),
            At(new CableInfo { Name = CableName.Tpdtuch, CurrentState = CableState.Connected }, 9),
            At(new BiosIqGenericEvent { EventName = "POST 0x380814C", IsLogTimeGenerated = false, DataMapTimestamp = Timestamp.FromDateTimeOffset(T0) }, 0),
            At(new BiosIqGenericEvent { EventName = "POST 0x38081B2", IsLogTimeGenerated = true, DataMapTimestamp = Timestamp.FromDateTimeOffset(T0.AddHours(1)) }, 0),
            At(biosAttributes, 0),
            At(unrelatedAttributes, 1));

        var usage = result.UsageAnalysis.ToDictionary(u => u.Type);
        Assert.Equal(4, usage.Count);
        Assert.Equal((TimeSpan.FromSeconds(40), TimeSpan.FromMinutes(10)), (usage[RawInputType.Keyboard].TotalUsage.ToTimeSpan(), usage[RawInputType.Keyboard].EffectiveDuration.ToTimeSpan()));
        Assert.Equal((TimeSpan.FromSeconds(4), TimeSpan.FromMinutes(5)), (usage[RawInputType.Mouse].TotalUsage.ToTimeSpan(), usage[RawInputType.Mouse].EffectiveDuration.ToTimeSpan()));
        Assert.Equal(TimeSpan.Zero, usage[RawInputType.Touchscreen].TotalUsage.ToTimeSpan());

        var errors = result.ErrorInfos.ToDictionary(e => e.Type);
        Assert.Equal("new", Assert.Single(errors[RawInputType.Mouse].DriverErrorList).Version);
        Assert.Equal("unplugged", Assert.Single(errors[RawInputType.Keyboard].CableErrorList).Description);
        Assert.Empty(errors[RawInputType.Touchpad].CableErrorList);
        Assert.Equal("0x380814C", Assert.Single(errors[RawInputType.Mouse].BiosIqErrorList).ErrorCode);
        Assert.Empty(errors[RawInputType.Keyboard].BiosIqErrorList);

        var setting = Assert.Single(result.BiosSettings);
        Assert.Equal("numlock", Assert.Single(setting.BiosAttributes.EnumerationAttributes).Name);
    }

    [Fact]
    public async Task NoRawInputUsageRefusesTheAnalysis()
    {
        using var agent = new EventAgent("Torritix.TechHub.Plugins.InputDeviceAnalyzer.dll");
        var analyzer = agent.Plugin<InputDeviceAnalyzer>();

        await Assert.ThrowsAsync<InsufficientAnalyticsDependenciesException>(() =>
            analyzer.AnalyzeAsync(Analysis, ItemId.All, T0, T0.AddDays(1), [At(new MouseData { DeviceID = "M" }, 0)], CancellationToken.None));
    }
}
