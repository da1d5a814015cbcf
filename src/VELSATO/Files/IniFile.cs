/*
 * Reads and writes key=value pairs grouped under [section] headers in one text file. WriteValue
 * loads every line, finds or appends the section, then replaces the first matching key before the
 * next header or inserts a new line at the end of the section. It rewrites the whole file on each
 * call. GetSectionValues scans all lines, tracks whether the last header seen was the section
 * asked for, and collects that section's pairs.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace VELSATO.Files
{
    /// <summary>
    /// A plain ini file ("[section]" lines and "key=value" lines), as the web-service clients
    /// CyraVo and Ixnetia keep their settings in ws_settings.ini. Every write goes to the file.
    /// </summary>
    public class IniFile
    {
        private readonly string _FileName;

        public IniFile(string FileName)
        {
            _FileName = FileName;
        }

        public void WriteValue(string Section, string Key, string Value)
        {
            List<string> lines = File.Exists(_FileName) ? new List<string>(File.ReadAllLines(_FileName)) : new List<string>();
            // The header match ignores surrounding whitespace but is case-sensitive. A missing
            // section is appended at the end of the file.
            int sectionAt = lines.FindIndex(l => l.Trim() == "[" + Section + "]");
            if (sectionAt < 0)
            {
                lines.Add("[" + Section + "]");
                sectionAt = lines.Count - 1;
            }
            int end = sectionAt + 1;
            while (end < lines.Count && !lines[end].Trim().StartsWith("["))
            {
                // Only the trimmed text before the first '=' is compared, so " Port = 80" matches
                // Key "Port". The replaced line loses its original spacing.
                if (lines[end].Split('=')[0].Trim() == Key)
                {
                    lines[end] = Key + "=" + Value;
                    File.WriteAllLines(_FileName, lines);
                    return;
                }
                end++;
            }
            // Here end is the first header after the section, or the end of the list, so a new key
            // becomes the section's last line.
            lines.Insert(end, Key + "=" + Value);
            File.WriteAllLines(_FileName, lines);
        }

        public Dictionary<string, string> GetSectionValues(string Section)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            bool inSection = false;
            // Throws if the file does not exist, whereas WriteValue starts from an empty list.
            foreach (string line in File.ReadAllLines(_FileName))
            {
                string l = line.Trim();
                // A later duplicate key overwrites an earlier one. The value keeps any further
                // '=', so "a=b=c" gives key a and value b=c.
                if (l.StartsWith("["))
                    inSection = l == "[" + Section + "]";
                else if (inSection && l.Contains("=") && !l.StartsWith(";"))
                    values[l.Substring(0, l.IndexOf('=')).Trim()] = l.Substring(l.IndexOf('=') + 1).Trim();
            }
            return values;
        }
    }
}
