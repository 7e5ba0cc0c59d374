/*
 * Tests the updater and the program's update check against files the tests put in DiningServer's
 * dist folder. One test serves a newer version with a zip and expects it extracted, the registry
 * version raised and the program started again. Another expects nothing installed when the version
 * is not newer and a failing exit when the zip is missing. A third expects patchUpdater to end
 * with the served updater in place.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace DiningManagerLg.Tests
{
    // Each test installs bin/ into a folder of its own, records it in the registry as the installer would,
    // and leaves the registry, the dist folder and the running programs as it found them.
    [Collection("server")]
    public class UpdaterTests : IDisposable
    {
        private const string REG_KEY = @"Software\DiningManager\DiningManagerLg";
        private readonly Server server;
        private readonly string app = Server.TempFolder();
        private readonly string home = Server.Home();
        /// <summary>
        /// The outermost registry key that did not exist before the test, or null. Dispose deletes
        /// that whole tree instead of restoring values.
        /// </summary>
        private readonly string createdKey;
        private readonly object installed;
        private readonly object version;

        public UpdaterTests(Server server)
        {
            this.server = server;
            foreach (string file in Directory.GetFiles(Server.BIN, "DiningManagerLg*.exe*").Concat(Directory.GetFiles(Server.BIN, "*.dll")))
            {
                File.Copy(file, Path.Combine(this.app, Path.GetFileName(file)));
            }
            using (RegistryKey parent = Registry.LocalMachine.OpenSubKey(@"Software\DiningManager"))
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(REG_KEY))
            {
                // If Software\DiningManager is missing, the whole parent is recorded. If only the
                // product key is missing, REG_KEY is recorded. If both exist, nothing is recorded
                // and the old values are kept.
                this.createdKey = parent == null ? @"Software\DiningManager" : key == null ? REG_KEY : null;
                // Null when the key or value is absent; SetRegistry deletes a value given as null,
                // so Dispose restores its absence too.
                this.installed = key?.GetValue("Installed");
                this.version = key?.GetValue("Version");
            }
            SetRegistry("Installed", "\"" + Path.Combine(this.app, "DiningManagerLg.exe") + "\"");
            SetRegistry("Version", "1.0.0");
            // Drops DiningServer lines left by earlier tests. A zero timeout returns null at once
            // when none are left, and the empty prefix matches every line.
            while (server.Next("", 0) != null)
            {
            }
        }

        public void Dispose()
        {
            // Mono names every program it runs mono-sgen, so the programs started from this folder are ended by their command line
            Process.Start("pkill", "-9 -f " + this.app).WaitForExit();
            // Empties the shared dist folder so later tests don't find this test's version.txt or
            // zip.
            foreach (string file in Directory.GetFiles(this.server.Dist))
            {
                File.Delete(file);
            }
            if (this.createdKey != null)
            {
                Registry.LocalMachine.DeleteSubKeyTree(this.createdKey);
                return;
            }
            SetRegistry("Installed", this.installed);
            SetRegistry("Version", this.version);
        }

        private static void SetRegistry(string name, object value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(REG_KEY))
            {
                if (value == null)
                {
                    // The false argument makes a missing value no error.
                    key.DeleteValue(name, false);
                }
                else
                {
                    key.SetValue(name, value);
                }
            }
        }

        private static string RegistryVersion()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(REG_KEY))
            {
                // Throws if the key or the Version value is missing; the tests call this only
                // after setting it.
                return key.GetValue("Version").ToString();
            }
        }

        private string Dist(string name)
        {
            return Path.Combine(this.server.Dist, name);
        }

        private int RunUpdater(string arguments)
        {
            Process updater = Server.Start(Path.Combine(this.app, "DiningManagerLgUpdater.exe"), arguments, this.home);
            // Fails the test if the updater hasn't exited within Until's roughly 60 s.
            Server.Until(() => updater.HasExited);
            return updater.ExitCode;
        }

        [Fact]
        public void ProgramsUpdateCheckInstallsANewerZipAndStartsItAgain()
        {
            // 1.0.1 is newer than the 1.0.0 the constructor recorded, so an update is expected.
            File.WriteAllText(Dist("version.txt"), "1.0.1");
            using (ZipArchive zip = ZipFile.Open(Dist("DiningManagerLg.zip"), ZipArchiveMode.Create))
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry("patched.txt").Open()))
            {
                writer.Write("1.0.1");
            }

            Server.Start(Path.Combine(this.app, "DiningManagerLg.exe"), "", this.home);
            string log = Path.Combine(this.app, "DiningManagerLg.log");
            // Two log lines mean two update checks, one by the first run and one by the run
            // started after installing.
            Server.Until(() => File.Exists(log) && File.ReadAllText(log).Split('\n').Count(line => line.Contains("Checking for DiningManagerLg update")) == 2);
            Assert.Equal("1.0.1", File.ReadAllText(Path.Combine(this.app, "patched.txt")));
            Assert.Equal("1.0.1", RegistryVersion());
        }

        [Fact]
        public void UpdaterInstallsNothingWhenTheVersionIsNotNewerOrTheZipIsMissing()
        {
            File.WriteAllText(Dist("version.txt"), "1.0.0");
            Assert.Equal(0, RunUpdater(""));
            Assert.NotNull(this.server.Next("DIST /dist/lgu/version.txt"));
            // A 1 s limit for the zip request that must not come.
            Assert.Null(this.server.Next("DIST /dist/lgu/DiningManagerLg.zip", 1000));

            File.WriteAllText(Dist("version.txt"), "1.0.1");
            // The version is newer but no zip was written here, so the updater must fail and the
            // registry must keep 1.0.0.
            Assert.NotEqual(0, RunUpdater(""));
            Assert.Equal("1.0.0", RegistryVersion());
        }

        [Fact]
        public void PatchUpdaterStartsTheProgramWhichReplacesTheUpdater()
        {
            // Three extra bytes make the served updater differ from bin's copy, so a replaced file
            // can be told from the original.
            byte[] newUpdater = File.ReadAllBytes(Path.Combine(Server.BIN, "DiningManagerLgUpdater.exe")).Concat(new byte[] { 1, 2, 3 }).ToArray();
            File.WriteAllBytes(Dist("DiningManagerLgUpdater.exe"), newUpdater);
            // The updater exits at once; the program it starts downloads the replacement later,
            // hence the wait below.
            Assert.Equal(0, RunUpdater("patchUpdater"));
            Server.Until(() => File.ReadAllBytes(Path.Combine(this.app, "DiningManagerLgUpdater.exe")).SequenceEqual(newUpdater));
        }
    }
}
