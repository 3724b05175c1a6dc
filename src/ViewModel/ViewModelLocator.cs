/*
 * Sets up dependency injection and resolves the view models for the views. The static constructor
 * runs once, before the locator is first used. It points ServiceLocator at SimpleIoc's default
 * container and sets the ini file path from the assembly title. It then registers ICom as Com,
 * IParameter as ParameterNova, and each view model. Each property resolves its view model from the
 * container; SimpleIoc returns one cached default instance per type. Cleanup is the shutdown step
 * that saves settings.
 */
using System.Windows;
using System.Reflection;

using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;

namespace Communicator.ViewModel
{
    public class ViewModelLocator
    {
        static ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // iniファイルのパスを設定
            string exeName = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyTitleAttribute>().Title;
            // The path is built from the current working directory, not the exe folder. Example:
            // with the title "App" and a working directory of C:\work, the file is
            // C:\work\App.ini. It is set before any registered type is resolved.
            Util.IniFile.GetSharedInstance().SetFilePath(System.IO.Directory.GetCurrentDirectory() + "\\" + exeName + ".ini");

            // Registration does not construct Com; the first resolve does, and that constructor
            // sets the shared instance that Cleanup later disposes.
            SimpleIoc.Default.Register<Model.ICom, Model.Com>();
            SimpleIoc.Default.Register<Parameter.IParameter, Parameter.ParameterNova>();

            SimpleIoc.Default.Register<CommunicationViewModel>();
            SimpleIoc.Default.Register<MonitoringViewModel>();

            SimpleIoc.Default.Register<TabTargetRCViewModel>();
            SimpleIoc.Default.Register<TabProtectionViewModel>();
            SimpleIoc.Default.Register<TabProductInfoViewModel>();
            SimpleIoc.Default.Register<TabLogViewModel>();
            SimpleIoc.Default.Register<TabOthersViewModel>();

            SimpleIoc.Default.Register<DialogComConfigViewModel>();
            SimpleIoc.Default.Register<DialogCommandLogViewModel>();
            SimpleIoc.Default.Register<DialogExitViewModel>();
            SimpleIoc.Default.Register<DialogConfimationViewModel>();
            SimpleIoc.Default.Register<DialogComDefaultViewModel>();
            SimpleIoc.Default.Register<DialogAutoSlaveIdViewModel>();
            SimpleIoc.Default.Register<DialogLicenseViewModel>();
            SimpleIoc.Default.Register<DialogVersionViewModel>();
            SimpleIoc.Default.Register<DialogNoticeViewModel>();

            SimpleIoc.Default.Register<MainWindowViewModel>();
        }

        /// <summary>
        /// Each getter goes back to the container, which hands out the same instance for every
        /// call.
        /// </summary>
        public MainWindowViewModel MainWindow { get { return ServiceLocator.Current.GetInstance<MainWindowViewModel>(); } }

        public CommunicationViewModel Communication { get { return ServiceLocator.Current.GetInstance<CommunicationViewModel>(); } }
        public DialogComConfigViewModel DialogComConfig { get { return ServiceLocator.Current.GetInstance<DialogComConfigViewModel>(); } }
        public DialogCommandLogViewModel DialogCommandLog { get { return ServiceLocator.Current.GetInstance<DialogCommandLogViewModel>(); } }
        public DialogExitViewModel DialogExit { get { return ServiceLocator.Current.GetInstance<DialogExitViewModel>(); } }
        public DialogConfimationViewModel DialogConfimation { get { return ServiceLocator.Current.GetInstance<DialogConfimationViewModel>(); } }
        public DialogComDefaultViewModel DialogComDefault { get { return ServiceLocator.Current.GetInstance<DialogComDefaultViewModel>(); } }
        public DialogAutoSlaveIdViewModel DialogAutoSlaveId { get { return ServiceLocator.Current.GetInstance<DialogAutoSlaveIdViewModel>(); } }
        public DialogLicenseViewModel DialogLicense { get { return ServiceLocator.Current.GetInstance<DialogLicenseViewModel>(); } }
        public DialogVersionViewModel DialogVersion { get { return ServiceLocator.Current.GetInstance<DialogVersionViewModel>(); } }
        public DialogNoticeViewModel DialogNotice { get { return ServiceLocator.Current.GetInstance<DialogNoticeViewModel>(); } }

        public MonitoringViewModel Monitoring { get { return ServiceLocator.Current.GetInstance<MonitoringViewModel>(); } }

        public TabLogViewModel TabLog { get { return ServiceLocator.Current.GetInstance<TabLogViewModel>(); } }
        public TabOthersViewModel TabOthers { get { return ServiceLocator.Current.GetInstance<TabOthersViewModel>(); } }
        public TabProductInfoViewModel TabProductInfo { get { return ServiceLocator.Current.GetInstance<TabProductInfoViewModel>(); } }
        public TabProtectionViewModel TabProtection { get { return ServiceLocator.Current.GetInstance<TabProtectionViewModel>(); } }
        public TabTargetRCViewModel TabTargetRC { get { return ServiceLocator.Current.GetInstance<TabTargetRCViewModel>(); } }

        /// <summary>
        /// Requires a Com that was created and not yet disposed, since GetSharedInstance returns
        /// null otherwise.
        /// </summary>
        public static void Cleanup()
        {
            Model.Com.GetSharedInstance().Dispose();
            // Runs after Dispose because that call is what copies the Com's current settings into
            // DefaultValue.
            Model.DefaultValue.SaveSetting();
        }
    }
}
