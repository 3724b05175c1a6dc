using Communicator.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;

namespace Communicator.View
{
    /// <summary>
    /// DialogExitView.xaml の相互作用ロジック
    /// </summary>
    public partial class DialogExitView : Window
    {


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DialogExitView()
        {
            InitializeComponent();

            // Mesengerを登録
            Messenger.Default.Register<NotificationMessage>(this, OnNotificationMessage);

            // オーナ設定
            this.Owner = Application.Current.MainWindow;
        }

        ~DialogExitView()
        {
            // MessengerをUnregister
            Messenger.Default.Unregister<NotificationMessage>(this, OnNotificationMessage);
        }

        /// <summary>
        /// Message受信時に行う処理を登録
        /// </summary>
        /// <param name="msg"></param>
        private void OnNotificationMessage(NotificationMessage msg)
        {

            switch (msg.Notification)
            {
                case MessengerId.WINDOW_EXIT:
                    // Only the active dialog sets its result, as all registered instances receive
                    // the message.
                    if (IsActive)
                    {
                        DialogResult = true;
                    }
                    // MessengerをUnregister
                    Messenger.Default.Unregister<NotificationMessage>(this, OnNotificationMessage);
                    break;
                case MessengerId.WINDOW_EXIT_CANCEL:
                    if (IsActive)
                    {
                        // Setting DialogResult to false closes the dialog and makes ShowDialog
                        // return false.
                        DialogResult = false;
                    }
                    break;
            }
        }

    }
}
