using GalaSoft.MvvmLight.Command;
using Communicator.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;

namespace Communicator.View
{
    /// <summary>
    /// CommunicationView.xaml に対する相互作用ロジック
    /// </summary>
    public partial class CommunicationView : Page
    {
        /// <summary>
        /// Created once and reused, so toggling shows and hides the same window and its list rather
        /// than building a new one each time.
        /// </summary>
        private DialogCommandLogView _dlgCommandLog;



        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CommunicationView()
        {
            InitializeComponent();

            //Mesengerを登録
            Messenger.Default.Register<NotificationMessage>(this, OnNotificationMessage);

            _dlgCommandLog = new DialogCommandLogView();
        }

        ~CommunicationView()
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

            // Notification strings must match the senders exactly; an unmatched string is ignored
            // without error.
            switch (msg.Notification)
            {
                case MessengerId.SHOW_DLG_COMCOMFIG:
                    // A fresh dialog per request; ShowDialog blocks here until it closes.
                    DialogComConfigView dlgComConfig = new DialogComConfigView();
                    dlgComConfig.ShowDialog();
                    break;
                case MessengerId.TOGGLE_DLG_CMDLOG:
                    // The same message toggles visibility, so sending it twice returns the window
                    // to its previous state.
                    if (_dlgCommandLog.IsVisible)
                    {
                        _dlgCommandLog.Hide();
                    }
                    else
                    {
                        _dlgCommandLog.Show();
                    }
                    break;
                case MessengerId.HIDE_DLG_CMDLOG:
                    _dlgCommandLog.Hide();
                    break;
            }
        }
    }
}
