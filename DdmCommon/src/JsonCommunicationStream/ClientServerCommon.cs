/*
 * Wraps an ICommunicationStream as a typed message channel. Outgoing messages get their checksum
 * refreshed and go out as JSON text, while incoming text is split into objects, deserialized and
 * raised as command, response or event notifications. StartAsync subscribes to the stream and, for
 * a named-pipe stream, copies NamedPipeName onto it before connecting; StopAsync unsubscribes and
 * then disconnects. Stream errors, and failures while handling a received batch, are forwarded
 * through ErrorOccurred.
 */
using DdmCommon.CommunicationStream;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DdmCommon.JSON;
using DorreTia;
using SoltarixJsonCommon;

namespace DdmCommon.JsonCommunicationStream
{
    public class ClientServerCommon : IClientServerCommon
    {
        /// <summary>
        /// Read only by StartAsync and only for a NamedPipeCommunicationStream, so it must be set
        /// before StartAsync.
        /// </summary>
        public string NamedPipeName { get; set; }

        public bool IsConnected => _communicationStream.IsConnected;

        /// <summary>
        /// Raised synchronously on whatever thread the stream raises MessageReceived, in the order
        /// the objects appear in the received text.
        /// </summary>
        public event EventHandler<IDDM_COMMAND> DdmCommandReceived;
        public event EventHandler<IDDM_RESPONSE> DdmResponseReceived;
        public event EventHandler<IDDM_EVENT> DdmEventReceived;
        public event EventHandler<Exception> ErrorOccurred;

        private ICommunicationStream _communicationStream;

        /// <summary>
        /// This class provide bi-direction communication via ICommunicationStream
        /// Sending and Receiving data must be encapsulated into 
        /// json string objects, and ICommunicationStream need
        /// to return the reciving json string objects one at a time
        /// </summary>
        /// <param name="communicationStream"></param>
        public ClientServerCommon(ICommunicationStream communicationStream)
        {
            _communicationStream = communicationStream;
        }

        /// <summary>
        /// Handlers are attached before connecting so nothing arriving right after the connect is
        /// missed. Calling this twice without StopAsync attaches them twice and doubles every
        /// event. The result is IsConnected, read after ConnectAsync completes.
        /// </summary>
        public async Task<bool> StartAsync(int timeout)
        {
            if (_communicationStream is NamedPipeCommunicationStream namedPipeCommunicationStream)
                namedPipeCommunicationStream.NamedPipeName = NamedPipeName;

            _communicationStream.MessageReceived += CommunicationStream_MessageReceived;
            _communicationStream.ErrorOccurred += CommunicationStream_ErrorOccurred;
            await _communicationStream.ConnectAsync(timeout).ConfigureAwait(false);
            Logger.LogLine(LogLevel.ERROR, $"[SKVM][JCS][StartAsync] IsConnected={_communicationStream.IsConnected}");
            return _communicationStream.IsConnected;
        }

        /// <summary>
        /// Detaching first means no received text is dispatched while disconnecting. A stream
        /// already reporting disconnected is left alone.
        /// </summary>
        public async Task StopAsync()
        {
            _communicationStream.MessageReceived -= CommunicationStream_MessageReceived;
            _communicationStream.ErrorOccurred -= CommunicationStream_ErrorOccurred;
            Logger.LogLine(LogLevel.ERROR, $"[SKVM][JCS][StopAsync] IsConnected={_communicationStream.IsConnected}");
            if (_communicationStream.IsConnected)
                await _communicationStream.DisconnectAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// UpdateChecksum runs before ToJson so the checksum is computed before the sent text is
        /// produced.
        /// </summary>
        public async Task SendAsync(IDDM_MESSAGE message)
        {
            message.UpdateChecksum();
            await _communicationStream.SendMessageAsync(message.ToJson()).ConfigureAwait(false);
        }

        /// <summary>
        /// One callback may carry several concatenated JSON objects, so the text is split and each
        /// piece is handled in order.
        /// </summary>
        private void CommunicationStream_MessageReceived(object? sender, string message)
        {
            try
            {
                if (String.IsNullOrEmpty(message))
                {
                    Logger.LogLine(LogLevel.ERROR, $"[SKVM][JCS][CommunicationStream_MessageReceived] null or empty message");
                    return;
                }

                List<string> jsonStrings = DdmJsonHelper.SplitJsonObjects(message);
                foreach (string jsonString in jsonStrings)
                {
                    // Deserialize throws rather than returning null, so a bad object is caught here
                    // and skipped without aborting the rest of this batch.
                    object data;
                    try
                    {
                        data = DdmJsonHelper.Deserialize(jsonString);
                    }
                    catch (Exceptions.InvalidJsonContent)
                    {
                        Logger.LogLine(LogLevel.ERROR, $"[SKVM][JCS][CommunicationStream_MessageReceived] invalid json string:{jsonString}");
                        continue;
                    }
                    if (data == null)
                    {
                        Logger.LogLine(LogLevel.ERROR, $"[SKVM][JCS][CommunicationStream_MessageReceived] null data");
                        continue;
                    }

                    // Subscribers run inside the outer try, so an exception from a handler lands
                    // in the general catch, is raised through ErrorOccurred and ends the rest of
                    // the batch. Messages matching none of the three interfaces are dropped.
                    switch (data)
                    {
                        case IDDM_COMMAND command:
                            DdmCommandReceived?.Invoke(this, command);
                            break;

                        case IDDM_RESPONSE response:
                            DdmResponseReceived?.Invoke(this, response);
                            break;

                        case IDDM_EVENT evt:
                            DdmEventReceived?.Invoke(this, evt);
                            break;

                        default:
                            break;
                    }
                }
            }
            catch (Exceptions.InvalidJsonContent)
            {
                Logger.LogLine(LogLevel.ERROR, $"[SKVM][JCS][CommunicationStream_MessageReceived] invalid json string:{message}");
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.ERROR, $"[SKVM][JCS][CommunicationStream_MessageReceived] failed {e.Message}");
                ErrorOccurred?.Invoke(this, e);
            }
        }

        /// <summary>
        /// The stream's sender is passed on unchanged, so subscribers see the stream rather than
        /// this object.
        /// </summary>
        private void CommunicationStream_ErrorOccurred(object? sender, Exception e)
        {
            ErrorOccurred?.Invoke(sender, e);
        }

    }
}
