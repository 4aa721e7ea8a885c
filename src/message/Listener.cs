/*
 * Opens a TCP listener on loopback port 2000, blocks in init until one client connects, then
 * closes that client and stops listening.
 */
using System.Net.Sockets;
using System.Net;
using NLog;

namespace brasalio.message
{
    class Listener
    {
        public void init()
        {
            IPAddress localAddr = IPAddress.Parse("127.0.0.1");
            TcpListener tcpListener = new TcpListener(localAddr, 2000);
            tcpListener.Start();

            TcpClient client =  tcpListener.AcceptTcpClient();
            client.Close();
            tcpListener.Stop();
        }
    }
}
