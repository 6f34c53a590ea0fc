using ReceiveKMEventWinLogon;
using ShareMouseUtility;
using Xunit;

namespace ReceiveKMEventWinLogon.Tests
{
    // App.OnStartup runs the boot notice only when StartArguments selects it; every other start
    // goes on to the logon check (sharing at the logon screen, or key renewal when logged on).
    public class StartModeTests
    {
        [Theory]
        [InlineData(new[] { "ReceiveKMEventWinLogon.exe", "TRUE" }, true)]
        [InlineData(new[] { "ReceiveKMEventWinLogon.exe" }, false)]
        [InlineData(new[] { "ReceiveKMEventWinLogon.exe", "true" }, false)]
        [InlineData(new[] { "ReceiveKMEventWinLogon.exe", "FALSE", "TRUE" }, false)]
        public void TheFirstArgumentTrueSelectsTheNoticeRun(string[] args, bool noticeOnly)
        {
            Assert.Equal(noticeOnly, StartArguments.IsNoticeOnly(args));
        }

        // The service starts the file that this project builds, under the name that the display
        // manager's pipe client looks the logon helper up by.
        [Fact]
        public void TheServiceStartsTheLogonHelperByItsBuiltName()
        {
            Assert.Equal(KeySimulatorProcess.LogonHelper, typeof(StartArguments).Assembly.GetName().Name);
        }
    }
}
