using System.Windows;
using System.Windows.Controls;

namespace Communicator.View
{
    /// <summary>
    /// DialogNoticeView.xaml の相互作用ロジック
    /// </summary>
    public partial class DialogNoticeView : Window
    {

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DialogNoticeView(string title, string message)
        {
            InitializeComponent();

            // ウィンドウタイトル
            this.Title = title;
            // メッセージテキスト
            MessageText.Text = message;
        }

        /// <summary>
        /// 終了ボタン押下時のハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal notice and makes ShowDialog return false.
            this.DialogResult = false;
        }
    }
}
