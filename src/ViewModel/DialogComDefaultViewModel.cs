/*
 * View model for a confirm-then-run dialog that forces devices back to default communication
 * settings and shows progress. InitView sets the confirmation state. A run switches the dialog to
 * a close state and broadcasts COMDEFAULT_EXEC and COMDEFAULT_FINISH notifications. The dialog
 * returns to confirmation when COMDEFAULT_HIDDEN arrives. The shared IParameter's busy flag guards
 * the run and receives the final status.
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
	public class DialogComDefaultViewModel : ViewModelBaseEx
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

		public DialogComDefaultViewModel(ICom com, IParameter param) : base(com, param)
		{
			Messenger.Default.Register<NotificationMessage>(this, OnNotificationMessage);

			_progressMin = 0;
			// Set once through the field, because the number of steps depends only on static
			// tables. For example, with BAUDRATE_115200 at position 4 and 3 table entries it is (4
			// + 1) * 3 = 15.
			_progressMax = (Array.IndexOf(Enum.GetValues(typeof(Io.Baudrate)), Io.Baudrate.BAUDRATE_115200) + 1) * ParameterNova.ConfigTable.Length;

			InitView();

			ExecCommand = new RelayCommand(async () =>
			{
				// Nothing happens unless the busy flag is obtained.
				if (_param.SetBusy())
				{
					_param.StopPeriod();
					Messenger.Default.Send(new NotificationMessage(MessengerId.COMDEFAULT_EXEC));
					MessageText = Properties.Resources.String_Status_Exec;

					// Only the value is reset for each run; the maximum stays from construction.
					ProgressValue = 0;

					VisibilityProgress = Visibility.Visible;
					ConfimationIsEnabled = false;

					// Each callback advances the bar by one step.
					Status stat = await _param.ExecForceDefault(_com, () => { ProgressValue += 1; });

					if (stat == Status.COMPLETE)
					{
						MessageText = Properties.Resources.String_Status_Finish;
					}
					else
					{
						MessageText = Properties.Resources.String_Status_Error;
					}

					// The close button replaces the confirmation controls whether the run
					// succeeded or not.
					VisibilityConfimation = Visibility.Collapsed;
					VisibilityClose = Visibility.Visible;

					Messenger.Default.Send(new NotificationMessage(MessengerId.COMDEFAULT_FINISH));

					// The status is published after the FINISH notice so that status observers see
					// the final result.
					_param.Status = stat;
				}
			});

			CancelCommand = new RelayCommand(() =>
			{
				Messenger.Default.Send(new NotificationMessage(MessengerId.COMDEFAULT_HIDE));
			});

			CloseCommand = new RelayCommand(() =>
			{
				Messenger.Default.Send(new NotificationMessage(MessengerId.COMDEFAULT_HIDE));
			});
		}

		~DialogComDefaultViewModel()
		{
			Messenger.Default.Unregister<NotificationMessage>(this, OnNotificationMessage);
		}

		private void OnNotificationMessage(NotificationMessage msg)
		{
			// at hidden
			if (msg.Notification == MessengerId.COMDEFAULT_HIDDEN)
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
