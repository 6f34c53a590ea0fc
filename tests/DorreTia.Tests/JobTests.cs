using System.Collections.Concurrent;
using DdmCommon.Utilities;
using DorreTia;
using DorreTia.Communication;
using DorreTia.Monitor;
using Xunit;

namespace DorreTia.Tests
{
    /// <summary>
    /// Jobs that the background sends under one name and the UI or the background window reads
    /// under another go through the core's broker (MessageBroker, whose sends the DDMHandler hub
    /// hands to the UI and ApplicationStartUp takes) as their senders send them, and are taken
    /// under the names that their readers (WPF and WinForms, which don't run here) switch on.
    /// </summary>
    public class JobTests
    {
        private static void Send(TargetJob job, params (string Key, object Value)[] values)
        {
            var data = new CommunityDataStruct();
            data.AddVal("Job", (byte)job);
            foreach (var (key, value) in values)
                data.AddVal(key, value);
            ClassApp2AppCommunication.GetInstance().Send(data);
        }

        [Fact]
        public void Each_job_is_taken_under_the_name_its_reader_switches_on()
        {
            var handled = new ConcurrentQueue<string>();
            MessageBroker.SendRequestHandler ui = args =>
            {
                var values = args.Value;
                switch ((TargetJob)values["Job"])
                {
                    // hotkeytextbox.xaml.cs
                    case TargetJob.JOB_MESSAGE_OBJECT:
                        if (MessageObject.parseMessage(args, out var message) && message.job == TargetJob.REGISTRY_DDM_HOTKEY_RES)
                            handled.Enqueue($"hotkey registered {message.param1} {message.param2}");
                        break;
                    // BasicRecieveEventHandler.cs
                    case TargetJob.TJ_MonitorEnableNKVM:
                        handled.Enqueue($"show network KVM on {values["MonitorNum"]} at {values["MonitorX"]},{values["MonitorY"]}");
                        break;
                    case TargetJob.TJ_MonitorDisableNKVM:
                        handled.Enqueue("hide network KVM");
                        break;
                    // ApplicationStartUp.cs
                    case TargetJob.ShowDDCCIOFF:
                        handled.Enqueue($"limited {((MonitorInfo)values["MonitorInfo"]).name}");
                        break;
                    // CmdBackground.cs
                    case TargetJob.MonitorInfoUpdate:
                        handled.Enqueue($"monitors updated {values["MonitorCt"]}");
                        break;
                }
            };
            MessageBroker.SendRequestEvent += ui;
            try
            {
                // ApplicationStartUp, once a hotkey is registered
                ClassMessage.sendMessage2WPF(TargetJob.RegisterHotKeyDone, 3, 7, null);
                // DDMSKvmSystemManager, on the host's SHOW_NKVM
                Send(TargetJob.Switch_Network_KVM_Picture, ("MonitorNum", 1), ("MonitorX", 100), ("MonitorY", 50));
                // 030's state machine, when no supported monitor is left
                new Misc().HideNkvm();
                // DDMHandler and ClassMainBackground, on a new monitor list
                Send(TargetJob.UpdateMonitorInfos, ("MonitorCt", 2));
                // ClassVcpEngine, when a monitor's DDC/CI no longer answers
                ClassVcpEngine.checkDDCCIconnect(new MonitorInfo { name = "U2720Q" }, VcpTypes.Brightness);
            }
            finally
            {
                MessageBroker.SendRequestEvent -= ui;
            }

            Assert.Contains("hotkey registered 3 7", handled);
            Assert.Contains("show network KVM on 1 at 100,50", handled);
            Assert.Contains("hide network KVM", handled);
            Assert.Contains("monitors updated 2", handled);
            Assert.Contains("limited U2720Q", handled);
        }
    }
}
