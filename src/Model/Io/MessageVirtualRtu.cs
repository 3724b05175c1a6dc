using System.Collections.Generic;
using Communicator.Util;

namespace Communicator.Model.Io
{
    public class MessageVirtualRtu : MessageVirtual
    {
        public MessageVirtualRtu(Dictionary<int, ushort> map) : base(map)
        { }

        public override byte[] MakeResponse(byte[] rcvadu)
        {
            // The length is the address byte plus the PDU plus two CRC bytes.
            _length = SetPduBuff(1, rcvadu, _buffer) + 1 + 2;
            _index = 0;
            _buffer[0] = rcvadu[0];
            var calc = Crc.Calc(_buffer, 0, _length - 2);
            // The CRC covers everything before it and is sent low byte first.
            _buffer[_length - 2] = calc.l();
            _buffer[_length - 1] = calc.h();
            return _buffer;
        }
    }
}
