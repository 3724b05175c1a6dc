/*
 * Builds one license text by concatenating the embedded license resources in array order, each
 * followed by a blank line, when the dialog's view model is constructed.
 */
using System.IO;
using System.Reflection;

using GalaSoft.MvvmLight;

namespace Communicator.ViewModel
{
	public class DialogLicenseViewModel : ViewModelBase
	{
		private string[] LICENSE_FILES =  { "Communicator.Resources.LICENSE_mvvmlight.txt", "Communicator.Resources.LICENSE_commonservicelocator.txt", "Communicator.Resources.LICENSE_resourceembedder.txt" };

		private string _licenseText;
		public string LicenseText
		{
			get { return _licenseText; }
			set { Set(ref _licenseText, value); }
		}

		public DialogLicenseViewModel()
		{
			LicenseText = MakeLicense();
		}

		private string MakeLicense()
		{
			string license = "";

			Assembly assm = Assembly.GetExecutingAssembly();

			foreach (string licenseFile in LICENSE_FILES)
            {
				// GetManifestResourceStream returns null for a name not embedded, and StreamReader
				// then throws ArgumentNullException.
				using (StreamReader reader = new StreamReader(assm.GetManifestResourceStream(licenseFile)))
				{
					string text = reader.ReadToEnd();

					license += text;
					license += "\n\n";
				}
			}

			return license;
		}
	}
}
