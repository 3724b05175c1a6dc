/*
 * Simulates a device in memory. Each Write has a message from MakeMessage build its reply at once
 * and queues it, and ReadByte serves the queued replies in order. All messages share one
 * address-to-value map, so values written by one request are seen by later reads. Connect,
 * Disconnect and ClearBuffer do nothing, and the link always reports connected.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Communicator.Model.Io
{
    public class ConfigVirtual
    {
        public ConfigVirtual()
        { }
    }

    public abstract class IoVirtual : Io , IIo
    {
        private readonly ConcurrentQueue<IMessageVirtual> _queue = new ConcurrentQueue<IMessageVirtual>();
        /// <summary>
        /// Addresses with no entry read as 0.
        /// </summary>
        private readonly Dictionary<int, ushort> _map = new Dictionary<int, ushort>();

        public ConfigVirtual Config { get; }

        private IMessageVirtual _current;

        public abstract IMessageVirtual MakeMessage(Dictionary<int, ushort> map);

        
        public IoVirtual()
        {
            Config = new ConfigVirtual();
            _current = null;
        }

        ~IoVirtual()
        {
            Dispose(false);
        }

        public override Status Connect(string adr)
        {
            return Status.CONNECTED;
        }

        public override void Disconnect()
        {
        }

        public override bool IsExist()
        {
            // A reply still queued counts too, as ReadByte moves on to it.
            if (_current == null)
                return !_queue.IsEmpty;

            return _current.IsExist() || !_queue.IsEmpty;
        }

        public override bool IsConected()
        {
            return true;
        }


        public override void Write(byte[] buf)
        {
            var message = MakeMessage(_map);
            message.MakeResponse(buf);

            _queue.Enqueue(message);
        }

        /// <summary>
        /// Returns -1 when nothing is left. Example: after two 8-byte replies are written, calls 1
        /// to 8 return the first reply and call 9 moves on to the second.
        /// </summary>
        public override int ReadByte()
        {
            int result = -1;

            if (_current == null)
                _queue.TryDequeue(out _current);

            if (_current != null)
            {
                result = _current.ReadByte();
                if (result == -1)
                {
                    // On an empty queue TryDequeue sets _current to null, so the next call starts
                    // from the queue again.
                    _queue.TryDequeue(out _current);
                    if (_current != null)
                        result = _current.ReadByte();
                }
            }
            
            return result;
        }

        public override void ClearBuffer()
        {
        }
    }
}
