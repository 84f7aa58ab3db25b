/*
 * Replaces an installed launcher with the contents of a zip package and restarts it. Main reads
 * --pid, --install, --package and --exe pairs and waits for the given process to exit. It extracts
 * the package to a fresh temp folder and copies that folder over the install root with
 * CopyDirectory, keeping the existing launcher-settings.json. It then starts the named executable
 * from the install root and deletes the package. Any exception is shown in a message box and
 * returns 1, while success returns 0.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Windows.Forms;

namespace RalmeNia
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            try
            {
                int pid = 0;
                string installRoot = null;
                string packagePath = null;
                string exeName = "ObdaraLauncher.exe";

                // Flags match case-insensitively and take the next argument as their value. A flag
                // at the end with no value, or an unknown argument, is skipped, and a repeated
                // flag keeps its last value.
                for (int i = 0; i < args.Length; i++)
                {
                    string arg = args[i];
                    if (string.Equals(arg, "--pid", StringComparison.OrdinalIgnoreCase) && i + 1 < args.Length)
                    {
                        // A non-numeric pid leaves pid at 0, because TryParse writes 0 on failure,
                        // so the wait below is skipped.
                        int.TryParse(args[++i], out pid);
                    }
                    else if (string.Equals(arg, "--install", StringComparison.OrdinalIgnoreCase) && i + 1 < args.Length)
                    {
                        installRoot = args[++i];
                    }
                    else if (string.Equals(arg, "--package", StringComparison.OrdinalIgnoreCase) && i + 1 < args.Length)
                    {
                        packagePath = args[++i];
                    }
                    else if (string.Equals(arg, "--exe", StringComparison.OrdinalIgnoreCase) && i + 1 < args.Length)
                    {
                        exeName = args[++i];
                    }
                }

                // exeName keeps its default when --exe is absent, so only the install root and the
                // package are required.
                if (string.IsNullOrWhiteSpace(installRoot) || string.IsNullOrWhiteSpace(packagePath))
                    throw new InvalidOperationException("Updater arguments are incomplete.");

                installRoot = Path.GetFullPath(installRoot);
                packagePath = Path.GetFullPath(packagePath);
                if (!File.Exists(packagePath))
                    throw new FileNotFoundException("Launcher update package was not found.", packagePath);

                if (pid > 0)
                {
                    try
                    {
                        // GetProcessById throws ArgumentException when no process has that id,
                        // which means the old launcher is already gone. That case is swallowed and
                        // the update goes on, and waiting is capped at 30 seconds.
                        Process old = Process.GetProcessById(pid);
                        if (!old.WaitForExit(30000))
                            throw new TimeoutException("The old launcher did not exit.");
                    }
                    catch (ArgumentException)
                    {
                    }
                }

                Thread.Sleep(500);

                // Guid suffixes give each run its own staging folder and settings backup file.
                string staging = Path.Combine(Path.GetTempPath(), "ObdaraLauncherStage-" + Guid.NewGuid().ToString("N"));
                string settingsPath = Path.Combine(installRoot, "launcher-settings.json");
                string preservedSettings = Path.Combine(Path.GetTempPath(), "obdara-launcher-settings-" + Guid.NewGuid().ToString("N") + ".json");
                try
                {
                    Directory.CreateDirectory(staging);
                    ZipFile.ExtractToDirectory(packagePath, staging);

                    // The settings file is saved before the package files are copied in. A
                    // settings file shipped in the package is therefore replaced by the user's
                    // copy afterwards.
                    if (File.Exists(settingsPath))
                        File.Copy(settingsPath, preservedSettings, true);

                    Directory.CreateDirectory(installRoot);
                    CopyDirectory(staging, installRoot);
                }
                finally
                {
                    // Restoring sits in finally, so settings are put back even when extraction or
                    // copying fails midway. Failures to delete the backup or the staging folder
                    // are ignored.
                    if (File.Exists(preservedSettings))
                    {
                        File.Copy(preservedSettings, settingsPath, true);
                        try { File.Delete(preservedSettings); } catch { }
                    }

                    try { Directory.Delete(staging, true); } catch { }
                }

                string exePath = Path.Combine(installRoot, exeName);
                // An executable still missing after the copy is reported as an error instead of
                // being started.
                if (!File.Exists(exePath))
                    throw new FileNotFoundException("Updated launcher executable was not found.", exePath);

                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = exePath;
                startInfo.WorkingDirectory = installRoot;
                startInfo.UseShellExecute = true;
                Process.Start(startInfo);

                // The package is deleted only after the new launcher has been started, and a
                // failed delete does not change the exit code.
                try { File.Delete(packagePath); } catch { }
                return 0;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "RalmeNia", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 1;
            }
        }

        /// <summary>
        /// Recursively copies every file and subdirectory, overwriting same-named files in target.
        /// Files in target that have no match in source are left in place.
        /// </summary>
        private static void CopyDirectory(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source))
            {
                string dest = Path.Combine(target, Path.GetFileName(file));
                File.Copy(file, dest, true);
            }

            foreach (string dir in Directory.GetDirectories(source))
            {
                string dest = Path.Combine(target, Path.GetFileName(dir));
                CopyDirectory(dir, dest);
            }
        }
    }
}
