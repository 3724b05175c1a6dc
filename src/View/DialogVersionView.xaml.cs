/*
 * Code-behind of the DialogVersionView window; its constructor only loads the markup content.
 */
using System.Windows;

namespace Communicator.View
{
    /// <summary>
    /// DialogVersionView.xaml の相互作用ロジック
    /// </summary>
    public partial class DialogVersionView : Window
    {
        public DialogVersionView()
        {
            InitializeComponent();
        }
    }
}
