/*
 * Packs and unpacks the UDP packet used for peer-to-peer file transfer: a fixed 21-byte header
 * followed by a data block. The byte-array constructor reads the header fields at fixed offsets,
 * and ToBytes writes them back at the same offsets, so the two must change together. Numbers go
 * through BitConverter, so both ends use the machine's byte order. BaseData calls ToBytes on every
 * read and builds a new array each time.
 */
using System;
using System.Net;

namespace DrariBex.Core.ViewModel
{
    /// <summary>
    /// P2P文件传输的UDP封包
    /// 格式：类型(1) + 位置(8) + 转发目标IP(4) + 转发目标端口(4) + 数据长度(4) + 数据
    /// </summary>
    public class UDPPacket
    {
        /// <summary>
        /// 包头长度
        /// </summary>
        public const int HeaderSize = 21;

        /// <summary>
        /// An empty packet has the any-address, a zero-length block, and zero type, position and
        /// port.
        /// </summary>
        public UDPPacket()
        {
            RemoteIP = IPAddress.Any;
            Block = new byte[0];
        }

        /// <summary>
        /// 由收到的数据解包
        /// </summary>
        public UDPPacket(byte[] data)
        {
            // Input shorter than the header gives an empty packet instead of throwing.
            if (data.Length < HeaderSize)
            {
                RemoteIP = IPAddress.Any;
                Block = new byte[0];
                return;
            }
            type = data[0];
            // Offsets: type at 0, position at 1–8, IP at 9–12, port at 13–16, length at 17–20.
            // That is 1+8+4+4+4 = 21 = HeaderSize.
            LastPos = BitConverter.ToInt64(data, 1);
            byte[] ip = new byte[4];
            Buffer.BlockCopy(data, 9, ip, 0, 4);
            RemoteIP = new IPAddress(ip);
            Port = BitConverter.ToInt32(data, 13);
            int length = BitConverter.ToInt32(data, 17);
            // A negative or oversized declared length is clamped to the bytes actually present.
            // For example, 30 bytes received with a declared length of 50 gives a 9-byte block.
            if (length < 0 || HeaderSize + length > data.Length)
            {
                length = data.Length - HeaderSize;
            }
            Block = new byte[length];
            Buffer.BlockCopy(data, HeaderSize, Block, 0, length);
        }

        /// <summary>
        /// 封包类型
        /// </summary>
        public byte type;

        /// <summary>
        /// 文件位置
        /// </summary>
        public long LastPos { get; set; }

        /// <summary>
        /// 经服务器转发时的目标IP（服务器回复时为自己的外网IP）
        /// </summary>
        public IPAddress RemoteIP { get; set; }

        /// <summary>
        /// 经服务器转发时的目标端口
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// 数据块
        /// </summary>
        public byte[] Block { get; set; }

        /// <summary>
        /// 数据块（同Block）
        /// </summary>
        public byte[] Data
        {
            get { return Block; }
        }

        /// <summary>
        /// 封包后的数据
        /// </summary>
        public byte[] BaseData
        {
            get { return ToBytes(); }
        }

        /// <summary>
        /// 封包
        /// </summary>
        public byte[] ToBytes()
        {
            // A null Block is written as an empty block with a length field of 0.
            byte[] block = Block ?? new byte[0];
            byte[] data = new byte[HeaderSize + block.Length];
            data[0] = type;
            Buffer.BlockCopy(BitConverter.GetBytes(LastPos), 0, data, 1, 8);
            byte[] ip = (RemoteIP ?? IPAddress.Any).GetAddressBytes();
            // Only the first four address bytes are copied, so an IPv4 address fills the slot
            // exactly, and a 16-byte IPv6 address keeps only its first 4 bytes.
            Buffer.BlockCopy(ip, 0, data, 9, Math.Min(4, ip.Length));
            Buffer.BlockCopy(BitConverter.GetBytes(Port), 0, data, 13, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(block.Length), 0, data, 17, 4);
            Buffer.BlockCopy(block, 0, data, HeaderSize, block.Length);
            return data;
        }
    }
}
