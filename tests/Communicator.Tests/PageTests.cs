/*
 * Each test stores register words in a fresh virtual RTU device with a multiple-register write,
 * reads them back with one of ParameterNova's Pdus, and checks the decoded value. Scaled values
 * depend on the rated values, which have to be read before such a value can be set or read.
 */
using Communicator.Model;
using Communicator.Model.Io;
using Communicator.Parameter;
using Xunit;

namespace Communicator.Tests
{
    /// <summary>
    /// The jobs behind the monitoring, Target/RC, protection and product information pages, each
    /// through ParameterNova's own Pdus and the virtual device.
    /// </summary>
    public class PageTests
    {
        /// <summary>
        /// A new instance for each test, so a rating read in one test never carries over to
        /// another.
        /// </summary>
        private readonly ParameterNova _param = new ParameterNova();
        private readonly IoVirtualRtu _io = new IoVirtualRtu();

        /// <summary>
        /// Rated 48.00 V, 10.50 A, 500.00 W: integer part in the high word, hundredths in the low.
        /// </summary>
        private void ReadRating()
        {
            // Six words as integer and hundredths pairs: 48,0 for 48.00 V, 10,50 for 10.50 A,
            // 500,0 for 500.00 W.
            Assert.Equal(Status.ACK, Frame.Preload(_io, Reg.RATED_INFO.Adr, 48, 0, 10, 50, 500, 0));
            Assert.Equal(Status.ACK, Frame.Rtu(_io, _param.RatedInfo_R));
        }

        [Fact]
        public void MonitoringScalesOutputVoltageByTheRating()
        {
            bool? notified = null;
            // notified stays null if the observer is never called, and then Assert.True fails. It
            // becomes true only if all three flags come in true.
            _param.AddRatedObserver((s, v, i, w) => notified = v && i && w);
            ReadRating();
            Assert.True(notified);
            Assert.Equal(48.0, _param.RatedInfo_R.Response.Voltage.Value);
            Assert.Equal(10.5, _param.RatedInfo_R.Response.Current.Value, 9);

            // A quarter of the common scale 4000 is a quarter of the rated voltage.
            Assert.Equal(Status.ACK, Frame.Preload(_io, Reg.VO.Adr, 1000));
            Assert.Equal(Status.ACK, Frame.Rtu(_io, _param.Vo_R));
            // 48 V × 1000 / 4000 = 12.0 V, compared to 9 decimal places.
            Assert.Equal(12.0, _param.Vo_R.Response.Vo.Value, 9);
        }

        [Fact]
        public void MonitoringStatusAndWarningBitsComeFromTheBasicInformation()
        {
            // The block spans the whole BASIC_INFO range, so every word except status and warning
            // is zero.
            var block = new ushort[Reg.BASIC_INFO.Num];
            // 0x0005 sets bits 0 and 2, which is why bit 1 reads false.
            block[Reg.OFS_STATUS] = 0x0005;
            block[Reg.OFS_WARNING] = 0x8000;
            Assert.Equal(Status.ACK, Frame.Preload(_io, Reg.BASIC_INFO.Adr, block));

            Assert.Equal(Status.ACK, Frame.Rtu(_io, _param.BasicInfo_R));
            var res = _param.BasicInfo_R.Response;
            Assert.True(res.St.Bit(0));
            Assert.False(res.St.Bit(1));
            Assert.True(res.St.Bit(2));
            Assert.True(res.Warning.Bit(15));
            Assert.False(res.Warning.Bit(0));
        }

        [Fact]
        public void TargetVoltageWrittenAsAValueReadsBackOnceTheRatingIsKnown()
        {
            var target = _param.ComTargetCv_W.Request.Param;
            // No rating has been read yet, so a voltage cannot be turned into a register value and
            // the set fails.
            Assert.False(target.SetValueString("24"));

            ReadRating();
            Assert.True(target.SetValueString("2.28"));
            // 2.28 V × 4000 / 48 V = 190.
            Assert.Equal(190, target.Rgst);
            Assert.Equal(Status.ACK, Frame.Rtu(_io, _param.ComTargetCv_W));
            // Clear, so the value checked next can only come from the register read back.
            target.Clear();

            Assert.Equal(Status.ACK, Frame.Rtu(_io, _param.ComTargetCv_R));
            target.Rgst = _param.ComTargetCv_R.Response.Data[0];
            Assert.Equal(2.28, target.Value, 9);
        }

        [Fact]
        public void RcOnOffIndexRoundTrips()
        {
            var cnt = _param.RcOn_W.Request.Cnt;
            Assert.True(cnt.SetIndex(1));
            Assert.Equal(Status.ACK, Frame.Rtu(_io, _param.RcOn_W));

            Assert.Equal(Status.ACK, Frame.Rtu(_io, _param.RcOn_R));
            cnt.Clear();
            // The word read back is put into the cleared value, and ToIndex must map it back to
            // index 1.
            cnt.Rgst = _param.RcOn_R.Response.Data[0];
            Assert.Equal(1, cnt.ToIndex());
        }

        [Fact]
        public void PlusFinalThresholdIsScaledAgainstOneHundred()
        {
            var thresh = _param.CvPfTrackingThresh_W.Request.Thresh;
            Assert.True(thresh.SetValueString("50"));
            // Scaled against 100 rather than the rating: 50 / 100 × 4000 = 2000.
            Assert.Equal(2000, thresh.Rgst);
            Assert.Equal(Status.ACK, Frame.Rtu(_io, _param.CvPfTrackingThresh_W));

            Assert.Equal(Status.ACK, Frame.Rtu(_io, _param.CvPfThresh_R));
            thresh.Clear();
            // CvPfThresh_R reads a block of words; the tracking threshold sits at its named
            // offset.
            thresh.Rgst = _param.CvPfThresh_R.Response.Data[Reg.OFS_PF_THRESH_CV_TRACKING];
            Assert.Equal(50.0, thresh.Value, 9);
        }

        [Fact]
        public void OvpProtectionModeIndexRoundTrips()
        {
            var mode = _param.ProtectModeOvp_W.Request.Mode;
            Assert.True(mode.SetIndex(1));
            Assert.Equal(Status.ACK, Frame.Rtu(_io, _param.ProtectModeOvp_W));

            Assert.Equal(Status.ACK, Frame.Rtu(_io, _param.ProtectMode_R));
            mode.Clear();
            // ProtectMode_R reads a block of words; the OVP mode sits at its named offset.
            mode.Rgst = _param.ProtectMode_R.Response.Data[Reg.OFS_PROTECT_MODE_OVP];
            Assert.Equal(1, mode.ToIndex());
        }

        private static ushort[] Ascii(string text, int registers)
        {
            var data = new ushort[registers];
            for (int i = 0; i < text.Length; i++)
            {
                // Packs two characters per word, with the even-indexed character in the high byte,
                // so "PS" becomes 0x5053. Unused words stay zero. The text must fit in registers ×
                // 2 characters.
                data[i / 2] |= (ushort)(text[i] << (i % 2 == 0 ? 8 : 0));
            }
            return data;
        }

        [Fact]
        public void ProductInformationDecodesToText()
        {
            Assert.Equal(Status.ACK, Frame.Preload(_io, Reg.MODEL_NAME.Adr, Ascii("PS-48V-10A", Reg.MODEL_NAME.Num)));
            Assert.Equal(Status.ACK, Frame.Preload(_io, Reg.SERIAL.Adr, Ascii("SN000123", Reg.SERIAL.Num)));
            Assert.Equal(Status.ACK, Frame.Preload(_io, Reg.LOT.Adr, Ascii("LOT-7", Reg.LOT.Num)));
            Assert.Equal(Status.ACK, Frame.Preload(_io, Reg.SYSTEMVER.Adr, 0x0102, 0x0A0B));

            Assert.Equal(Status.ACK, Frame.Rtu(_io, _param.ModelName_R));
            Assert.Equal(Status.ACK, Frame.Rtu(_io, _param.Serial_R));
            Assert.Equal(Status.ACK, Frame.Rtu(_io, _param.Lot_R));
            Assert.Equal(Status.ACK, Frame.Rtu(_io, _param.SystemVer_R));

            // The decoded text is expected at full field width, with spaces where the preload left
            // zero bytes.
            Assert.Equal("PS-48V-10A".PadRight(30), _param.ModelName_R.Response.Model);
            Assert.Equal("SN000123".PadRight(16), _param.Serial_R.Response.Serial);
            Assert.Equal("LOT-7".PadRight(16), _param.Lot_R.Response.Lot);
            // The two words 0x0102 and 0x0A0B are expected as eight uppercase hex digits.
            Assert.Equal("01020A0B", _param.SystemVer_R.Response.SystemVer.Str);
        }

        [Fact]
        public void ScratchPadWrittenWithTheMultipleRegisterWriteReadsBack()
        {
            ushort[] text = Ascii("note", Reg.SCRATCH_PAD2.Num);
            // The text goes into the write request's own data array, which the multiple-register
            // write then sends.
            text.CopyTo(_param.ScratchPad2_W.Request.Data, 0);
            Assert.Equal(Status.ACK, Frame.Rtu(_io, _param.ScratchPad2_W));

            Assert.Equal(Status.ACK, Frame.Rtu(_io, _param.ScratchPad2_R));
            Assert.Equal(text, _param.ScratchPad2_R.Response.Data);
        }
    }
}
