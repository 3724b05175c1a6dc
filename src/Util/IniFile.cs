/*
 * Reads and writes a settings file of "[section]" and "key=value" lines by loading every line on
 * each call, finding the section header, then the key inside that section. Each write rewrites the
 * whole file from the edited list of lines. GetSharedInstance hands out one common object, and
 * SetFilePath must run before any Get or Set because every file access uses that path. One lock
 * covers each read-modify-write, so two concurrent setters on the shared object cannot drop each
 * other's change.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Communicator.Util
{
    /// <summary>
    /// Settings file of "[section]" headers and "key=value" lines. Section and key names match
    /// without regard to case; a missing file, section or key gives the default.
    /// </summary>
    public class IniFile : IIniFile
    {
        /// <summary>
        /// The object GetSharedInstance returns. Instances created with new have their own path and
        /// lock.
        /// </summary>
        private static readonly IniFile _this = new IniFile();
        private readonly object _lock = new object();
        /// <summary>
        /// Null until SetFilePath runs. With a null path File.Exists is false, so reads give their
        /// defaults, but the write in SetStr needs a real path.
        /// </summary>
        private string _filePath;

        public static IniFile GetSharedInstance()
        {
            return _this;
        }

        public void SetFilePath(string path)
        {
            _filePath = path;
        }

        public string GetStr(string section, string key, string defaultvalue)
        {
            lock (_lock)
            {
                var lines = ReadLines();
                int index = FindKey(lines, section, key);
                // ValueOf trims, so the line "COMPORT = COM3 " gives "COM3".
                return index < 0 ? defaultvalue : ValueOf(lines[index]);
            }
        }

        public int GetInt(string section, string key, int defaultvalue)
        {
            int value;
            // A null default means a missing key reaches TryParse as null and fails. A value that
            // is not an int, such as "7x" or one beyond int range, also gives defaultvalue.
            return int.TryParse(GetStr(section, key, null), out value) ? value : defaultvalue;
        }

        /// <summary>
        /// Replaces the key's line, or adds the key at the end of its section, or adds the section
        /// at the end of the file, then writes the whole file.
        /// </summary>
        public void SetStr(string section, string key, string value)
        {
            lock (_lock)
            {
                var lines = ReadLines();
                string line = key + "=" + value;
                int index = FindKey(lines, section, key);
                if (index >= 0)
                {
                    lines[index] = line;
                }
                else
                {
                    // The key is missing, but its section may still exist.
                    int start = FindSection(lines, section);
                    if (start < 0)
                    {
                        // A new section goes after everything already in the file, including any
                        // trailing blank lines.
                        lines.Add("[" + section + "]");
                        lines.Add(line);
                    }
                    else
                    {
                        // end moves to the next header or to the end of the list. It becomes the
                        // insertion index.
                        int end = start + 1;
                        while (end < lines.Count && !IsSection(lines[end]))
                        {
                            end++;
                        }
                        // Blank lines before the next section stay after the new key.
                        while (end > start + 1 && lines[end - 1].Trim().Length == 0)
                        {
                            end--;
                        }
                        // Example: with "[A]", "x=1", "", "[B]", end stops at 3, backs off the
                        // blank line to 2, and the new key goes between "x=1" and the blank line.
                        lines.Insert(end, line);
                    }
                }
                File.WriteAllLines(_filePath, lines);
            }
        }

        public void SetInt(string section, string key, int value)
        {
            SetStr(section, key, value.ToString());
        }

        private List<string> ReadLines()
        {
            // A missing file reads as empty, so the first SetStr creates it with a new section.
            return File.Exists(_filePath) ? new List<string>(File.ReadAllLines(_filePath)) : new List<string>();
        }

        private static bool IsSection(string line)
        {
            string t = line.Trim();
            // A header is any trimmed line that starts with '[' and ends with ']'; "[]" counts as
            // well.
            return t.StartsWith("[") && t.EndsWith("]");
        }

        private static int FindSection(List<string> lines, string section)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                string t = lines[i].Trim();
                // The brackets are stripped and the name trimmed, so "[ Serial ]" matches
                // "SERIAL". Only the first matching header is ever found.
                if (IsSection(t) && string.Equals(t.Substring(1, t.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        private static int FindKey(List<string> lines, string section, string key)
        {
            int start = FindSection(lines, section);
            if (start >= 0)
            {
                // The scan stops at the next header, so a key of the same name in a later section
                // is not matched.
                for (int i = start + 1; i < lines.Count && !IsSection(lines[i]); i++)
                {
                    int eq = lines[i].IndexOf('=');
                    // eq > 0 skips lines with no '=' and lines that start with '='. The first
                    // match in the section wins.
                    if (eq > 0 && string.Equals(lines[i].Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        private static string ValueOf(string line)
        {
            // The value is everything after the first '=', so "a=b=c" gives "b=c".
            return line.Substring(line.IndexOf('=') + 1).Trim();
        }
    }
}
