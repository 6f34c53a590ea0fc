using System.Net;
using ClusterHost;
using SeamlessKVM.Common.Proto;
using Xunit;

namespace SeamlessKVM.Tests;

public class CodecTests
{
    [Fact]
    public void DiscoveryPingSurvivesEncodeAndDecode()
    {
        var ping = DiscoveryCommandFactory.GetBaseDiscoveryCommand("tag-1", 2, 3, true, "monitor-9", new[] { "a", "b" });

        var decoded = DiscoveryMessageCodec.Decode(DiscoveryMessageCodec.Encode(ping));

        Assert.Equal(ping, decoded);
        Assert.Equal("monitor-9", decoded.Ping.MonitorId);
        Assert.Equal("DiscoveryApi.proto", BaseDiscoveryCommand.Descriptor.File.Name);
    }

    [Theory]
    [InlineData(false, 0)]   // wrong magic prefix
    [InlineData(true, 5)]    // payload cut short of its length
    [InlineData(true, 100)]  // shorter than the header
    public void BrokenDiscoveryPacketsDecodeToNull(bool keepMagic, int cut)
    {
        var data = DiscoveryMessageCodec.Encode(DiscoveryCommandFactory.GetPongDiscoveryCommand("t", "c", "n", "k", "kn", true, false));
        if (!keepMagic) data[0] ^= 0xFF;
        data = data.Take(Math.Max(0, data.Length - cut)).ToArray();

        Assert.Null(DiscoveryMessageCodec.Decode(data));
    }

    [Fact]
    public void FramedClusterCommandRoundTrips()
    {
        var hello = new BaseClusterCommand
        {
            Id = 7,
            Type = BaseClusterCommand.Types.Type.Hello,
            Hello = new CommandHello { ClientId = "client-1", ProtocolMajorVersion = 1 },
        };
        var stream = new MemoryStream();

        MessageFramer.WriteCommand(stream, hello);
        stream.Position = 0;

        Assert.Equal(hello, MessageFramer.ReadCommand(stream));
        Assert.Equal("ClusterApi.proto", BaseClusterCommand.Descriptor.File.Name);
    }

    [Fact]
    public void TruncatedFrameThrows()
    {
        var stream = new MemoryStream();
        MessageFramer.WriteCommand(stream, CommandFactory.CreateMouse("c", CommandMouse.Types.SubType.LeftDown, 0, 0, 0));
        var cut = new MemoryStream(stream.ToArray()[..^2]);

        Assert.Throws<EndOfStreamException>(() => MessageFramer.ReadCommand(cut));
    }

    [Fact]
    public void MovesReadTogetherAreMergedIntoOne()
    {
        var stream = new MemoryStream();
        MessageFramer.WriteCommandWithMouseOption(stream, CommandFactory.CreateMouse("c", CommandMouse.Types.SubType.Move, 1, 2, 0), true);
        MessageFramer.WriteCommandWithMouseOption(stream, CommandFactory.CreateMouse("c", CommandMouse.Types.SubType.Move, 3, -1, 0), false);
        stream.Position = 0;
        var received = new List<BaseClusterCommand>();
        var buffer = new List<byte>();
        int pending = -1;

        MessageFramer.ReadAndDispatch(stream, received.Add, ref buffer, ref pending, true);

        var move = Assert.Single(received);
        Assert.Equal((4, 1), (move.Mouse.Dx, move.Mouse.Dy));
    }

    [Fact]
    public void TrimmedMoveIsReadBackByTheSingleCommandReader()
    {
        var stream = new MemoryStream();
        MessageFramer.WriteCommandWithMouseOption(stream, CommandFactory.CreateMouse("c", CommandMouse.Types.SubType.Move, -5, 7, 0), true);
        stream.Position = 0;

        var move = MessageFramer.ReadCommandWithMouseOption(stream, true);

        Assert.Equal((CommandMouse.Types.SubType.Move, -5, 7), (move.Mouse.Type, move.Mouse.Dx, move.Mouse.Dy));
    }

    [Fact]
    public void OversizedFrameLengthIsRefused()
    {
        var stream = new MemoryStream(BitConverter.GetBytes(26214401));

        Assert.Throws<InvalidDataException>(() => MessageFramer.ReadCommand(stream));
    }

    [Fact]
    public void TrimmedMovePendingOnOneLinkDoesNotChangeHowAnotherLinkIsRead()
    {
        var trimmed = new MemoryStream();
        MessageFramer.WriteCommandWithMouseOption(trimmed, CommandFactory.CreateMouse("c", CommandMouse.Types.SubType.Move, -5, 7, 0), true);
        var plain = new MemoryStream();
        MessageFramer.WriteCommandWithMouseOption(plain, CommandFactory.CreateMouse("c", CommandMouse.Types.SubType.Move, 3, -1, 0), false);
        plain.Position = 0;
        var received = new List<BaseClusterCommand>();
        List<byte> bufferA = new(), bufferB = new();
        int pendingA = -1, pendingB = -1;

        MessageFramer.ReadAndDispatch(new MemoryStream(trimmed.ToArray()[..5]), received.Add, ref bufferA, ref pendingA, true);
        MessageFramer.ReadAndDispatch(plain, received.Add, ref bufferB, ref pendingB, true);
        MessageFramer.ReadAndDispatch(new MemoryStream(trimmed.ToArray()[5..]), received.Add, ref bufferA, ref pendingA, true);

        Assert.Equal(new[] { (3, -1), (-5, 7) }, received.Select(c => (c.Mouse.Dx, c.Mouse.Dy)));
    }

    [Fact]
    public void EndOfStreamInTheDispatchLoopThrows()
    {
        var buffer = new List<byte>();
        int pending = -1;

        Assert.Throws<EndOfStreamException>(() => MessageFramer.ReadAndDispatch(new MemoryStream(), _ => { }, ref buffer, ref pending, true));
    }
}
