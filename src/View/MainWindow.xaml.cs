using System;
using System.ComponentModel;
using System.Windows;

using Communicator.ViewModel;

namespace Communicator.View
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The window closes only when the exit dialog returns true.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (new DialogExitView().ShowDialog() != true)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Closes the other windows, then saves the settings to the .ini file.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            MainWindowViewModel.Closed();
            ViewModelLocator.Cleanup();
        }
    }
}
