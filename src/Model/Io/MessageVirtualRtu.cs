/*
 * Frames a simulated reply as RTU: the request's first byte echoed, the PDU from SetPduBuff, then
 * a CRC over both, low byte first.
 */
using System.Collections.Generic;
using Communicator.Model.Message.Constants;
using Communicator.Util;

namespace Communicator.Model.Io
{
    public class MessageVirtualRtu : MessageVirtual
    {
        public MessageVirtualRtu(Dictionary<int, ushort> map) : base(map)
        { }

        public override byte[] MakeResponse(byte[] rcvadu)
        {
            // _length counts header, PDU and CRC, so the CRC covers everything before its own
            // bytes.
            _length = SetPduBuff(AduRtu.HEADER_LENGTH, rcvadu, _buffer) + AduRtu.HEADER_LENGTH + AduRtu.CRC_LENGTH;
            _index = 0;
            _buffer[0] = rcvadu[0];
            var calc = Crc.Calc(_buffer, 0, _length - AduRtu.CRC_LENGTH);
            _buffer[_length - AduRtu.CRC_LENGTH] = calc.l();
            _buffer[_length - 1] = calc.h();
            return _buffer;
        }
    }
}
