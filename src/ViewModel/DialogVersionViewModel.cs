using GalaSoft.MvvmLight;

using System.Reflection;

namespace Communicator.ViewModel
{
	public class DialogVersionViewModel : ViewModelBase
	{
		public string AppName { get; set; }
		public string AppVersion { get; set; }
		public string Vendor { get; set; }
		public string Copyright1 { get; set; }
		public string Copyright2 { get; set; }

		public DialogVersionViewModel()
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			// GetCustomAttribute returns null when the attribute is absent, so reading Title would
			// then throw.
			AppName = assembly.GetCustomAttribute<AssemblyTitleAttribute>().Title;
			AppVersion = assembly.GetName().Version.ToString();
			Vendor = assembly.GetCustomAttribute<AssemblyCompanyAttribute>().Company;
			Copyright1 = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>().Copyright;
			Copyright2 = "All rights reserved";
		}

	}
}
