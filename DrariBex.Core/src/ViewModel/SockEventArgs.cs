/*
 * Event data for SockUDP.DataArrival: the received datagram bytes and the sender's endpoint. Both
 * are set once in the constructor and are read-only afterwards.
 */
using System;
using System.Net;

namespace DrariBex.Core.ViewModel
{
    /// <summary>
    /// 收到UDP数据的参数
    /// </summary>
    public class SockEventArgs : EventArgs
    {
        public SockEventArgs(byte[] data, IPEndPoint remoteIPEndPoint)
        {
            Data = data;
            RemoteIPEndPoint = remoteIPEndPoint;
        }

        /// <summary>
        /// 收到的数据
        /// </summary>
        public byte[] Data { get; private set; }

        /// <summary>
        /// 发送方地址
        /// </summary>
        public IPEndPoint RemoteIPEndPoint { get; private set; }
    }
}
