/*
 * Implements IVCPSDKWrapper through reflection over an SDK assembly loaded at run time. The
 * constructor loads the DLL and resolves the client, event-args and event-handler types.
 * ConnectAsync creates the client for a pipe name, hooks the SDK event and connects. The send,
 * receive, query and disconnect calls then look up and invoke the matching SDK method on that
 * client. SDK events are unpacked to their JSON string and re-raised as SOLTARIXEvent. Every
 * public method catches and logs its own exceptions instead of throwing them.
 */
using DorreTia;
using System.Reflection;

namespace DalroVan
{
    public class DynamicVCPSDKWrapper : IVCPSDKWrapper
    {
        private object? _client;
        private Type? _clientType;
        private Type? _eventArgsJsonType;
        private Type? _eventHandlerType;
        /// <summary>
        /// Left null when dllPath is null or empty; ConnectAsync then returns without doing
        /// anything.
        /// </summary>
        private readonly DllLoader? _dllLoader;

        public event EventHandler<string>? SOLTARIXEvent;

        public DynamicVCPSDKWrapper(string dllPath)
        {
            try
            {
                if (string.IsNullOrEmpty(dllPath))
                {
                    Logger.LogLine(LogLevel.Debug, "[SKVM][WA][DynamicVCPSDKWrapper][Constructor] null dllPath");
                    return;
                }

                _dllLoader = new DllLoader();
                _dllLoader.LoadDll(dllPath);
                // Nested type names use '+' in reflection, as in NamedPipeClient+VCPEventHandler.
                // If any lookup throws, the catch only logs it, so later fields stay null while
                // _dllLoader is already set.
                _clientType = _dllLoader.GetType("VCPSDK.NamedPipeClient");
                _eventArgsJsonType = _dllLoader.GetType("VCPSDK.EventArgsjson");
                _eventHandlerType = _dllLoader.GetType("VCPSDK.NamedPipeClient+VCPEventHandler");
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, $"[SKVM][WA][DynamicVCPSDKWrapper][Constructor] Failed to load DLL from {dllPath}: {ex.Message}");
            }
        }

        public async Task ConnectAsync(string namedPipeName, int timeout)
        {
            try
            {
                if (_dllLoader == null)
                {
                    Logger.LogLine(LogLevel.Debug, $"[SKVM][WA][DynamicVCPSDKWrapper][ConnectAsync] null dllLoader");
                    return;
                }

                // The pipe name is the only constructor argument passed, so the SDK client needs a
                // constructor that takes one string.
                _client = _dllLoader.CreateInstance(_clientType!, namedPipeName);
                var soltarixEvent = _clientType!.GetEvent("SOLTARIXEvent");
                var connectAsyncMethod = _clientType.GetMethod("ConnectAsync");
                var isConnectedMethod = _clientType.GetMethod("IsConnected");

                // Binds the private handler to the SDK's own delegate type, because
                // AddEventHandler needs a delegate of the event's type and a handler of this
                // class's own type would not be accepted.
                var eventHandler = Delegate.CreateDelegate(_eventHandlerType!, this, typeof(DynamicVCPSDKWrapper).GetMethod("_client_SOLTARIXEvent", BindingFlags.NonPublic | BindingFlags.Instance)!);
                soltarixEvent!.AddEventHandler(_client, eventHandler);

                // The cast means the SDK's ConnectAsync must return a Task; the timeout is its
                // only argument.
                await ((Task)connectAsyncMethod!.Invoke(_client, new object[] { timeout })!).ConfigureAwait(false);
                // Queried only for the log line; a failed connect does not throw out of this
                // method, so callers learn the outcome from IsConnected.
                bool isConnected = (bool)isConnectedMethod!.Invoke(_client, null)!;
                Logger.LogLine(LogLevel.Debug, $"[SKVM][WA][DynamicVCPSDKWrapper][ConnectAsync] IsConnected={isConnected}");
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, $"[SKVM][WA][DynamicVCPSDKWrapper][ConnectAsync] Failed to connect: {ex.Message}");
            }
        }

        public async Task SendMessageAsync(string message)
        {
            try
            {
                if (_client != null)
                {
                    var sendMessageMethod = _clientType!.GetMethod("NKVMtoSOLTARIX");

                    await ((Task)sendMessageMethod!.Invoke(_client, new object[] { message })!).ConfigureAwait(false);

                    Logger.LogLine(LogLevel.Info, $"[SKVM][WA][DynamicVCPSDKWrapper][SendMessageAsync] NKVMtoSOLTARIX sent");
                    Logger.LogLine(LogLevel.Info, $"[SKVM][WA][DynamicVCPSDKWrapper][SendMessageAsync] " + message);
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, $"[SKVM][WA][DynamicVCPSDKWrapper][SendMessageAsync] Failed to send message: {ex.Message}");
            }
        }

        public async Task<string> ReceiveMessageAsync()
        {
            try
            {
                if (_client != null)
                {
                    var receiveMessageMethod = _clientType!.GetMethod("DDPMtoNKVM");

                    // Awaits the SDK receive call. When there is no client or the call fails, an
                    // empty string is returned instead of null.
                    string message = await ((Task<string>)receiveMessageMethod!.Invoke(_client, null)!).ConfigureAwait(false);
                    
                    Logger.LogLine(LogLevel.Info, $"[SKVM][WA][DynamicVCPSDKWrapper][ReceiveMessageAsync] DDPMtoNKVM received");
                    Logger.LogLine(LogLevel.Info, $"[SKVM][WA][DynamicVCPSDKWrapper][ReceiveMessageAsync] " + message);
                    return message;
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, $"[SKVM][WA][DynamicVCPSDKWrapper][ReceiveMessageAsync] Failed to receive message: {ex.Message}");
                return string.Empty;
            }
        }

        public async Task DisconnectAsync()
        {
            try
            {
                if (_client != null)
                {
                    var soltarixEvent = _clientType!.GetEvent("SOLTARIXEvent");
                    var disconnectMethod = _clientType.GetMethod("Disconnect");

                    // A new delegate with the same target and method compares equal to the one
                    // added in ConnectAsync, so RemoveEventHandler detaches that one.
                    var eventHandler = Delegate.CreateDelegate(_eventHandlerType!, this, typeof(DynamicVCPSDKWrapper).GetMethod("_client_SOLTARIXEvent", BindingFlags.NonPublic | BindingFlags.Instance)!);
                    soltarixEvent!.RemoveEventHandler(_client, eventHandler);

                    disconnectMethod!.Invoke(_client, null);
                    // Cleared so later send, receive and IsConnected calls take their no-client
                    // paths until ConnectAsync creates a new client.
                    _client = null;
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, $"[SKVM][WA][DynamicVCPSDKWrapper][DisconnectAsync] Failed to disconnect: {ex.Message}");
            }
        }

        public void VCPEvent(string response)
        {
            try
            {
                if (_client != null)
                {
                    var vcpEventMethod = _clientType!.GetMethod("VCPEvent");
                    vcpEventMethod!.Invoke(_client, new object[] { response });
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, $"[SKVM][WA][DynamicVCPSDKWrapper][VCPEvent] Failed to send VCP event: {ex.Message}");
            }
        }

        public bool IsConnected()
        {
            try
            {
                if (_client != null)
                {
                    var isConnectedMethod = _clientType!.GetMethod("IsConnected");
                    return (bool)isConnectedMethod!.Invoke(_client, null)!;
                }
                return false;
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, $"[SKVM][WA][DynamicVCPSDKWrapper][IsConnected] Failed to check connection: {ex.Message}");
                return false;
            }
        }

        private void _client_SOLTARIXEvent(object? sender, object e)
        {
            try
            {
                // The SDK's args carry the payload in a jsonString property. A null value is
                // passed on as null, which ClientCommunicationStream drops.
                var jsonStringProperty = _eventArgsJsonType!.GetProperty("jsonString");
                string? jsonString = jsonStringProperty!.GetValue(e)?.ToString();
                SOLTARIXEvent?.Invoke(sender, jsonString!);
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Debug, $"[SKVM][WA][DynamicVCPSDKWrapper][_client_SOLTARIXEvent] Failed to handle event: {ex.Message}");
            }
        }
    }
}
