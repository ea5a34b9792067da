/*
 * Starts the newest available copy of a program found beside the launcher. Main lets only one
 * launcher run and restarts itself with the runas verb when the user is not an administrator.
 * Otherwise it sorts the versioned subfolders newest first, takes the first matching executable,
 * falls back to the launcher's own folder, and starts it.
 */
using CommonHelper.SingleClass;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;

namespace Launcher
{
    static class AppLauncher
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            bool noPower = false;
            // This is a case-insensitive substring test, so "-NoPower" also sets the flag.
            if (args.Length > 0 && args[0].ToLower().Contains("nopower"))
            {
                noPower = true;
            }

            try
            {
                bool createNew;
                // The named mutex is created already owned; a false createNew means another
                // launcher holds it.
                new Mutex(true, "WelbenoWinStartupMutex2020", out createNew);
                if (!createNew)
                {
                    return;
                }
                if (NeedsElevation())
                {
                    StartProcess(Application.ExecutablePath, noPower, "runas");
                }
                else
                {
                    string filePathWelbenoChajian = string.Empty;

                    if (string.IsNullOrWhiteSpace(filePathWelbenoChajian) || !File.Exists(filePathWelbenoChajian))
                    {
                        List<string> revisionList = UtilitySingle.GetRevisionList(Application.StartupPath);
                        // Swap sort into descending order. ["v1.2","v1.10","v1.9"] becomes
                        // ["v1.10","v1.2","v1.9"] at i=0, then ["v1.10","v1.9","v1.2"] at i=1.
                        for (int i = 0; i < revisionList.Count; i++)
                        {
                            for (int j = i + 1; j < revisionList.Count; j++)
                            {
                                if (UtilitySingle.CompareVersion(revisionList[j], revisionList[i]))
                                {
                                    string value = revisionList[i];
                                    revisionList[i] = revisionList[j];
                                    revisionList[j] = value;
                                }
                            }
                        }

                        foreach (string str in revisionList)
                        {
                            if (UtilitySingle.GetStartExe(ref filePathWelbenoChajian, Path.Combine(Application.StartupPath, str)))
                            {
                                break;
                            }
                        }
                    }

                    if (string.IsNullOrWhiteSpace(filePathWelbenoChajian) || !File.Exists(filePathWelbenoChajian))
                    {
                        // Only reached when no versioned folder gave a match; this checks the
                        // launcher's own folder.
                        UtilitySingle.GetStartExe(ref filePathWelbenoChajian, Application.StartupPath);
                    }

                    if (string.IsNullOrWhiteSpace(filePathWelbenoChajian) || !File.Exists(filePathWelbenoChajian))
                    {
                        // If nothing is found, the launcher exits without starting anything or
                        // writing a log.
                        return;
                    }
                    StartProcess(filePathWelbenoChajian, noPower, "");

                    // This keeps the launcher, and with it the mutex, alive for three seconds, so
                    // a repeated launch in that window exits at once.
                    Thread.Sleep(3000);
                }
            }
            catch (Exception ex)
            {
                try
                {
                    // Each failure overwrites the previous log. A failure to write the log is
                    // ignored.
                    File.WriteAllText(Path.Combine(Application.StartupPath, "exception.log"), ex.Message + "\r\n" + ex.StackTrace);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Takes the first folder name not yet present in the series "log", "log1", "log2" and so
        /// on, starting at p. It then creates that folder. With "log" and "log1" present and p = 0,
        /// it creates "log2".
        /// </summary>
        private static string GetFilePath(int p)
        {
            string str;
            while (true)
            {
                str = Path.Combine(Application.StartupPath, "log" + (p == 0 ? "" : p.ToString()));
                if (!Directory.Exists(str))
                {
                    break;
                }
                p = p + 1;
            }

            Directory.CreateDirectory(str);
            return str;
        }

        public static bool NeedsElevation()
        {
            // Only Windows NT version 6 or later is checked. There, any user outside the
            // Administrators role needs elevation.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT
                && Environment.OSVersion.Version.Major >= 6)
            {
                WindowsIdentity current = WindowsIdentity.GetCurrent();

                WindowsPrincipal windowsPrincipal = new WindowsPrincipal(current);
                return !windowsPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            else
            {
                return false;
            }
        }

        public static void StartProcess(string fileName, bool noPower, string verb = "")
        {
            ProcessStartInfo processStartInfo = new ProcessStartInfo();
            processStartInfo.FileName = fileName;
            if (noPower)
            {
                // The "runas" restart of the launcher gets "nopower" back; the started program gets
                // the fixed argument "explorer.exe".
                processStartInfo.Arguments = verb == "runas" ? "nopower" : "explorer.exe";
            }
            processStartInfo.Verb = verb;
            Process.Start(processStartInfo);
        }
    }
}
