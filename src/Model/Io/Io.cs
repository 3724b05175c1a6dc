/*
 * Base for the byte-level links: subclasses supply connect, read, write and buffer handling, and
 * this class routes disposal to Disconnect, guarded by a flag so a second Dispose or a later
 * finalizer does not call it again.
 */
using System;

namespace Communicator.Model.Io
{
    public abstract class Io : IIo, IDisposable
    {
        private bool _disposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed == false)
            {
                Disconnect();
            }
            _disposed = true;
        }

        public abstract Status Connect(string adr);
        public abstract void Disconnect();
        public abstract void Write(byte[] buf);
        public abstract int ReadByte();
        public abstract void ClearBuffer();
        public abstract bool IsExist();
        public abstract bool IsConected();
    }
}
