// Stand-in for the host application's utilities: not the real product.
using System;
using System.Collections.Generic;
using System.IO;

namespace Maps.Common.Utils
{
    /// <summary>
    /// Reads an INI file: "[Section]" lines and "key=value" lines; ';' and '#' start comments.
    /// </summary>
    public class IniParser
    {
        private readonly Dictionary<string, string> settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <exception cref="FileNotFoundException">The file does not exist (also when its folder is missing).</exception>
        public IniParser(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("The ini file does not exist.", path);
            }

            var section = string.Empty;
            foreach (var rawLine in File.ReadAllLines(path))
            {
                var line = rawLine.Trim();
                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                {
                    continue;
                }

                if (line[0] == '[' && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }

                var separator = line.IndexOf('=');
                if (separator > 0)
                {
                    settings[section + "\n" + line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                }
            }
        }

        /// <summary>
        /// The value of the key in the section, or null when either is missing.
        /// </summary>
        public string GetSetting(string section, string key)
        {
            return settings.TryGetValue(section + "\n" + key, out var value) ? value : null;
        }
    }
}
