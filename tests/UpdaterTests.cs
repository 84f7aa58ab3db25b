/*
 * Runs the updater's entry point in process through reflection against fresh temp folders, then
 * checks its exit code and its effect on the install directory. One test zips a package holding a
 * stub launcher, a data file and a settings file and expects a full update. The other points at a
 * missing package and expects an error form and an untouched install.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Windows.Forms;
using Microsoft.CSharp;
using Xunit;

namespace ObdaraLauncher.Tests
{
    public class UpdaterTests
    {
        private static int RunUpdater(params string[] args)
        {
            // Main is looked up by name as a static non-public method of RalmeNia.Program and
            // given the argument array as its only parameter, and its int return is the exit code.
            return (int)Type.GetType("RalmeNia.Program, RalmeNia").GetMethod("Main", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { args });
        }

        private static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "obdara-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void UpdateUnpacksOverInstallKeepsSettingsAndStartsLauncher()
        {
            string package = NewFolder();
            CompilerParameters options = new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(package, "ObdaraLauncher.exe") };
            // The stub writes its working directory to a temporary name and then renames it, so
            // started.txt appears only with its full content and the poll below never reads a
            // partly written file.
            CompilerResults built = new CSharpCodeProvider().CompileAssemblyFromSource(options,
                "class P { static void Main() { System.IO.File.WriteAllText(\"sign.tmp\", System.Environment.CurrentDirectory); System.IO.File.Move(\"sign.tmp\", \"started.txt\"); } }");
            Assert.Empty(built.Errors);
            Directory.CreateDirectory(Path.Combine(package, "data"));
            File.WriteAllText(Path.Combine(package, "data", "realms.txt"), "new");
            File.WriteAllText(Path.Combine(package, "launcher-settings.json"), "{\"musicVolume\":24}");
            string zip = Path.Combine(NewFolder(), "update.zip");
            ZipFile.CreateFromDirectory(package, zip);

            string install = NewFolder();
            File.WriteAllText(Path.Combine(install, "launcher-settings.json"), "{\"musicVolume\":80}");
            File.WriteAllText(Path.Combine(install, "keep.txt"), "mine");

            // The package's settings hold musicVolume 24 and the install's hold 80, and the test
            // expects 80 to remain, the new data file to arrive, keep.txt to stay and the zip to
            // be deleted.
            Assert.Equal(0, RunUpdater("--install", install, "--package", zip));

            Assert.Equal("new", File.ReadAllText(Path.Combine(install, "data", "realms.txt")));
            Assert.Equal("{\"musicVolume\":80}", File.ReadAllText(Path.Combine(install, "launcher-settings.json")));
            Assert.Equal("mine", File.ReadAllText(Path.Combine(install, "keep.txt")));
            Assert.False(File.Exists(zip));
            string sign = Path.Combine(install, "started.txt");
            // Polls up to 100 times at 100 ms, about ten seconds, because the started launcher may
            // still be running after the updater returns.
            for (int i = 0; i < 100 && !File.Exists(sign); i++)
                Thread.Sleep(100);
            Assert.Equal(install, File.ReadAllText(sign));
        }

        [Fact]
        public void MissingPackageReportsErrorAndLeavesInstallAlone()
        {
            string install = NewFolder();
            File.WriteAllText(Path.Combine(install, "keep.txt"), "mine");
            bool shown = false;
            // A Windows Forms timer ticks only while a message loop runs, such as the one under
            // the updater's error form, and each tick closes the first open form so Main can
            // return.
            System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 500 };
            closer.Tick += (s, e) =>
            {
                if (Application.OpenForms.Count > 0)
                {
                    shown = true;
                    Application.OpenForms[0].Close();
                }
            };
            closer.Start();

            Assert.Equal(1, RunUpdater("--install", install, "--package", Path.Combine(install, "missing.zip")));
            closer.Stop();

            Assert.True(shown);
            Assert.Equal(new[] { Path.Combine(install, "keep.txt") }, Directory.GetFileSystemEntries(install));
        }
    }
}
