/*
 * Relays the OK and Cancel buttons as CONFIMATION_OK and CONFIMATION_CANCEL notifications, and
 * registered receivers decide what follows.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace Communicator.ViewModel
{
	public class DialogConfimationViewModel : ViewModelBase
    {
		public RelayCommand OkCommand { get; private set; } = null;
		public RelayCommand CancelCommand { get; private set; } = null;

		public DialogConfimationViewModel()
		{
			OkCommand = new RelayCommand(() =>
			{
				Messenger.Default.Send(new NotificationMessage(MessengerId.CONFIMATION_OK));
			});

			CancelCommand = new RelayCommand(() =>
			{
				Messenger.Default.Send(new NotificationMessage(MessengerId.CONFIMATION_CANCEL));
			});

		}
	}
}
