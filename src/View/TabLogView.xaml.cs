using GalaSoft.MvvmLight.Command;
using Communicator.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;

namespace Communicator.View
{
    /// <summary>
    /// TabLogView.xaml に対する相互作用ロジック
    /// </summary>
    public partial class TabLogView : Page
    {


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TabLogView()
        {
            InitializeComponent();

            //Mesengerを登録
            Messenger.Default.Register<NotificationMessage>(this, OnNotificationMessage);

        }

        ~TabLogView()
        {
            // MessengerをUnregister
            Messenger.Default.Unregister<NotificationMessage>(this, OnNotificationMessage);
        }

        private void OnNotificationMessage(NotificationMessage msg)
        {

            switch (msg.Notification)
            {
                // The message names use the spelling "Alerm"; senders must match it exactly.
                case MessengerId.SHOW_DLG_ALERMLOG_FILE_ERROR:
                    DialogNoticeView dlgNoticeFileError = new DialogNoticeView(Properties.Resources.String_Message_FILEERR, Properties.Resources.String_Message_FILEERR);
                    // Owner is taken from the window hosting this page, so the notice stays above
                    // that window.
                    dlgNoticeFileError.Owner = Window.GetWindow(this);
                    dlgNoticeFileError.ShowDialog();
                    break;
                case MessengerId.SHOW_DLG_ALERMLOG_COPY_ERROR:
                    DialogNoticeView dlgNoticeCopyError = new DialogNoticeView(Properties.Resources.String_Message_COPYERR, Properties.Resources.String_Message_COPYERR);
                    dlgNoticeCopyError.Owner = Window.GetWindow(this);
                    dlgNoticeCopyError.ShowDialog();
                    break;
            }
        }
    }
}
