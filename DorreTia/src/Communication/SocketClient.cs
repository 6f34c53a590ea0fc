using System;
using System.Net.Sockets;
using System.Text;

namespace DorreTia.Communication
{
    /// <summary>
    /// Blocking TCP client for the local socket settings; each Send and Recieve closes the stream
    /// it used.
    /// </summary>
    public class SocketClient
    {
        public event Recieve_handler RecieveEvent;
        TcpClient m_client = new TcpClient();

        public SocketClient()
        {
            // A no-op handler keeps RecieveEvent non-null, so Invoke below cannot hit a null
            // event.
            RecieveEvent += Dis_Recv_msg_SocketClient;
        }
        private void Dis_Recv_msg_SocketClient(String str) { }

        ~SocketClient()
        {
            Disconnect();
        }
        public void Connect()
        {
            Int32 port = Convert.ToInt32(SocketSettings.Socketport);
            // Connect blocks until it succeeds or throws, so the wait loop below normally exits at
            // once.
            m_client.Connect(SocketSettings.SocketIp, port);
            Console.WriteLine("Client connect succ!");
      
            while (!m_client.Connected)
            {
                // Wait for connect
            }    
            
        }

        /// <summary>
        /// Text is encoded with the default encoding, the same one the server decodes with.
        /// </summary>
        public void Send(String txtData)
        {
            Byte[] sendBytes = Encoding.Default.GetBytes(txtData);
            NetworkStream stream = null;
            try
            {
                stream = m_client.GetStream();
                stream.Write(sendBytes, 0, sendBytes.Length);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Write Exception:{0}", ex);
            }
            finally
            {
                // Closing the NetworkStream also closes the client's socket, so the client cannot
                // send or receive again afterwards.
                if (stream != null) { stream.Close(); }
            }
        }
        public void Recieve()
        {
            Byte[] recvData = new Byte[m_client.ReceiveBufferSize];
            String strData = String.Empty;

            Byte[] bytes = new Byte[m_client.ReceiveBufferSize];
            Int32 i;
            // Get a stream object for reading and writing
            NetworkStream client_stream = m_client.GetStream();

            String txtData = "";
            // The decoder keeps a multi-byte character split across reads until its last bytes come.
            Decoder decoder = System.Text.Encoding.Default.GetDecoder();
            Char[] chars = new Char[System.Text.Encoding.Default.GetMaxCharCount(bytes.Length)];
            // Loop to receive all the data sent by the server, which closes the stream after it.
            if (client_stream.CanRead)
            {
                do
                {
                    i = client_stream.Read(bytes, 0, m_client.ReceiveBufferSize);
                    strData = new String(chars, 0, decoder.GetChars(bytes, 0, i, chars, 0, i == 0));
                    txtData += strData;
                }
                while (i > 0);

                RecieveEvent.Invoke(txtData);
            }

            client_stream.Close();
        }

        public void Disconnect()
        {
            Console.WriteLine("m_client Disconnect");
            m_client.Close();
        }
        #region Dis_Recv

        public delegate void Recieve_handler(String str);
        #endregion
    } // Socketclient
}
