using Communicator.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;

namespace Communicator.View
{
    /// <summary>
    /// DialogConfimationView.xaml の相互作用ロジック
    /// </summary>
    public partial class DialogConfimationView : Window
    {


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DialogConfimationView(string title)
        {
            InitializeComponent();

            // ウィンドウタイトル
            this.Title = title;

            // Mesengerを登録
            Messenger.Default.Register<NotificationMessage>(this, OnNotificationMessage);

            // オーナ設定
            this.Owner = Application.Current.MainWindow;
        }

        ~DialogConfimationView()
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
                case MessengerId.CONFIMATION_OK:
                    // Only the active instance reacts, since every open confirmation dialog
                    // receives the same broadcast; setting DialogResult also closes the dialog.
                    if (IsActive)
                    {
                        DialogResult = true;
                    }
                    break;
                case MessengerId.CONFIMATION_CANCEL:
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
