/*
 * Wraps a request PDU in an RTU frame: the slave address goes at byte 0, the PDU follows the
 * header, and a CRC computed over all preceding bytes closes the frame.
 */
using System;

using Communicator.Util;

namespace Communicator.Model.Message
{
    public class MessageRtuPdu : MessageRtu
    {
        public MessageRtuPdu(byte slaveAddr, IRequest req, IResponse res)
            : base(req, res)
        {
            SlaveAddr = slaveAddr;

            if (req != null)
            {
                _sendAdu = this.Serialize(slaveAddr);
            }
        }

        private byte[] Serialize(byte slaveAddr)
        {
            byte[] pdu = _req.Serialize();

            byte[] adu = new byte[Constants.AduRtu.HEADER_LENGTH + pdu.Length + RTU_CRC_LENGTH];

            Array.Copy(pdu, 0, adu, Constants.AduRtu.HEADER_LENGTH, pdu.Length);

            adu[0] = slaveAddr;

            var crc = Crc.Calc(adu, 0, adu.Length - RTU_CRC_LENGTH);

            // The low CRC byte goes in the first CRC slot and the high byte after it, the reverse
            // of the high-byte-first words inside the PDU.
            adu[adu.Length - RTU_CRC_LENGTH] = crc.l();
            adu[adu.Length - (RTU_CRC_LENGTH - 1)] = crc.h();

            return adu;
        }
    }
}
