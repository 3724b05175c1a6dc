namespace Communicator.Util
{
    public class Crc
    {
        /// <summary>
        /// Modbus RTU CRC-16: initial value 0xFFFF, reflected polynomial 0xA001. The frame
        /// 01 03 00 00 00 01 gives 0x0A84, which is sent low byte first as 84 0A.
        /// </summary>
        public static ushort Calc(byte[] data, int offset, int size)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < size; ++i)
            {
                crc ^= data[offset + i];
                for (int bit = 0; bit < 8; ++bit)
                {
                    crc = (crc & 0x0001) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }

            return crc;
        }
    }
}
