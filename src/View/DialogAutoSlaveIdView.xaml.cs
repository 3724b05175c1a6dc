using Communicator.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;

namespace Communicator.View
{
    /// <summary>
    /// DialogAutoSlaveIdView.xaml の相互作用ロジック
    /// </summary>
    public partial class DialogAutoSlaveIdView : Window
    {
        /// <summary>
        /// Set only by the close message; while false, every close attempt is cancelled and the
        /// window is reused.
        /// </summary>
        private bool _closeRequest;
        /// <summary>
        /// True between the start and finish messages; while true, the user cannot close or hide
        /// the dialog.
        /// </summary>
        private bool _running;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DialogAutoSlaveIdView(string title)
        {
            InitializeComponent();

            // ウィンドウタイトル
            this.Title = title;

            // Mesengerを登録
            Messenger.Default.Register<NotificationMessage>(this, OnNotificationMessage);

            // オーナ設定
            this.Owner = Application.Current.MainWindow;

            // ハンドラ登録
            this.Closing += Window_Closing;
        }

        ~DialogAutoSlaveIdView()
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
                case MessengerId.AUTOSLAVEID_EXEC:
                    _running = true;
                    break;
                case MessengerId.AUTOSLAVEID_FINISH:
                    _running = false;
                    break;
                case MessengerId.AUTOSLAVEID_CLOSE:
                    _closeRequest = true;
                    this.Close();
                    break;
                case MessengerId.AUTOSLAVEID_HIDE:
                    // Goes through Window_Closing without setting the close flag, so this ends as
                    // a hide unless a run is active.
                    this.Close();
                    break;
            }
        }

        /// <summary>
        /// ハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A user close is turned into a hide so the owner can call ShowDialog on this instance
            // again.
            if (!_closeRequest)
            {
                // While the run is active the close is cancelled without hiding, keeping the
                // dialog in front.
                if (!_running)
                {
                    this.Visibility = System.Windows.Visibility.Hidden;
                    // Tells listeners the dialog was hidden, sent only when the hide actually
                    // happened.
                    Messenger.Default.Send(new NotificationMessage(MessengerId.AUTOSLAVEID_HIDDEN));
                }
                e.Cancel = true;
            }
        }
    }
}
