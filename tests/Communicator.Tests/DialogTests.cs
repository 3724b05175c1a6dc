/*
 * Checks that the version dialog's fields match the test assembly's metadata, and that the license
 * text names three components.
 */
using Communicator.ViewModel;
using Xunit;

namespace Communicator.Tests
{
    public class DialogTests
    {
        [Fact]
        public void VersionFieldsComeFromTheAssembly()
        {
            var vm = new DialogVersionViewModel();
            Assert.Equal("Communicator", vm.AppName);
            // The expected version is the assembly version the project builds with.
            Assert.Equal("1.0.0.0", vm.AppVersion);
            Assert.False(string.IsNullOrEmpty(vm.Vendor));
            Assert.StartsWith("Copyright", vm.Copyright1);
        }

        [Fact]
        public void LicenseTextHoldsAllThreeLicences()
        {
            string text = new DialogLicenseViewModel().LicenseText;
            Assert.Contains("MVVM Light", text);
            Assert.Contains("Microsoft Public License", text);
            Assert.Contains("Resource.Embedder", text);
        }
    }
}
