/*
 * Serves one TCP peer on the loopback address and port from SocketSettings. The calls must run in
 * order: StartServer binds and starts the listener, Listening blocks until a client connects and
 * keeps that client, and only then can Recieve_data or Send_data use the client's stream.
 * Recieve_data raises RecvhandlerEvent once for each chunk it reads, until the peer closes its
 * side.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Text;


namespace DorreTia.Communication
{
    public class SocketServer
    {
        private TcpListener m_server;
        private TcpClient client;

        public event Recv_handler RecvhandlerEvent;

        public SocketServer()
        {
            // The empty handler keeps the event non-null, so the Invoke in Recieve_data needs no
            // null check.
            RecvhandlerEvent += Dis_Recv_msg_SocketServer;
        }
        private void Dis_Recv_msg_SocketServer(String message) { }

        public void StartServer()
        {
            int port = Convert.ToInt32(SocketSettings.Socketport);
            IPAddress ip = IPAddress.Parse(SocketSettings.SocketIp);
            m_server = new TcpListener(ip, port);
            m_server.Start();

        }
        public void Listening()
        {
            client = m_server.AcceptTcpClient();
        }
        public void  Recieve_data()
        {
            String data = String.Empty;
            Byte[] recvData = new Byte[client.ReceiveBufferSize];
            Int32 i;
            // Get a stream object for reading and writing
            NetworkStream stream = client.GetStream();
            // Loop to receive all the data sent by the client.
            if (stream.CanRead)
            {
                do
                {
                    i = stream.Read(recvData, 0, client.ReceiveBufferSize);
                    if (i == 0)
                        break;
                    // Each chunk is decoded on its own with the system default encoding, which is
                    // the encoding Send_data and the client use.
                    data = System.Text.Encoding.Default.GetString(recvData, 0, i);
                    
                    RecvhandlerEvent.Invoke(data);
                }
                while (i > 0);
                
            }
            stream.Close();

        }

        public void Send_data(String data)
        {
            Console.WriteLine("Server Send Data:" + data);
            Byte[] sendBytes = Encoding.Default.GetBytes(data);
            NetworkStream stream = client.GetStream();
            stream.Write(sendBytes, 0, sendBytes.Length);
            stream.Close();
        }

        public delegate void Recv_handler(String a);

    }
}
