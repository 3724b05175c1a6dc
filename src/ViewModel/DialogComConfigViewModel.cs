/*
 * Holds the serial settings dialog state: a baud rate index, a parity index and timeout text, all
 * loaded from the com object and written back to it only on Apply. SetViewData fills the fields
 * through the properties. It runs at construction, on Close and whenever the parameter object
 * reports an enable change, so any unapplied edit is dropped at those points. Apply and Cancel
 * both close the dialog through the default messenger. Only Apply touches the com object, and only
 * when the parity row lookup and the timeout parse both succeed.
 */
using System.IO.Ports;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace Communicator.ViewModel
{
    public class DialogComConfigViewModel : ViewModelBaseEx
    {
        private int _baudRateSelectedIndex;
        private int _paritySelectedIndex;
        private string _timeoutText;
        private bool _applyIsEnable;
        private bool _configCancelIsEnable;

        public int BaudRateSelectedIndex
        {
            get { return _baudRateSelectedIndex; }
            set { Set(ref _baudRateSelectedIndex, value); }
        }

        public int ParitySelectedIndex
        {
            get { return _paritySelectedIndex; }
            set { Set(ref _paritySelectedIndex, value); }
        }

        public string TimeoutText
        {
            get { return _timeoutText; }
            // The text is stored before parsing, so the view keeps showing invalid input. Apply is
            // enabled only for text that int.Parse accepts: "250" enables it, while "", "12a",
            // null or a value beyond int range throws and disables it.
            set
            {
                Set(ref _timeoutText, value);
                try
                {
                    int.Parse(value);
                    ApplyIsEnable = true;
                }
                catch
                {
                    ApplyIsEnable = false;
                }
            }
        }

        public bool ApplyIsEnable
        {
            get { return _applyIsEnable; }
            set { Set(ref _applyIsEnable, value); }
        }

        public bool ConfigCancelIsEnable
        {
            get { return _configCancelIsEnable; }
            set { Set(ref _configCancelIsEnable, value); }
        }

        public RelayCommand CloseCommand { get; private set; }
        public RelayCommand ApplyCommand { get; private set; }
        public RelayCommand ConfigCancelCommand { get; private set; }

        public DialogComConfigViewModel(Model.ICom com, Parameter.IParameter param)
            : base(com, param)
        {
            // The backing fields are set directly, so no change notification fires before the view
            // is bound.
            _applyIsEnable = true;
            _configCancelIsEnable = true;
            // The connected flag and slave id passed to the observer are ignored, and any enable
            // change just reloads the fields from the com object.
            _param.AddEnableObserver(OnEnableChanged);

            // SetViewData goes through the properties, so the view follows every reload.
            SetViewData();
            CloseCommand = new RelayCommand(() =>
            {
                // Reloading from the com object throws away unapplied edits, so reopening the
                // dialog shows the live settings.
                SetViewData();
            }
            );
            ApplyCommand = new RelayCommand(() =>
            {
                try
                {
                    // Parity and stop bits come from the same table row, so one parity index
                    // selects both. The row and the timeout are read before anything is set, so a
                    // bad index or timeout text leaves every setting as it was.
                    var config = Parameter.ParameterNova.ConfigTable[_paritySelectedIndex];
                    _com.Timeout = int.Parse(_timeoutText);
                    _com.ConfigSerial.Baudrate = GetIndexToBaudrate(_baudRateSelectedIndex);
                    _com.ConfigSerial.Parity = config.Parity;
                    _com.ConfigSerial.StopBits = config.StopBits;
                    // The close message goes out only after every setter has run. If the table
                    // lookup or the parse throws, the empty catch leaves the dialog open with no
                    // message.
                    Messenger.Default.Send(new NotificationMessage(MessengerId.CLOSE_DLG_COMCOMFIG));
                }
                catch
                {
                }
            }
            );
            ConfigCancelCommand = new RelayCommand(() =>
            {
                // Closes without writing anything; the edited fields stay as they are until
                // SetViewData next runs.
                Messenger.Default.Send(new NotificationMessage(MessengerId.CLOSE_DLG_COMCOMFIG));
            }
            );
        }

        ~DialogComConfigViewModel()
        {
            _param.RemoveEnableObserver(OnEnableChanged);
        }

        private void SetViewData()
        {
            BaudRateSelectedIndex = GetBaudrateToIndex(_com.ConfigSerial.Baudrate);
            ParitySelectedIndex = GetParityToIndex(_com.ConfigSerial.Parity);
            TimeoutText = _com.Timeout.ToString();
        }

        /// <summary>
        /// Indexes 0 to 5 and 7 map to their listed rates. Index 6 and any other value fall to
        /// 115200, which GetBaudrateToIndex maps back to 6, so every listed rate round-trips: index
        /// 7 gives 230400, which gives 7.
        /// </summary>
        private Model.Io.Baudrate GetIndexToBaudrate(int index)
        {
            switch (index)
            {
                case 0: return Model.Io.Baudrate.BAUDRATE_2400;
                case 1: return Model.Io.Baudrate.BAUDRATE_4800;
                case 2: return Model.Io.Baudrate.BAUDRATE_9600;
                case 3: return Model.Io.Baudrate.BAUDRATE_19200;
                case 4: return Model.Io.Baudrate.BAUDRATE_38400;
                case 5: return Model.Io.Baudrate.BAUDRATE_57600;
                case 7: return Model.Io.Baudrate.BAUDRATE_230400;
                default: return Model.Io.Baudrate.BAUDRATE_115200;
            }
        }

        private int GetBaudrateToIndex(Model.Io.Baudrate baudrate)
        {
            switch (baudrate)
            {
                case Model.Io.Baudrate.BAUDRATE_2400: return 0;
                case Model.Io.Baudrate.BAUDRATE_4800: return 1;
                case Model.Io.Baudrate.BAUDRATE_9600: return 2;
                case Model.Io.Baudrate.BAUDRATE_19200: return 3;
                case Model.Io.Baudrate.BAUDRATE_38400: return 4;
                case Model.Io.Baudrate.BAUDRATE_57600: return 5;
                case Model.Io.Baudrate.BAUDRATE_230400: return 7;
                default: return 6;
            }
        }

        /// <summary>
        /// A linear search returns the first table row whose parity matches, so the stop bits of
        /// that row win over any later row with the same parity. If no row matches, it returns
        /// ConfigTable.Length, which makes the lookup in Apply throw and leaves the settings
        /// unchanged.
        /// </summary>
        private int GetParityToIndex(Parity parity)
        {
            int i = 0;
            for (; i < Parameter.ParameterNova.ConfigTable.Length; ++i)
            {
                if (Parameter.ParameterNova.ConfigTable[i].Parity == parity) break;
            }
            return i;
        }

        private void OnEnableChanged(object obj, bool connected, byte slaveId)
        {
            SetViewData();
        }

    }
}
