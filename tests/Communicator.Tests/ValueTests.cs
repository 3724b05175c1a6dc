/*
 * Checks how register values are parsed and formatted: text that is not a number is refused and
 * leaves the value invalid. It also checks hex versus decimal register text with its 16-bit
 * ranges, and that the Q32 forms leave the register alone while a coefficient is unset.
 */
using Communicator.Parameter;
using Xunit;

namespace Communicator.Tests
{
    public class ValueTests
    {
        [Fact]
        public void TextThatIsNotANumberIsRefusedAndLeavesTheValueInvalid()
        {
            var data = new Value.UInt16Fmt { Rgst = 5 };
            // "12G4" is not hex. Refusing it clears RgstValid even though Rgst was 5 before.
            Assert.False(data.SetRgstString("12G4"));
            Assert.False(data.RgstValid);
            // false selects decimal text, as ToRgstString(false) and the signed "-2" below show.
            Assert.False(data.SetRgstString("x", false));
            Assert.False(data.SetValueString("five"));
            Assert.False(data.ValueValid);

            var scaled = new ValueNova.SScale16Fmt(4000.0, rated: 100);
            Assert.False(scaled.SetValueString("12V"));
            Assert.False(scaled.ValueValid);
            // An invalid value is formatted as the placeholder passed in.
            Assert.Equal("---", scaled.ToValueString("---"));
        }

        [Fact]
        public void RegisterTextIsHexOrDecimal()
        {
            var unsigned = new Value.UInt16Fmt();
            Assert.True(unsigned.SetRgstString("ff10"));
            Assert.Equal("FF10", unsigned.ToRgstString(true));
            Assert.Equal("65296", unsigned.ToRgstString(false));
            // In hex, "12345" is 0x12345, which does not fit in 16 bits.
            Assert.False(unsigned.SetRgstString("12345"));

            var signed = new Value.SInt16Fmt();
            Assert.True(signed.SetRgstString("-2", false));
            // -2 as a 16-bit two's complement word is FFFE.
            Assert.Equal("FFFE", signed.ToRgstString(true));
            Assert.Equal(-2, signed.Value);
            // 40000 is above the signed 16-bit maximum of 32767.
            Assert.False(signed.SetRgstString("40000", false));
        }

        [Fact]
        public void Q32FormsWriteNothingWhileACoefficientIsUnset()
        {
            var signed = new Value.SQ32Fmt(null);
            Assert.False(signed.SetValueString("5"));
            Assert.False(signed.RgstValid);

            var unsigned = new Value.UQ32Fmt(0) { Rgst = 7 };
            unsigned.ClearCoefA();
            unsigned.Value = 5;
            // With the coefficient cleared, setting Value leaves the earlier register value 7 as
            // it was.
            Assert.Equal(7u, unsigned.Rgst);
        }
    }
}
