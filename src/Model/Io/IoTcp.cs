/*
 * Connects to an IP literal on ConfigTcp.PortNum and reads and writes bytes through the client's
 * network stream. Connect returns CONNECTED at once when a client exists. Disconnect closes and
 * drops both objects so a later Connect starts fresh.
 */
using System.Net;
using System.Net.Sockets;

namespace Communicator.Model.Io
{
    public class ConfigTcp
    {
        public int PortNum { get; set; }
        public int TimeoutReceive { get; set; }
        public int TimeoutSend { get; set; }

        public ConfigTcp()
        {
            // 502 is the registered Modbus TCP port; both timeouts are in milliseconds.
            PortNum = 502;
            TimeoutReceive = 1000;
            TimeoutSend = 1000;
        }
    }

    public class IoTcp : Io
    {
        private TcpClient _tcp;
        private NetworkStream _stream;

        public ConfigTcp Config { get; }

        public IoTcp()
        {
            Config = new ConfigTcp();
        }

        ~IoTcp()
        {
            Dispose(false);
        }

        public override Status Connect(string adr)
        {
            if (_tcp == null)
            {
                try
                {
                    // Only literal addresses parse; a host name or bad text throws and ends as
                    // IO_ERROR.
                    var addr = IPAddress.Parse(adr);
                    _tcp = new TcpClient
                    {
                        ReceiveTimeout = Config.TimeoutReceive,
                        SendTimeout = Config.TimeoutSend
                    };
                    // Disables Nagle's algorithm so short request frames are sent at once.
                    _tcp.NoDelay = true;

                    _tcp.Connect(addr, Config.PortNum);
                    _stream = _tcp.GetStream();

                    _stream.ReadTimeout = Config.TimeoutReceive;
                    _stream.WriteTimeout = Config.TimeoutSend;
                    return Status.CONNECTED;
                }
                catch
                {
                    _tcp = null;
                    return Status.IO_ERROR;
                }
            }

            return Status.CONNECTED;
        }

        public override void Disconnect()
        {
            _stream?.Close();

            _stream = null;

            _tcp?.Close();

            _tcp = null;
        }

        public override bool IsExist()
        {
            return _stream.DataAvailable;
        }

        public override bool IsConected()
        {
            // TcpClient.Connected reflects the last socket operation, so a dropped peer can still
            // show true until a read or write fails.
            return _tcp?.Connected ?? false;
        }

        public override void Write(byte[] buf)
        {
            _stream.Write(buf, 0, buf.Length);
        }

        public override int ReadByte()
        {
            return _stream.ReadByte();
        }

        public override void ClearBuffer()
        {
            try
            {
                // Discards input by reading until the peer closes (-1) or a read times out and
                // throws, and that exception is swallowed; a call usually blocks for about
                // TimeoutReceive milliseconds.
                while (_stream.ReadByte() != -1)
                { }
            }
            catch
            {
                // ignored
            }
        }
    }
}
