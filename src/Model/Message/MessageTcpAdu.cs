/*
 * Sends a request whose Serialize already returns a whole TCP frame, unchanged, and reads the
 * transaction ID, protocol ID, length field and unit address back from its MBAP header.
 */
using System;

using Communicator.Util;

namespace Communicator.Model.Message
{
    public class MessageTcpAdu : MessageTcp
    {
        public MessageTcpAdu(IRequest req, IResponse res)
            : base(req, res)
        {
            this.LfSend = 0;
            this.TransferId = 0;
            this.ProtocolId = 0;
            this.SlaveAddr = 0;

            if (req != null)
            {
                _sendAdu = req.Serialize();

                // A frame too short for these reads throws partway; the exception is swallowed,
                // and fields not yet read keep the 0 set above.
                try
                {
                    this.LfSend = (UInt16)(_sendAdu.Length - Message.MBAP_LENGTH + 1);
                    this.TransferId = _sendAdu.BigEndianWord(0);
                    this.ProtocolId = _sendAdu.BigEndianWord(2);
                    this.LfSend = _sendAdu.BigEndianWord(4);
                    this.SlaveAddr = _sendAdu[6];
                }
                catch { }
            }
        }
    }
}
