/*
 * Code-behind of the DialogLicenseView window; its constructor only loads the markup content.
 */
using System.Windows;

namespace Communicator.View
{
    /// <summary>
    /// DialogLicenseView.xaml の相互作用ロジック
    /// </summary>
    public partial class DialogLicenseView : Window
    {
        public DialogLicenseView()
        {
            InitializeComponent();
        }
    }
}
