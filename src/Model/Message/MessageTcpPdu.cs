/*
 * Prefixes a request PDU with an MBAP header built from the given transaction ID, protocol ID 0
 * and unit address, writing each word high byte first.
 */
using System;
using Communicator.Util;

namespace Communicator.Model.Message
{
    public class MessageTcpPdu : MessageTcp
    {
        public MessageTcpPdu(UInt16 transId, byte slaveAddr, IRequest req, IResponse res)
            : base(req, res)
        {
            this.TransferId = transId;
            this.ProtocolId = 0;
            this.SlaveAddr = slaveAddr;

            if (req != null)
            {
                _sendAdu = Serialize();
            }
        }

        private byte[] Serialize()
        {
            byte[] pdu = _req.Serialize();

            byte[] adu = new byte[Message.MBAP_LENGTH + pdu.Length];

            Array.Copy(pdu, 0, adu, Message.MBAP_LENGTH, pdu.Length);

            // The length field counts the unit address byte plus the PDU, so a 5-byte PDU gives 6.
            LfSend = (UInt16)(pdu.Length + 1);

            adu[0] = TransferId.h();
            adu[1] = TransferId.l();
            adu[2] = ProtocolId.h();
            adu[3] = ProtocolId.l();
            adu[4] = LfSend.h();
            adu[5] = LfSend.l();
            adu[6] = SlaveAddr;

            return adu;
        }
    }
}
