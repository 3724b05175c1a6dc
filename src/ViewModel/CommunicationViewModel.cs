/*
 * View model for a serial connection panel: it lists ports and slave addresses, connects and
 * disconnects through the ICom object, and shows status text, a status colour and the last sent
 * and received frames. Connection state lives in the shared IParameter, which this class both
 * writes (Connected, Status, SlaveId, RadixHex) and observes through status and enable callbacks.
 * As a result, changes made elsewhere to the connection are mirrored here. The constructor syncs
 * the buttons and registers observers before restoring the radix and creating the commands. The
 * finalizer removes the observers.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

using Communicator.Model;
using Communicator.Model.Message;
using Communicator.Parameter;

namespace Communicator.ViewModel
{
	public class CommunicationViewModel : ViewModelBaseEx
	{
		// private
		private bool _comPortSelected = false;
		/// <summary>
		/// Backs both RadixHex and RadixDec, so the two are always inverses of each other.
		/// </summary>
		private bool _radixHex = true;
		private string _comStatusText = "";

		//public 
		public ObservableCollection<string> ComPortComboBox { get; } = new ObservableCollection<string>();
		public bool RadixHex
		{
			get { return _radixHex; }
			set
			{
				Set(ref _radixHex, value);
				// Only the setter that receives true writes to _param and the stored default, so
				// of a radio-button pair the one being checked decides the persisted radix.
				if (false != value)
				{
					_param.RadixHex = true;
					Model.DefaultValue.VIEW_RADIX_HEX.Int = 1;
				}
			}
		}
		public bool RadixDec
		{
			get { return !_radixHex; }
			set
			{
				Set(ref _radixHex, !value);
				if (false != value)
				{
					_param.RadixHex = false;
					Model.DefaultValue.VIEW_RADIX_HEX.Int = 0;
				}
			}
		}

		public ObservableCollection<string> SlaveIdComboBox { get; } = new ObservableCollection<string>();
		private int _slaveIdSelectedIndex = 0;
		public int SlaveIdSelectedIndex
		{
			get { return _slaveIdSelectedIndex; }
			set
			{
				Set(ref _slaveIdSelectedIndex, value);
				// The index doubles as the address because InitSlaveIdList fills item i with the
				// text of i.
				_com.SlaveAddr = (byte)value;
				_param.SlaveId = (byte)value;
			}
		}

		private bool _slaveIdIsEnabled = true;
		public bool SlaveIdIsEnabled
		{
			get { return _slaveIdIsEnabled; }
			set { Set(ref _slaveIdIsEnabled, value); }
		}

		public string ComStatusText
		{
			get { return _comStatusText; }
			set { Set(ref _comStatusText, value); }
		}

		private Brush _statusColor = null;
		public Brush StatusColor
		{
			get { return _statusColor; }
			set { Set(ref _statusColor, value); }
		}

		private int _comPortSelectedIndex = -1;
		public int ComPortSelectedIndex
		{
			get { return _comPortSelectedIndex; }
			set { Set(ref _comPortSelectedIndex, value); }
		}

		private string _comPortSelectedValue = null;
		public string ComPortSelectedValue
		{
			get { return _comPortSelectedValue; }
			set
			{
				Set(ref _comPortSelectedValue, value);
				// Null and empty both count as no port; Connect is only enabled with a port chosen
				// while disconnected.
				_comPortSelected = (null != _comPortSelectedValue && !"".Equals(_comPortSelectedValue));
				ConnectIsEnable = (!_param.Connected && _comPortSelected);
			}
		}

		private bool _comPortComboBoxIsDropDownOpen = false;
		public bool ComPortComboBoxIsDropDownOpen
		{
			get { return _comPortComboBoxIsDropDownOpen; }
			set
			{
				Set(ref _comPortComboBoxIsDropDownOpen, value);
				if (false != value)
				{
					// _com.ComPorts is read again each time the list is opened.
					this.ReinitComPortList();
				}
			}
		}

		private string _txText = "";
		public string TxText
		{
			get { return _txText; }
			set { Set(ref _txText, value); }
		}

		private string _rxText = "";
		public string RxText
		{
			get { return _rxText; }
			set { Set(ref _rxText, value); }
		}

		private bool _connectIsEnable = true;
		public bool ConnectIsEnable
		{
			get { return _connectIsEnable; }
			set { Set(ref _connectIsEnable, value); }
		}

		private bool _disconnectIsEnable = true;
		public bool DisconnectIsEnable
		{
			get { return _disconnectIsEnable; }
			set { Set(ref _disconnectIsEnable, value); }
		}

		private bool _comPortComboBoxIsEnabled = true;
		public bool ComPortComboBoxIsEnabled
		{
			get { return _comPortComboBoxIsEnabled; }
			set { Set(ref _comPortComboBoxIsEnabled, value); }
		}

		private bool _configIsEnable = true;
		public bool ConfigIsEnable
		{
			get { return _configIsEnable; }
			set { Set(ref _configIsEnable, value); }
		}

		private bool _logIsEnable = true;
		public bool LogIsEnable
		{
			get { return _logIsEnable; }
			set { Set(ref _logIsEnable, value); }
		}

		private bool _readProductInfoIsEnable = true;
		public bool ReadProductInfoIsEnable
		{
			get { return _readProductInfoIsEnable; }
			set { Set(ref _readProductInfoIsEnable, value); }
		}

		// commands
		public RelayCommand ConnectCommand { get; private set; } = null;

		public RelayCommand DisconnectCommand { get; private set; } = null;

		public RelayCommand ConfigCommand { get; private set; } = null;

		public RelayCommand LogCommand { get; private set; } = null;

		public CommunicationViewModel(ICom com, IParameter param) : base(com, param)
		{
			// link com-settting
			_com.ChangeType(ComType.RTU);

			// init	status
			ComStatusText = Properties.Resources.String_Com_Status_DISCONNECTED;
			StatusColor = WHITE;

			InitComPortList();
			InitSlaveIdList();

			//View sync
			OnEnableChanged(this, _param.Connected, _param.SlaveId);

			// setup observer
			_com.AddObserver(OnReceive);
			_param.AddStatusObserver(OnStatusChanged);
			_param.AddEnableObserver(OnEnableChanged);

			// refresh RadixHex
			if (Model.DefaultValue.VIEW_RADIX_HEX.Int != 0)
			{
				RadixHex = true;
			}
			else
			{
				RadixDec = true;
			}

			ConnectCommand = new RelayCommand(async () =>
			{
				_param.SetBusy();
				// The status is stored whatever it is, so failures also reach the status text
				// through OnStatusChanged. Connected is set only on CONNECTED.
				Status stat = await _com.Connect(ComPortSelectedValue);

				_param.Status = stat;

				if (Status.CONNECTED == stat)
				{
					_param.Connected = true;
				}
			});

			DisconnectCommand = new RelayCommand(async () =>
			{
				// As with connect, Connected is cleared only when the returned status is
				// DISCONNECTED.
				Status stat = await _com.Disconnect();

				_param.Status = stat;

				if (Status.DISCONNECTED == stat)
				{
					_param.Connected = false;
				}
			});

			ConfigCommand = new RelayCommand(() =>
			{
				// Opening the dialog is left to whichever receiver is registered for this
				// notification.
				Messenger.Default.Send(new NotificationMessage(MessengerId.SHOW_DLG_COMCOMFIG));
			});

			LogCommand = new RelayCommand(() =>
			{
				Messenger.Default.Send(new NotificationMessage(MessengerId.TOGGLE_DLG_CMDLOG));
			});
		}

		private void InitComPortList()
		{
			foreach (string str in _com.ComPorts)
			{
				ComPortComboBox.Add(str);
			}

			// IndexOf yields -1 if the saved port is not among those listed, which leaves no
			// selection.
			if (!"".Equals(_com.ComPort))
			{
				ComPortSelectedIndex = ComPortComboBox.IndexOf(_com.ComPort);
			}
		}

		private void ReinitComPortList()
		{
			// The previous choice is kept in a local so that it can be re-selected after the list
			// is rebuilt.
			string comPortSelectedValue = _comPortSelectedValue;

			ComPortComboBox.Clear();
			foreach (string str in _com.ComPorts)
			{
				ComPortComboBox.Add(str);
			}

			if (null != comPortSelectedValue && !"".Equals(comPortSelectedValue))
			{
				// A port that has vanished gives -1 and clears the selection.
				ComPortSelectedIndex = ComPortComboBox.IndexOf(comPortSelectedValue);
			}
		}

		private void InitSlaveIdList()
		{
			// The upper bound is inclusive, so a maximum of 3 gives the entries "0", "1", "2" and
			// "3".
			for (int i = 0; i <= ParameterNova.SLAVEADDR_MAX; i++)
			{
				SlaveIdComboBox.Add(i.ToString());
			}

			SlaveIdSelectedIndex = _com.SlaveAddr;
		}

		~CommunicationViewModel()
		{
			// de-setup observer
			_com.RemoveObserver(OnReceive);
			_param.RemoveStatusObserver(OnStatusChanged);
			_param.RemoveEnableObserver(OnEnableChanged);
		}

		/// <summary>
		/// Also runs as the enable observer. While connected, only Disconnect stays usable; the
		/// port and config controls are locked.
		/// </summary>
		private void OnEnableChanged(object obj, bool connected, byte slaveId)
		{
			// sync button status
			ConnectIsEnable = (!connected && _comPortSelected);
			DisconnectIsEnable = (connected);

			ComPortComboBoxIsEnabled = (!connected);
			ConfigIsEnable = (!connected);

			// The setter also writes the address back to _com and _param.
			SlaveIdSelectedIndex = slaveId;
		}

		private void OnStatusChanged(object sender, Status status)
		{
			// STOP clears the text. Any status without a resource string shows its enum name.
			switch (status)
			{
				case Status.CONNECTED:
					ComStatusText = Properties.Resources.String_Com_Status_CONNECTED;
					break;
				case Status.DISCONNECTED:
					ComStatusText = Properties.Resources.String_Com_Status_DISCONNECTED;
					break;
				case Status.STOP:
					ComStatusText = "";
					break;
				default:
					ComStatusText = status.ToString();
					break;

			}

			StatusColor = GetStatusColor(status);
			// The slave address cannot be changed while an operation is BUSY.
			SlaveIdIsEnabled = !(Status.BUSY == status);
		}

		private void OnReceive(object sender, IMessage message)
		{
			// BitConverter gives "01-03-00" for bytes 1, 3, 0, and the Replace turns this into "01
			// 03 00". A null send buffer shows as empty, and the receive side also shows as empty
			// for a zero-length buffer.
			TxText = ((null != message.SendAdu) ? BitConverter.ToString(message.SendAdu, 0, message.SendAdu.Length).Replace('-', ' ') : "");
			RxText = ((null != message.RcvAdu) && (message.RcvAdu.Length > 0) ? BitConverter.ToString(message.RcvAdu, 0, message.RcvAdu.Length).Replace('-', ' ') : "");
		}

		// Dialog control
		public static void Closed()
		{
			// Static, so it can be called without an instance; the command log dialog closes
			// through its notification.
			Messenger.Default.Send(new NotificationMessage(MessengerId.CLOSE_DLG_CMDLOG));
		}
	}
}
