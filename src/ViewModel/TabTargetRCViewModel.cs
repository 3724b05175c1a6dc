/*
 * Backs a tab of register settings for a device reached through _com, keeping each setting as a UI
 * holder paired with a field of a write request held in _param. Edits from the view go through
 * property setters into those request fields. Write commands send the whole write request. Read
 * commands send a holding-register read and push the returned words back into the holders and
 * request fields. Every command first calls _param.SetBusy, sends nothing when it returns false,
 * and otherwise stores the reply status in _param.Status. Observers registered in the constructor
 * refresh the write-enable flags on connection change, re-format all texts on radix change, and
 * toggle the CV/CC value boxes on rating change.
 */
using Communicator.Model;
using Communicator.Model.Message.Pdu;
using Communicator.Parameter;
using static Communicator.Parameter.Value;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media;
using GalaSoft.MvvmLight.Command;
using Communicator.Properties;

namespace Communicator.ViewModel
{
    public class TabTargetRCViewModel : ViewModelBaseEx
    {
        /// <summary>
        /// Starts with the hex unit label; the constructor immediately replaces it according to
        /// _param.RadixHex, and OnRadixChange keeps it in step afterwards.
        /// </summary>
        private string _unitText = Resources.String_Unit_Hex;
        public string UnitText { get { return _unitText; } set { Set(ref _unitText, value); } }

        /// <summary>
        /// Backs ComTargetCvRgstTextColor; set to BLACK in the constructor and again at the start
        /// of each ComTargetCv read.
        /// </summary>
        private Brush _debug;
        /// <summary>
        /// The empty setter discards any value; the getter always reads _param.ReadIsEnable, and
        /// OnEnableChanged raises the notification that makes the view query it again.
        /// </summary>
        public bool ReadIsEnable { get => _param.ReadIsEnable; set { } }
        /// <summary>
        /// Holder for the CV target source; the three strings are the names of the register-text,
        /// selected-index and write-enable properties below that read from it.
        /// </summary>
        UiIndex _targetCvSource = new UiIndex("TargetCvSourceRgstText", "TargetCvSourceSelectedIndex", "TargetCvSourceWriteIsEnable");
        public Brush ComTargetCvRgstTextColor { get => _debug; set => Set(ref _debug, value); }

        /// <summary>
        /// Register text as typed or read; the setter hands the text, the Source field of the CV
        /// source write request and the current radix to SetRgst, so the request sent by
        /// TargetCvSourceWriteCommand follows what is edited here.
        /// </summary>
        public string TargetCvSourceRgstText
        {
            get { return _targetCvSource.RgstText; }
            set { SetRgst(_targetCvSource, _param.TargetCvSource_W.Request.Source, value, _param.RadixHex); }
        }

        /// <summary>
        /// Selected combo entry for the same register; passes through SetIndex with the same
        /// request field, so either the text box or the combo can change the value that gets
        /// written.
        /// </summary>
        public int TargetCvSourceSelectedIndex
        {
            get { return _targetCvSource.Index; }
            set { SetIndex(_targetCvSource, _param.TargetCvSource_W.Request.Source, value, _param.RadixHex); }
        }
        /// <summary>
        /// Computed on every read: true only when the holder reports enabled and _param says the
        /// link is connected; the setter is empty, so changes reach the view only through
        /// OnEnableChanged.
        /// </summary>
        public bool TargetCvSourceWriteIsEnable { get => _targetCvSource.Enable && _param.Connected; set { } }


        /// <summary>
        /// Same three-property pattern as the CV source, bound to the Source field of the CC source
        /// write request.
        /// </summary>
        UiIndex _targetCcSource = new UiIndex("TargetCcSourceRgstText", "TargetCcSourceSelectedIndex", "TargetCcSourceWriteIsEnable");

        public string TargetCcSourceRgstText
        {
            get { return _targetCcSource.RgstText; }
            set { SetRgst(_targetCcSource, _param.TargetCcSource_W.Request.Source, value, _param.RadixHex); }
        }

        public int TargetCcSourceSelectedIndex
        {
            get { return _targetCcSource.Index; }
            set { SetIndex(_targetCcSource, _param.TargetCcSource_W.Request.Source, value, _param.RadixHex); }
        }
        public bool TargetCcSourceWriteIsEnable { get => _targetCcSource.Enable && _param.Connected; set { } }

        /// <summary>
        /// Backs ComTargetCvTextIsEnable, which OnRatedChanged sets from the rated-voltage flag.
        /// </summary>
        private bool _comTargetCvTextIsEnable;

        /// <summary>
        /// Text holder rather than index holder: its second property is free value text handled by
        /// SetValue instead of a combo index.
        /// </summary>
        UiText _comTargetCv = new UiText("ComTargetCvRgstText", "ComTargetCvText", "ComTargetCvWriteIsEnable");

        public string ComTargetCvRgstText
        {
            get { return _comTargetCv.RgstText; }
            // Register text for the CV communication target; goes through SetRgst on the Param
            // field of its write request.
            set { SetRgst(_comTargetCv, _param.ComTargetCv_W.Request.Param, value, _param.RadixHex); }
        }

        /// <summary>
        /// Value entry for the communication CV target; SetValue receives the same request
        /// parameter as the register text setter, so both entries feed one field.
        /// </summary>
        public string ComTargetCvText
        {
            get { return _comTargetCv.ValueText; }
            set { SetValue(_comTargetCv, _param.ComTargetCv_W.Request.Param,  value, _param.RadixHex); }
        }
        public bool ComTargetCvWriteIsEnable { get => _comTargetCv.Enable && _param.Connected; set { } }
        /// <summary>
        /// Set only by OnRatedChanged from the voltage flag; it does not enter into
        /// ComTargetCvWriteIsEnable.
        /// </summary>
        public bool ComTargetCvTextIsEnable { get => _comTargetCvTextIsEnable; set => Set(ref _comTargetCvTextIsEnable, value); }

        private bool _comTargetCcTextIsEnable;

        /// <summary>
        /// Mirror of the CV target holder for the CC target, whose value box follows the
        /// rated-current flag.
        /// </summary>
        UiText _comTargetCc = new UiText("ComTargetCcRgstText", "ComTargetCcText", "ComTargetCcWriteIsEnable");

        public string ComTargetCcRgstText
        {
            get { return _comTargetCc.RgstText; }
            set { SetRgst(_comTargetCc, _param.ComTargetCc_W.Request.Param,  value, _param.RadixHex); }
        }

        public string ComTargetCcText
        {
            get { return _comTargetCc.ValueText; }
            set { SetValue(_comTargetCc, _param.ComTargetCc_W.Request.Param, value, _param.RadixHex); }
        }
        public bool ComTargetCcWriteIsEnable { get => _comTargetCc.Enable && _param.Connected; set { } }
        public bool ComTargetCcTextIsEnable { get => _comTargetCcTextIsEnable; set => Set(ref _comTargetCcTextIsEnable, value); }

        /// <summary>
        /// Holder with two boolean property names instead of one index property; RCOn and RCOff
        /// below are the two views of its index.
        /// </summary>
        UiIndex _rcOnOff = new UiIndex("RCOnOffRgstText", "RCOn", "RCOff", "RCOnOffWriteIsEnable");

        public string RCOnOffRgstText
        {
            get { return _rcOnOff.RgstText; }
            // RC on/off register text goes to the Cnt field of the RC on write request.
            set { SetRgst(_rcOnOff, _param.RcOn_W.Request.Cnt, value, _param.RadixHex); }
        }

        /// <summary>
        /// True when the index is 1; RCOff covers index 0, so any other index leaves both false.
        /// </summary>
        public bool RCOn
        {
            get { return _rcOnOff.Index == 1; }
            // Only a true value acts; the false that a radio group assigns to the button being
            // cleared is ignored, so one click writes exactly one index. Setting RCOn to true runs
            // SetIndex with 1.
            set { if (value) SetIndex(_rcOnOff, _param.RcOn_W.Request.Cnt, 1, _param.RadixHex); }
        }

        public bool RCOff
        {
            get { return _rcOnOff.Index == 0; }
            // Selecting this option runs SetIndex with 0 on the same Cnt field.
            set { if (value) SetIndex(_rcOnOff, _param.RcOn_W.Request.Cnt, 0, _param.RadixHex); }
        }
        public bool RCOnOffWriteIsEnable { get => _rcOnOff.Enable && _param.Connected; set { } }

        /// <summary>
        /// Same text-plus-combo pattern, bound to the Mode field of the RC source write request.
        /// </summary>
        UiIndex _rcSource = new UiIndex("RCSourceRgstText", "RCSourceSelectedIndex", "RCSourceWriteIsEnable");

        public string RCSourceRgstText
        {
            get { return _rcSource.RgstText; }
            set { SetRgst(_rcSource, _param.RcSource_W.Request.Mode, value, _param.RadixHex); }
        }

        public int RCSourceSelectedIndex
        {
            get { return _rcSource.Index; }
            set { SetIndex(_rcSource, _param.RcSource_W.Request.Mode, value, _param.RadixHex); }
        }
        public bool RCSourceWriteIsEnable { get => _rcSource.Enable && _param.Connected; set { } }

        /// <summary>
        /// Two-option holder like _rcOnOff; Volatile maps to index 0 and NonVolatile to index 1 of
        /// the save-mode field.
        /// </summary>
        UiIndex _comCntSave = new UiIndex("ComCntSaveRgstText", "Volatile", "NonVolatile", "ComCntSaveWriteIsEnable");

        public string ComCntSaveRgstText
        {
            get { return _comCntSave.RgstText; }
            set { SetRgst(_comCntSave, _param.ComCntSave_W.Request.Mode, value, _param.RadixHex); }
        }

        public bool Volatile
        {
            // Acts only on true, writing index 0; the getter reads back true only while the index
            // is 0.
            set { if (value) SetIndex(_comCntSave, _param.ComCntSave_W.Request.Mode, 0, _param.RadixHex); }
            get { return _comCntSave.Index == 0; }
        }

        public bool NonVolatile
        {
            // Selecting non-volatile writes index 1; false is ignored as with the other radio
            // pairs.
            set { if (value) SetIndex(_comCntSave, _param.ComCntSave_W.Request.Mode, 1, _param.RadixHex); }
            get { return _comCntSave.Index == 1; }
        }
        public bool ComCntSaveWriteIsEnable { get => _comCntSave.Enable && _param.Connected; set { } }

        /// <summary>
        /// Combo-backed holder for the chattering count; its entries are the strings "0" up to
        /// ParameterNova.CHATTER_MAX_MS built in the constructor.
        /// </summary>
        UiIndex _chatteringCount = new UiIndex("ChatteringCountRgstText", "ChatteringCountIndex", "ChatteringCountWriteIsEnable");

        public string ChatteringCountRgstText
        {
            get { return _chatteringCount.RgstText; }
            set { SetRgst(_chatteringCount, _param.ChatteringCount_W.Request.Count, value, _param.RadixHex); }
        }

        public int ChatteringCountIndex
        {
            get { return _chatteringCount.Index; }
            set { SetIndex(_chatteringCount, _param.ChatteringCount_W.Request.Count, value, _param.RadixHex); }
        }
        public bool ChatteringCountWriteIsEnable { get => _chatteringCount.Enable && _param.Connected; set { } }

        /// <summary>
        /// Text holder given four names, the two middle ones being the NormalLogic and InverseLogic
        /// radio properties rather than a value text.
        /// </summary>
        UiText _inverseLogic = new UiText("InverseLogicRgstText", "NormalLogic", "InverseLogic", "InverseLogicWriteIsEnable");

        public string InverseLogicRgstText
        {
            get { return _inverseLogic.RgstText; }
            // Typed register text reaches the same Param whose InvLogic flag the two radio setters
            // below change.
            set { SetRgst(_inverseLogic, _param.RcInvLogic_W.Request.Param, value, _param.RadixHex); }
        }

        public bool NormalLogic
        {
            // Both radio getters read the request parameter directly, not the holder: when
            // RgstValid is false neither NormalLogic nor InverseLogic shows as checked.
            get { return _param.RcInvLogic_W.Request.Param.RgstValid && !_param.RcInvLogic_W.Request.Param.InvLogic; }
            // Selecting normal logic clears InvLogic, rebuilds the register text from the
            // parameter in the current radix, enables the write button, then raises the holder's
            // notifications; the text is built after the flag so it shows the new value.
            set { if (value) {
                    _param.RcInvLogic_W.Request.Param.InvLogic = false;
                    _inverseLogic.RgstText = _param.RcInvLogic_W.Request.Param.ToRgstString(_param.RadixHex);
                    _inverseLogic.Enable = true;
                    RisePropertyChanged(_inverseLogic);
                }}
        }

        public bool InverseLogic
        {
            get { return _param.RcInvLogic_W.Request.Param.RgstValid && _param.RcInvLogic_W.Request.Param.InvLogic; }
            // Mirror of NormalLogic with InvLogic set to true; a false assignment does nothing.
            set { if (value) {
                    _param.RcInvLogic_W.Request.Param.InvLogic = true;
                    _inverseLogic.RgstText = _param.RcInvLogic_W.Request.Param.ToRgstString(_param.RadixHex);
                    _inverseLogic.Enable = true;
                    RisePropertyChanged(_inverseLogic);
                }}
        }
        public bool InverseLogicWriteIsEnable { get => _inverseLogic.Enable && _param.Connected; set { } }
        /// <summary>
        /// The four slew-rate holders share one pattern: register text and combo index both feed
        /// the RiseTime field of their own write request, including the two change-response
        /// requests.
        /// </summary>
        UiIndex _targetVoRiseTime = new UiIndex("TargetVoRiseTimeRgstText", "TargetVoRiseTimeIndex", "TargetVoRiseTimeWriteIsEnable");

        public string TargetVoRiseTimeRgstText
        {
            get { return _targetVoRiseTime.RgstText; }
            set { SetRgst(_targetVoRiseTime, _param.SlewRateRiseVo_W.Request.RiseTime, value, _param.RadixHex); }
        }

        public int TargetVoRiseTimeIndex
        {
            get { return _targetVoRiseTime.Index; }
            set { SetIndex(_targetVoRiseTime, _param.SlewRateRiseVo_W.Request.RiseTime, value, _param.RadixHex); }
        }
        public bool TargetVoRiseTimeWriteIsEnable { get => _targetVoRiseTime.Enable && _param.Connected; set { } }

        UiIndex _targetIoRiseTime = new UiIndex("TargetIoRiseTimeRgstText", "TargetIoRiseTimeIndex", "TargetIoRiseTimeWriteIsEnable");

        public string TargetIoRiseTimeRgstText
        {
            get { return _targetIoRiseTime.RgstText; }
            set { SetRgst(_targetIoRiseTime, _param.SlewRateRiseIo_W.Request.RiseTime, value, _param.RadixHex); }
        }

        public int TargetIoRiseTimeIndex
        {
            get { return _targetIoRiseTime.Index; }
            set { SetIndex(_targetIoRiseTime, _param.SlewRateRiseIo_W.Request.RiseTime, value, _param.RadixHex); }
        }
        public bool TargetIoRiseTimeWriteIsEnable { get => _targetIoRiseTime.Enable && _param.Connected; set { } }

        UiIndex _targetVoChangeResponse = new UiIndex("TargetVoChangeResponseRgstText", "TargetVoChangeResponseIndex", "TargetVoChangeResponseWriteIsEnable");

        public string TargetVoChangeResponseRgstText
        {
            get { return _targetVoChangeResponse.RgstText; }
            set { SetRgst(_targetVoChangeResponse, _param.SlewRateRspVo_W.Request.RiseTime, value, _param.RadixHex); }
        }

        public int TargetVoChangeResponseIndex
        {
            get { return _targetVoChangeResponse.Index; }
            set { SetIndex(_targetVoChangeResponse, _param.SlewRateRspVo_W.Request.RiseTime, value, _param.RadixHex); }
        }
        public bool TargetVoChangeResponseWriteIsEnable { get => _targetVoChangeResponse.Enable && _param.Connected; set { } }

        UiIndex _targetIoChangeResponse = new UiIndex("TargetIoChangeResponseRgstText", "TargetIoChangeResponseIndex", "TargetIoChangeResponseWriteIsEnable");

        public string TargetIoChangeResponseRgstText
        {
            get { return _targetIoChangeResponse.RgstText; }
            set { SetRgst(_targetIoChangeResponse, _param.SlewRateRspIo_W.Request.RiseTime, value, _param.RadixHex); }
        }

        public int TargetIoChangeResponseIndex
        {
            get { return _targetIoChangeResponse.Index; }
            set { SetIndex(_targetIoChangeResponse, _param.SlewRateRspIo_W.Request.RiseTime, value, _param.RadixHex); }
        }
        public bool TargetIoChangeResponseWriteIsEnable { get => _targetIoChangeResponse.Enable && _param.Connected; set { } }

        /// <summary>
        /// Filled once in the constructor; the four slew-rate lists hold the same entries, one per
        /// index from 0 to ParameterNova.RISETIME_INDEX_MAX.
        /// </summary>
        public List<string> TargetVoRiseTimeComboBox { get; } = new List<string>();
        public List<string> TargetIoRiseTimeComboBox { get; } = new List<string>();
        public List<string> TargetVoChangeResponseComboBox { get; } = new List<string>();
        public List<string> TargetIoChangeResponseComboBox { get; } = new List<string>();

        public List<string> ChatteringCountComboBox { get; } = new List<string>();

        /// <summary>
        /// Created in the constructor; each Read or Write pair targets one setting, and
        /// AllReadCommand refreshes the whole tab.
        /// </summary>
        public RelayCommand TargetCvSourceReadCommand { get; private set; }
        public RelayCommand TargetCcSourceReadCommand { get; private set; }
        public RelayCommand TargetCvSourceWriteCommand { get; private set; }
        public RelayCommand TargetCcSourceWriteCommand { get; private set; }
        public RelayCommand ComTargetCvReadCommand { get; private set; }
        public RelayCommand ComTargetCcReadCommand { get; private set; }
        public RelayCommand ComTargetCvWriteCommand { get; private set; }
        public RelayCommand ComTargetCcWriteCommand { get; private set; }
        public RelayCommand RCSourceReadCommand { get; private set; }
        public RelayCommand RCSourceWriteCommand { get; private set; }
        public RelayCommand RCOnOffReadCommand { get; private set; }
        public RelayCommand RCOnOffWriteCommand { get; private set; }
        public RelayCommand ComCntSaveReadCommand { get; private set; }
        public RelayCommand ComCntSaveWriteCommand { get; private set; }
        public RelayCommand ChatteringCountReadCommand { get; private set; }
        public RelayCommand ChatteringCountWriteCommand { get; private set; }
        public RelayCommand InverseLogicReadCommand { get; private set; }
        public RelayCommand InverseLogicWriteCommand { get; private set; }
        public RelayCommand TargetVoRiseTimeReadCommand { get; private set; }
        public RelayCommand TargetVoRiseTimeWriteCommand { get; private set; }
        public RelayCommand TargetIoRiseTimeReadCommand { get; private set; }
        public RelayCommand TargetIoRiseTimeWriteCommand { get; private set; }
        public RelayCommand TargetVoChangeResponseReadCommand { get; private set; }
        public RelayCommand TargetVoChangeResponseWriteCommand { get; private set; }
        public RelayCommand TargetIoChangeResponseReadCommand { get; private set; }
        public RelayCommand TargetIoChangeResponseWriteCommand { get; private set; }
        public RelayCommand AllReadCommand { get; private set; }

        /// <summary>
        /// Registers the three observers on _param, sets the unit label, fills the combo lists,
        /// then creates every command.
        /// </summary>
        public TabTargetRCViewModel(ICom com, IParameter param) : base(com, param)
        {
            // Written to the field directly, so no change notification is raised during
            // construction.
            _debug = BLACK;
            _param.AddEnableObserver(OnEnableChanged);
            _param.AddRatedObserver(OnRatedChanged);
            _param.AddRadixObserver(OnRadixChange);
            UnitText = _param.RadixHex ? Resources.String_Unit_Hex : Resources.String_Unit_Dec;
            // Bounds are inclusive: with a maximum of 3 each list gets "0", "1", "2" and "3", so a
            // list position equals the value it shows.
            for (int i = 0; i <= ParameterNova.RISETIME_INDEX_MAX; i++) {
                TargetVoRiseTimeComboBox.Add(i.ToString());
                TargetIoRiseTimeComboBox.Add(i.ToString());
                TargetVoChangeResponseComboBox.Add(i.ToString());
                TargetIoChangeResponseComboBox.Add(i.ToString());
            }
            for (int i = 0; i <= ParameterNova.CHATTER_MAX_MS; i++) {
                ChatteringCountComboBox.Add(i.ToString());
            }

            // Write commands send the write request object whose fields the property setters have
            // been editing, so a write sends whatever the view last set, whether typed or read
            // back.
            TargetCvSourceWriteCommand = new RelayCommand(async () => {
                if(_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_TargetCvSource, ResPresetSingleReg<ParameterNova>>( _param.TargetCvSource_W)).Status;
            });
            TargetCcSourceWriteCommand = new RelayCommand(async () => {
                if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_TargetCcSource, ResPresetSingleReg<ParameterNova>>( _param.TargetCcSource_W)).Status;
            });
            ComTargetCvWriteCommand = new RelayCommand(async () => {
                if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_ComTargetCv, ResPresetSingleReg<ParameterNova>>( _param.ComTargetCv_W)).Status;
            });
            ComTargetCcWriteCommand = new RelayCommand(async () => {
                if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_ComTargetCc, ResPresetSingleReg<ParameterNova>>( _param.ComTargetCc_W)).Status;
            });

            // Read commands wrap the Exec methods below, which update the holders before the
            // status is stored in _param.Status.
            TargetCvSourceReadCommand = new RelayCommand(async () => {
                if (_param.SetBusy()) _param.Status = await ExecReadTargetCvSource();
            });
            TargetCcSourceReadCommand = new RelayCommand(async () => {
                if (_param.SetBusy()) _param.Status = await ExecReadTargetCcSource();
            });
            // Resets the register text color to black before the read; among the reads only the CV
            // communication target does this.
            ComTargetCvReadCommand = new RelayCommand(async () => {
                if (_param.SetBusy()) {
                    ComTargetCvRgstTextColor = BLACK;
                    _param.Status = await ExecReadComTargetCv();
                }
            });
            ComTargetCcReadCommand = new RelayCommand(async () => {
                if (_param.SetBusy()) _param.Status = await ExecReadComTargetCc();
            });
            // All four slew-rate writes use the same request type, ReqWriteSingleReg_RiseTime, and
            // differ only in the request object passed.
            TargetVoRiseTimeWriteCommand = new RelayCommand(async () => {
                if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_RiseTime, ResPresetSingleReg<ParameterNova>>( _param.SlewRateRiseVo_W)).Status;
            });
            TargetIoRiseTimeWriteCommand = new RelayCommand(async () => {
                if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_RiseTime, ResPresetSingleReg<ParameterNova>>( _param.SlewRateRiseIo_W)).Status;
            });
            TargetVoChangeResponseWriteCommand = new RelayCommand(async () => {
                if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_RiseTime, ResPresetSingleReg<ParameterNova>>( _param.SlewRateRspVo_W)).Status;
            });
            TargetIoChangeResponseWriteCommand = new RelayCommand(async () => {
                if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_RiseTime, ResPresetSingleReg<ParameterNova>>( _param.SlewRateRspIo_W)).Status;
            });

            TargetVoRiseTimeReadCommand = new RelayCommand(async () => {
                if (_param.SetBusy()) _param.Status = await ExecReadTargetVoRiseTime();
            });
            TargetIoRiseTimeReadCommand = new RelayCommand(async () => {
                if (_param.SetBusy()) _param.Status = await ExecReadTargetIoRiseTime();
            });
            TargetVoChangeResponseReadCommand = new RelayCommand(async () => {
                if (_param.SetBusy()) _param.Status = await ExecReadTargetVoChangeResponse();
            });
            TargetIoChangeResponseReadCommand = new RelayCommand(async () => {
                if (_param.SetBusy()) _param.Status = await ExecReadTargetIoChangeResponse();
            });

            RCOnOffWriteCommand = new RelayCommand(async () => {
                if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_RCOn, ResPresetSingleReg<ParameterNova>>( _param.RcOn_W)).Status;
            });

            RCSourceWriteCommand = new RelayCommand(async () => {
                if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_RCSource, ResPresetSingleReg<ParameterNova>>( _param.RcSource_W)).Status;
            });
            ComCntSaveWriteCommand = new RelayCommand(async () => {
                if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_ComCNTSave, ResPresetSingleReg<ParameterNova>>( _param.ComCntSave_W)).Status;
            });
            ChatteringCountWriteCommand = new RelayCommand(async () => {
                if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_ChatteringCount, ResPresetSingleReg<ParameterNova>>( _param.ChatteringCount_W)).Status;
            });
            InverseLogicWriteCommand = new RelayCommand(async () => {
                if (_param.SetBusy()) _param.Status = (await _com.Send<ParameterNova.ReqWriteSingleReg_RCInverseLogic, ResPresetSingleReg<ParameterNova>>( _param.RcInvLogic_W)).Status;
            });

            RCSourceReadCommand = new RelayCommand(async () => {
                if (_param.SetBusy()) _param.Status = await ExecReadRcSource();
            });
            RCOnOffReadCommand = new RelayCommand(async () => {
                if (_param.SetBusy()) _param.Status = await ExecReadRCOnOff();
            });
            ComCntSaveReadCommand = new RelayCommand(async () => {
                if (_param.SetBusy()) _param.Status = await ExecReadComCntSave();
            });
            ChatteringCountReadCommand = new RelayCommand(async () => {
                if (_param.SetBusy()) _param.Status = await ExecReadChatteringCount();
            });
            InverseLogicReadCommand = new RelayCommand(async () => {
                if (_param.SetBusy()) _param.Status = await ExecReadInverseLogic();
            });

            // Runs ExecReadAll under a single SetBusy call, so its chain of reads shares one busy
            // period and stores one final status.
            AllReadCommand = new RelayCommand(async () => {
                if (_param.SetBusy()) _param.Status = await ExecReadAll();
            });
        }
		
		/// <summary>
		/// Finalizer; unregisters the same three handlers the constructor added, when the garbage
		/// collector finalizes this object.
		/// </summary>
		~TabTargetRCViewModel()
		{
            _param.RemoveEnableObserver(OnEnableChanged);
            _param.RemoveRatedObserver(OnRatedChanged);
            _param.RemoveRadixObserver(OnRadixChange);
        }

		/// <summary>
		/// Sends the read, takes the response words and hands the status, holder, write-request
		/// field and data to SetUi at offset 0, whereas ExecReadAll reads the same value out of a
		/// larger block at a Reg offset. SetUi is called whatever the status, and that status is
		/// returned.
		/// </summary>
		private async Task<Status> ExecReadTargetCvSource()
        {
            Status status = (await _com.Send<ReqReadHoldReg<ParameterNova>, ResReadHoldReg<ParameterNova>>(_param.TargetCvSource_R)).Status;
            ushort[] data = _param.TargetCvSource_R.Response.Data;
            SetUi(status, _targetCvSource, _param.TargetCvSource_W.Request.Source, data, 0);
            return status;
        }

        private async Task<Status> ExecReadTargetCcSource()
        {
            Status status = (await _com.Send<ReqReadHoldReg<ParameterNova>, ResReadHoldReg<ParameterNova>>(_param.TargetCcSource_R)).Status;
            ushort[] data = _param.TargetCcSource_R.Response.Data;
            SetUi(status, _targetCcSource, _param.TargetCcSource_W.Request.Source, data, 0);
            return status;
        }

        /// <summary>
        /// Same read shape, with the value passed to the text holder and the Param field of the CV
        /// target write request.
        /// </summary>
        private async Task<Status> ExecReadComTargetCv()
        {
            Status status = (await _com.Send<ReqReadHoldReg<ParameterNova>, ResReadHoldReg<ParameterNova>>(_param.ComTargetCv_R)).Status;
            ushort[] data = _param.ComTargetCv_R.Response.Data;
            SetUi(status, _comTargetCv, _param.ComTargetCv_W.Request.Param, data, 0);
            return status;
        }

        private async Task<Status> ExecReadComTargetCc()
        {
            Status status = (await _com.Send<ReqReadHoldReg<ParameterNova>, ResReadHoldReg<ParameterNova>>(_param.ComTargetCc_R)).Status;
            ushort[] data = _param.ComTargetCc_R.Response.Data;
            SetUi(status, _comTargetCc, _param.ComTargetCc_W.Request.Param, data, 0);
            return status;
        }

        /// <summary>
        /// Same read pattern for the Vo rise-time register; the other three slew-rate reads below
        /// differ only in request object, holder and field.
        /// </summary>
        private async Task<Status> ExecReadTargetVoRiseTime()
        {
            Status status = (await _com.Send<ReqReadHoldReg<ParameterNova>, ResReadHoldReg<ParameterNova>>(_param.SlewRateRiseVo_R)).Status;
            ushort[] data = _param.SlewRateRiseVo_R.Response.Data;
            SetUi(status, _targetVoRiseTime, _param.SlewRateRiseVo_W.Request.RiseTime, data, 0);
            return status;
        }

        private async Task<Status> ExecReadTargetIoRiseTime()
        {
            Status status = (await _com.Send<ReqReadHoldReg<ParameterNova>, ResReadHoldReg<ParameterNova>>(_param.SlewRateRiseIo_R)).Status;
            ushort[] data = _param.SlewRateRiseIo_R.Response.Data;
            SetUi(status, _targetIoRiseTime, _param.SlewRateRiseIo_W.Request.RiseTime, data, 0);
            return status;
        }

        private async Task<Status> ExecReadTargetVoChangeResponse()
        {
            Status status = (await _com.Send<ReqReadHoldReg<ParameterNova>, ResReadHoldReg<ParameterNova>>(_param.SlewRateRspVo_R)).Status;
            ushort[] data = _param.SlewRateRspVo_R.Response.Data;
            SetUi(status, _targetVoChangeResponse, _param.SlewRateRspVo_W.Request.RiseTime, data, 0);
            return status;
        }

        private async Task<Status> ExecReadTargetIoChangeResponse()
        {
            Status status = (await _com.Send<ReqReadHoldReg<ParameterNova>, ResReadHoldReg<ParameterNova>>(_param.SlewRateRspIo_R)).Status;
            ushort[] data = _param.SlewRateRspIo_R.Response.Data;
            SetUi(status, _targetIoChangeResponse, _param.SlewRateRspIo_W.Request.RiseTime, data, 0);
            return status;
        }

        private async Task<Status> ExecReadRcSource()
        {
            Status status = (await _com.Send<ReqReadHoldReg<ParameterNova>, ResReadHoldReg<ParameterNova>>(_param.RcSource_R)).Status;
            ushort[] data = _param.RcSource_R.Response.Data;
            SetUi(status, _rcSource, _param.RcSource_W.Request.Mode, data, 0);
            return status;
        }

        /// <summary>
        /// Unlike the holder-based reads, the text from UpdateRgstText is assigned through the
        /// RCOnOffRgstText property, so its setter runs SetRgst as if the user had typed it.
        /// </summary>
        private async Task<Status> ExecReadRCOnOff()
        {
            Status status = (await _com.Send<ReqReadHoldReg<ParameterNova>, ResReadHoldReg<ParameterNova>>(_param.RcOn_R)).Status;
            ushort[] data = _param.RcOn_R.Response.Data;
            RCOnOffRgstText = UpdateRgstText(status, _param.RcOn_W.Request.Cnt, data, 0);
            return status;
        }

        /// <summary>
        /// Same route as the on/off read: the rebuilt text goes through ComCntSaveRgstText and its
        /// SetRgst setter.
        /// </summary>
        private async Task<Status> ExecReadComCntSave()
        {
            Status status = (await _com.Send<ReqReadHoldReg<ParameterNova>, ResReadHoldReg<ParameterNova>>(_param.ComCntSave_R)).Status;
            ushort[] data = _param.ComCntSave_R.Response.Data;
            ComCntSaveRgstText = UpdateRgstText(status, _param.ComCntSave_W.Request.Mode, data, 0);
            return status;
        }

        private async Task<Status> ExecReadChatteringCount()
        {
            Status status = (await _com.Send<ReqReadHoldReg<ParameterNova>, ResReadHoldReg<ParameterNova>>(_param.ChatteringCount_R)).Status;
            ushort[] data = _param.ChatteringCount_R.Response.Data;
            SetUi(status, _chatteringCount, _param.ChatteringCount_W.Request.Count, data, 0);
            return status;
        }

        /// <summary>
        /// Goes through InverseLogicRgstText and SetRgst on the same Param that the NormalLogic and
        /// InverseLogic getters read.
        /// </summary>
        private async Task<Status> ExecReadInverseLogic()
        {
            Status status = (await _com.Send<ReqReadHoldReg<ParameterNova>, ResReadHoldReg<ParameterNova>>(_param.RcInvLogic_R)).Status;
            ushort[] data = _param.RcInvLogic_R.Response.Data;
            InverseLogicRgstText = UpdateRgstText(status, _param.RcInvLogic_W.Request.Param, data, 0);
            return status;
        }

        /// <summary>
        /// Refreshes every setting with up to six reads, using block reads where one reply carries
        /// several settings and picking each out by its Reg offset. Each later stage runs only if
        /// the previous one returned ACK, so the first failure stops the chain and its status is
        /// returned; the failing stage still passes its status on for its own settings.
        /// </summary>
        private async Task<Status> ExecReadAll()
        {
            Status status = (await _com.Send<ReqReadHoldReg<ParameterNova>, ResReadHoldReg<ParameterNova>>(_param.RcOn_R)).Status;
            ushort[] data = _param.RcOn_R.Response.Data;
            RCOnOffRgstText = UpdateRgstText(status, _param.RcOn_W.Request.Cnt, data, 0);
            if (status == Status.ACK) {
                // One configuration block carries four settings: RC source and chattering count go
                // to their holders, save mode and inverse logic go through their register-text
                // properties as in the single reads.
                status = (await _com.Send<ReqReadHoldReg<ParameterNova>, ResReadHoldReg<ParameterNova>>(_param.RcConfig_R)).Status;
                data = _param.RcConfig_R.Response.Data;
                SetUi(status, _rcSource, _param.RcSource_W.Request.Mode, data, Reg.OFS_RC_SOURCE);
                SetUi(status, _chatteringCount, _param.ChatteringCount_W.Request.Count, data, Reg.OFS_CHATTER_COUNT);
                ComCntSaveRgstText = UpdateRgstText(status, _param.ComCntSave_W.Request.Mode, data, Reg.OFS_CNT_SAVE);
                InverseLogicRgstText = UpdateRgstText(status, _param.RcInvLogic_W.Request.Param, data, Reg.OFS_INVERSE_LOGIC);
            }
            if (status == Status.ACK) {
                // The target source block yields both CV and CC sources from one reply.
                status = (await _com.Send<ReqReadHoldReg<ParameterNova>, ResReadHoldReg<ParameterNova>>(_param.TargetSource_R)).Status;
                data = _param.TargetSource_R.Response.Data;
                SetUi(status, _targetCvSource, _param.TargetCvSource_W.Request.Source, data, Reg.OFS_SOURCE_CV);
                SetUi(status, _targetCcSource, _param.TargetCcSource_W.Request.Source, data, Reg.OFS_SOURCE_CC);
            }
            if (status == Status.ACK) {
                // Both communication targets come from one reply at their own offsets.
                status = (await _com.Send<ReqReadHoldReg<ParameterNova>, ResReadHoldReg<ParameterNova>>(_param.ComTarget_R)).Status;
                data = _param.ComTarget_R.Response.Data;
                SetUi(status, _comTargetCv, _param.ComTargetCv_W.Request.Param, data, Reg.OFS_COM_TARGET_CV);
                SetUi(status, _comTargetCc, _param.ComTargetCc_W.Request.Param, data, Reg.OFS_COM_TARGET_CC);
            }
            if (status == Status.ACK) {
                // Rise times for Vo and Io share one block, and the change responses in the next
                // stage share another.
                status = (await _com.Send<ReqReadHoldReg<ParameterNova>, ResReadHoldReg<ParameterNova>>(_param.SlewRateRise_R)).Status;
                data = _param.SlewRateRise_R.Response.Data;
                SetUi(status, _targetVoRiseTime, _param.SlewRateRiseVo_W.Request.RiseTime, data, Reg.OFS_SLEWRATE_RISE_VO);
                SetUi(status, _targetIoRiseTime, _param.SlewRateRiseIo_W.Request.RiseTime, data, Reg.OFS_SLEWRATE_RISE_IO);
            }
            if (status == Status.ACK) {
                status = (await _com.Send<ReqReadHoldReg<ParameterNova>, ResReadHoldReg<ParameterNova>>(_param.SlewRateRsp_R)).Status;
                data = _param.SlewRateRsp_R.Response.Data;
                SetUi(status, _targetVoChangeResponse, _param.SlewRateRspVo_W.Request.RiseTime, data, Reg.OFS_SLEWRATE_RSP_VO);
                SetUi(status, _targetIoChangeResponse, _param.SlewRateRspIo_W.Request.RiseTime, data, Reg.OFS_SLEWRATE_RSP_IO);
            }
            // ACK when all six reads succeeded, otherwise the status of the first one that did
            // not.
            return status;
        }

        /// <summary>
        /// Enables the CV and CC value boxes from the rated-voltage and rated-current flags.
        /// </summary>
        private void OnRatedChanged(object sender, bool voltage, bool current, bool wattage)
        {
            ComTargetCvTextIsEnable = voltage;
            ComTargetCcTextIsEnable = current;

            // Reassigning the current register text to its own property runs SetRgst again with
            // the same text; this happens only when the request parameter holds a valid register,
            // so nothing is re-applied before a value exists.
            if(_param.ComTargetCv_W.Request.Param.RgstValid) ComTargetCvRgstText = _comTargetCv.RgstText;
            if(_param.ComTargetCc_W.Request.Param.RgstValid) ComTargetCcRgstText = _comTargetCc.RgstText;
        }

        /// <summary>
        /// Replaces the unit label and passes each of the 13 holders with its request field to
        /// UpdateRadix; a holder added to the class needs a line here too, or its text keeps the
        /// old radix.
        /// </summary>
        private void OnRadixChange(object sender, bool hex)
        {
            UnitText = hex ? Resources.String_Unit_Hex : Resources.String_Unit_Dec;
            UpdateRadix(_targetCvSource, _param.TargetCvSource_W.Request.Source, hex);
            UpdateRadix(_targetCcSource, _param.TargetCcSource_W.Request.Source, hex);
            UpdateRadix(_comTargetCv, _param.ComTargetCv_W.Request.Param, hex);
            UpdateRadix(_comTargetCc, _param.ComTargetCc_W.Request.Param, hex);
            UpdateRadix(_rcOnOff, _param.RcOn_W.Request.Cnt, hex);
            UpdateRadix(_rcSource, _param.RcSource_W.Request.Mode, hex);
            UpdateRadix(_comCntSave, _param.ComCntSave_W.Request.Mode, hex);
            UpdateRadix(_chatteringCount, _param.ChatteringCount_W.Request.Count, hex);
            UpdateRadix(_inverseLogic, _param.RcInvLogic_W.Request.Param, hex);
            UpdateRadix(_targetVoRiseTime, _param.SlewRateRiseVo_W.Request.RiseTime, hex);
            UpdateRadix(_targetIoRiseTime, _param.SlewRateRiseIo_W.Request.RiseTime, hex);
            UpdateRadix(_targetVoChangeResponse, _param.SlewRateRspVo_W.Request.RiseTime, hex);
            UpdateRadix(_targetIoChangeResponse, _param.SlewRateRspIo_W.Request.RiseTime, hex);
        }

        /// <summary>
        /// The write-enable getters combine holder state with _param.Connected but store nothing,
        /// so the view only queries them again when these names are raised; ReadIsEnable and all 13
        /// write-enable names are raised, and a new write-enable property needs its name added
        /// here.
        /// </summary>
        private void OnEnableChanged(object obj, bool connected, byte slaveId)
        {
            RaisePropertyChanged("ReadIsEnable");
            RaisePropertyChanged("TargetCvSourceWriteIsEnable");
            RaisePropertyChanged("TargetCcSourceWriteIsEnable");
            RaisePropertyChanged("ComTargetCvWriteIsEnable");
            RaisePropertyChanged("ComTargetCcWriteIsEnable");
            RaisePropertyChanged("RCOnOffWriteIsEnable");
            RaisePropertyChanged("RCSourceWriteIsEnable");
            RaisePropertyChanged("ComCntSaveWriteIsEnable");
            RaisePropertyChanged("ChatteringCountWriteIsEnable");
            RaisePropertyChanged("InverseLogicWriteIsEnable");
            RaisePropertyChanged("TargetVoRiseTimeWriteIsEnable");
            RaisePropertyChanged("TargetIoRiseTimeWriteIsEnable");
            RaisePropertyChanged("TargetVoChangeResponseWriteIsEnable");
            RaisePropertyChanged("TargetIoChangeResponseWriteIsEnable");
        }
    }
}
