// What the tests share: the built programs in bin/, the server stand-in on the port that the sample
// config.xml names, a temporary home holding config.xml, and the programs started as the README does.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DiningManagerLg.Tests
{
    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<Server>
    {
    }

    public class Server : IDisposable
    {
        public const int PORT = 18080;
        public static readonly string ROOT = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));
        public static readonly string BIN = Path.Combine(ROOT, "bin");

        public readonly string Dist = Server.TempFolder();
        private readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        private readonly Process process;

        public Server()
        {
            this.process = Server.Start("DiningServer.exe", PORT + " " + this.Dist, Server.TempFolder());
            this.process.OutputDataReceived += (sender, e) => { if (e.Data != null) this.lines.Add(e.Data); };
            this.process.BeginOutputReadLine();
            Assert.NotNull(this.Next("Listening"));
        }

        // the next line that the server prints starting with prefix, or null when none comes in time
        public string Next(string prefix, int milliseconds = 15000)
        {
            string line;
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (this.lines.TryTake(out line, Math.Max(0, (int)(end - DateTime.Now).TotalMilliseconds)))
            {
                if (line.StartsWith(prefix))
                {
                    return line;
                }
            }
            return null;
        }

        public void Dispose()
        {
            this.process.Kill();
        }

        public static string TempFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        // a home whose config.xml is the sample; user, when given, is the user file
        public static string Home(string user = null)
        {
            string home = Server.TempFolder();
            string config = Path.Combine(home, ".config", "DiningManagerLg");
            Directory.CreateDirectory(config);
            File.Copy(Path.Combine(ROOT, "DiningManagerLg", "config.xml"), Path.Combine(config, "config.xml"));
            if (user != null)
            {
                File.WriteAllText(Path.Combine(config, "user"), user);
            }
            return home;
        }

        // runs exe (a path, or a name in bin/) with mono as the README does
        public static Process Start(string exe, string arguments, string home)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(BIN, exe) + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            info.EnvironmentVariables["HOME"] = home;
            info.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["PATH"] = Path.Combine(ROOT, "stubs") + ":" + Environment.GetEnvironmentVariable("PATH");
            return Process.Start(info);
        }

        public static void Until(Func<bool> condition)
        {
            for (int i = 0; i < 600 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(condition());
        }
    }
}
