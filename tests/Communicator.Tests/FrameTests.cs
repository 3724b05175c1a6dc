/*
 * Gets real replies from the virtual RTU and TCP devices, alters them or builds them by hand, and
 * passes them to a message's Parse. The tests cover a CRC error, a Modbus exception reply, a reply
 * from another slave, and matching by TCP transaction ID.
 */
using Communicator.Model;
using Communicator.Model.Io;
using Communicator.Model.Message;
using Communicator.Parameter;
using Communicator.Util;
using Xunit;

namespace Communicator.Tests
{
    public class FrameTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test starts with its own
        /// ParameterNova.
        /// </summary>
        private readonly ParameterNova _param = new ParameterNova();

        private MessageRtuPdu ReadRcSource(byte slave)
        {
            return new MessageRtuPdu(slave, _param.RcSource_R.Request, _param.RcSource_R.Response);
        }

        [Fact]
        public void CorruptedCrcGivesCrcError()
        {
            var message = ReadRcSource(1);
            byte[] reply = Frame.Reply(new IoVirtualRtu(), message.SendAdu);
            // The last byte is the high CRC byte because the CRC is sent low byte first. Flipping
            // all of its bits makes the check fail.
            reply[reply.Length - 1] ^= 0xFF;

            Assert.Equal(Status.CRC_ERROR, message.Parse(reply, (ushort)reply.Length));
        }

        [Fact]
        public void ExceptionReplyGivesNackWithItsCode()
        {
            var message = ReadRcSource(1);
            // Exception reply: slave 1, function 0x03 with its high bit set (0x83), exception code
            // 02. Bytes 3 and 4 receive the CRC of the first three bytes.
            var reply = new byte[] { 0x01, 0x83, 0x02, 0, 0 };
            ushort crc = Crc.Calc(reply, 0, 3);
            reply[3] = crc.l();
            reply[4] = crc.h();

            Assert.Equal(Status.NACK, message.Parse(reply, (ushort)reply.Length));
            Assert.Equal(0x02, message.Response.Ecode);
        }

        [Fact]
        public void ReplyFromAnotherSlaveLeavesTheMessageBusy()
        {
            byte[] reply = Frame.Reply(new IoVirtualRtu(), ReadRcSource(1).SendAdu);
            var other = ReadRcSource(2);

            // The reply carries slave 1 but the message expects slave 2, so Parse reports BUSY,
            // not an error.
            Assert.Equal(Status.BUSY, other.Parse(reply, (ushort)reply.Length));
        }

        [Fact]
        public void TcpFramedReadMatchesOnlyItsTransactionId()
        {
            var io = new IoVirtualTcp();
            _param.RcSource_W.Request.Mode.SetIndex(1);
            // The first MessageTcpPdu argument is the transaction ID, shown by the 7 and 8 below,
            // which differ only there.
            Assert.Equal(Status.ACK, Frame.Exchange(io, new MessageTcpPdu(6, 1, _param.RcSource_W.Request, _param.RcSource_W.Response)));

            var read = new MessageTcpPdu(7, 1, _param.RcSource_R.Request, _param.RcSource_R.Response);
            byte[] reply = Frame.Reply(io, read.SendAdu);
            var otherId = new MessageTcpPdu(8, 1, _param.RcSource_R.Request, _param.RcSource_R.Response);

            // A reply to transaction 7 is still BUSY for a message waiting on transaction 8.
            Assert.Equal(Status.BUSY, otherId.Parse(reply, (ushort)reply.Length));
            Assert.Equal(Status.ACK, read.Parse(reply, (ushort)reply.Length));
            // The MBAP length field at bytes 4 and 5 counts the bytes that follow it. That is the
            // total minus the 6 bytes of transaction ID, protocol ID and length.
            Assert.Equal(reply.Length - 6, reply.BigEndianWord(4));
            Assert.Equal(new ushort[] { 1 }, _param.RcSource_R.Response.Data);
        }
    }
}
