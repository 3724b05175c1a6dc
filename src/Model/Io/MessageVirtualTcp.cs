using System.Collections.Generic;
using Communicator.Util;

namespace Communicator.Model.Io
{
    public class MessageVirtualTcp : MessageVirtual
    {
        public MessageVirtualTcp(Dictionary<int, ushort> map) : base(map)
        { }

        public override byte[] MakeResponse(byte[] rcvadu)
        {
            // The PDU follows the seven header bytes. These are echoed from the request unchanged,
            // and no checksum is appended.
            _length = SetPduBuff( pduOffset: 7, rcvadu: rcvadu, sendadu: _buffer) + 7;
            _index = 0;
            _buffer[0] = rcvadu[0];
            _buffer[1] = rcvadu[1];
            _buffer[2] = rcvadu[2];
            _buffer[3] = rcvadu[3];
            _buffer[4] = rcvadu[4];
            _buffer[5] = rcvadu[5];
            _buffer[6] = rcvadu[6];
            return _buffer;
        }
    }
}
