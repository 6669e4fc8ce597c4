/*
 * Wraps a UdpClient in a continuous receive loop. Listen binds the socket and starts BeginReceive.
 * Each ReceiveCallback ends its receive, raises DataArrival and posts the next receive, before or
 * after the handler depending on IsAsync. CloseSock clears Listened and closes the client, which
 * ends the loop. Send uses the same client, so it does nothing before Listen is called.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace DrariBex.Core.ViewModel
{
    /// <summary>
    /// UDP套接字：监听端口，收到数据时触发DataArrival
    /// </summary>
    public class SockUDP
    {
        public delegate void UDPEventHandler(object sender, SockEventArgs e);

        /// <summary>
        /// 收到数据
        /// </summary>
        public event UDPEventHandler DataArrival;

        private UdpClient client;

        /// <summary>
        /// 是否异步处理：为true时先继续接收再处理收到的数据，为false时处理完再接收下一个
        /// </summary>
        public bool IsAsync { get; set; }

        /// <summary>
        /// 是否正在监听
        /// </summary>
        public bool Listened { get; private set; }

        /// <summary>
        /// 监听的端口
        /// </summary>
        public int ListenPort { get; private set; }

        /// <summary>
        /// 在端口上监听，0为由系统分配
        /// </summary>
        public void Listen(int port)
        {
            client = new UdpClient(port);
            // Reads the port actually bound, so Listen(0) reports the port the system chose.
            ListenPort = ((IPEndPoint)client.Client.LocalEndPoint).Port;
            Listened = true;
            // The client is passed as state, so each callback ends its receive on the socket that
            // started it.
            client.BeginReceive(ReceiveCallback, client);
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        public void Send(IPEndPoint remote, byte[] data)
        {
            // A local copy keeps a concurrent CloseSock, which sets the field to null, from
            // affecting the null check and the send. Socket and disposal errors are swallowed.
            UdpClient udp = client;
            if (udp == null || remote == null)
            {
                return;
            }
            try
            {
                udp.Send(data, data.Length, remote);
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// 关闭套接字
        /// </summary>
        public void CloseSock()
        {
            Listened = false;
            UdpClient udp = client;
            // The field is cleared before Close, so Send stops using the socket.
            client = null;
            if (udp != null)
            {
                udp.Close();
            }
        }

        private void ReceiveCallback(IAsyncResult ar)
        {
            UdpClient udp = (UdpClient)ar.AsyncState;
            IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
            byte[] data = null;
            try
            {
                // ObjectDisposedException means the socket was closed and the loop ends. A
                // SocketException leaves data null, so no event is raised but receiving continues.
                data = udp.EndReceive(ar, ref remote);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            catch (SocketException)
            {
            }
            if (IsAsync)
            {
                // Posting the next receive first lets another datagram's callback run while this
                // handler is still running, so handlers may run concurrently. Without IsAsync,
                // datagrams are handled one at a time in order.
                ContinueReceive(udp);
                OnDataArrival(data, remote);
            }
            else
            {
                OnDataArrival(data, remote);
                ContinueReceive(udp);
            }
        }

        private void ContinueReceive(UdpClient udp)
        {
            // Stops the loop once CloseSock has cleared Listened.
            if (!Listened)
            {
                return;
            }
            try
            {
                udp.BeginReceive(ReceiveCallback, udp);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void OnDataArrival(byte[] data, IPEndPoint remote)
        {
            UDPEventHandler handler = DataArrival;
            // No event is raised after close, after a failed receive, or when there are no
            // subscribers.
            if (Listened && data != null && handler != null)
            {
                handler(this, new SockEventArgs(data, remote));
            }
        }
    }
}
