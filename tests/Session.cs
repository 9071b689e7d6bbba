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
        // Set as the first line: a device below API 23, so no permission intro.
        public const string Api22 = "set SystemInfo.operatingSystem Android OS 5.1 / API-22 (x)";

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

        /// <summary>Every value shown for that path, in order.</summary>
        public string[] Shows(string path) =>
            Lines.Where(l => l.StartsWith(path + " = ")).Select(l => l.Substring(path.Length + 3)).ToArray();

        public int Count(string text) => Lines.Count(l => l.Contains(text));

        public void Write(string file, string text)
        {
            Directory.CreateDirectory(Device);
            File.WriteAllText(Path.Combine(Device, file), text);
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

namespace Tests
{
    /// <summary>
    /// Runs the example inside the test process, in its own load context (fresh static state), so
    /// that a step of the test can make its own internal call into the stand-ins between commands.
    /// </summary>
    [CollectionDefinition("InProcess", DisableParallelization = true)]
    public sealed class InProcess : System.Runtime.Loader.AssemblyLoadContext
    {
        InProcess() : base(true) { }

        protected override System.Reflection.Assembly Load(System.Reflection.AssemblyName name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            return name.Name == "Example" || name.Name == "Game" || name.Name == "Stubs" ? LoadFromAssemblyPath(path) : null;
        }

        /// <summary>Calls an internal static member of a stand-in in this context.</summary>
        public void Internal(string type, string method, params object[] args)
        {
            var t = LoadFromAssemblyName(new System.Reflection.AssemblyName("Stubs")).GetType(type, true);
            var flags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public;
            var m = t.GetMethod(method, flags);
            if (m != null) m.Invoke(null, args); else t.GetField(method, flags).SetValue(null, args[0]);
        }

        /// <summary>Steps are command lines or actions on this context, run in order.</summary>
        public static string Launch(Session session, params object[] steps)
        {
            var context = new InProcess();
            var input = new Steps(context, steps);
            var output = new StringWriter();
            TextReader oldIn = Console.In; TextWriter oldOut = Console.Out;
            Directory.CreateDirectory(session.Device);
            try {
                Console.SetIn(input); Console.SetOut(output);
                var main = context.LoadFromAssemblyName(new System.Reflection.AssemblyName("Example")).GetType("Program").GetMethod("Main");
                main.Invoke(null, new object[] { new[] { session.Device } });
            }
            finally { Console.SetIn(oldIn); Console.SetOut(oldOut); context.Unload(); }
            return session.Output = output.ToString();
        }

        sealed class Steps : TextReader
        {
            readonly InProcess context; readonly Queue<object> steps;
            public Steps(InProcess context, object[] steps) { this.context = context; this.steps = new Queue<object>(steps); }
            public override string ReadLine()
            {
                while (steps.Count > 0) {
                    object step = steps.Dequeue();
                    if (step is string line) return line;
                    ((Action<InProcess>)step)(context);
                }
                return null;
            }
        }
    }
}
