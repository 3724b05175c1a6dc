/*
 * Adds size bytes of data starting at offset into a 16-bit total, which wraps past 65535 in the
 * default unchecked context.
 */
namespace Communicator.Util
{
    public class Sum
    {
        public static ushort Calc(byte[] data, int offset, int size)
        {
            ushort sum = 0;
            for (int i = 0; i < size; ++i)
            {
                sum += data[offset + i];
            }

            return sum;
        }
    }
}
