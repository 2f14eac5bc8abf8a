/*
 * Launches copies of the running executable as hidden helper processes, one per call to
 * StartProcess, passing a window title, a URL and a debug flag on the command line. Each started
 * process is kept in a shared static list. The list shrinks from two sides: the Exited handler
 * removes a process that ends by itself, and CloseAllProcess removes and shuts down the rest.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace ESRI.ArcGIS.AppCore.Widgets
{
    internal static class BrowserProcessManager
    {
        /// <summary>
        /// Holds only processes whose Start returned true; an entry leaves either when its process
        /// exits or in CloseProcess.
        /// </summary>
        private static List<Process> _webBrowserProcesses = new List<Process>();

        internal static void StartProcess(string title, string url, bool allowDebug)
        {
            // Title and URL each sit inside double quotes, so they are escaped first; the bool is
            // formatted as True or False.
            string arguments = string.Format("/title:\"{0}\" /debugUrl:\"{1}\" /debug:{2}",
                                                EscapeArgumentValue(title),
                                                EscapeArgumentValue(url),
                                                allowDebug);

            // Removing ".vshost" from the module path makes the child start the executable itself
            // when the current process runs under a .vshost host.
            ProcessStartInfo startInfo = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName.Replace(".vshost", ""), arguments);
            startInfo.UseShellExecute = false;

            startInfo.CreateNoWindow = true;
            startInfo.WorkingDirectory = Environment.CurrentDirectory;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.ErrorDialog = true;
            startInfo.RedirectStandardError = false;
            startInfo.RedirectStandardOutput = false;

            Process process = new Process();
            process.StartInfo = startInfo;

            // set the process state event handler (for when the process exits)
            process.EnableRaisingEvents = true;
            process.Exited += process_Exited;


            if (process.Start())
            {
                _webBrowserProcesses.Add(process);
            }
        }

        /// <summary>
        /// Follows the Windows command-line quoting rule: backslashes are literal unless they
        /// precede a quote. A run of n backslashes before a quote becomes 2n+1 so the quote is
        /// escaped, and a trailing run is doubled so it cannot escape the closing quote the caller
        /// adds. Example: a\"b becomes a\\\"b, and C:\dir\ becomes C:\dir\\.
        /// </summary>
        private static string EscapeArgumentValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            var escaped = new StringBuilder();
            int backslashes = 0;
            foreach (char ch in value)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    // Backslashes are held back until the next character decides how many to
                    // write.
                    continue;
                }

                if (ch == '"')
                    escaped.Append('\\', backslashes * 2 + 1);
                else
                    escaped.Append('\\', backslashes);

                escaped.Append(ch);
                backslashes = 0;
            }
            escaped.Append('\\', backslashes * 2);
            return escaped.ToString();
        }

        private static void process_Exited(object sender, EventArgs e)
        {
            Process p = sender as Process;

            p.Exited -= process_Exited;
            if (_webBrowserProcesses.Contains(p))
            {
                _webBrowserProcesses.Remove(p);
            }
        }

        internal static void CloseAllProcess()
        {
            // Iterates a copy because CloseProcess removes entries, which would break a foreach
            // over the list itself.
            List<Process> list = _webBrowserProcesses.ToList();
            foreach (Process process in list)
            {
                CloseProcess(process);
            }
        }

        private static void CloseProcess(Process process)
        {
            if (_webBrowserProcesses.Contains(process))
            {
                try
                {
                    // Detached and removed before closing, so the exit this close causes does not
                    // reach process_Exited.
                    process.Exited -= process_Exited;
                    _webBrowserProcesses.Remove(process);

                    // CloseMainWindow returns false when no close message could be sent, and the
                    // process is then killed instead.
                    bool isClose = process.CloseMainWindow();
                    if (!isClose)
                        process.Kill();

                    process.Dispose();
                }
                catch// no access to the process
                {
                }
            }
        }
    }
}
