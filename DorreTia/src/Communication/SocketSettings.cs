namespace DorreTia.Communication
{
    /// <summary>
    /// Socket listen ip, port
    /// </summary>
    public class SocketSettings
    {
        /// <summary>
        /// Client and server both read this address and port, so changing them here moves both ends
        /// together.
        /// </summary>
        public static readonly string SocketIp = "127.0.0.1";
        public static readonly string Socketport = "9999";

    }
}
