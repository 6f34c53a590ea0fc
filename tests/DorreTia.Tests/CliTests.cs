using DDMextension.Utility.Cli;
using DorreTia.Utility;
using Xunit;

namespace DorreTia.Tests
{
    public class CliTests
    {
        private class FileQueue : CliQueueHandlerBase
        {
            public bool StoreTo(string path) => Store(path);
            public bool RestoreFrom(string path) => Restore(path);
        }

        [Fact]
        public void Commands_are_parsed_with_their_target_and_parameters()
        {
            var cmds = CliQueueHandlerBase.ConvertArrayToList(new[] { "/1:Brightness", "75", "/X2700_TAG1:Contrast", "50", "/NetworkKVM", "on" });

            Assert.Equal(3, cmds.Count);
            Assert.Equal(("Brightness", 1), (cmds[0].Cmd, cmds[0].PreIndex));
            Assert.Equal(new[] { "75" }, cmds[0].Params);
            Assert.Equal(("Contrast", "X2700", "TAG1"), (cmds[1].Cmd, cmds[1].ModelName, cmds[1].ServiceTag));
            Assert.Equal(CliCmd.NETWORK_KVM, cmds[2].Cmd);
            Assert.Equal("on", cmds[2].GetNthParam(0));
        }

        [Fact]
        public void A_parameter_before_any_command_is_dropped()
        {
            var cmds = CliQueueHandlerBase.ConvertArrayToList(new[] { "75", "/Brightness", "40" });

            var cmd = Assert.Single(cmds);
            Assert.Equal(new[] { "40" }, cmd.Params);
        }

        [Fact]
        public void The_encrypted_queue_reads_back_what_was_written_and_refuses_a_damaged_file()
        {
            TryCacheLogger.KeyContainerPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".key");
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".encrypt");
            try
            {
                var queue = new FileQueue();
                queue.Add(CliQueueHandlerBase.ConvertArrayToList(new[] { "/1:Brightness", "75", "/NetworkKVM", "off" }));
                Assert.True(queue.StoreTo(path));

                var restored = new FileQueue();
                Assert.True(restored.RestoreFrom(path));
                Assert.Equal(new[] { "Brightness", "NetworkKVM" }, restored.Get().Select(c => c.Cmd));
                Assert.Equal("off", restored.Get()[1].GetNthParam(0));

                var stored = FortifyUtils.BrokenAccess.Validator.PathFilter(path);
                var bytes = File.ReadAllBytes(stored);
                bytes[^1] ^= 0xFF;
                File.WriteAllBytes(stored, bytes);
                Assert.False(new FileQueue().RestoreFrom(path));
            }
            finally
            {
                File.Delete(FortifyUtils.BrokenAccess.Validator.PathFilter(path));
                File.Delete(TryCacheLogger.KeyContainerPath);
            }
        }
    }
}
