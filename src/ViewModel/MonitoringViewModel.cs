/*
 * Backs a monitoring screen that reads a device's rated values, live measurements, status word and
 * warning word over _com, either once per command or in a repeated polling loop. Each read sends a
 * request object held by _param, takes the decoded response from that same object and pushes it
 * into paired register/value texts, and the final Status is written back to _param. Polling starts
 * when PollingModeIsChecked becomes true: a new task runs StartMonitoring, which calls
 * _param.Period and waits _pollingCycle ms between rounds, and it stops through the cancellation
 * token, the cleared flag or a non-ACK result. Handlers registered on _param in the constructor
 * redraw texts on radix and rated changes, read rated info when reading becomes enabled, and stop
 * polling on request; Dispose removes them. Update_PollingModeChangeIsEnable recomputes which
 * controls are enabled after each change of polling or connection state.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Communicator.Model;
using Communicator.Parameter;
using static Communicator.Parameter.Value;
using Communicator.Properties;
using GalaSoft.MvvmLight.Command;
using static Communicator.Parameter.ParameterNova;
using static Communicator.ViewModel.ViewModelBaseEx;

namespace Communicator.ViewModel
{
    public class MonitoringViewModel : ViewModelBaseEx, IDisposable
    {
        /// <summary>
        /// Delay between polling rounds in milliseconds, set once in the constructor.
        /// </summary>
        private uint _pollingCycle;
        /// <summary>
        /// Created anew each time polling starts; cancelling it interrupts the Task.Delay wait and
        /// fails the loop check in StartMonitoring.
        /// </summary>
        private CancellationTokenSource _tokenSource;
        /// <summary>
        /// Non-null while a polling loop is live. StartMonitoring sets it back to null when the
        /// loop exits, and the setter of PollingModeIsChecked starts a new loop only when it is
        /// null.
        /// </summary>
        private Task _pollingTask;
        private string _unitText = Communicator.Properties.Resources.String_Unit_Hex;
        /// <summary>
        /// Each UiText holds a register text and a value text as fields, which lets the properties
        /// below pass them to Set by ref; the two names given match the properties that wrap them.
        /// </summary>
        private UiText _ratedV = new UiText(new string[] { "RatedVRgstText", "RatedVText" });
        private UiText _ratedI = new UiText(new string[] { "RatedIRgstText", "RatedIText" });
        private UiText _ratedW = new UiText(new string[] { "RatedWRgstText", "RatedWText" });
        private UiText _vo = new UiText(new string[] { "VoRgstText", "VoText" });
        private UiText _io = new UiText(new string[] { "IoRgstText", "IoText" });
        private UiText _targetV = new UiText(new string[] { "TargetVRgstText", "TargetVText" });
        private UiText _targetI = new UiText(new string[] { "TargetIRgstText", "TargetIText" });
        private UiText _vaux = new UiText(new string[] { "VauxRgstText", "VauxText" });
        private UiText _ta = new UiText(new string[] { "TaRgstText", "TaText" });
        private UiText _outputTime = new UiText(new string[] { "OutputTimeRgstText", "OutputTimeText" });
        private UiText _operatingTime = new UiText(new string[] { "OperatingTimeRgstText", "OperatingTimeText" });
        private UiText _delayOcpsum = new UiText(new string[] { "DelayOcpsumRgstText", "DelayOcpsumText" });
        /// <summary>
        /// Register texts of the status and warning words; they have no value text, so they are
        /// plain strings instead of UiText.
        /// </summary>
        private string _statusRgstText = "";
        private string _warningRgstText = "";
        /// <summary>
        /// Read by the polling loop on every round; clearing it ends the loop at the next check
        /// even before cancellation is seen.
        /// </summary>
        private bool _pollingModeIsChecked = false;
        private bool _readIsEnable = true;
        private bool _pollingModeChangeIsEnable = true; 

        #region プロパティ
        public string UnitText { get { return _unitText; } set { Set(ref _unitText, value); } }
        public string RatedVRgstText         { get { return _ratedV.RgstText; }   set { Set(ref _ratedV.RgstText, value); } }
        public string RatedVText             { get { return _ratedV.ValueText; }  set { Set(ref _ratedV.ValueText, value); } }
        public string RatedIRgstText         { get { return _ratedI.RgstText; }   set { Set(ref _ratedI.RgstText, value); } }
        public string RatedIText             { get { return _ratedI.ValueText; }  set { Set(ref _ratedI.ValueText, value); } }
        public string RatedWRgstText         { get { return _ratedW.RgstText; }   set { Set(ref _ratedW.RgstText, value); } }
        public string RatedWText             { get { return _ratedW.ValueText; }  set { Set(ref _ratedW.ValueText, value); } }
        public string VoRgstText             { get { return _vo.RgstText; }       set { Set(ref _vo.RgstText, value); } }
        public string VoText                 { get { return _vo.ValueText; }      set { Set(ref _vo.ValueText, value); } }
        public string IoRgstText             { get { return _io.RgstText; }       set { Set(ref _io.RgstText, value); } }
        public string IoText                 { get { return _io.ValueText; }      set { Set(ref _io.ValueText, value); } }
        public string TargetVRgstText        { get { return _targetV.RgstText; }  set { Set(ref _targetV.RgstText, value); } }
        public string TargetVText            { get { return _targetV.ValueText; } set { Set(ref _targetV.ValueText, value); } }
        public string TargetIRgstText        { get { return _targetI.RgstText; }  set { Set(ref _targetI.RgstText, value); } }
        public string TargetIText            { get { return _targetI.ValueText; } set { Set(ref _targetI.ValueText, value); } }
        public string VauxRgstText           { get { return _vaux.RgstText; }     set { Set(ref _vaux.RgstText, value); } }
        public string VauxText               { get { return _vaux.ValueText; }    set { Set(ref _vaux.ValueText, value); } }
        public string TaRgstText             { get { return _ta.RgstText; }       set { Set(ref _ta.RgstText, value); } }
        public string TaText                 { get { return _ta.ValueText; }      set { Set(ref _ta.ValueText, value); } }
        public string OutputTimeRgstText     { get { return _outputTime.RgstText; }  set { Set(ref _outputTime.RgstText, value); } }
        public string OutputTimeText         { get { return _outputTime.ValueText; } set { Set(ref _outputTime.ValueText, value); } }
        public string OperatingTimeRgstText  { get { return _operatingTime.RgstText; }  set { Set(ref _operatingTime.RgstText, value); } }
        public string OperatingTimeText      { get { return _operatingTime.ValueText; } set { Set(ref _operatingTime.ValueText, value); } }
        public string DelayOcpsumRgstText    { get { return _delayOcpsum.RgstText; }  set { Set(ref _delayOcpsum.RgstText, value); } }
        public string DelayOcpsumText        { get { return _delayOcpsum.ValueText; } set { Set(ref _delayOcpsum.ValueText, value); } }
        public string StatusRgstText { get { return _statusRgstText; } set { Set(ref _statusRgstText, value); } }
        public string WarningRgstText { get { return _warningRgstText; } set { Set(ref _warningRgstText, value); } }

        /// <summary>
        /// One entry per bit of the 16-bit register. The arrays are filled in place by SetStatusBit
        /// and SetWarningBit, so change notice comes from an explicit RaisePropertyChanged rather
        /// than from these setters.
        /// </summary>
        public bool[] AlertStatus { get; set; } = new bool[16];
        public bool[] WarningStatus { get; set; } = new bool[16];

        /// <summary>
        /// Setting true starts a polling task only when none is live; while an old loop is still
        /// exiting, true is ignored and the flag stays false. Setting false cancels the token and
        /// clears the flag, and the running loop notices either one.
        /// </summary>
        public bool PollingModeIsChecked
        {
            get
            {
                return _pollingModeIsChecked;
            }
            set
            {
                if (value)
                {
                    if (_pollingTask == null)
                    {
                        Set(ref _pollingModeIsChecked, value);
                        _tokenSource = new CancellationTokenSource();
                        // The task runs an async lambda, so it counts as finished at its first
                        // await; _pollingTask, not the task's state, is what tracks whether the
                        // loop still runs.
                        _pollingTask = new Task(async () =>
                        {
                            _param.Status = Status.RUNNING;
                            Status status = await StartMonitoring(_tokenSource.Token);

                            // A loop that ends with ACK was stopped by the flag or by
                            // cancellation, so it is shown as STOP; any other status is the
                            // failure that ended it.
                            if (status == Status.ACK)
                            {
                                _param.Status = Status.STOP;
                            }
                            else
                            {
                                _param.Status = status;
                            }

                            // Runs after StartMonitoring has cleared _pollingTask, so the polling
                            // checkbox and the read commands can become enabled again.
                            Update_PollingModeChangeIsEnable();
                        });
                        _pollingTask.Start();
                    }
                }
                else
                {
                    _tokenSource?.Cancel();
                    Set(ref _pollingModeIsChecked, value);
                }
                // Runs on both branches, including when a true value was ignored because a loop
                // was still live.
                Update_PollingModeChangeIsEnable();
            }
        }

        public bool ReadIsEnable { get { return _readIsEnable; } set { Set(ref _readIsEnable, value); } }
        public bool PollingModeChangeIsEnable { get { return _pollingModeChangeIsEnable; } set { Set(ref _pollingModeChangeIsEnable, value); } }
        #endregion

        #region コマンド 
        public RelayCommand RatedVReadCommand { get; private set; }
        public RelayCommand RatedIReadCommand { get; private set; }
        public RelayCommand RatedWReadCommand { get; private set; }
        public RelayCommand VoReadCommand { get; private set; }
        public RelayCommand IoReadCommand { get; private set; }
        public RelayCommand TargetVReadCommand { get; private set; }
        public RelayCommand TargetIReadCommand { get; private set; }
        public RelayCommand VauxReadCommand { get; private set; }
        public RelayCommand TaReadCommand { get; private set; }
        public RelayCommand DelayOcpsumReadCommand { get; private set; }
        public RelayCommand StatusReadCommand { get; private set; }
        public RelayCommand WarningReadCommand { get; private set; }
        public RelayCommand OutputTimeReadCommand { get; private set; }
        public RelayCommand OperatingTimeReadCommand { get; private set; }

        public RelayCommand AllReadCommand { get; private set; }
        #endregion

        #region コンストラクタ/デストラクタ
        /// <summary>
        /// Registers the five handlers that Dispose removes, then calls OnEnableChanged and
        /// OnRadixChange directly so the screen matches the connection and radix state that existed
        /// before registration.
        /// </summary>
        public MonitoringViewModel(ICom com, IParameter param) : base(com, param) 
        {
            _param.AddEnableObserver(OnEnableChanged);
            _param.AddRatedObserver(OnRatedChanged);
            _param.AddRadixObserver(OnRadixChange);
            _param.AddPeriodEvent(OnPeriod);
            _param.AddPeriodStopEvent(OnPeriodStopRequest);

            OnEnableChanged(this, _param.Connected, _param.SlaveId);
            OnRadixChange(this, _param.RadixHex);
            // The cast to ushort keeps only the low 16 bits, so the interval stays within 0 to
            // 65535 ms.
            _pollingCycle = (ushort)DefaultValue.VIEW_PERIOD_INTERVAL.Int;

            // Each single read runs only if SetBusy returns true; otherwise the command does
            // nothing. The status returned by the read is written to _param.Status.
            RatedVReadCommand = new RelayCommand(async () => { if (_param.SetBusy()) { _param.Status = await ExecReadRatedVoltage(); } });
            RatedIReadCommand = new RelayCommand(async () => { if (_param.SetBusy()) { _param.Status = await ExecReadRatedCurrent(); } });
            RatedWReadCommand = new RelayCommand(async () => { if (_param.SetBusy()) { _param.Status = await ExecReadRatedWattage(); } });
            VoReadCommand = new RelayCommand(async () => { if (_param.SetBusy()) { _param.Status = await ExecReadVo(); } });
            IoReadCommand = new RelayCommand(async () => { if (_param.SetBusy()) { _param.Status = await ExecReadIo(); } });
            TargetVReadCommand = new RelayCommand(async () => { if (_param.SetBusy()) { _param.Status = await ExecReadTargetV(); } });
            TargetIReadCommand = new RelayCommand(async () => { if (_param.SetBusy()) { _param.Status = await ExecReadTargetI(); } });
            VauxReadCommand = new RelayCommand(async () => { if (_param.SetBusy()) { _param.Status = await ExecReadVaux(); } });
            TaReadCommand = new RelayCommand(async () => { if (_param.SetBusy()) { _param.Status = await ExecReadTa(); } });
            DelayOcpsumReadCommand = new RelayCommand(async () => { if (_param.SetBusy()) { _param.Status = await ExecReadDelayOcpsum(); } });
            StatusReadCommand = new RelayCommand(async () => { if (_param.SetBusy()) { _param.Status = await ExecReadStatus(); } });
            WarningReadCommand = new RelayCommand(async () => { if (_param.SetBusy()) { _param.Status = await ExecReadWarning(); } });
            OutputTimeReadCommand = new RelayCommand(async () => { if (_param.SetBusy()) { _param.Status = await ExecReadOutputTime(); } });
            OperatingTimeReadCommand = new RelayCommand(async () => { if (_param.SetBusy()) { _param.Status = await ExecReadOperatingTime(); } });

            // Reads rated info first and reads the basic-info block only when that returns ACK;
            // the status of the last request made is the one reported. For example, a NACK on
            // rated info skips the second request and NACK is reported.
            AllReadCommand = new RelayCommand(async () =>
            {
                if (_param.SetBusy())
                {
                    Status status = await ExecReadRatedInfo();
                    if (status == Status.ACK)
                    {
                         status = await ExecReadAll();
                    }
                    _param.Status = status;
                }
            });
        }

        /// <summary>
        /// Finalizer path; it still unregisters from _param because Dispose(bool) does not check
        /// disposing.
        /// </summary>
        ~MonitoringViewModel()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool _disposed = false;
        /// <summary>
        /// Unregisters all five handlers whatever disposing is; the _disposed flag keeps a second
        /// call from removing them twice or cancelling a disposed token source.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _param.RemoveEnableObserver(OnEnableChanged);
                _param.RemovePeriodStopEvent(OnPeriodStopRequest);
                _param.RemoveRatedObserver(OnRatedChanged);
                _param.RemoveRadixObserver(OnRadixChange);
                _param.RemovePeriodEvent(OnPeriod);
                // Only a started poll created the token source. The null check keeps Dispose from
                // touching it when polling never ran. Cancel can end the loop at once, which clears
                // _pollingTask.
                if (_pollingTask != null)
                {
                    _tokenSource.Cancel();
                    _pollingTask?.Dispose();
                    _tokenSource.Dispose();
                }
            }
            // Set outside the check, so every later call falls straight through.
            _disposed = true;
        }
        #endregion

        /// <summary>
        /// Send takes the request object held in _param and fills its Response, which is read back
        /// after the await; SetUi gets the status together with the value.
        /// </summary>
        private async Task<Status> ExecReadRatedVoltage()
        {
            Status status = (await _com.Send<Model.Message.Pdu.ReqReadInputReg<ParameterNova>, ResReadInputReg_RatedV>(_param.RatedV_R)).Status;
            SetUi(status, _ratedV, _param.RatedV_R.Response.Voltage);
            return status;
        }

        private async Task<Status> ExecReadRatedCurrent()
        {
            Status status = (await _com.Send<Model.Message.Pdu.ReqReadInputReg<ParameterNova>, ResReadInputReg_RatedI>(_param.RatedI_R)).Status;
            SetUi(status, _ratedI, _param.RatedI_R.Response.Current);
            return status;
        }

        private async Task<Status> ExecReadRatedWattage()
        {
            Status status = (await _com.Send<Model.Message.Pdu.ReqReadInputReg<ParameterNova>, ResReadInputReg_RatedW>(_param.RatedW_R)).Status;
            SetUi(status, _ratedW, _param.RatedW_R.Response.Wattage);
            return status;
        }

        /// <summary>
        /// One request returns voltage, current and wattage together, so it updates the same three
        /// texts as the three single reads.
        /// </summary>
        private async Task<Status> ExecReadRatedInfo()
        {
            Status status = (await _com.Send<Model.Message.Pdu.ReqReadInputReg<ParameterNova>, ResReadInputReg_RatedInfo>(_param.RatedInfo_R)).Status;

            ResReadInputReg_RatedInfo res = _param.RatedInfo_R.Response;
            SetUi(status, _ratedV, res.Voltage);
            SetUi(status, _ratedI, res.Current);
            SetUi(status, _ratedW, res.Wattage);

            return status;
        }

        /// <summary>
        /// The register text is built with ERRTEXT as an argument, and the bit array is updated
        /// from the same response whatever the status.
        /// </summary>
        private async Task<Status> ExecReadStatus()
        {
            Status status = (await _com.Send<Model.Message.Pdu.ReqReadInputReg<ParameterNova>, ResReadInputReg_Status>(_param.Status_R)).Status;

            ResReadInputReg_Status res = _param.Status_R.Response;
            StatusRgstText = res.St.ToRgstString(_param.RadixHex, ERRTEXT);
            SetStatusBit(res.St);

            return status;
        }
        /// <summary>
        /// Same flow as ExecReadStatus, for the warning word and WarningStatus.
        /// </summary>
        private async Task<Status> ExecReadWarning()
        {
            Status status = (await _com.Send<Model.Message.Pdu.ReqReadInputReg<ParameterNova>, ResReadInputReg_Warning>(_param.Warning_R)).Status;

            ResReadInputReg_Warning res = _param.Warning_R.Response;
            WarningRgstText = res.Warning.ToRgstString(_param.RadixHex, ERRTEXT);
            SetWarningBit(res.Warning);

            return status;
        }

        /// <summary>
        /// Last status word applied to AlertStatus; null until the first call, so the first call
        /// always fills the array and raises a notice.
        /// </summary>
        private ushort? _st;
        private void SetStatusBit(Bit16Fmt st)
        {
            // Skips the 16 assignments and the notice when the word is unchanged, for example when
            // a poll returns the same value on each round.
            if (_st != st.Rgst)
            {
                _st = st.Rgst;
                for (int i = 0; i < 16; i++)
                {
                    AlertStatus[i] = st.Bit(i);
                }
                RaisePropertyChanged("AlertStatus");
            }
        }

        /// <summary>
        /// Same caching as _st, for WarningStatus.
        /// </summary>
        private ushort? _warning;
        private void SetWarningBit(Bit16Fmt warning)
        {
            if (_warning != warning.Rgst)
            {
                _warning = warning.Rgst;
                for (int i = 0; i < 16; i++)
                {
                    WarningStatus[i] = warning.Bit(i);
                }
                RaisePropertyChanged("WarningStatus");
            }
        }

        /// <summary>
        /// Measurement reads follow the pattern of ExecReadRatedVoltage: one request, one UiText.
        /// </summary>
        private async Task<Status> ExecReadVo()
        {
            Status status = (await _com.Send<Model.Message.Pdu.ReqReadInputReg<ParameterNova>, ResReadInputReg_Vo>(_param.Vo_R)).Status;
            SetUi(status, _vo, _param.Vo_R.Response.Vo);
            return status;
        }

        private async Task<Status> ExecReadIo()
        {
            Status status = (await _com.Send<Model.Message.Pdu.ReqReadInputReg<ParameterNova>, ResReadInputReg_Io>(_param.Io_R)).Status;
            SetUi(status, _io, _param.Io_R.Response.Io);
            return status;
        }

        private async Task<Status> ExecReadTargetV()
        {
            Status status = (await _com.Send<Model.Message.Pdu.ReqReadInputReg<ParameterNova>, ResReadInputReg_TargetV>(_param.TargetV_R)).Status;
            SetUi(status, _targetV, _param.TargetV_R.Response.TargetV);
            return status;
        }

        private async Task<Status> ExecReadTargetI()
        {
            Status status = (await _com.Send<Model.Message.Pdu.ReqReadInputReg<ParameterNova>, ResReadInputReg_TargetI>(_param.TargetI_R)).Status;
            SetUi(status, _targetI, _param.TargetI_R.Response.TargetI);
            return status;
        }

        private async Task<Status> ExecReadVaux()
        {
            Status status = (await _com.Send<Model.Message.Pdu.ReqReadInputReg<ParameterNova>, ResReadInputReg_Vaux>(_param.Vaux_R)).Status;
            SetUi(status, _vaux, _param.Vaux_R.Response.Vaux);
            return status;
        }

        private async Task<Status> ExecReadTa()
        {
            Status status = (await _com.Send<Model.Message.Pdu.ReqReadInputReg<ParameterNova>, ResReadInputReg_Ta>(_param.Ta_R)).Status;
            SetUi(status, _ta, _param.Ta_R.Response.Ta);
            return status;
        }

        private async Task<Status> ExecReadDelayOcpsum()
        {
            Status status = (await _com.Send<Model.Message.Pdu.ReqReadInputReg<ParameterNova>, ResReadInputReg_DelayOcpsum>(_param.DelayOcpsum_R)).Status;
            SetUi(status, _delayOcpsum, _param.DelayOcpsum_R.Response.DelayOcpsum);
            return status;
        }

        private async Task<Status> ExecReadOutputTime()
        {
            Status status = (await _com.Send<Model.Message.Pdu.ReqReadInputReg<ParameterNova>, ResReadInputReg_OutputTime>(_param.OutputTime_R)).Status;
            SetUi(status, _outputTime, _param.OutputTime_R.Response.OutputTime);
            return status;
        }

        /// <summary>
        /// The operating-time text comes from the ActiveTime register.
        /// </summary>
        private async Task<Status> ExecReadOperatingTime()
        {
            Status status = (await _com.Send<Model.Message.Pdu.ReqReadInputReg<ParameterNova>, ResReadInputReg_ActiveTime>(_param.ActiveTime_R)).Status;
            SetUi(status, _operatingTime, _param.ActiveTime_R.Response.ActiveTime);
            return status;
        }

        /// <summary>
        /// One basic-info request covers nine values plus the status and warning words;
        /// AllReadCommand makes it after rated info, and OnPeriod makes it when reading is enabled.
        /// </summary>
        private async Task<Status> ExecReadAll()
        {
            Status status = (await _com.Send<Model.Message.Pdu.ReqReadInputReg<ParameterNova>, ResReadInputReg_BasicInfo>(_param.BasicInfo_R)).Status;
            ResReadInputReg_BasicInfo res = _param.BasicInfo_R.Response;
            SetUi(status, _vo, res.Vo);
            SetUi(status, _io, res.Io);
            SetUi(status, _targetV, res.TargetV);
            SetUi(status, _targetI, res.TargetI);
            SetUi(status, _vaux, res.Vaux);
            SetUi(status, _ta, res.Ta);
            SetUi(status, _outputTime, res.OutputTime);
            SetUi(status, _operatingTime, res.ActiveTime);
            SetUi(status, _delayOcpsum, res.DelayOcpsum);

            StatusRgstText = res.St.ToRgstString(_param.RadixHex, ERRTEXT);
            SetStatusBit(res.St);

            WarningRgstText = res.Warning.ToRgstString(_param.RadixHex, ERRTEXT);
            SetWarningBit(res.Warning);

            return status;
        }

        /// <summary>
        /// Loops until the flag is cleared or the token is cancelled, calling _param.Period and
        /// then waiting _pollingCycle ms. It returns the last Period status; if the loop body never
        /// runs, the initial IO_ERROR is returned.
        /// </summary>
        private async Task<Status> StartMonitoring(CancellationToken token)
        {
            Status status = Status.IO_ERROR;

            try
            {
                // Both conditions are checked so that clearing the flag or cancelling the token
                // alone ends the loop at the next round.
                while (_pollingModeIsChecked && !token.IsCancellationRequested)
                {
                    status = await _param.Period();
                    // Any result other than ACK, STOP included, ends polling; clearing the
                    // property here also cancels the token and refreshes the enabled flags.
                    if (status != Status.ACK)
                    {
                        PollingModeIsChecked = false;
                        break;
                    }
                    // Cancellation during this wait throws OperationCanceledException, caught
                    // below, which keeps the last status, normally ACK, so the task reports STOP.
                    await Task.Delay((int)_pollingCycle, token);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch
            {
                // Any other failure of a periodic read ends polling as an error, as a failed
                // status does.
                status = Status.IO_ERROR;
                PollingModeIsChecked = false;
            }
            // Cleared on every exit path so that a later true on PollingModeIsChecked can start a
            // new loop.
            _pollingTask = null;

            return status;
        }

        /// <summary>
        /// Worked cases with reading enabled: idle (flag false, no task) enables both; polling
        /// (flag true, task live) enables only the checkbox; just unchecked while the loop exits
        /// (flag false, task live) disables both until the task ends. With reading disabled both
        /// are false.
        /// </summary>
        private void Update_PollingModeChangeIsEnable()
        {
            bool readIsEnable = _param.ReadIsEnable;
            PollingModeChangeIsEnable = readIsEnable && (_pollingModeIsChecked || _pollingTask == null);
            ReadIsEnable = readIsEnable && (!_pollingModeIsChecked && _pollingTask == null);
        }

        #region Course-grainedInterlock
        /// <summary>
        /// async void because it is an event handler; it runs on each change reported by _param and
        /// once from the constructor.
        /// </summary>
        private async void OnEnableChanged(object obj, bool connected, byte slaveId)
        {
            if (_param.ReadIsEnable)
            {
                // 接続完了と同時にインバーターの情報吸い出し
                Status status = await ExecReadRatedInfo();
                if (status != Status.ACK)
                {
                    _param.Status = status;
                }
                else
                {
                    // On a successful read, only a leftover NACK, FRAM_ERROR, OVER_RUN or
                    // PARITY_ERROR status is replaced by ACK; other statuses, such as RUNNING
                    // during polling, stay as they are.
                    switch (_param.Status)
                    {
                        case Status.NACK:
                        case Status.FRAM_ERROR:
                        case Status.OVER_RUN:
                        case Status.PARITY_ERROR:
                            _param.Status = status;
                            break;
                    }
                }
            }
            else
            {
                // When reading is not possible, any polling is stopped.
                PollingModeIsChecked = false;
            }
            Update_PollingModeChangeIsEnable();
        }

        /// <summary>
        /// Rewrites seven value texts from the last basic-info response, skipping any whose
        /// register was not valid; the voltage, current and wattage flags are not consulted, so any
        /// rated change refreshes all seven.
        /// </summary>
        private void OnRatedChanged(object sender, bool voltage, bool current, bool wattage)
        {
            ResReadInputReg_BasicInfo res = _param.BasicInfo_R.Response;
            if (res.Vo.RgstValid) { VoText = res.Vo.ToValueString(""); }
            if (res.Io.RgstValid) { IoText = res.Io.ToValueString(""); }
            if (res.TargetV.RgstValid) { TargetVText = res.TargetV.ToValueString(""); }
            if (res.TargetI.RgstValid) { TargetIText = res.TargetI.ToValueString(""); }
            if (res.Ta.RgstValid) { TaText = res.Ta.ToValueString(""); }
            if (res.Vaux.RgstValid) { VauxText = res.Vaux.ToValueString(""); }
            if (res.DelayOcpsum.RgstValid) { DelayOcpsumText = res.DelayOcpsum.ToValueString(""); }
        }
        /// <summary>
        /// Redraws all twelve UiText pairs from the cached responses without communicating; status
        /// and warning texts are rewritten only when their register was valid, so an invalid word
        /// keeps its old text.
        /// </summary>
        private void OnRadixChange(object sender, bool hex)
        {
            UnitText = hex ? Communicator.Properties.Resources.String_Unit_Hex : Communicator.Properties.Resources.String_Unit_Dec;

            ResReadInputReg_RatedInfo res = _param.RatedInfo_R.Response;
            UpdateRadix(_ratedV, res.Voltage, hex);
            UpdateRadix(_ratedI, res.Current, hex);
            UpdateRadix(_ratedW, res.Wattage, hex);

            ResReadInputReg_BasicInfo res2 = _param.BasicInfo_R.Response;
            UpdateRadix(_vo, res2.Vo, hex);
            UpdateRadix(_io, res2.Io, hex);
            UpdateRadix(_targetV, res2.TargetV, hex);
            UpdateRadix(_targetI, res2.TargetI, hex);
            UpdateRadix(_ta, res2.Ta, hex);
            UpdateRadix(_outputTime, res2.OutputTime, hex);
            UpdateRadix(_operatingTime, res2.ActiveTime, hex);
            UpdateRadix(_vaux, res2.Vaux, hex);
            UpdateRadix(_delayOcpsum, res2.DelayOcpsum, hex);

            if (res2.St.RgstValid)
            {
                StatusRgstText = res2.St.ToRgstString(hex, ERRTEXT);
            }
            if (res2.Warning.RgstValid)
            {
                WarningRgstText = res2.Warning.ToRgstString(hex, ERRTEXT);
            }
        }
        /// <summary>
        /// Reads the basic-info block when reading is enabled; otherwise it returns STOP without
        /// sending anything.
        /// </summary>
        private async Task<Status> OnPeriod(object sender)
        {
            if (_param.ReadIsEnable)
            {
                return await ExecReadAll();
            }
            return Status.STOP;
        }
        /// <summary>
        /// Records whether polling was on before clearing it, because clearing changes what the
        /// getter returns.
        /// </summary>
        private void OnPeriodStopRequest(object sender)
        {
            bool wasPolling = PollingModeIsChecked;

            PollingModeIsChecked = false;   // 内部処理タスクはここでは完了を待たない。（thread.sleep(200)）
            Update_PollingModeChangeIsEnable();

            // こっちを実施したほうが安全なのでやる
            if (wasPolling)    // ポーリンングを停止←Bugの温床んためのsleep、安全側に打つなら必須
            {
                 // Blocks the calling thread; the wait is taken only when polling was on, so a
                 // stop request while idle returns at once.
                 Thread.Sleep(200);
            }
        }

        #endregion
    }
}
