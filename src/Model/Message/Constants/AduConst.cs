namespace Communicator.Model.Message.Constants
{
    /// <summary>
    /// TCP framing: transfer id 2 + protocol id 2 + length field 2 + slave address 1 gives the
    /// 7-byte header before the PDU.
    /// </summary>
    public static class AduTcp
    {
        /// <summary>
        /// Length in unit of the first byte of ADU, slave address.
        /// </summary>
        public const int HEADER_LENGTH = 7;

        public const int TRANSFER_ID_LENGTH = 2;

        /// <summary>
        /// LF_LENGTH is the two-byte length field inside the header.
        /// </summary>
        public const int PROTOCOL_ID_LENGTH = 2;
        public const int LF_LENGTH = 2;

        /// <summary>
        /// Max length of a ADU.
        /// </summary>
        public const int ADU_SIZE = 260;

        /// <summary>
        /// Length of NACK ADU.
        /// </summary>
        public const int ADU_LENGTH_NACK = HEADER_LENGTH + PduConst.FC_SIZE + PduConst.ERR_SIZE;
    }

    /// <summary>
    /// RTU framing: 1-byte slave address in front of the PDU, 2-byte CRC behind it.
    /// </summary>
    public static class AduRtu
    {
        public const int HEADER_LENGTH = 1;
        public const int CRC_LENGTH = 2;
        public const int ADU_SIZE = 256;
        /// <summary>
        /// Exception reply: address 1 + function code 1 + error code 1 + CRC 2 = 5.
        /// </summary>
        public const int ADU_LENGTH_NACK = 5;
    }
}
