/*
 * Builds the main window title from the executing assembly, opens the version and license dialogs
 * modally, and forwards shutdown to the static Closed hooks of two other view models.
 */
using System;
using System.Reflection;
using Communicator.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Communicator.ViewModel
{
    public class MainWindowViewModel : ViewModelBase
    {
        public string Title { get; set; }

        public RelayCommand ShowVersionCommand { get; private set; }
        public RelayCommand ShowLicenseCommand { get; private set; }

        public MainWindowViewModel()
        {
            var assemblyFile = Assembly.GetExecutingAssembly();
            // The assembly must carry an AssemblyTitleAttribute; without one, GetCustomAttribute
            // returns null and reading Title throws.
            var title = assemblyFile.GetCustomAttribute<AssemblyTitleAttribute>().Title;
            var assemblyName = assemblyFile.GetName();
            var version = assemblyName.Version;
            Title = $"{title}  [ {version} ]";

            ShowVersionCommand = new RelayCommand(() =>
            {
                new DialogVersionView().ShowDialog();
            }
            );
            ShowLicenseCommand = new RelayCommand(() =>
            {
                new DialogLicenseView().ShowDialog();
            }
            );
        }

        /// <summary>
        /// Static, so shutdown code can call it without an instance. CommunicationViewModel is
        /// closed before TabOthersViewModel.
        /// </summary>
        public static void Closed()
        {
            CommunicationViewModel.Closed();
            TabOthersViewModel.Closed();
        }
    }
}
