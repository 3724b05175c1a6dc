using GalaSoft.MvvmLight.Command;
using Communicator.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;

namespace Communicator.View
{
    /// <summary>
    /// TabOthersView.xaml に対する相互作用ロジック
    /// </summary>
    public partial class TabOthersView : Page
    {
        /// <summary>
        /// Each dialog is created on first request and kept, since its closing handler only hides
        /// it for reuse.
        /// </summary>
        private DialogComDefaultView _comDefaultView;
        private DialogAutoSlaveIdView _autoSlaveIdView;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TabOthersView()
        {
            InitializeComponent();

            //Mesengerを登録
            Messenger.Default.Register<NotificationMessage>(this, OnNotificationMessage);

        }

        ~TabOthersView()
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
                case MessengerId.COMDEFAULT_SHOW:
                    // Reusing the hidden instance keeps its state between openings; ShowDialog
                    // blocks until it is hidden or closed.
                    if (_comDefaultView == null) _comDefaultView = new DialogComDefaultView(Properties.Resources.String_Util_ComDefault);
                    _comDefaultView.ShowDialog();
                    break;
                case MessengerId.AUTOSLAVEID_SHOW:
                    // Reusing the hidden instance keeps its state between openings; ShowDialog
                    // blocks until it is hidden or closed.
                    if (_autoSlaveIdView == null) _autoSlaveIdView = new DialogAutoSlaveIdView(Properties.Resources.String_Util_AutoSlaveAddr);
                    _autoSlaveIdView.ShowDialog();
                    break;
            }
        }
    }
}
