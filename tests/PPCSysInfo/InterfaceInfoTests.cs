/*
 * Tests InterfaceInfo against the real interface table. They find the loopback adapter by its
 * interface type and send an 8000-byte UDP datagram over 127.0.0.1. After update() its in and out
 * counters must each have grown by at least that much, since loopback counts the datagram in both
 * directions. Unknown indexes and names must give the not-found values.
 */
using System.Net;
using System.Net.Sockets;
using PPC_SysInfo;
using Xunit;

namespace Tests.PPCSysInfo
{
    public class InterfaceInfoTests
    {
        [Fact]
        public void LoopbackCountsTheBytesSentOver127001()
        {
            InterfaceInfo info = new InterfaceInfo();
            int lo = info.getInterfaceIndex((uint)InterfaceInfo.IF_Type.IF_TYPE_SOFTWARE_LOOPBACK);
            Assert.True(lo > 0);
            // Baseline counters, taken before the datagram is sent.
            long received = info.dwInOctets(lo), sent = info.dwOutOctets(lo);

            using (UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            using (UdpClient client = new UdpClient())
            {
                IPEndPoint from = null;
                client.Send(new byte[8000], 8000, (IPEndPoint)server.Client.LocalEndPoint);
                // Receiving the whole datagram ensures the traffic happened before update() is
                // called.
                Assert.Equal(8000, server.Receive(ref from).Length);
            }

            Assert.True(info.update());
            // Each counter must have risen by at least 8000.
            Assert.True(info.dwInOctets(lo) >= received + 8000);
            Assert.True(info.dwOutOctets(lo) >= sent + 8000);
            Assert.Contains("dwType: 'CM_CONNTYPE_NIC'", info.getConnection("lo").ToString());
            Assert.Equal(InterfaceInfo.Status_Constants.CONNMGR_STATUS_CONNECTED, info.getConnectionState("lo"));
        }

        [Fact]
        public void TheLoopbacksPhysicalAddressIsItsSixZeroBytes()
        {
            InterfaceInfo info = new InterfaceInfo();
            int lo = info.getInterfaceIndex((uint)InterfaceInfo.IF_Type.IF_TYPE_SOFTWARE_LOOPBACK);
            // The loopback reports a 6-byte address, which bPhysAddr prints as 12 hex zero digits.
            Assert.Equal(6, info.dwPhysAddrLen(lo));
            Assert.Equal("000000000000", info.bPhysAddr(lo).ToString());
        }

        [Fact]
        public void AnIndexNotInTheTableGivesTheNotFoundValues()
        {
            InterfaceInfo info = new InterfaceInfo();
            // int.MaxValue serves as an index outside the table; the octet getter then returns -1.
            int missing = int.MaxValue;
            Assert.Equal(-1, info.dwInOctets(missing));
            Assert.Equal(InterfaceInfo.Status_Constants.CONNMGR_STATUS_UNKNOWN, info.getConnectionState("no such adapter"));
        }
    }
}
