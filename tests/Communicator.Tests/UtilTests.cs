using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Communicator.Model;
using Communicator.Util;
using Communicator.ViewModel;
using Xunit;

namespace Communicator.Tests
{
    public class UtilTests
    {
        [Theory]
        [InlineData(0)]
        [InlineData(55)]
        [InlineData(56)]
        [InlineData(64)]
        public void Sha256MatchesTheFramework(int length)
        {
            byte[] data = Enumerable.Range(0, length).Select(i => (byte)(i * 7 + 1)).ToArray();
            Assert.Equal(SHA256.Create().ComputeHash(data), new Sha().GetSHA256(data));
        }

        private class StopAt : IParser
        {
            public Status Parse(string[] values)
            {
                return values[0] == "stop" ? Status.NACK : Status.ACK;
            }
        }

        [Fact]
        public void CsvLoadStopsAtTheFirstLineNotAcked()
        {
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, new[] { "a,1", "b,2", "stop,3", "c,4" });

            var csv = new Csv();
            Assert.Equal(Status.NACK, csv.Load(path, new StopAt()).Result);
            Assert.Equal(2, csv.LastLineIndex);
            File.Delete(path);
        }

        [Fact]
        public void LogExportAppendsOneLinePerItem()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "old" + Environment.NewLine);

            Assert.True(ViewModelUtil.WriteFile(path, 2, i => "row " + i).Result);
            Assert.Equal(new[] { "old", "row 0", "row 1" }, File.ReadAllLines(path));
            File.Delete(path);
        }
    }
}
