/*
 * Wraps a serial port behind the Io operations and builds the port from ConfigSerial on Connect.
 * Config is read only when no port exists, so a change takes effect only after Disconnect and a
 * new Connect. When Open fails, Connect returns IO_ERROR and keeps no port, so the caller can
 * retry. Write, ReadByte and IsExist then act on the opened port.
 */
using System.IO.Ports;

namespace Communicator.Model.Io
{
    public class ConfigSerial
    {
        /// <summary>
        /// Its enum value is cast to int and passed as the bit rate in Connect.
        /// </summary>
        public Baudrate Baudrate { get; set; }
        public Parity Parity { get; set; }
        public StopBits StopBits { get; set; }
        public int DataBit { get; set; }
        public Handshake Handshake { get; set; }
        /// <summary>
        /// Milliseconds, as SerialPort takes them; with the default 10, ReadByte throws a
        /// TimeoutException when no byte arrives within 10 ms.
        /// </summary>
        public int TimeoutRead { get; set; }
        public int TimeoutWrite { get; set; }

        public ConfigSerial()
        {
            Baudrate = Baudrate.BAUDRATE_19200;
            Parity = Parity.None;
            StopBits = StopBits.One;
            DataBit = 8;
            Handshake = Handshake.None;
            TimeoutRead = 10;
            TimeoutWrite = 10;
        }
    }

    public class IoSerial : Io
    {
        private SerialPort _port;

        public ConfigSerial Config { get; }

        public IoSerial()
        {
            Config = new ConfigSerial();
        }

        ~IoSerial()
        {
            Dispose(false);
        }

        public override Status Connect(string adr)
        {
            // An existing port is kept as is, so a second call returns CONNECTED even for another
            // address.
            if (_port == null)
            {
                _port = new SerialPort
                {
                    PortName = adr,
                    BaudRate = (int)Config.Baudrate,
                    Parity = Config.Parity,
                    StopBits = Config.StopBits,
                    DataBits = Config.DataBit,
                    Handshake = Config.Handshake,
                    DiscardNull = false,
                    ReadTimeout = Config.TimeoutRead,
                    WriteTimeout = Config.TimeoutWrite
                };

                try
                {
                    _port.Open();
                    return Status.CONNECTED;
                }
                catch
                {
                    _port = null;
                    return Status.IO_ERROR;
                }
            }
            return Status.CONNECTED;
        }

        public override void Disconnect()
        {
            // Clearing the field lets the next Connect build a new port from the current Config.
            _port?.Close();

            _port = null;
        }

        public override bool IsExist()
        {
            return _port.BytesToRead > 0;
        }

        public override bool IsConected()
        {
            return _port?.IsOpen ?? false;
        }

        public override void Write(byte[] buf)
        {
            _port.Write(buf, 0, buf.Length);
        }

        public override int ReadByte()
        {
            return _port.ReadByte();
        }

        public override void ClearBuffer()
        {
            _port?.DiscardInBuffer();
            _port?.DiscardOutBuffer();
        }
    }
}
