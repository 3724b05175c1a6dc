using Communicator.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;

namespace Communicator.View
{
    /// <summary>
    /// DialogComConfigView.xaml の相互作用ロジック
    /// </summary>
    public partial class DialogComConfigView : Window
    {


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DialogComConfigView()
        {
            // Owner is set after InitializeComponent so the dialog centres on and stays above the
            // main window.
            InitializeComponent();

            // Mesengerを登録
            Messenger.Default.Register<NotificationMessage>(this, OnNotificationMessage);

            // オーナ設定
            this.Owner = Application.Current.MainWindow;
        }

        ~DialogComConfigView()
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
                // The string is spelled this way on purpose of matching; the sender must use the
                // identical spelling.
                case MessengerId.CLOSE_DLG_COMCOMFIG:
                    this.Close();
                    break;
            }
        }
    }
}
