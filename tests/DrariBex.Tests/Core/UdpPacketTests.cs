/*
 * Sends one UDPPacket between two SockUDP instances over loopback and checks that parsing the
 * received bytes restores every field, including a 64-bit position and an IP address.
 */
using System.Net;
using System.Threading;
using DrariBex.Core.ViewModel;
using Xunit;

namespace DrariBex.Tests.Core
{
    public class UdpPacketTests
    {
        [Fact]
        public void PacketSentOverUdpDecodesToTheSameFields()
        {
            SockUDP sender = new SockUDP();
            SockUDP receiver = new SockUDP();
            UDPPacket received = null;
            ManualResetEvent arrived = new ManualResetEvent(false);
            receiver.DataArrival += (s, e) => { received = new UDPPacket(e.Data); arrived.Set(); };
            // Port 0 lets the system choose a free port; the receiver's ListenPort gives the port
            // actually bound.
            sender.Listen(0);
            receiver.Listen(0);

            // LastPos 5000000000 is above int.MaxValue, so it comes back intact only if the
            // position is encoded in 64 bits.
            UDPPacket packet = new UDPPacket { type = 235, LastPos = 5000000000L, RemoteIP = IPAddress.Parse("127.0.0.9"), Port = 3344, Block = new byte[] { 1, 2, 3 } };
            sender.Send(new IPEndPoint(IPAddress.Loopback, receiver.ListenPort), packet.ToBytes());
            bool got = arrived.WaitOne(5000);
            // Both sockets are closed before the asserts, so a failing assertion does not leave
            // them open.
            sender.CloseSock();
            receiver.CloseSock();

            Assert.True(got);
            Assert.Equal(235, received.type);
            Assert.Equal(5000000000L, received.LastPos);
            Assert.Equal("127.0.0.9", received.RemoteIP.ToString());
            Assert.Equal(3344, received.Port);
            Assert.Equal(new byte[] { 1, 2, 3 }, received.Block);
        }
    }
}
