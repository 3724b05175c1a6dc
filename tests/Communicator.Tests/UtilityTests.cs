/*
 * Writes or preloads registers of the virtual RTU device through ParameterNova's Pdus. The tests
 * check the decoding of a light alarm log entry, communication settings stored as table indexes,
 * the exact diagnostic frame, and that each one-shot command sets only its own register.
 */
using Communicator.Model;
using Communicator.Model.Io;
using Communicator.Model.Message;
using Communicator.Parameter;
using Xunit;

namespace Communicator.Tests
{
    /// <summary>
    /// The jobs behind the alarm log and Others pages and the communication utility dialogs.
    /// </summary>
    public class UtilityTests
    {
        /// <summary>
        /// New instances for each test, so no register written in one test is seen by another.
        /// </summary>
        private readonly ParameterNova _param = new ParameterNova();
        private readonly IoVirtualRtu _io = new IoVirtualRtu();

        [Fact]
        public void LightLogEntryGivesTimeBitsAndRawRegisters()
        {
            // Four words: the first two hold the time, then the status word, then the warning
            // word.
            Assert.Equal(Status.ACK, Frame.Preload(_io, Reg.LOG_ALARM_LIGHT.Adr, 0x0001, 0x0002, 0x0004, 0x8001));

            Assert.Equal(Status.ACK, Frame.Rtu(_io, _param.LogAlarmLight_R));
            var log = _param.LogAlarmLight_R.Response.Log;
            // High word 0x0001 and low word 0x0002 give 0x00010002 = 65538.
            Assert.Equal(65538u, log.Time);
            Assert.True(log.St.Bit(2));
            Assert.False(log.St.Bit(0));
            // 0x8001 sets bits 0 and 15 of the warning word; 0x0004 sets only bit 2 of the status
            // word.
            Assert.True(log.Warning.Bit(0));
            Assert.True(log.Warning.Bit(15));
            Assert.Equal(new ushort[] { 0x0001, 0x0002, 0x0004, 0x8001 }, log.Data.ToArray());
        }

        [Fact]
        public void CommunicationSettingsWrittenByIndexReadBackTheSameIndex()
        {
            Assert.True(_param.SlaveAddr_W.Request.SlaveAddr.SetIndex(9));
            Assert.True(_param.BaudRate_W.Request.BaudRateIndex.SetIndex(6));
            Assert.True(_param.Parity_W.Request.ParityIndex.SetIndex(2));
            Assert.True(_param.ResDelay_W.Request.MsecIndex.SetIndex(99));
            // Slave address index 9 is stored as register value 10, one more than the index.
            Assert.Equal(10, _param.SlaveAddr_W.Request.SlaveAddr.Rgst);
            Assert.Equal(Status.ACK, Frame.Rtu(_io, _param.SlaveAddr_W));
            Assert.Equal(Status.ACK, Frame.Rtu(_io, _param.BaudRate_W));
            Assert.Equal(Status.ACK, Frame.Rtu(_io, _param.Parity_W));
            Assert.Equal(Status.ACK, Frame.Rtu(_io, _param.ResDelay_W));

            Assert.Equal(Status.ACK, Frame.Rtu(_io, _param.ModbusConfig_R));
            ushort[] data = _param.ModbusConfig_R.Response.Data;
            var read = new ParameterNova();
            // A fresh ParameterNova decodes the words read back, so the indexes cannot come from
            // the values set above.
            read.SlaveAddr_W.Request.SlaveAddr.Rgst = data[Reg.OFS_COM_SLAVE_ADDR];
            read.BaudRate_W.Request.BaudRateIndex.Rgst = data[Reg.OFS_COM_BAUDRATE];
            read.Parity_W.Request.ParityIndex.Rgst = data[Reg.OFS_COM_PARITY];
            read.ResDelay_W.Request.MsecIndex.Rgst = data[Reg.OFS_COM_RES_DELAY];
            Assert.Equal(9, read.SlaveAddr_W.Request.SlaveAddr.ToIndex());
            Assert.Equal(6, read.BaudRate_W.Request.BaudRateIndex.ToIndex());
            Assert.Equal(2, read.Parity_W.Request.ParityIndex.ToIndex());
            Assert.Equal(99, read.ResDelay_W.Request.MsecIndex.ToIndex());
        }

        [Fact]
        public void AnIndexOutsideTheTableIsRefused()
        {
            var baud = _param.BaudRate_W.Request.BaudRateIndex;
            Assert.False(baud.SetIndex(7));
            // A refused index leaves the register invalid, and ToIndex gives -1.
            Assert.False(baud.RgstValid);
            Assert.Equal(-1, baud.ToIndex());
            Assert.False(_param.Parity_W.Request.ParityIndex.SetIndex(3));
            Assert.False(_param.SlaveAddr_W.Request.SlaveAddr.SetIndex(247));
            // The tables end at baud index 6, parity index 2 and slave address index 246; a
            // negative delay index is refused.
            Assert.False(_param.ResDelay_W.Request.MsecIndex.SetIndex(-1));

            // A register read outside the range keeps the word but gives no index.
            baud.Rgst = 7;
            Assert.True(baud.RgstValid);
            Assert.Equal(-1, baud.ToIndex());
        }

        [Fact]
        public void DiagnosticRequestForSubCodeOne()
        {
            _param.Diag.TxSubCode.Rgst = 1;
            _param.Diag.TxData.Rgst = 0;
            var message = new MessageRtuPdu(1, _param.Diag.Request, _param.Diag.Response);

            // Slave 1, function 08, sub-code 0001, data 0000, then the two CRC bytes.
            var frame = new byte[] { 0x01, 0x08, 0x00, 0x01, 0x00, 0x00, 0xB1, 0xCB };
            Assert.Equal(frame, message.SendAdu);
            // The device answers a sub-code 01 request with an echo of it.
            Assert.Equal(Status.ACK, message.Parse(frame, (ushort)frame.Length));
            // The sub-code from the echoed frame ends up in RxSubCode.
            Assert.Equal(1, _param.Diag.RxSubCode.Rgst);
        }

        [Fact]
        public void OneShotCommandsEachWriteOneToTheirOwnRegister()
        {
            Assert.Equal(Status.ACK, Frame.Rtu(_io, _param.ComDefault_W));
            Assert.Equal(Status.ACK, Frame.Rtu(_io, _param.FactoryReset_W));
            Assert.Equal(Status.ACK, Frame.Rtu(_io, _param.LogIndexReset_W));

            foreach (var reg in new[] { Reg.COM_DEFAULT, Reg.FACTORY_RESET, Reg.LOG_INDEX_RESET })
            {
                // Each command's register is read with its own holding-register read and is
                // expected to hold 1.
                var read = new ParameterNova.ReadHoldReg(_param, reg);
                Assert.Equal(Status.ACK, Frame.Rtu(_io, read));
                Assert.Equal(new ushort[] { 1 }, read.Response.Data);
            }
            // A register no command wrote is expected to hold 0, so the commands did not touch it.
            var neighbour = new ParameterNova.ReadHoldReg(_param, Reg.COM_AUTO_SLAVE);
            Assert.Equal(Status.ACK, Frame.Rtu(_io, neighbour));
            Assert.Equal(new ushort[] { 0 }, neighbour.Response.Data);
        }
    }
}
