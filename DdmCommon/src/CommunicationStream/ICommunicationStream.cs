using DorreTia;
using System;
using System.Threading.Tasks;

namespace DdmCommon.CommunicationStream
{
    /// <summary>
    /// Message channel with events; errors are raised, not thrown.
    /// </summary>
    public interface ICommunicationStream
    {
        event EventHandler<bool> ConnectionChanged;
        event EventHandler<string> MessageReceived;
        event EventHandler<Exception> ErrorOccurred;

        bool IsConnected { get; }

        /// <summary>
        /// Timeout is in milliseconds.
        /// </summary>
        Task ConnectAsync(int timeout);
        Task DisconnectAsync();

        Task SendMessageAsync(string message);
        // due to pipe duplex mode, has to read message via event.
    }
}
