/*
 * Backs a settings tab for four communication settings (slave address, baud rate, parity and
 * response delay) and for a few device utilities. Each setting has a UiIndex holding its text,
 * selected index and write-enable flag. Text and index setters pass the edit, together with the
 * matching register of that setting's write request and the current radix, to base-class helpers.
 * Read commands send a read-holding-register request and hand the status, the response data and an
 * offset to SetUi. Every device command first calls _param.SetBusy() and stores the reply status
 * in _param.Status. Observers registered on the shared parameter object re-raise the enable
 * properties when the connection changes and reformat values when the radix changes; dialogs are
 * opened and closed through the MVVM Light messenger.
 */
using Communicator.Model;
using Communicator.Model.Message.Pdu;
using Communicator.Parameter;
using Communicator.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
using System.Windows;

namespace Communicator.ViewModel
{
    /// <summary>
    /// TabOthersViewModel
    /// </summary>
    public class TabOthersViewModel : ViewModelBaseEx
    {
        #region フィールド

        /// <summary>単位</summary>
        private string _unitText = Properties.Resources.String_Unit_Hex;

        /// <summary>通信の各種設定のComboBox</summary>
        public List<string> SlaveAddrComboBox { get; } = new List<string>();

        /// <summary>通信の各種設定テキストボックスと選択インデックスとReadWriteの有効状態</summary>
        private UiIndex _slaveAddr = new UiIndex("SlaveAddrRgstText", "SlaveAddrSelectedIndex", "SlaveAddrWriteIsEnable");

        /// <summary>通信の各種設定テキストボックスと選択インデックスとReadWriteの有効状態</summary>
        private UiIndex _baudRate = new UiIndex("BaudRateRgstText", "BaudRateSelectedIndex", "BaudRateWriteIsEnable");

        /// <summary>通信の各種設定テキストボックスと選択インデックスとReadWriteの有効状態</summary>
        private UiIndex _parity = new UiIndex("ParityRgstText", "ParitySelectedIndex", "ParityWriteIsEnable");

        /// <summary>通信の各種設定のComboBox</summary>
        public List<string> ResDelayComboBox { get; } = new List<string>();

        /// <summary>通信の各種設定テキストボックスと選択インデックスとReadWriteの有効状態</summary>
        private UiIndex _resDelay = new UiIndex("ResDelayRgstText", "ResDelaySelectedIndex", "ResDelayWriteIsEnable");
        #endregion

        #region [その他]
        /// <summary>FORCE_COMMAND実行ボタンの表示</summary>
        private string _forceDefaultCommandText = Properties.Resources.String_Button_Exec;

        public List<string> StartAdrComboBox { get; } = new List<string>();
        /// <summary>
        /// -1 means nothing is selected; Update_AutoSlaveAdrIsEnable needs both this index and the
        /// device-count index to be 0 or more, so auto-assignment stays disabled until the user
        /// picks both.
        /// </summary>
        private int _startAdrSelectedIndex = -1;

        public List<string> DeviceNumComboBox { get; } = new List<string>();
        private int _deviceNumSelectedIndex = -1;

        /// <summary>
        /// Backing field for AutoSlaveAdrExecIsEnable; it is recomputed in
        /// Update_AutoSlaveAdrIsEnable.
        /// </summary>
        private bool _autoSlaveAdrExecIsEnable;
        /// <summary>
        /// Backing field for ForceDefaultIsEnable, set from the connected flag in OnEnableChanged.
        /// </summary>
        private bool _forceDefaultIsEnable;
        #endregion
        #region プロパティ

        /// <summary>単位</summary>
        public string UnitText
        {
            get { return _unitText; }
            set
            {
                Set(ref _unitText, value);
            }
        }

        /// <summary>通信の各種設定の入力値</summary>
        public string SlaveAddrRgstText
        {
            get { return _slaveAddr.RgstText; }
            set
            {
                // The slave-address register of SlaveAddr_W goes to SetRgst along with the radix
                // flag. SlaveAddrWriteCommand sends that same SlaveAddr_W request, so the edit and
                // the write share one register.
                SetRgst(_slaveAddr, _param.SlaveAddr_W.Request.SlaveAddr, value, _param.RadixHex);
            }
        }
        public int SlaveAddrSelectedIndex
        {
            get { return _slaveAddr.Index; }
            set
            {
                // Selecting from the combo box goes through SetIndex against the same register as
                // the text box, so both inputs feed one request.
                SetIndex(_slaveAddr, _param.SlaveAddr_W.Request.SlaveAddr, value, _param.RadixHex);
            }
        }
        public bool SlaveAddrWriteIsEnable
        {
            // The write button needs both the setting's own enable flag and a live connection. The
            // empty setter ignores values pushed from the view; the view learns of changes only
            // when OnEnableChanged raises this name.
            get { return _slaveAddr.Enable && _param.Connected; }
            set { }
        }

        /// <summary>通信の各種設定の入力値</summary>
        public string BaudRateRgstText
        {
            get { return _baudRate.RgstText; }
            set
            {
                // Same pattern as the slave address: the baud-rate index register of BaudRate_W is
                // the target of both this text and the matching combo index.
                SetRgst(_baudRate, _param.BaudRate_W.Request.BaudRateIndex, value, _param.RadixHex);
            }
        }
        public int BaudRateSelectedIndex
        {
            get { return _baudRate.Index; }
            set
            {
                SetIndex(_baudRate, _param.BaudRate_W.Request.BaudRateIndex, value, _param.RadixHex);
            }
        }
        public bool BaudRateWriteIsEnable
        {
            get { return _baudRate.Enable && _param.Connected; }
            set { }
        }

        /// <summary>通信の各種設定の入力値</summary>
        public string ParityRgstText
        {
            get { return _parity.RgstText; }
            set
            {
                // The parity index register of Parity_W is the target shared by this text and
                // ParitySelectedIndex.
                SetRgst(_parity, _param.Parity_W.Request.ParityIndex, value, _param.RadixHex);
            }
        }
        public int ParitySelectedIndex
        {
            get { return _parity.Index; }
            set
            {
                SetIndex(_parity, _param.Parity_W.Request.ParityIndex, value, _param.RadixHex);
            }
        }
        public bool ParityWriteIsEnable
        {
            get { return _parity.Enable && _param.Connected; }
            set { }
        }

        /// <summary>通信の各種設定の入力値</summary>
        public string ResDelayRgstText
        {
            get { return _resDelay.RgstText; }
            set
            {
                // The MsecIndex register of ResDelay_W is the target shared by this text and
                // ResDelaySelectedIndex.
                SetRgst(_resDelay, _param.ResDelay_W.Request.MsecIndex, value, _param.RadixHex);
            }
        }
        public int ResDelaySelectedIndex
        {
            get { return _resDelay.Index; }
            set
            {
                SetIndex(_resDelay, _param.ResDelay_W.Request.MsecIndex, value, _param.RadixHex);
            }
        }
        public bool ResDelayWriteIsEnable
        {
            get { return _resDelay.Enable && _param.Connected; }
            set { }
        }

        /// <summary>サブコード01を入力値を0にして送信する。</summary>
        public bool SubCode01WriteIsEnable { get { return _param.Connected; } set { } }

        /// <summary>リセットファクトリのボタンが使用可能か。</summary>
        public bool ResetFactoryIsEnable { get { return _param.Connected; } set { } }
        #endregion

        #region [その他]
        /// <summary>FORCE_COMMAND実行ボタンの表示</summary>
        public string ForceDefaultCommandText
        {
            get { return _forceDefaultCommandText; }
            set { Set(ref _forceDefaultCommandText, value); }
        }

        public bool ReadIsEnable
        {
            // Read availability comes straight from the shared parameter object. This property
            // holds no state of its own and is re-raised in OnEnableChanged.
            get { return _param.ReadIsEnable; }
            set { }
        }

        /// <summary>自動局番割当開始アドレス</summary>
        public int StartAdrSelectedIndex
        {
            get { return _startAdrSelectedIndex; }
            set
            {
                _startAdrSelectedIndex = value;
                // The selected index is turned into an address by adding 2, so index 0 gives
                // StartAdr 2 and index 5 gives StartAdr 7.
                _param.StartAdr = (byte)(value + 2);
                // Recomputed after every change because the allowed range depends on both StartAdr
                // and DeviceNum.
                Update_AutoSlaveAdrIsEnable();
            }
        }

        /// <summary>自動局番割当機器台数</summary>
        public int DeviceNumSelectedIndex
        {
            get { return _deviceNumSelectedIndex; }
            set
            {
                _deviceNumSelectedIndex = value;
                // The device count is the index plus 1, so index 0 gives one device and index 9
                // gives ten. This matches the combo list, which starts at 1.
                _param.DeviceNum = (byte)(value + 1);
                Update_AutoSlaveAdrIsEnable();
            }
        }

        public bool AutoSlaveAdrExecIsEnable
        {
            get { return _autoSlaveAdrExecIsEnable; }
            set { Set(ref _autoSlaveAdrExecIsEnable, value); }
        }
        private void Update_AutoSlaveAdrIsEnable()
        {
            // Enabled only while connected, with both combos selected and the last assigned
            // address kept in range. For example, StartAdr 240 with DeviceNum 8 sums to 248 and is
            // allowed, while DeviceNum 9 sums to 249 and disables the button.
            AutoSlaveAdrExecIsEnable = (_param.Connected &&
                _startAdrSelectedIndex >= 0 && _deviceNumSelectedIndex >= 0 &&
                (_param.StartAdr + _param.DeviceNum <= 248));
        }

        public bool ForceDefaultIsEnable
        {
            get { return _forceDefaultIsEnable; }
            set { Set(ref _forceDefaultIsEnable, value); }
        }
        #endregion

        #region コマンド定義

        /// <summary>通信の各種設定のRead Command</summary>
        public RelayCommand SlaveAddrReadCommand { get; private set; }

        /// <summary>通信の各種設定のWrite Command</summary>
        public RelayCommand SlaveAddrWriteCommand { get; private set; }

        /// <summary>通信の各種設定のRead Command</summary>
        public RelayCommand BaudRateReadCommand { get; private set; }

        /// <summary>通信の各種設定のWrite Command</summary>
        public RelayCommand BaudRateWriteCommand { get; private set; }

        /// <summary>通信の各種設定のRead Command</summary>
        public RelayCommand ParityReadCommand { get; private set; }

        /// <summary>通信の各種設定のWrite Command</summary>
        public RelayCommand ParityWriteCommand { get; private set; }

        /// <summary>通信の各種設定のRead Command</summary>
        public RelayCommand ResDelayReadCommand { get; private set; }

        /// <summary>通信の各種設定のWrite Command</summary>
        public RelayCommand ResDelayWriteCommand { get; private set; }

        /// <summary>入力値を0にしてサブコード01を送信する。</summary>
        public RelayCommand SubCode01WriteCommand { get; private set; }

        /// <summary>FORCE_COMMAND実行ボタンを押下した時、初速を読込み値にする設定と自動シーケンス走行のダイアログを表示。</summary>
        public RelayCommand ForceDefaultCommand { get; private set; }

        /// <summary>局番自動割当ダイアログを表示</summary>
        public RelayCommand AutoSlaveAdrCommand { get; private set; }

        /// <summary>リセットファクトリ（工場出荷時に戻す）</summary>
        public RelayCommand ResetFactoryCommand { get; private set; }
        #endregion

        #region コマンド実装

        /// <summary>全読込</summary>
        public RelayCommand AllReadCommand { get; private set; }
        #endregion


        #region コンストラクタ/デストラクタ

        /// <summary>コンストラクタ</summary>
        public TabOthersViewModel(Model.ICom com, IParameter param)
            : base(com, param)
        {
            #region インスタンス、コマンド定義、Observer登録
            // 有効状態監視Ovsrver登録
            _param.AddEnableObserver(OnEnableChanged);

            // Radix changes are routed to OnRadixChange, which relabels the unit and reformats all
            // four settings.
            _param.AddRadixObserver(OnRadixChange);

            // Sets the starting unit label from the radix in force at construction, because
            // OnRadixChange only runs on later changes.
            UnitText = _param.RadixHex ? Properties.Resources.String_Unit_Hex : Properties.Resources.String_Unit_Dec;

            // One entry per slave address from the minimum to the maximum inclusive. The entries
            // are always written in decimal, whatever the radix setting.
            for (byte i = ParameterNova.SLAVEAADR_MIN; i <= ParameterNova.SLAVEADDR_MAX; i++)
            {
                string str = i.ToString();
                SlaveAddrComboBox.Add(str);
            }
            // The start-address list begins at a different minimum than the slave-address list.
            // StartAdrSelectedIndex turns positions in this list into addresses with value + 2.
            for (byte i = ParameterNova.AUTOSLAVEAADR_MIN; i <= ParameterNova.SLAVEADDR_MAX; i++)
            {
                StartAdrComboBox.Add(i.ToString());
            }
            // Entry i sits at index i - 1, which matches the + 1 used in DeviceNumSelectedIndex.
            for (int i = 1; i <= ParameterNova.AUTOSLAVEAADR_DEVICENUM_MAX; i++)
            {
                string str = i.ToString();
                DeviceNumComboBox.Add(str);
            }
            // One entry per response-delay value from RES_DELAY_MIN to RES_DELAY_MAX inclusive.
            for (ushort i = ParameterNova.RES_DELAY_MIN; i <= ParameterNova.RES_DELAY_MAX; i++)
            {
                ResDelayComboBox.Add(i.ToString());
            }

            // 通信の各種設定のRead
            SlaveAddrReadCommand = new RelayCommand(async () =>
            {
                // The read is sent only when SetBusy returns true; otherwise the command does
                // nothing. The status from the read becomes the shared status.
                if (_param.SetBusy()) _param.Status = await ExecReadSlaveAddr();
            });
            SlaveAddrWriteCommand = new RelayCommand(async () =>
            {
                // Sends the SlaveAddr_W request as it stands, with whatever value the text or
                // index setters last put into its register.
                if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_SlaveAddr, ResPresetSingleReg<ParameterNova>>(_param.SlaveAddr_W)).Status;
            });

            BaudRateReadCommand = new RelayCommand(async () =>
            {
                if (_param.SetBusy()) _param.Status = await ExecReadBaudRate();
            });
            BaudRateWriteCommand = new RelayCommand(async () =>
            {
                if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_BaudRate, ResPresetSingleReg<ParameterNova>>(_param.BaudRate_W)).Status;
            });

            ParityReadCommand = new RelayCommand(async () =>
            {
                if (_param.SetBusy()) _param.Status = await ExecReadParity();
            });
            ParityWriteCommand = new RelayCommand(async () =>
            {
                if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_Parity, ResPresetSingleReg<ParameterNova>>(_param.Parity_W)).Status;
            });

            ResDelayReadCommand = new RelayCommand(async () =>
            {
                if (_param.SetBusy()) _param.Status = await ExecReadResDelay();
            });
            ResDelayWriteCommand = new RelayCommand(async () =>
            {
                if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_ResDelay, ResPresetSingleReg<ParameterNova>>(_param.ResDelay_W)).Status;
            });


            SubCode01WriteCommand = new RelayCommand(async () =>
            {
                // Both diagnostics registers are set only after SetBusy succeeds, so a rejected
                // press leaves the shared Diag request unchanged.
                if (_param.SetBusy())
                {
                    // Sub-code 1 with data 0 is written into the shared Diag request just before
                    // it is sent.
                    _param.Diag.TxSubCode.Rgst = 1;
                    _param.Diag.TxData.Rgst = 0;
                    _param.Status = (await _com.Send<ReqDiagnostics<ParameterNova>, ResDiagnostics<ParameterNova>>(_param.Diag)).Status;
                }
            });

            // FORCE_COMMAND実行ボタンを押下した時、初速を読込み値にする設定と自動シーケンス走行のダイアログを表示。
            ForceDefaultCommand = new RelayCommand(() =>
            {
                // Only posts a notification. Whichever recipient is registered for COMDEFAULT_SHOW
                // opens the dialog, so this view model never holds a reference to it.
                Messenger.Default.Send(new NotificationMessage(MessengerId.COMDEFAULT_SHOW));
            });
            // 局番自動割当ダイアログを表示
            AutoSlaveAdrCommand = new RelayCommand(() =>
            {
                Messenger.Default.Send(new NotificationMessage(MessengerId.AUTOSLAVEID_SHOW));
            });

            // リセットファクトリ（工場出荷時に戻す）
            ResetFactoryCommand = new RelayCommand(async () =>
            {
                // A modal confirmation must be accepted before anything is sent. DialogResult is a
                // nullable bool, so closing the dialog without a choice counts as no.
                DialogConfimationView diag = new DialogConfimationView(Properties.Resources.String_Util_FactoryReset);
                diag.ShowDialog();
                if (diag.DialogResult == true)
                {
                    if (_param.SetBusy())
                    {
                        // Periodic activity on the shared parameter is stopped before the
                        // factory-reset write goes out.
                        _param.StopPeriod();
                        _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_FactoryReset, ResPresetSingleReg<ParameterNova>>(_param.FactoryReset_W)).Status;
                    }
                }
            });

            // 全読込
            AllReadCommand = new RelayCommand(async () =>
            {
                // Reads the whole configuration block in one request instead of sending four
                // separate reads.
                if (_param.SetBusy()) _param.Status = await ExecReadAll();
            });
            #endregion
        }

        /// <summary>デストラクタ</summary>
        ~TabOthersViewModel()
        {
            // Removes the two observers that the constructor registered on the shared parameter
            // object.
            _param.RemoveEnableObserver(OnEnableChanged);
            _param.RemoveRadixObserver(OnRadixChange);
        }
        #endregion


        #region [通]読込

        /// <summary>通信の各種設定を読込む</summary>
        private async System.Threading.Tasks.Task<Model.Status> ExecReadSlaveAddr()
        {
            // The response data is taken whatever the status is. SetUi gets the status as well, so
            // it can tell a failed read from a good one.
            Model.Status status = (await _com.Send<ReqReadHoldReg<ParameterNova>, ResReadHoldReg<ParameterNova>>(_param.SlaveAddr_R)).Status;
            ushort[] data = _param.SlaveAddr_R.Response.Data;
            // Offset 0 because this request reads only the slave-address register.
            SetUi(status, _slaveAddr, _param.SlaveAddr_W.Request.SlaveAddr, data, 0);
            return status;
        }

        /// <summary>通信の各種設定を読込む</summary>
        private async System.Threading.Tasks.Task<Model.Status> ExecReadBaudRate()
        {
            Model.Status status = (await _com.Send<ReqReadHoldReg<ParameterNova>, ResReadHoldReg<ParameterNova>>(_param.BaudRate_R)).Status;
            ushort[] data = _param.BaudRate_R.Response.Data;
            SetUi(status, _baudRate, _param.BaudRate_W.Request.BaudRateIndex, data, 0);
            return status;
        }

        /// <summary>通信の各種設定を読込む</summary>
        private async System.Threading.Tasks.Task<Model.Status> ExecReadParity()
        {
            Model.Status status = (await _com.Send<ReqReadHoldReg<ParameterNova>, ResReadHoldReg<ParameterNova>>(_param.Parity_R)).Status;
            ushort[] data = _param.Parity_R.Response.Data;
            SetUi(status, _parity, _param.Parity_W.Request.ParityIndex, data, 0);
            return status;
        }

        /// <summary>通信の各種設定を読込む</summary>
        private async System.Threading.Tasks.Task<Model.Status> ExecReadResDelay()
        {
            Model.Status status = (await _com.Send<ReqReadHoldReg<ParameterNova>, ResReadHoldReg<ParameterNova>>(_param.ResDelay_R)).Status;
            ushort[] data = _param.ResDelay_R.Response.Data;
            SetUi(status, _resDelay, _param.ResDelay_W.Request.MsecIndex, data, 0);
            return status;
        }


        #endregion

        #region RelayCommand実装

        /// <summary>全読込</summary>        
        private async System.Threading.Tasks.Task<Model.Status> ExecReadAll()
        {
            // One read of the whole ModbusConfig block; each setting below is then picked out of
            // the same data array by its Reg offset.
            Model.Status status = (await _com.Send<ReqReadHoldReg<ParameterNova>, ResReadHoldReg<ParameterNova>>(_param.ModbusConfig_R)).Status;
            ushort[] data = _param.ModbusConfig_R.Response.Data;

            // The same status and data array are passed to all four SetUi calls, so a failed read
            // reaches every setting at once.
            SetUi(status, _slaveAddr, _param.SlaveAddr_W.Request.SlaveAddr, data, Reg.OFS_COM_SLAVE_ADDR);
            SetUi(status, _baudRate, _param.BaudRate_W.Request.BaudRateIndex, data, Reg.OFS_COM_BAUDRATE);
            SetUi(status, _parity, _param.Parity_W.Request.ParityIndex, data, Reg.OFS_COM_PARITY);
            SetUi(status, _resDelay, _param.ResDelay_W.Request.MsecIndex, data, Reg.OFS_COM_RES_DELAY);
            return status;
        }

        #endregion

        #region Observer実装

        private void OnRadixChange(object sender, bool hex)
        {
            // The unit label is updated first. Then each setting is reformatted against its own
            // write-request register, the same register its setters use.
            UnitText = (hex ? Properties.Resources.String_Unit_Hex : Properties.Resources.String_Unit_Dec);
            UpdateRadix(_slaveAddr, _param.SlaveAddr_W.Request.SlaveAddr, hex);
            UpdateRadix(_baudRate, _param.BaudRate_W.Request.BaudRateIndex, hex);
            UpdateRadix(_parity, _param.Parity_W.Request.ParityIndex, hex);
            UpdateRadix(_resDelay, _param.ResDelay_W.Request.MsecIndex, hex);
        }
        /// <summary>利用中、接続変更などで状態項目の有効、無効を設定する関数。</summary>
        private void OnEnableChanged(object obj, bool connected, byte slaveId)
        {
            // These strings must match the property names exactly, or bound controls will not
            // re-query their enabled state.
            RaisePropertyChanged("ReadIsEnable");
            RaisePropertyChanged("SlaveAddrWriteIsEnable");
            RaisePropertyChanged("BaudRateWriteIsEnable");
            RaisePropertyChanged("ParityWriteIsEnable");
            RaisePropertyChanged("ResDelayWriteIsEnable");
            RaisePropertyChanged("SubCode01WriteIsEnable");
            RaisePropertyChanged("ResetFactoryIsEnable");

            // Unlike the write-enable getters, which read _param.Connected, this flag takes the
            // connected value passed in with the notification.
            ForceDefaultIsEnable = connected;

            // Auto-assignment depends on the connection as well as on the two combo selections, so
            // it is recomputed here too.
            Update_AutoSlaveAdrIsEnable();
        }
        #endregion

        /// <summary>
        /// Static, so it can be called without an instance. It posts close notifications for the
        /// two dialogs that ForceDefaultCommand and AutoSlaveAdrCommand open.
        /// </summary>
        public static void Closed()
        {
            Messenger.Default.Send(new NotificationMessage(MessengerId.COMDEFAULT_CLOSE));
            Messenger.Default.Send(new NotificationMessage(MessengerId.AUTOSLAVEID_CLOSE));
        }
    }
}
