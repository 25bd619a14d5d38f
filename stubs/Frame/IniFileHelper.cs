// Stand-in for the host framework's ini settings (RALMETEC.Frame.Utils.IniFileHelper): writes
// "key=value" lines under "[section]" headers of one ini file.
using System;
using System.Collections.Generic;
using System.IO;

namespace RALMETEC.Frame.Utils
{
    public static class IniFileHelper
    {
        /// <summary>The ini file; the host may point it elsewhere.</summary>
        public static string IniFile { get; set; } = Path.Combine(AppContext.BaseDirectory, "RALMETEC.ini");

        public static void WriteValue(string section, string key, string value)
        {
            lock (typeof(IniFileHelper))
            {
                var lines = File.Exists(IniFile) ? new List<string>(File.ReadAllLines(IniFile)) : new List<string>();
                int start = lines.IndexOf("[" + section + "]");
                if (start < 0)
                {
                    lines.Add("[" + section + "]");
                    lines.Add(key + "=" + value);
                }
                else
                {
                    int i = start + 1;
                    while (i < lines.Count && !lines[i].StartsWith("[") && !lines[i].StartsWith(key + "="))
                    {
                        i++;
                    }
                    if (i < lines.Count && lines[i].StartsWith(key + "="))
                    {
                        lines[i] = key + "=" + value;
                    }
                    else
                    {
                        lines.Insert(i, key + "=" + value);
                    }
                }
                File.WriteAllLines(IniFile, lines);
            }
        }
    }
}
