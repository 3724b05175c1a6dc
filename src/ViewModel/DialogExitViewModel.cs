/*
 * Backs the exit confirmation dialog, which holds no state. Each of its two commands only
 * broadcasts a notification through the default messenger, WINDOW_EXIT or WINDOW_EXIT_CANCEL, and
 * listeners on the view side act on it.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace Communicator.ViewModel
{
    /// <summary>
    /// メッセージボックスのViewModel
    /// </summary>
    public class DialogExitViewModel : ViewModelBase
    {
        public RelayCommand ExitCommand { get; private set; }
        public RelayCommand ExitCancelCommand { get; private set; }

        public DialogExitViewModel()
        {
            ExitCommand = new RelayCommand(() =>
            {
                Messenger.Default.Send(new NotificationMessage(MessengerId.WINDOW_EXIT));
            }
            );
            ExitCancelCommand = new RelayCommand(() =>
            {
                Messenger.Default.Send(new NotificationMessage(MessengerId.WINDOW_EXIT_CANCEL));
            }
            );
        }
    }
}
