/*
 * Reads a UTF-8 text file on a thread-pool task, splits each line at every comma with no quote
 * handling, and passes the fields to the parser. Reading stops at the first status other than ACK,
 * which is returned; any exception becomes IO_ERROR.
 */
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Communicator.Model;

namespace Communicator.Util
{
    public class Csv
    {
        public int LastLineIndex { get; private set; }

        public async Task<Status> Load(string fname, IParser parser)
        {
            return await Task.Run(() =>
            {
                Status result = Status.ACK;
                LastLineIndex = 0;
                try
                {
                    using (var sr = new StreamReader(fname, Encoding.GetEncoding("UTF-8")))
                    {
                        while (!sr.EndOfStream)
                        {
                            result = parser.Parse(sr.ReadLine()?.Split(','));
                            if (result != Status.ACK)
                                break;
                            // Counts accepted lines, so if the third line fails LastLineIndex is
                            // 2, that line's zero-based index.
                            LastLineIndex++;
                        }
                        sr.Close();
                    }
                }
                catch
                {
                    result = Status.IO_ERROR;
                }
                return result;
            });
        }
    }
}
