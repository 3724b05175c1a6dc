/*
 * Tests a write and read round trip through the virtual RTU device, connecting Com after changing
 * its transport type twice, and the Modbus CRC check vector. The assembly attribute turns off
 * parallel test runs for the whole test assembly, so classes that point the shared IniFile at
 * their own path run one at a time.
 */
using System.Threading.Tasks;
using Communicator.Model;
using Communicator.Model.Io;
using Communicator.Model.Message;
using Communicator.Parameter;
using Communicator.Util;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Communicator.Tests
{
    public class DeviceTests
    {
        [Fact]
        public void WrittenSettingIsReadBackThroughTheRtuFrame()
        {
            var param = new ParameterNova();
            var io = new IoVirtualRtu();

            // The written mode index is 2, and the write's response is expected to echo 2.
            param.RcSource_W.Request.Mode.SetIndex(2);
            Assert.Equal(Status.ACK, Frame.Rtu(io, param.RcSource_W));
            Assert.Equal(2, param.RcSource_W.Response.Data);

            Assert.Equal(Status.ACK, Frame.Rtu(io, param.RcSource_R));
            Assert.Equal(new ushort[] { 2 }, param.RcSource_R.Response.Data);

            // A read request is written and its reply left unread; IsExist is expected to be true
            // at that point.
            io.Write(new MessageRtuPdu(1, param.RcSource_R.Request, param.RcSource_R.Response).SendAdu);
            Assert.True(io.IsExist());
        }

        [Fact]
        public async Task OrgVirtualConnectsOverItsOwnTransportAfterTcp()
        {
            var com = new Com();
            com.ChangeType(ComType.TCP_VIRTUAL);
            // The second ChangeType replaces the TCP type chosen just before, and Connect with an
            // empty string is expected to succeed.
            com.ChangeType(ComType.ORG_VIRTUAL);
            Assert.Equal(Status.CONNECTED, await com.Connect(""));
            await com.Disconnect();
        }

        [Fact]
        public void CrcMatchesTheModbusVector()
        {
            var frame = new byte[] { 0x01, 0x03, 0x00, 0x00, 0x00, 0x01 };
            Assert.Equal(0x0A84, Crc.Calc(frame, 0, frame.Length));
        }
    }
}
