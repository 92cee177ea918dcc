using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using log4net;

namespace Obridor.Shared.Core
{
    /// <summary>
    /// Runs an executable and blocks until it exits. Output and errors are collected into a
    /// ProcessResult.
    /// </summary>
    public class ExternalProcess
    {
        private static readonly ILog logger = LogManager.GetLogger("Obridor.Shared.Core");

        private readonly string executablePath;
        private readonly string arguments;
        private readonly bool enableRaisingEvents;

        public delegate void ReadyToStartHandler(object sender, EventArgs e);

        public event ReadyToStartHandler OnReadyToStart;

        public ProcessStartInfo ProcessStartInfo;

        /// <param name="environmentVariables">Pass a dictionary with a null value to remove an environment variable</param>
        public ExternalProcess(string path, string arguments = "", Dictionary<string, string> environmentVariables = null, bool enableRaisingEvents = true)
        {
            // Quotes and whitespace are trimmed so a quoted path can be checked with File.Exists.
            executablePath = path.Trim('"', ' ', '\r', '\n', '\t');

            // A relative path is checked against the current directory, not PATH.
            if (!File.Exists(executablePath))
            {
                throw new FileNotFoundException("The executable does not exist", executablePath);
            }

            this.arguments = arguments.Trim();
            this.enableRaisingEvents = enableRaisingEvents;

            ProcessStartInfo = new ProcessStartInfo(string.Format(@"{0}", executablePath), arguments);

            if (environmentVariables != null)
            {
                foreach (KeyValuePair<string, string> kvp in environmentVariables)
                {
                    // Remove comes first because Add throws on an existing key. Removing a missing
                    // key does nothing.
                    ProcessStartInfo.EnvironmentVariables.Remove(kvp.Key);
                    if (kvp.Value != null)
                    {
                        ProcessStartInfo.EnvironmentVariables.Add(kvp.Key, kvp.Value);
                    }
                }
            }
        }


        public ProcessResult Execute(int delay = 0)
        {
            StringBuilder outputText = new StringBuilder();
            StringBuilder errorText = new StringBuilder();

            ProcessResult result = null;
            int exitCode = -1;

            // Shell execute must be off for stream redirection and environment variables.
            // OnReadyToStart handlers run after this, so they see and may change the final start
            // info.
            ProcessStartInfo.UseShellExecute = false;

            OnReadyToStart?.Invoke(this, new EventArgs());

            using (Process p = new Process())
            {
                p.EnableRaisingEvents = enableRaisingEvents;
                p.StartInfo = ProcessStartInfo;
                p.OutputDataReceived += (sender, args) =>
                {
                    // Empty lines are dropped, so blank lines in the output are not kept.
                    if (!string.IsNullOrEmpty(args.Data))
                    {
                        outputText.AppendLine(args.Data);
                    }
                };
                p.ErrorDataReceived += (sender, args) =>
                {
                    if (!string.IsNullOrEmpty(args.Data))
                    {
                        errorText.AppendLine(args.Data);
                    }
                };

                try
                {
                    p.Start();

                    // Async reading may only begin on a redirected stream. ConsoleProcess
                    // redirects both.
                    if (ProcessStartInfo.RedirectStandardOutput)
                    {
                        p.BeginOutputReadLine();
                    }

                    if (ProcessStartInfo.RedirectStandardError)
                    {
                        p.BeginErrorReadLine();
                    }

                    // The wait has no timeout. When output is redirected, it also waits for the
                    // async handlers to drain, so the buffers are complete in finally.
                    p.WaitForExit();
                    exitCode = p.ExitCode;

                    if (delay != 0)
                    {
                        Thread.Sleep(delay);
                    }
                }
                catch (Exception e)
                {
                    string message = "An error occurred running the process '" + executablePath + "' " + arguments + "'";
                    logger.Error(message, e);

                    errorText.AppendLine(message);
                }
                finally
                {
                    string outputTxt = outputText.ToString();

                    string error = errorText.ToString();
                    // Output that mentions "error" or "failed" in any case is also appended to the
                    // error text. The output itself is kept.
                    if (outputTxt.ToLower().Contains("error") || outputTxt.ToLower().Contains("failed"))
                    {
                        error += outputTxt;
                    }

                    // A non-zero exit with only stdout moves that text into the error. Example:
                    // exit 1 with output "done" gives error "done" and output "".
                    if (exitCode != 0 && !string.IsNullOrEmpty(outputTxt) && string.IsNullOrEmpty(error))
                    {
                        error = outputTxt;
                        outputTxt = "";
                    }

                    result = new ProcessResult(exitCode, outputTxt, error);
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Console variant: no window, and both stdout and stderr are captured.
    /// </summary>
    public class ConsoleProcess : ExternalProcess
    {
        public ConsoleProcess(string executablePath, string arguments, Dictionary<string, string> environmentVariables = null, bool enableRaisingEvents = true) : base(executablePath, arguments, environmentVariables, enableRaisingEvents)
        {
            ProcessStartInfo.CreateNoWindow = true;
            ProcessStartInfo.RedirectStandardOutput = true;
            ProcessStartInfo.RedirectStandardError = true;
        }
    }

    public static class Apps
    {
        private static void SimpleAppProcess(string path)
        {
            // With the framework default of shell execute, URLs and .msc files open in their
            // associated handler.
            Process p = new Process { EnableRaisingEvents = false, StartInfo = { FileName = path, } };
            p.Start();
        }

        public static void OpenBrowser(string url)
        {
            SimpleAppProcess(url);
        }

        public static void OpenObridorHelp()
        {
            OpenBrowser("https://www.vendor.example/support/");
        }

        public static void OpenNotepad(string path = "")
        {
            Process.Start(Path.Combine(Environment.SystemDirectory, "notepad.exe"), path);
        }

        public static void OpenUsersAndGroups()
        {
            SimpleAppProcess("lusrmgr.msc");
        }
    }



    /// <summary>
    /// Immutable once built.
    /// </summary>
    public class ProcessResult
    {
        public ProcessResult(int exitCode, string outputText, string errorText)
        {
            ExitCode = exitCode;
            OutputText = outputText;
            ErrorText = errorText;
        }

        public string ErrorText { get; private set; }
        public string OutputText { get; private set; }
        public int ExitCode { get; private set; }
    }
}
