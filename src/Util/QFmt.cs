/*
 * Converts between fixed-point register integers and physical values using value = register *
 * 2^-qNum * coefA + coefB, in signed and unsigned 16- and 32-bit variants. The reverse direction
 * inverts the formula, rounds to the nearest integer and throws ArgumentOutOfRangeException when
 * the result does not fit the target type.
 */
using System;

namespace Communicator.Util
{
    public class QFmt
    {
        /// <summary>
        /// The limits are doubles so the rounded double can be range-checked before any cast.
        /// </summary>
        public const double INT16_MIN = System.Int16.MinValue;
        public const double INT16_MAX = System.Int16.MaxValue;
        public const double UINT16_MIN = System.UInt16.MinValue;
        public const double UINT16_MAX = System.UInt16.MaxValue;
        public const double INT32_MIN = System.Int32.MinValue;
        public const double INT32_MAX = System.Int32.MaxValue;
        public const double UINT32_MIN = System.UInt32.MinValue;
        public const double UINT32_MAX = System.UInt32.MaxValue;

        /// <summary>
        /// Rounds away from zero to steps of 1/roundValue: with roundValue 100, 1.231 becomes 1.24
        /// and -1.231 becomes -1.24, while 0 stays 0.
        /// </summary>
        private static double Round(double value, int roundValue)
        {
            if( value > 0 )
            {
                value = Math.Ceiling(value * roundValue) / roundValue;
            }
            else
            {
                value = Math.Floor(value * roundValue) / roundValue;
            }
            return value;
        }

        // デバイス値 → number変換
        public static double CalQint16ToValue(Int16 rgst, UInt16 qNum, double coefA, double coefB, int roundValue)
        {
            // Example: register 384, qNum 8, coefA 2, coefB 1 gives 384 / 256 * 2 + 1 = 4.0; a
            // roundValue of 0 leaves the result unrounded.
            double value = rgst * Math.Pow(2, -qNum) * coefA + coefB;

            if (roundValue != 0)
            {
                value = QFmt.Round(value, roundValue);
            }

            return value;
        }

        /// <summary>
        /// Takes the register as unsigned, so 0xFFFF counts as 65535 rather than the -1 it would be
        /// in CalQint16ToValue.
        /// </summary>
        public static double CalQuint16ToValue(UInt16 rgst, Int32 qNum, double coefA, double coefB, int roundValue)
        {
            double value = rgst * Math.Pow(2, -qNum) * coefA + coefB;

            if (roundValue != 0)
            {
                value = QFmt.Round(value, roundValue);
            }

            return value;
        }

        public static double CalQint32ToValue(Int32 rgst, Int32 qNum, double coefA, double coefB, int roundValue)
        {
            double value = rgst * Math.Pow(2, -qNum) * coefA + coefB;
            if (roundValue != 0)
            {
                value = QFmt.Round(value, roundValue);
            }

            return value;
        }

        public static double CalQuint32ToValue(UInt32 rgst, Int32 qNum, double coefA, double coefB, int roundValue)
        {
            double value = rgst * Math.Pow(2, -qNum) * coefA + coefB;

            if (roundValue != 0)
            {
                value = QFmt.Round(value, roundValue);
            }

            return value;
        }

        // number → デバイス値変換
        public static Int16 CalValueToQint16(double value, int qNum, double coefA, double coefB)
        {
            double buf = Math.Round((value - coefB) * Math.Pow(2, qNum) / coefA);
            // The value is rounded to the nearest register, so 1.9 stores as 2. The range test
            // runs before the cast, so out-of-range input throws instead of wrapping.
            if (INT16_MIN <= buf && buf <= INT16_MAX)
            {
                return (Int16)buf;
            }
            throw new ArgumentOutOfRangeException();
        }

        public static UInt16 CalValueToQuint16(double value, UInt16 qNum, double coefA, double coefB)
        {
            // Math.Round uses banker's rounding by default, so a midpoint such as 2.5 stores 2 and
            // 3.5 stores 4; any result that rounds below 0 throws here.
            double buf = Math.Round((value - coefB) * Math.Pow(2, qNum) / coefA);
            if (UINT16_MIN <= buf && buf <= UINT16_MAX)
            {
                return (UInt16)buf;
            }
            throw new ArgumentOutOfRangeException();
        }

        public static Int32 CalValueToQint32(double value, int qNum, double coefA, double coefB)
        {
            double buf = Math.Round((value - coefB) * Math.Pow(2, qNum) / coefA);
            if (INT32_MIN <= buf && buf <= INT32_MAX)
            {
                return (Int32)buf;
            }
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Example: value 10, qNum 4, coefA 2, coefB 0 gives 10 * 16 / 2 = 80.
        /// </summary>
        public static UInt32 CalValueToQuint32(double value, int qNum, double coefA, double coefB)
        {
            double buf = Math.Round((value - coefB) * Math.Pow(2, qNum) / coefA);
            if (UINT32_MIN <= buf && buf <= UINT32_MAX)
            {
                return (UInt32)buf;
            }
            throw new ArgumentOutOfRangeException();
        }

    }
}
