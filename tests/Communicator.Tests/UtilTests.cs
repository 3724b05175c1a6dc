/*
 * Compares the project's SHA-256 to the framework's. It also checks that CSV loading stops at the
 * first line its parser does not ACK, and that the log export appends one line per item after any
 * existing content.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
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
                // The first field "stop" gives NACK; any other first field gives ACK.
                return values[0] == "stop" ? Status.NACK : Status.ACK;
            }
        }

        [Fact]
        public async Task CsvLoadStopsAtTheFirstLineNotAcked()
        {
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, new[] { "a,1", "b,2", "stop,3", "c,4" });

            var csv = new Csv();
            Assert.Equal(Status.NACK, await csv.Load(path, new StopAt()));
            Assert.Equal(2, csv.LastLineIndex);
            File.Delete(path);
        }

        [Fact]
        public async Task LogExportAppendsOneLinePerItem()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "old" + Environment.NewLine);

            // The delegate is called with indexes 0 and 1, and its lines are added after "old".
            Assert.True(await ViewModelUtil.WriteFile(path, 2, i => "row " + i));
            Assert.Equal(new[] { "old", "row 0", "row 1" }, File.ReadAllLines(path));
            File.Delete(path);
        }
    }
}
