/*
 * Points the shared IniFile at a new temporary file for each test. The tests check values written
 * and read back, defaults for a missing section or key, the resulting line layout, and that
 * DefaultValue.SaveSetting writes a changed value.
 */
using System;
using System.IO;
using Communicator.Model;
using Communicator.Util;
using Xunit;

namespace Communicator.Tests
{
    public class SettingsTests : IDisposable
    {
        /// <summary>
        /// A GUID name gives each test instance its own file, which Dispose deletes.
        /// </summary>
        private readonly string _path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");

        public SettingsTests()
        {
            // Because the instance is shared, this path also applies to DefaultValue.SaveSetting.
            IniFile.GetSharedInstance().SetFilePath(_path);
        }

        public void Dispose()
        {
            File.Delete(_path);
        }

        [Fact]
        public void WrittenValuesAreReadBackAndMissingOnesGiveTheDefault()
        {
            var ini = IniFile.GetSharedInstance();
            // The file does not exist yet, so the default is returned.
            Assert.Equal("none", ini.GetStr("SERIAL", "COMPORT", "none"));

            ini.SetStr("SERIAL", "COMPORT", "COM3");
            ini.SetInt("VIEW", "LOG_LINENUM", 200);
            ini.SetInt("SERIAL", "DATABIT", 7);
            // Setting an existing key replaces its line in place, and adds no second line.
            ini.SetStr("SERIAL", "COMPORT", "COM4");

            Assert.Equal("COM4", ini.GetStr("SERIAL", "COMPORT", ""));
            Assert.Equal(7, ini.GetInt("SERIAL", "DATABIT", 8));
            Assert.Equal(200, ini.GetInt("VIEW", "LOG_LINENUM", 0));
            Assert.Equal(-1, ini.GetInt("VIEW", "MISSING", -1));
            Assert.Equal(-1, ini.GetInt("MISSING", "LOG_LINENUM", -1));
            // DATABIT is added inside SERIAL after COMPORT, and VIEW is added as a new section at
            // the end.
            Assert.Equal(new[] { "[SERIAL]", "COMPORT=COM4", "DATABIT=7", "[VIEW]", "LOG_LINENUM=200" }, File.ReadAllLines(_path));
        }

        [Fact]
        public void SaveSettingWritesAChangedSectionedValue()
        {
            // A different value is stored first, so the test can see SaveSetting overwrite it.
            IniFile.GetSharedInstance().SetInt("MODBUS", "TIMEOUT", 999);
            DefaultValue.MODBUS_TIMEOUT.Int = 1234;
            Assert.Equal(1234, DefaultValue.MODBUS_TIMEOUT.Int);
            DefaultValue.SaveSetting();

            Assert.Equal(1234, IniFile.GetSharedInstance().GetInt("MODBUS", "TIMEOUT", 0));
        }
    }
}
