/*
 * Contract for one end of a message link: start with a timeout and report success, stop, send any
 * IDDM_MESSAGE, and receive commands, responses and events through separate typed events.
 */
using System;
using System.Threading.Tasks;

namespace DdmCommon.JsonCommunicationStream
{
    public interface IClientServerCommon
    {
        bool IsConnected { get; }
        string NamedPipeName { get; set; }

        Task<bool> StartAsync(int timeout);
        Task StopAsync();

        event EventHandler<SoltarixJsonCommon.IDDM_COMMAND> DdmCommandReceived;
        event EventHandler<SoltarixJsonCommon.IDDM_RESPONSE> DdmResponseReceived;
        event EventHandler<SoltarixJsonCommon.IDDM_EVENT> DdmEventReceived;
        event EventHandler<Exception> ErrorOccurred;

        Task SendAsync(SoltarixJsonCommon.IDDM_MESSAGE message);

    }
}
