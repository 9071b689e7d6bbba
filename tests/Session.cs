using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// One device folder; each Launch starts the built example in its own process on it, feeds it
    /// the commands and keeps what it printed.
    /// </summary>
    public sealed class Session : IDisposable
    {
        // Marshmallow (intro skipped below API 23 or once done) -> Logo -> Game title.
        public const string ToTitle = "wait 6";

        public readonly string Device = Path.Combine(Path.GetTempPath(), "kick-" + Guid.NewGuid().ToString("N"));
        public string Output = "";

        static readonly string exampleDll = Path.Combine(AppContext.BaseDirectory, "Example.dll");

        public Session Launch(params string[] commands)
        {
            Directory.CreateDirectory(Device);
            var info = new ProcessStartInfo("dotnet") {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
                UseShellExecute = false, WorkingDirectory = AppContext.BaseDirectory };
            info.ArgumentList.Add(exampleDll);
            info.ArgumentList.Add(Device);
            using (var p = Process.Start(info)) {
                var err = p.StandardError.ReadToEndAsync();
                var output = p.StandardOutput.ReadToEndAsync();
                foreach (var c in commands) p.StandardInput.WriteLine(c);
                p.StandardInput.Close();
                Assert.True(p.WaitForExit(120000), "the example did not end");
                Output = output.Result + err.Result;
            }
            return this;
        }

        /// <summary>The value of the last `show PATH` line for that path.</summary>
        public string Show(string path)
        {
            string prefix = path + " = ";
            var line = Lines.LastOrDefault(l => l.StartsWith(prefix));
            Assert.True(line != null, "no show line for " + path + "\n" + Tail);
            return line.Substring(prefix.Length);
        }

        public IEnumerable<string> Lines => Output.Split('\n').Select(l => l.TrimEnd('\r'));
        public bool Logged(string text) => Output.Contains(text);
        public string Tail => string.Join("\n", Lines.Reverse().Take(40).Reverse());

        public void NoException() => Assert.False(Output.Contains("[Exception]"), Tail);

        /// <summary>A value of a saved sheet (row 0) as the device folder holds it.</summary>
        public string Saved(string sheet, string key, int row = 0)
        {
            var lines = File.ReadAllText(Path.Combine(Device, sheet + ".macaron")).Split('\n');
            int i = Array.IndexOf(lines[0].Split('\t'), key);
            Assert.True(i >= 0, key + " not in " + sheet);
            return lines[row + 1].Split('\t')[i];
        }

        public void Dispose()
        {
            try { Directory.Delete(Device, true); } catch (IOException) { }
        }
    }
}
