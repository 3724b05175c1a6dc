/*
 * Gives PDU byte offsets and field sizes for requests and responses, plus coil values, the
 * exception bit and exception codes.
 */
namespace Communicator.Model.Message.Constants
{
    public static class PduConst
    {
        /// <summary>
        /// 253 fits both frames: AduTcp 7 + 253 = 260 and AduRtu 1 + 253 + 2 CRC = 256.
        /// </summary>
        public const int PDU_SIZE = 253;
        public const int PDU_ERR_SIZE = 2;
        public const int FC_OFFSET = 0;
        public const int ADR_OFFSET = 1;
        /// <summary>
        /// Request offsets chain field sizes: ADR_OFFSET 1 + ADR_SIZE 2 = 3, then + REG_NUM_SIZE 2
        /// = 5, then + BYTE_NUM_SIZE 1 = 6 for multi data.
        /// </summary>
        public const int REG_NUM_OFFSET = 3;
        public const int BYTE_NUM_OFFSET = 5;
        public const int SINGLE_DATA_OFFSET = 3;
        public const int MULTI_DATA_OFFSET = 6;

        public const int RCV_ECODE_OFFSET = 1;
        public const int RCV_READ_BYTENUM_OFFSET = 1;
        public const int RCV_READ_DATA_OFFSET = 2;
        public const int RCV_WRITE_REGNUM_OFFSET = 3;
        public const int RCV_WRITE_SINGLE_DATA_OFFSET = 3;

        public const int FC_SIZE = 1;
        public const int ADR_SIZE = 2;
        public const int REG_NUM_SIZE = 2;
        public const int BYTE_NUM_SIZE = 1;
        public const int SINGLE_DATA_SIZE = 2;
        public const int SUBCODE_SIZE = 2;
        public const int STATUS_SIZE = 2;
        public const int EVENT_CNT_SIZE = 2;
        public const int MESSAGE_CNT_SIZE = 2;
        public const int ERR_SIZE = 1;

        public const ushort SINGLE_ON = 0xFF00;
        public const ushort SINGLE_OFF = 0x0000;

        /// <summary>
        /// An exception response sets this high bit in the echoed function code, so 0x03 comes back
        /// as 0x83 with an Ecode byte after it.
        /// </summary>
        public const byte FC_MASK = 0x80;

        public enum Ecode
        {
            ILLEGAL_FUNCTION = 0x01,
            ILLEGAL_DATA_ADDRESS = 0x02,
            ILLEGAL_DATA_VALUE = 0x03,
            SERVER_DEVICE_FAILURE = 0x04,
            ACKNOWLEDGE = 0x05,
            SERVER_DEVICE_BUSY = 0x06,
            MEMORY_PARITY_ERROR = 0x08,
            GATEWAY_PATH_UNAVAILABLE = 0x0A,
            GATEWAY_TARGET_DEVICE_FAILED_TO_RESPOND = 0x0B,
        }
    }
}
