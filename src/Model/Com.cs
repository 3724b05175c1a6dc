/*
 * Wraps one Modbus transport behind a single object that the view models reach through ICom, and
 * forwards connect, send and observer calls to it. The constructor loads every connection setting
 * from the DefaultValue entries and then builds the transport for the saved connection type.
 * ChangeType can later swap the transport. Connect copies the current settings into the transport
 * just before opening it. An explicit Dispose writes the settings back to DefaultValue and
 * disposes the transport. The last constructed Com is also reachable statically for shutdown code.
 */
using System;
using System.Threading.Tasks;
using System.IO.Ports;

namespace Communicator.Model
{
    public class Com : ICom, IModbus, IObserve, IDisposable
    {
        /// <summary>
        /// Only surfaced through Version; unlike the other settings it is never loaded from or
        /// saved to DefaultValue.
        /// </summary>
        private const string MODEL_VERSION = "1.2";

        private byte _slaveAddr;
        private Modbus _modbus;
        /// <summary>
        /// The constructor sets this and Dispose (either path) clears it, so GetSharedInstance
        /// returns null before the first Com is built and after disposal.
        /// </summary>
        private static Com _this;

        public string Version => MODEL_VERSION;
        public ComType Type { get; private set; }
        public int TransactionNum { get; set; }
        /// <summary>
        /// Forwards a new address to the transport at once when one exists; during LoadSettings the
        /// transport is still null, so only the field is set there, and Connect pushes the value
        /// again anyway.
        /// </summary>
        public byte SlaveAddr
        {
            get { return _slaveAddr; }
            set
            {
                _slaveAddr = value;
                if (_modbus != null)
                {
                    _modbus.SlaveAddr = value;
                }
            }
        }
        public int Timeout { get; set; }
        public int SendInterval { get; set; }
        public string ComPort { get; private set; }
        public string[] ComPorts => SerialPort.GetPortNames();
        public Io.ConfigSerial ConfigSerial { get; private set; }
        public string IpAddr { get; private set; }
        public Io.ConfigTcp ConfigTcp { get; private set; }

        /// <summary>
        /// モデルのインスタンスを取得
        /// </summary>
        /// <returns>インスタンス</returns>
        public static Com GetSharedInstance()
        {
            return _this;
        }

        /// <summary>
        /// Order matters: LoadSettings sets Type, and ChangeType(Type) still builds a transport
        /// because _modbus is null at this point even though the type is unchanged; the instance is
        /// published only after it is fully set up.
        /// </summary>
        public Com()
        {
            LoadSettings();
            ChangeType(Type);
            _this = this;
        }

        ~Com()
        {
            Dispose(false);
        }

        private bool _disposed;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            // The settings and the transport are managed objects, so only an explicit Dispose
            // touches them; the finalizer leaves them to their own finalizers.
            if (!_disposed)
            {
                if (disposing)
                {
                    SaveSetting();
                    // Reached only when a transport exists; from the constructor on, ChangeType
                    // always leaves one in place.
                    _modbus.Dispose();
                }
                _this = null;
            }
            // Marks the object disposed even on the finalizer path, so a later Dispose call skips
            // saving and disposing.
            _disposed = true;
        }

        private void LoadSettings()
        {
            // Enum.ToObject does not check the stored int against the defined members; an unknown
            // number gives an undefined ComType, which ChangeType and Connect both send down their
            // default serial RTU branch.
            Type = (ComType)Enum.ToObject(typeof(ComType), DefaultValue.MODBUS_TYPE.Int);
            SlaveAddr = (byte)DefaultValue.MODBUS_SLAVE_ADDR.Int;
            Timeout = DefaultValue.MODBUS_TIMEOUT.Int;
            SendInterval = DefaultValue.MODBUS_SENDINTERVAL.Int;

            ComPort = DefaultValue.SERIAL_COMPORT.Str;
            ConfigSerial = new Io.ConfigSerial()
            {
                Baudrate = (Io.Baudrate)Enum.ToObject(typeof(Io.Baudrate), DefaultValue.SERIAL_BAUDRATE.Int),
                Parity = (Parity)Enum.ToObject(typeof(Parity), DefaultValue.SERIAL_PARITY.Int),
                StopBits = (StopBits)Enum.ToObject(typeof(StopBits), DefaultValue.SERIAL_STOPBITS.Int),
                DataBit = DefaultValue.SERIAL_DATABITS.Int,
                Handshake = (Handshake)Enum.ToObject(typeof(Handshake), DefaultValue.SERIAL_HANDSHAKE.Int),
                TimeoutRead = DefaultValue.SERIAL_TIMEOUT_READ.Int,
                TimeoutWrite = DefaultValue.SERIAL_TIMEOUT_WRITE.Int,
            };

            IpAddr = DefaultValue.TCP_IPADDR.Str;
            TransactionNum = DefaultValue.TCP_TRANSACTIONNUM.Int;
            ConfigTcp = new Io.ConfigTcp()
            {
                PortNum = DefaultValue.TCP_PORT.Int,
                TimeoutReceive = DefaultValue.TCP_TIMEOUTRECEIVE.Int,
                TimeoutSend = DefaultValue.TCP_TIMEOUTSEND.Int,
            };
        }

        /// <summary>
        /// Mirror of LoadSettings: every enum is cast back to int, and SlaveAddr is widened from
        /// byte. Each value writes the entry it was read from, so a load after a save returns the
        /// same settings.
        /// </summary>
        private void SaveSetting()
        {
            DefaultValue.MODBUS_TYPE.Int = (int)Type;
            DefaultValue.MODBUS_SLAVE_ADDR.Int = SlaveAddr;
            DefaultValue.MODBUS_TIMEOUT.Int = Timeout;
            DefaultValue.MODBUS_SENDINTERVAL.Int = SendInterval;

            DefaultValue.SERIAL_COMPORT.Str = ComPort;
            DefaultValue.SERIAL_BAUDRATE.Int = (int)ConfigSerial.Baudrate;
            DefaultValue.SERIAL_PARITY.Int = (int)ConfigSerial.Parity;
            DefaultValue.SERIAL_STOPBITS.Int = (int)ConfigSerial.StopBits;
            DefaultValue.SERIAL_DATABITS.Int = ConfigSerial.DataBit;
            DefaultValue.SERIAL_HANDSHAKE.Int = (int)ConfigSerial.Handshake;
            DefaultValue.SERIAL_TIMEOUT_READ.Int = ConfigSerial.TimeoutRead;
            DefaultValue.SERIAL_TIMEOUT_WRITE.Int = ConfigSerial.TimeoutWrite;

            DefaultValue.TCP_IPADDR.Str = IpAddr;
            DefaultValue.TCP_TRANSACTIONNUM.Int = TransactionNum;
            DefaultValue.TCP_PORT.Int = ConfigTcp.PortNum;
            DefaultValue.TCP_TIMEOUTRECEIVE.Int = ConfigTcp.TimeoutReceive;
            DefaultValue.TCP_TIMEOUTSEND.Int = ConfigTcp.TimeoutSend;
        }

        /// <summary>
        /// 接続方式の変更
        /// </summary>
        /// <param name="type">接続方式</param>
        public void ChangeType(ComType type)
        {
            // The transport is rebuilt only when none exists or the type really changes. Example:
            // with Type TCP, ChangeType(TCP) does nothing and keeps any open connection, while
            // ChangeType(RTU_VIRTUAL) disposes the ModbusTcp and builds a ModbusRtu over
            // IoVirtualRtu.
            if (_modbus == null || Type != type)
            {
                // The old transport is disposed before its replacement is created.
                _modbus?.Dispose();

                // Type is set together with _modbus, which keeps the casts in Connect matching the
                // transport's real class.
                Type = type;
                switch (type)
                {
                    // ORG and unknown types fall back to serial RTU, as Connect configures them,
                    // and ORG_VIRTUAL to its virtual counterpart.
                    case ComType.RTU:
                    case ComType.ORG:
                    default:
                        _modbus = new ModbusRtu(new Io.IoSerial());
                        break;
                    case ComType.TCP:
                        _modbus = new ModbusTcp(new Io.IoTcp());
                        break;
                    case ComType.RTU_VIRTUAL:
                    case ComType.ORG_VIRTUAL:
                        _modbus = new ModbusRtu(new Io.IoVirtualRtu());
                        break;
                    case ComType.TCP_VIRTUAL:
                        _modbus = new ModbusTcp(new Io.IoVirtualTcp());
                        break;
                }
            }
        }

        /// <summary>
        /// Modbusの接続処理 (排他処理によりBUSY状態で接続処理を行った場合、CONNECTEDが返る)
        /// </summary>
        /// <param name="adr">接続先のアドレス</param>
        /// <returns>Modbusのステータス</returns>
        public Task<Status> Connect(string adr)
        {
            // 共通パラメータを設定
            _modbus.TransactionNum = TransactionNum;
            // The shared settings are copied on every call, so edits to TransactionNum, Timeout or
            // SendInterval take effect only at the next Connect; SlaveAddr is the only setting
            // also forwarded at once by its setter.
            _modbus.SlaveAddr = SlaveAddr;
            _modbus.Timeout = Timeout;
            _modbus.SendInterval = SendInterval;

            // 接続方式ごとのパラメータを設定
            switch (Type)
            {
                case ComType.RTU:
                case ComType.ORG:
                default:
                    // The address is kept as ComPort so that SaveSetting stores the last port
                    // used. This branch covers the same types for which ChangeType built a
                    // ModbusRtu, so the casts below hold.
                    ComPort = adr;
                    ((ModbusRtu)_modbus).Config.Baudrate = ConfigSerial.Baudrate;
                    ((ModbusRtu)_modbus).Config.Parity = ConfigSerial.Parity;
                    ((ModbusRtu)_modbus).Config.StopBits = ConfigSerial.StopBits;
                    ((ModbusRtu)_modbus).Config.DataBit = ConfigSerial.DataBit;
                    ((ModbusRtu)_modbus).Config.Handshake = ConfigSerial.Handshake;
                    ((ModbusRtu)_modbus).Config.TimeoutRead = ConfigSerial.TimeoutRead;
                    ((ModbusRtu)_modbus).Config.TimeoutWrite = ConfigSerial.TimeoutWrite;
                    break;
                case ComType.TCP:
                    // Stored as IpAddr so that the next start offers the last address used.
                    IpAddr = adr;
                    ((ModbusTcp)_modbus).Config.PortNum = ConfigTcp.PortNum;
                    ((ModbusTcp)_modbus).Config.TimeoutReceive = ConfigTcp.TimeoutReceive;
                    ((ModbusTcp)_modbus).Config.TimeoutSend = ConfigTcp.TimeoutSend;
                    break;
                // Virtual transports get only the shared settings; the serial and TCP configs are
                // not copied to them.
                case ComType.RTU_VIRTUAL:
                case ComType.TCP_VIRTUAL:
                case ComType.ORG_VIRTUAL:
                    break;
            }

            // 処理結果要求
            return _modbus.Connect(adr);
        }

        /// <summary>
        /// Modbusの接続を解除する
        /// </summary>
        /// <returns>ModbusIOのステータス</returns>
        public Task<Status> Disconnect()
        {
            // 処理結果要求
            return _modbus.Disconnect();
        }

        /// <summary>
        /// ModbusIO状態確認送信処理
        /// PDUの送信を行い、ModbusIOのステータスを状態通知する
        /// </summary>
        /// <param name="req">リクエスト</param>
        /// <param name="res">レスポンス</param>
        /// <returns>包含型ModbusIO</returns>
        public Task<Message.IMessage> Send(Message.IRequest req, Message.IResponse res)
        {
            // A plain pass-through; the request and response go to whichever transport ChangeType
            // last built.
            return _modbus.Send(req, res);
        }
        /// <summary>
        /// ModbusIO状態確認送信処理
        /// ADUの送信を行い、ModbusIOのステータスを状態通知する
        /// </summary>
        /// <param name="req">リクエスト</param>
        /// <param name="res">レスポンス</param>
        /// <returns>包含型ModbusIO</returns>
        public Task<Message.IMessage> SendAdu(Message.IRequest req, Message.IResponse res)
        {
            return _modbus.SendAdu(req, res);
        }

        /// <summary>
        /// ModbusIO状態確認送信処理
        /// PDUの送信を行い、ModbusIOのステータスを状態通知する
        /// </summary>
        /// <typeparam name="TRequest">リクエストの型</typeparam>
        /// <typeparam name="TResponse">レスポンスの型</typeparam>
        /// <param name="pdu">送信PDU</param>
        /// <returns>包含型ModbusIO</returns>
        public Task<Message.IMessage> Send<TRequest, TResponse>(Message.Pdu<TRequest, TResponse> pdu)
            where TRequest : Message.IRequest
            where TResponse : Message.IResponse
        {
            // Unpacks the pair into the Request and Response members, so this is the same call as
            // the two-argument Send.
            return _modbus.Send(pdu.Request, pdu.Response);
        }
        /// <summary>
        /// ModbusIO状態確認送信処理
        /// ADUの送信を行い、ModbusIOのステータスを状態通知する
        /// </summary>
        /// <typeparam name="TRequest">リクエストの型</typeparam>
        /// <typeparam name="TResponse">レスポンスの型</typeparam>
        /// <param name="adu">送信ADU</param>
        /// <returns>包含型ModbusIO</returns>
        public Task<Message.IMessage> SendAdu<TRequest, TResponse>(Message.Adu<TRequest, TResponse> adu)
            where TRequest : Message.IRequest
            where TResponse : Message.IResponse
        {
            return _modbus.SendAdu(adu.Request, adu.Response);
        }

        /// <summary>
        /// 通信ログ記録を追加
        /// </summary>
        /// <param name="handler">追加先</param>
        public void AddObserver(EventHandler<Message.IMessage> handler)
        {
            // Registers on the transport object current at the time of the call; a later
            // ChangeType replaces that object.
            _modbus.AddObserver(handler);
        }

        /// <summary>
        /// 通信ログ記録を削除
        /// </summary>
        /// <param name="handler">削除先</param>
        public void RemoveObserver(EventHandler<Message.IMessage> handler)
        {
            _modbus.RemoveObserver(handler);
        }

        /// <summary>
        /// 監視モードの切替
        /// </summary>
        /// <param name="observeMode">監視モードの参加有無</param>
        public void SetObserveMode(bool observeMode)
        {
            _modbus.SetObserveMode(observeMode);
        }

        /// <summary>
        /// 受信待機中にモニタリングのレスポンスの情報を登録
        /// </summary>
        /// <param name="res">レスポンスの情報</param>
        public void RegistObserveResponse(Message.IResponse res)
        {
            _modbus.RegistObserveResponse(res);
        }

        /// <summary>
        /// 登録されたモニタリングのレスポンスの情報を削除
        /// </summary>
        public void ClearObserveResponse()
        {
            _modbus.ClearObserveResponse();
        }
    }
}
