using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace DalroVan
{
	/// <summary>
	/// Async message link over a named pipe; SOLTARIXEvent raises incoming messages as strings.
	/// </summary>
	public interface IVCPSDKWrapper
	{
		event EventHandler<string> SOLTARIXEvent;

		/// <summary>
		/// timeout bounds how long the connect waits.
		/// </summary>
		Task ConnectAsync(string namedPipeName, int timeout);
		Task SendMessageAsync(string message);
		Task<string> ReceiveMessageAsync();
		Task DisconnectAsync();
		bool IsConnected();

		public void VCPEvent(string response);
	}
}
