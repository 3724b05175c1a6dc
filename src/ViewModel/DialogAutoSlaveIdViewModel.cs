/*
 * View model for a confirm-then-run dialog that first forces devices back to default communication
 * settings and then assigns slave IDs automatically, with a progress bar. InitView puts the dialog
 * in its confirmation state. A run switches it to a close state and broadcasts EXEC and FINISH
 * notifications. The dialog returns to confirmation when an AUTOSLAVEID_HIDDEN notification
 * arrives. Both passes go through the shared IParameter, which also guards the run with its busy
 * flag.
 */
using System;
using System.Windows;

using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

using Communicator.Model;
using Communicator.Parameter;
using Io = Communicator.Model.Io;

namespace Communicator.ViewModel
{
	public class DialogAutoSlaveIdViewModel : ViewModelBaseEx
	{
		// Dialog Control
		private Visibility _visibilityClose = Visibility.Hidden;

		public Visibility VisibilityClose
		{
			get { return _visibilityClose; }
			set { Set(ref _visibilityClose, value); }
		}

		private Visibility _visibilityConfimation;

		public Visibility VisibilityConfimation
		{
			get { return _visibilityConfimation; }
			set { Set(ref _visibilityConfimation, value); }
		}

		private Visibility _visibilityProgress = Visibility.Hidden;

		public Visibility VisibilityProgress
		{
			get { return _visibilityProgress; }
			set { Set(ref _visibilityProgress, value); }
		}

		private string _messageText = "";

		public string MessageText
		{
			get { return _messageText; }
			set { Set(ref _messageText, value); }
		}

		private int _progressMin;

		public int ProgressMin
		{
			get { return _progressMin; }
			set { Set(ref _progressMin, value); }
		}

		private int _progressMax;

		public int ProgressMax
		{
			get { return _progressMax; }
			set { Set(ref _progressMax, value); }
		}

		private int _progressValue;

		public int ProgressValue
		{
			get { return _progressValue; }
			set { Set(ref _progressValue, value); }
		}

		private bool _confimationIsEnabled;
		public bool ConfimationIsEnabled
		{
			get { return _confimationIsEnabled; }
			set { Set(ref _confimationIsEnabled, value); }
		}

		public RelayCommand ExecCommand { get; private set; } = null;

		public RelayCommand CancelCommand { get; private set; } = null;

		public RelayCommand CloseCommand { get; private set; } = null;

		public DialogAutoSlaveIdViewModel(ICom com, IParameter param) : base(com, param)
		{
			Messenger.Default.Register<NotificationMessage>(this, OnNotificationMessage);

			_progressMin = 0;

			InitView();

			ExecCommand = new RelayCommand(async () =>
			{
				// A false result means the busy flag was not obtained, and then the command does
				// nothing.
				if (_param.SetBusy())
				{
					_param.StopPeriod();
					Messenger.Default.Send(new NotificationMessage(MessengerId.AUTOSLAVEID_EXEC));
					MessageText = Properties.Resources.String_Status_Exec;


					// The maximum covers both passes: DeviceNum plus (position of BAUDRATE_115200
					// in the Baudrate enum + 1) times ConfigTable.Length. For example, with 2
					// devices, position 4 and 3 table entries it is 2 + 5 * 3 = 17.
					ProgressMax = _param.DeviceNum + ((Array.IndexOf(Enum.GetValues(typeof(Io.Baudrate)), Io.Baudrate.BAUDRATE_115200) + 1) * ParameterNova.ConfigTable.Length);
					ProgressValue = 0;

					VisibilityProgress = Visibility.Visible;
					ConfimationIsEnabled = false;

					// Each callback moves the bar one step.
					Status stat = await _param.ExecForceDefault(_com, () => { ProgressValue += 1; });

					if (stat == Status.COMPLETE)
					{
						// Slave IDs are assigned only after the reset completed, and only after a
						// one-second pause.
						await System.Threading.Tasks.Task.Delay(1000);
						stat = await _param.ExecAutoSlaveId(_com, () => { ProgressValue += 1; });
					}

					if (stat == Status.COMPLETE)
					{
						MessageText = Properties.Resources.String_Status_Finish;
					}
					else
					{
						MessageText = Properties.Resources.String_Status_Error;
					}


					// Swaps the confirmation controls for the close button whatever the result.
					VisibilityConfimation = Visibility.Collapsed;
					VisibilityClose = Visibility.Visible;

					Messenger.Default.Send(new NotificationMessage(MessengerId.AUTOSLAVEID_FINISH));

					// The final status is published last, after the dialog state and the FINISH
					// notice.
					_param.Status = stat;
				}
			});

			CancelCommand = new RelayCommand(() =>
			{
				Messenger.Default.Send(new NotificationMessage(MessengerId.AUTOSLAVEID_HIDE));
			});

			CloseCommand = new RelayCommand(() =>
			{
				Messenger.Default.Send(new NotificationMessage(MessengerId.AUTOSLAVEID_HIDE));
			});
		}

		~DialogAutoSlaveIdViewModel()
		{
			Messenger.Default.Unregister<NotificationMessage>(this, OnNotificationMessage);
		}

		private void OnNotificationMessage(NotificationMessage msg)
		{
			// at hidden
			if (msg.Notification == MessengerId.AUTOSLAVEID_HIDDEN)
			{
				InitView();
			}
		}

		private void InitView()
		{
			MessageText = Properties.Resources.String_Confimation_Message;
			VisibilityProgress = Visibility.Hidden;
			VisibilityClose = Visibility.Collapsed;
			VisibilityConfimation = Visibility.Visible;
			ConfimationIsEnabled = true;
		}
	}
}
