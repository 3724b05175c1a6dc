/*
 * Static helpers that turn a list or a per-index callback into lines of text on a worker thread.
 * The text then goes to the clipboard or is appended to a file. Every helper catches all
 * exceptions and returns false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;
using System.Windows;
using System.Text;

namespace Communicator.ViewModel
{
    public abstract class ViewModelUtil
    {
        /// <summary>
        /// Called with i from 0 to count-1, once per line.
        /// </summary>
        public delegate string MakeStr(int i);

        public static async Task<bool> WriteClipBoard(int count, MakeStr makeStr)
        {
            try
            {
                // Each line ends in "\n", including the last. Example: count 2 with lines "a" and
                // "b" gives "a\nb\n". A count of 0 sets an empty string.
                string str = await Task.Run(() =>
                {
                    string str2 = "";
                    for (int i = 0; i < count; i++)
                    {
                        str2 += makeStr(i);
                        str2 += "\n";
                    }
                    return str2;
                });
                // Runs after the await on the caller's context; the WPF clipboard needs an STA
                // thread, so callers must start from the UI thread.
                Clipboard.SetData(DataFormats.Text, str);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static async Task<bool> WriteClipBoard(List<string> list)
        {
            try
            {
                string str = await Task.Run(() =>
                {
                    string str2 = "";
                    foreach (var l in list)
                    {
                        str2 += l;
                        str2 += "\n";
                    }
                    return str2;
                });
                Clipboard.SetData(DataFormats.Text, str);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static async Task<bool> WriteFile(string fileName, int count, MakeStr makeStr)
        {
            try
            {
                // Opened in append mode, so the file is created if missing and existing text is
                // kept. WriteLine ends lines with Environment.NewLine, not the "\n" used for the
                // clipboard.
                await Task.Run(() =>
                {
                    // If makeStr or a write throws, the writer is still closed; the caller gets
                    // false.
                    using (var sw = new StreamWriter(fileName, true, Encoding.GetEncoding("UTF-8")))
                    {
                        for (int i = 0; i < count; i++)
                        {
                            sw.WriteLine(makeStr(i));
                        }
                    }
                });
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static async Task<bool> WriteFile(string fileName, List<string> list)
        {
            try
            {
                await Task.Run(() =>
                {
                    // Lines written before a failure remain in the file, because disposing the
                    // writer flushes them.
                    using (var sw = new StreamWriter(fileName, true, Encoding.GetEncoding("UTF-8")))
                    {
                        foreach (var l in list)
                        {
                            sw.WriteLine(l);
                        }
                    }
                });
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
