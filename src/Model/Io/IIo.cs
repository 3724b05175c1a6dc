/*
 * Declares a byte-level link that connects, writes, reads one byte at a time and clears its
 * buffer, plus a virtual counterpart that builds a reply from a received frame.
 */
using System;

namespace Communicator.Model.Io
{
    public interface IIo
    {
        Status Connect(String adr);
        void Disconnect();
        void Write(Byte[] buf);
        Int32 ReadByte();
        void ClearBuffer();
        Boolean IsExist();
        Boolean IsConected();
    }
    public interface IMessageVirtual
    {
        Byte[] MakeResponse(Byte[] rcvadu);
        Int32 ReadByte();
        Boolean IsExist();
    }
}
