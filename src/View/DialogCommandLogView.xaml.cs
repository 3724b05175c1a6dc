using Communicator.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;

namespace Communicator.View
{
    /// <summary>
    /// DialogCommandLogView.xaml の相互作用ロジック
    /// </summary>
    public partial class DialogCommandLogView : Window
    {
        /// <summary>
        /// While false, closing only hides the window so the one instance held by the page can be
        /// shown again.
        /// </summary>
        private bool _closeRequest;


        public DialogCommandLogView()
        {
            InitializeComponent();

            //Mesengerを登録
            Messenger.Default.Register<NotificationMessage>(this, OnNotificationMessage);

            Closing += Window_Closing;

        }

        ~DialogCommandLogView()
        {
            // MessengerをUnregister
            Messenger.Default.Unregister<NotificationMessage>(this, OnNotificationMessage);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!_closeRequest)
            {
                // Hiding instead of closing keeps the window usable; a closed WPF window cannot be
                // shown again.
                this.Visibility = System.Windows.Visibility.Hidden;
                e.Cancel = true;
            }
        }

        private void OnNotificationMessage(NotificationMessage msg)
        {

            switch (msg.Notification)
            {
                case MessengerId.CLOSE_DLG_CMDLOG:
                    // The flag must be set before Close, or Window_Closing would cancel the close.
                    _closeRequest = true;
                    this.Close();
                    break;
                case MessengerId.SCROLL_BUTTOM_LIST_CMDLOG:
                    // リストの最終要素が見えるようにスクロールする
                    if (ComLogListView.Items.Count > 0)
                    {
                        int index = this.ComLogListView.Items.Count - 1;
                        var lastItem = this.ComLogListView.Items.GetItemAt(index);
                        this.ComLogListView.ScrollIntoView(lastItem);
                    }
                    break;
                case MessengerId.SHOW_DLG_COMLOG_FILE_ERROR:
                    DialogNoticeView dlgNoticeFileError = new DialogNoticeView(Properties.Resources.String_Message_FILEERR, Properties.Resources.String_Message_FILEERR);
                    // Owned by this log window so the notice stays above it rather than the main
                    // window.
                    dlgNoticeFileError.Owner = Window.GetWindow(this);
                    dlgNoticeFileError.ShowDialog();
                    break;
                case MessengerId.SHOW_DLG_COMLOG_COPY_ERROR:
                    DialogNoticeView dlgNoticeCopyError = new DialogNoticeView(Properties.Resources.String_Message_COPYERR, Properties.Resources.String_Message_COPYERR);
                    dlgNoticeCopyError.Owner = Window.GetWindow(this);
                    dlgNoticeCopyError.ShowDialog();
                    break;
            }
        }
    }
}
