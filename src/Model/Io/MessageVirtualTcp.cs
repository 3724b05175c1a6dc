using System.Collections.Generic;
using Communicator.Model.Message.Constants;
using Communicator.Util;

namespace Communicator.Model.Io
{
    public class MessageVirtualTcp : MessageVirtual
    {
        public MessageVirtualTcp(Dictionary<int, ushort> map) : base(map)
        { }

        public override byte[] MakeResponse(byte[] rcvadu)
        {
            // The PDU follows the seven header bytes. These are echoed from the request, but for
            // the length field, which counts the unit byte and the reply PDU; no checksum is
            // appended.
            _length = SetPduBuff( pduOffset: AduTcp.HEADER_LENGTH, rcvadu: rcvadu, sendadu: _buffer) + AduTcp.HEADER_LENGTH;
            _index = 0;
            _buffer[0] = rcvadu[0];
            _buffer[1] = rcvadu[1];
            _buffer[2] = rcvadu[2];
            _buffer[3] = rcvadu[3];
            var lengthField = (ushort)(_length - 6);
            _buffer[4] = lengthField.h();
            _buffer[5] = lengthField.l();
            _buffer[6] = rcvadu[6];
            return _buffer;
        }
    }
}
