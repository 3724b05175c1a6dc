/*
 * This view model serves a product-info tab. It reads the model name, lot, serial number, firmware
 * version and two scratch-pad register blocks from a device through _com.Send, and it can write
 * the two scratch pads back. Every command sends only when _param.SetBusy() returns true, and it
 * stores the resulting status in _param.Status. A read turns the returned 16-bit registers into
 * one hex string per register, plus an ASCII string that stops at the first zero byte. Scratch-pad
 * text, whether typed or read, also fills the write request data in _param, so a write sends what
 * was encoded or read last. The write-enable and read-enable properties are recomputed and
 * re-announced whenever the connection-state observer registered in the constructor fires.
 */
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using Communicator.Model;
using Communicator.Parameter;
using Communicator.Model.Message.Pdu;
using Communicator.Util;
using GalaSoft.MvvmLight;

namespace Communicator.ViewModel
{
    public class TabProductInfoViewModel : ViewModelBaseEx
    {
        /// <summary>
        /// One hex string per register of the scratch pad, bound next to the decoded text. Each
        /// array is sized from its own Reg entry and is filled in place by the encode and read
        /// methods.
        /// </summary>
        public string[] ScratchPad1RgstText { get; set; } = new string[Reg.SCRATCH_PAD1.Num];
        private string _scratchPad1Text = "";
        /// <summary>
        /// Two ASCII characters fit in each 16-bit register, so this is the longest scratch-pad
        /// text that can be encoded. The same limit is applied to both pads.
        /// </summary>
        private readonly int TEXTLENGTH = Reg.SCRATCH_PAD1.Num * 2;
        public string[] ScratchPad2RgstText { get; set; } = new string[Reg.SCRATCH_PAD2.Num];
        private string _scratchPad2Text = "";
        public string[] ModelNameRgstText { get; set; } = new string[Reg.MODEL_NAME.Num];
        private string _modelNameText = "";
        public string[] LotRgstText { get; set; } = new string[Reg.LOT.Num];
        private string _lotText = "";
        public string[] SerialRgstText { get; set; } = new string[Reg.SERIAL.Num];
        private string _serialText = "";
        public string FWVerRgstText1 { get; set; } = "";
        public string FWVerRgstText2 { get; set; } = "";
        public string FWVerText { get; set; } = "";

        /// <summary>
        /// These flags are true after a successful encode or read and false after an overlong text
        /// or a failed read. Combined with _param.Connected, they decide whether the write buttons
        /// are enabled.
        /// </summary>
        private bool _scratchPad1Valid = false;
        private bool _scratchPad2Valid = false;
        /// <summary>
        /// Packs text into registers two characters at a time, with the first character in the high
        /// byte. For example, "ABC" gives 0x4142, then 0x4300, then zeros for the rest. Each char
        /// is cast to byte, so a character above 0xFF keeps only its low 8 bits. Empty text yields
        /// all-zero registers and returns true. The loop runs over SCRATCH_PAD1.Num registers for
        /// either pad.
        /// </summary>
        private bool UpdateScratchRgst(string[] rgstText, ushort[] rgst, string text)
        {
            if (text.Length <= TEXTLENGTH)
            {
                int j = 0;
                for (int i = 0; i < Reg.SCRATCH_PAD1.Num; i++)
                {
                    // Both characters of the pair exist, so the pair fills a whole register.
                    if ((j + 1) < text.Length)
                    {
                        rgst[i] = (ushort)(((byte)text[j] << 8) | (byte)text[j + 1]);
                    }
                    else if (j < text.Length)
                    {
                        // An odd-length text leaves its last character alone in the high byte, and
                        // the zero low byte ends the string when it is decoded on read-back.
                        rgst[i] = (ushort)((byte)text[j] << 8);

                    }
                    else
                    {
                        // Registers past the text are zero-filled, so stale bytes from an earlier
                        // longer text do not remain in the write request.
                        rgst[i] = 0;
                    }
                    rgstText[i] = rgst[i].ToHexString();
                    j += 2;
                }
                return true;
            }
            else
            {
                // Text that is too long clears the register data and shows ERRTEXT per register.
                // The return value is false, which disables the write button.
                for (int i = 0; i < Reg.SCRATCH_PAD1.Num; i++)
                {
                    rgst[i] = 0;
                    rgstText[i] = ERRTEXT;
                }
                return false;
            }
        }
        public string ScratchPad1Text
        {
            get { return _scratchPad1Text; }
            set
            {
                _scratchPad1Text = value;
                // Every change to the text re-encodes it straight into the write request's data,
                // so the write command sends whatever was encoded, or read, last.
                _scratchPad1Valid = UpdateScratchRgst(ScratchPad1RgstText, _param.ScratchPad1_W.Request.Data, _scratchPad1Text);
                RaisePropertyChanged("ScratchPad1Text");
                RaisePropertyChanged("ScratchPad1RgstText");
                RaisePropertyChanged("ScratchPad1WriteIsEnable");
            }
        }
        public string ScratchPad2Text
        {
            get { return _scratchPad2Text; }
            set
            {
                _scratchPad2Text = value;
                // Same encoding as pad 1, targeting the pad 2 write request and hex array.
                _scratchPad2Valid = UpdateScratchRgst(ScratchPad2RgstText, _param.ScratchPad2_W.Request.Data, _scratchPad2Text);
                RaisePropertyChanged("ScratchPad2Text");
                RaisePropertyChanged("ScratchPad2RgstText");
                RaisePropertyChanged("ScratchPad2WriteIsEnable");
            }
        }
        /// <summary>
        /// The model name, lot and serial setters raise no notification. Their displayed values
        /// change only through the read methods, which assign the backing field and raise the
        /// notification themselves.
        /// </summary>
        public string ModelNameText
        {
            get { return _modelNameText; }
            set { _modelNameText = value; }
        }
        public string LotText
        {
            get { return _lotText; }
            set { _lotText = value; }
        }
        public string SerialText
        {
            get { return _serialText; }
            set { _serialText = value; }
        }
        /// <summary>
        /// The getter is computed from the validity flag and the connection state, and the setter
        /// discards any value. The UI sees changes only through notifications from the text
        /// setters, the scratch-pad reads and OnEnableChanged.
        /// </summary>
        public bool ScratchPad1WriteIsEnable
        {
            get
            {
                return _scratchPad1Valid && _param.Connected;
            }
            set { }
        }
        public bool ScratchPad2WriteIsEnable
        {
            get
            {
                return _scratchPad2Valid && _param.Connected;
            }
            set { }
        }
        /// <summary>
        /// Mirrors _param.ReadIsEnable. OnEnableChanged is what prompts the UI to re-query it.
        /// </summary>
        public bool ReadIsEnable
        {
            get
            {
                return _param.ReadIsEnable;
            }
            set { }
        }
        public RelayCommand ScratchPad1ReadCommand { get; private set; }
        public RelayCommand ScratchPad2ReadCommand { get; private set; }
        public RelayCommand ScratchPad1WriteCommand { get; private set; }
        public RelayCommand ScratchPad2WriteCommand { get; private set; }
        public RelayCommand ModelNameReadCommand { get; private set; }
        public RelayCommand LotReadCommand { get; private set; }
        public RelayCommand SerialReadCommand { get; private set; }
        public RelayCommand FWVersionReadCommand { get; private set; }
        public RelayCommand AllReadCommand { get; private set; }

        /// <summary>
        /// Registers for connection-state changes and builds one command per read or write. Each
        /// command is an async lambda that sets _param.Status when it sends.
        /// </summary>
        public TabProductInfoViewModel(ICom com, IParameter param) : base(com, param)
            {   // シリアル通信状態変更通知を受け取る
            _param.AddEnableObserver(new Parameter.Parameter.EnableChanged(OnEnableChanged));

            // The command does not check _scratchPad1Valid itself. It sends the current contents
            // of _param.ScratchPad1_W, which the ScratchPad1Text setter or ExecReadScratchPad1
            // filled.
            ScratchPad1WriteCommand = new RelayCommand(async () =>
            {
                if (_param.SetBusy())
                {
                    // Only the status of the response is kept; the preset response carries no data
                    // used here.
                    _param.Status = (await _com.Send<ReqPresetMultiReg<ParameterNova>, ResPresetMultiReg<ParameterNova>>(_param.ScratchPad1_W)).Status;
                }
            });
            ScratchPad2WriteCommand = new RelayCommand(async () =>
            {
                if (_param.SetBusy())
                {
                    _param.Status = (await _com.Send<ReqPresetMultiReg<ParameterNova>, ResPresetMultiReg<ParameterNova>>(_param.ScratchPad2_W)).Status;
                }
            });
            ModelNameReadCommand = new RelayCommand(async () =>
            {
                if (_param.SetBusy())
                {
                    _param.Status = await ExecReadModelName();
                }
            });
            LotReadCommand = new RelayCommand(async () =>
            {
                if (_param.SetBusy())
                {
                    _param.Status = await ExecReadLot();
                }
            });
            SerialReadCommand = new RelayCommand(async () =>
            {
                if (_param.SetBusy())
                {
                    _param.Status = await ExecReadSerial();
                }
            });
            FWVersionReadCommand = new RelayCommand(async () =>
            {
                if (_param.SetBusy())
                {
                    _param.Status = await ExecReadFwVersion();
                }
            });
            ScratchPad1ReadCommand = new RelayCommand(async () =>
            {
                if (_param.SetBusy())
                {
                    _param.Status = await ExecReadScratchPad1();
                }
            });
            ScratchPad2ReadCommand = new RelayCommand(async () =>
            {
                if (_param.SetBusy())
                {
                    _param.Status = await ExecReadScratchPad2();
                }
            });
            // Reads model name, serial, lot, firmware version, scratch pad 1 and scratch pad 2 in
            // that order under a single SetBusy check. The sequence stops at the first non-ACK
            // result. For example, if the serial read fails, lot and every later read are not sent
            // and keep their old displays, and _param.Status becomes the serial read's status.
            AllReadCommand = new RelayCommand(async () =>
            {
                if (_param.SetBusy())
                {
                    var st = await ExecReadModelName();
                    if (st == Status.ACK)
                    {
                        st = await ExecReadSerial();
                    }
                    if (st == Status.ACK)
                    {
                        st = await ExecReadLot();
                    }
                    if (st == Status.ACK)
                    {
                        st = await ExecReadFwVersion();
                    }
                    if (st == Status.ACK)
                    {
                        st = await ExecReadScratchPad1();
                    }
                    if (st == Status.ACK)
                    {
                        st = await ExecReadScratchPad2();
                    }
                    _param.Status = st;
                }
            });
        }
        // デストラクタ
        ~TabProductInfoViewModel()
        {
        // Unregisters the handler with a new delegate built from the same method.
        _param.RemoveEnableObserver(new Parameter.Parameter.EnableChanged(OnEnableChanged));
        }

        // Read Model名レジスタ
        private async Task<Status> ExecReadModelName()
        {   // 注意
            //  プロジェクトのビルドオプションにC#5.0以降が必要

            //  Model名読み出しMODBUSリクエストのメッセージキューイング

            // Model名読み出し応答コールバックは「ParameterNova.ResReadInputReg_ModelName」が指定されているので
            // 読み出しレスポンスは「ParameterNova.ResReadInputReg_ModelName」がインスタンスされる

            var st = (await _com.Send<ReqReadInputReg<ParameterNova>, ParameterNova.ResReadInputReg_ModelName>(_param.ModelName_R)).Status;
            // STATUSはレスポンスから転記されている

            // レスポンス受信状態を判定
            // (1) ACK時
            if (st == Status.ACK)
            {
                // Each register becomes a hex string, and then its high and low bytes are appended
                // as ASCII through SetChar. The first zero byte sets endText, so every later byte
                // is skipped even if it is nonzero. For example, 0x4142 then 0x4300 gives "ABC".
                bool endText = false;
                // The backing field is cleared and built directly, so no setter logic runs while
                // characters are appended.
                _modelNameText = "";
                // Data is filled by the ResReadInputReg_ModelName response type named in the Send
                // call.
                var inp = _param.ModelName_R.Response.Data;
                for (int i = 0; i < Reg.MODEL_NAME.Num; i++)
                {
                    ModelNameRgstText[i] = inp[i].ToHexString();
                    SetChar(ref endText, ref _modelNameText, inp[i].h());
                    SetChar(ref endText, ref _modelNameText, inp[i].l());
                }
            }
            // (2) ACK異常時
            else
            {
                // On any non-ACK status, every register display and the text show ERRTEXT instead
                // of keeping earlier values.
                for (int i = 0; i < Reg.MODEL_NAME.Num; i++)
                {
                    ModelNameRgstText[i] = ERRTEXT;
                }
                _modelNameText = ERRTEXT;
            }
            // Notifications are raised on both paths because the arrays are changed in place and
            // the text was written to its field.
            RaisePropertyChanged("ModelNameRgstText");
            RaisePropertyChanged("ModelNameText");
            return st;
        }

        // Read Lotレジスタ
        private async Task<Status> ExecReadLot()
        {   // 注意
            //  プロジェクトのビルドオプションにC#5.0以降が必要

            //  Lot読み出しMODBUSリクエストのメッセージキューイング

            // Lot読み出し応答コールバックは「ParameterNova.ResReadInputReg_Lot」が指定されているので
            // 読み出しレスポンスは「ParameterNova.ResReadInputReg_Lot」がインスタンスされる

            var st = (await _com.Send<ReqReadInputReg<ParameterNova>, ParameterNova.ResReadInputReg_Lot>(_param.Lot_R)).Status;
            // STATUSはレスポンスから転記されている

            // レスポンス受信状態を判定
            // (1) ACK時
            if (st == Status.ACK)
            {
                // Same decoding as the model name: hex per register, and ASCII up to the first
                // zero byte.
                bool endText = false;
                _lotText = "";
                var inp = _param.Lot_R.Response.Data;
                for (int i = 0; i < Reg.LOT.Num; i++)
                {
                    LotRgstText[i] = inp[i].ToHexString();
                    SetChar(ref endText, ref _lotText, inp[i].h());
                    SetChar(ref endText, ref _lotText, inp[i].l());
                }
            }
            // (2) ACK異常時
            else
            {
                // A failed lot read replaces all lot displays with ERRTEXT.
                for (int i = 0; i < Reg.LOT.Num; i++)
                {
                    LotRgstText[i] = ERRTEXT;
                }
                _lotText = ERRTEXT;
            }
            RaisePropertyChanged("LotRgstText");
            RaisePropertyChanged("LotText");
            return st;
        }

        // Read Serialレジスタ
        private async Task<Status> ExecReadSerial()
        {   // 注意
            //  プロジェクトのビルドオプションにC#5.0以降が必要

            //  Serial-No.読み出しMODBUSリクエストのメッセージキューイング

            // Serial-No.読み出し応答コールバックは「ParameterNova.ResReadInputReg_Serial」が指定されているので
            // 読み出しレスポンスは「ParameterNova.ResReadInputReg_Serial」がインスタンスされる

            var st = (await _com.Send<ReqReadInputReg<ParameterNova>, ParameterNova.ResReadInputReg_Serial>(_param.Serial_R)).Status;
            // STATUSはレスポンスから転記されている

            // レスポンス受信状態を判定
            // (1) ACK時
            if (st == Status.ACK)
            {
                // Same decoding as the model name, applied to the serial-number registers.
                bool endText = false;
                _serialText = "";
                var inp = _param.Serial_R.Response.Data;
                for (int i = 0; i < Reg.SERIAL.Num; i++)
                {
                    SerialRgstText[i] = inp[i].ToHexString();
                    SetChar(ref endText, ref _serialText, inp[i].h());
                    SetChar(ref endText, ref _serialText, inp[i].l());
                }
            }
            // (2) ACK異常時
            else
            {
                // A failed serial read replaces all serial displays with ERRTEXT.
                for (int i = 0; i < Reg.SERIAL.Num; i++)
                {
                    SerialRgstText[i] = ERRTEXT;
                }
                _serialText = ERRTEXT;
            }
            RaisePropertyChanged("SerialRgstText");
            RaisePropertyChanged("SerialText");
            return st;
        }

        // Read FWバージョンレジスタ
        private async Task<Status> ExecReadFwVersion()
        {   // 注意
            //  プロジェクトのビルドオプションにC#5.0以降が必要

            //  FWバージョン読み出しMODBUSリクエストのメッセージキューイング

            // FWバージョン読み出し応答コールバックは「ParameterNova.ResReadInputReg_SystemVer」が指定されているので
            // 読み出しレスポンスは「ParameterNova.ResReadInputReg_SystemVer」がインスタンスされる

            var st = (await _com.Send<ReqReadInputReg<ParameterNova>, ParameterNova.ResReadInputReg_SystemVer>(_param.SystemVer_R)).Status;
            // STATUSはレスポンスから転記されている

            // レスポンス受信状態を判定
            // (1) ACK時
            if (st == Status.ACK)
            {
                // The ResReadInputReg_SystemVer response exposes the version already decoded as
                // two registers and a string, so no byte-by-byte decoding is done here.
                var systemVer = _param.SystemVer_R.Response.SystemVer;
                FWVerRgstText1 = systemVer.Rgst1.ToHexString();
                FWVerRgstText2 = systemVer.Rgst2.ToHexString();
                FWVerText = systemVer.Str;
            }
            // (2) ACK異常時
            else
            {
                // The firmware-version displays fall back to ERRTEXT on any non-ACK status.
                FWVerRgstText1 = ERRTEXT;
                FWVerRgstText2 = ERRTEXT;
                FWVerText = ERRTEXT;
            }
            // These are plain auto-properties with no notification of their own, so changes are
            // announced here on both paths.
            RaisePropertyChanged("FWVerRgstText1");
            RaisePropertyChanged("FWVerRgstText2");
            RaisePropertyChanged("FWVerText");
            return st;
        }

        // Read SCRATCH-PAD1レジスタ
        private async Task<Status> ExecReadScratchPad1()
        {   // 注意
            //  プロジェクトのビルドオプションにC#5.0以降が必要

            //  SCRATCH-PAD1_R読み出しMODBUSリクエストのメッセージキューイング

            // SCRATCH-PAD1_R読み出し応答コールバックは「ResReadHoldReg」が指定されているので
            // 読み出しレスポンスは「ResReadHoldReg」がインスタンスされる

            var st = (await _com.Send<ReqReadHoldReg<ParameterNova>, ResReadHoldReg<ParameterNova>>(_param.ScratchPad1_R)).Status;
            // STATUSはResReadHoldRegレスポンスから転記されている

            // レスポンス受信状態を判定
            // (1) ACK時
            if (st == Status.ACK)
            {
                // Writes the backing field rather than ScratchPad1Text, so UpdateScratchRgst does
                // not run during the read.
                _scratchPad1Text = "";
                var inp = _param.ScratchPad1_R.Response.Data;
                bool endText = false;
                for (int i = 0; i < Reg.SCRATCH_PAD1.Num; i++)
                {
                    ScratchPad1RgstText[i] = inp[i].ToHexString();
                    // The raw registers are copied into the write request, including bytes after
                    // the first zero. A later write therefore sends back exactly what was read
                    // until the user edits the text.
                    _param.ScratchPad1_W.Request.Data[i] = inp[i];
                    SetChar(ref endText, ref _scratchPad1Text, inp[i].h());
                    SetChar(ref endText, ref _scratchPad1Text, inp[i].l());
                }
                // A successful read marks the pad writable regardless of the decoded text length.
                _scratchPad1Valid = true;
            }
            // (2) ACK異常時
            else
            {
                for (int i = 0; i < Reg.SCRATCH_PAD1.Num; i++)
                {
                    ScratchPad1RgstText[i] = ERRTEXT;
                }
                _scratchPad1Text = ERRTEXT;
                // The write request data is left as it was; only the flag disables writing.
                _scratchPad1Valid = false;
            }
            RaisePropertyChanged("ScratchPad1RgstText");
            RaisePropertyChanged("ScratchPad1Text");
            RaisePropertyChanged("ScratchPad1WriteIsEnable");
            return st;
        }

        // セット文字
        private void SetChar(ref bool endText, ref string str, byte data)
        {
            // (1) 文字列の終端
            // 文字データ=NULLの場合
            if (data == 0) endText = true;

            // (2) 文字列の格納
            // 文字列の終端で無い場合
            if (endText == false) str += data.ToAscii();
        }

        // Read SCRATCH-PAD2レジスタ
        private async Task<Status> ExecReadScratchPad2()
        {   // 注意
            //  プロジェクトのビルドオプションにC#5.0以降が必要

            //  SCRATCH-PAD2_R読み出しMODBUSリクエストのメッセージキューイング

            // SCRATCH-PAD2_R読み出し応答コールバックは「ResReadHoldReg」が指定されているので
            // 読み出しレスポンスは「ResReadHoldReg」がインスタンスされる

            var st = (await _com.Send<ReqReadHoldReg<ParameterNova>, ResReadHoldReg<ParameterNova>>(_param.ScratchPad2_R)).Status;
            // STATUSはResReadHoldRegレスポンスから転記されている

            // レスポンス受信状態を判定
            // (1) ACK時
            if (st == Status.ACK)
            {
                // Same as ExecReadScratchPad1: the field is set directly, and the raw registers
                // are mirrored into the pad 2 write request.
                _scratchPad2Text = "";
                var inp = _param.ScratchPad2_R.Response.Data;
                bool endText = false;
                for (int i = 0; i < Reg.SCRATCH_PAD2.Num; i++)
                {
                    ScratchPad2RgstText[i] = inp[i].ToHexString();
                    _param.ScratchPad2_W.Request.Data[i] = inp[i];
                    SetChar(ref endText, ref _scratchPad2Text, inp[i].h());
                    SetChar(ref endText, ref _scratchPad2Text, inp[i].l());
                }
                // A successful read enables the pad 2 write if the device is also connected.
                _scratchPad2Valid = true;
            }
            // (2) ACK異常時
            else
            {
                for (int i = 0; i < Reg.SCRATCH_PAD2.Num; i++)
                {
                    ScratchPad2RgstText[i] = ERRTEXT;
                }
                _scratchPad2Text = ERRTEXT;
                // A failed read leaves the write request data unchanged and only disables the
                // write.
                _scratchPad2Valid = false;
            }
            RaisePropertyChanged("ScratchPad2RgstText");
            RaisePropertyChanged("ScratchPad2Text");
            RaisePropertyChanged("ScratchPad2WriteIsEnable");
            return st;
        }

        // シリアラズ通信状態変更通知
        private void OnEnableChanged(object sender, bool connected, byte slaveId)
        {
            // The sender, connected and slaveId arguments are ignored. The handler just tells the
            // UI to re-query the three enable properties, whose getters read the current state
            // from _param.
            RaisePropertyChanged("ReadIsEnable");
            RaisePropertyChanged("ScratchPad1WriteIsEnable");
            RaisePropertyChanged("ScratchPad2WriteIsEnable");
        }

    }
}
