/*
 * Runs the shipped Workflow jobs end to end by invoking the console program's non-public static
 * Main through reflection, from the repository root. The tests check exit codes, captured console
 * text, database rows, exported files and mail. RunWithOutput swaps Console.Out around a run and
 * restores it in a finally block. The tests that change process-wide state (PATH,
 * App.Config.Workflow.ConTypes, a child mail process) undo it in finally, because all tests share
 * one process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Obridor.Shared.DbConnection;
using Obridor.Tests;
using Xunit;

namespace Obridor.Workflow.Tests
{
    /// <summary>
    /// The shipped jobs of config/workflow/Workflow.xml, each run through the Workflow Console's
    /// own Main, as `mono ConsoleApp.exe &lt;job&gt; ...` runs them from the repository root.
    /// </summary>
    public class ConsoleJobTests
    {
        /// <summary>
        /// Static, so the working directory is set once, before the relative job and data paths are
        /// used.
        /// </summary>
        static ConsoleJobTests()
        {
            RepoRoot.Enter();
        }

        private static int Run(params string[] args)
        {
            // Main is looked up as NonPublic and Static. Its boxed result is unboxed to the int
            // exit code.
            MethodInfo main = Assembly.Load("ConsoleApp").GetType("Obridor.Workflow.Console.ConsoleApp")
                .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            return (int)main.Invoke(null, new object[] { args });
        }

        private static string RunWithOutput(out int code, params string[] args)
        {
            // The previous writer is kept so that output goes back to it even when Main throws.
            TextWriter console = System.Console.Out;
            var output = new StringWriter();
            System.Console.SetOut(output);
            try
            {
                code = Run(args);
            }
            finally
            {
                System.Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void LoadPlaces_LoadsTheCsvCallsTheFunctionAndExportsTheShapefile()
        {
            // Deleting the shapefile first means the existence checks can pass only if this run
            // exported it.
            File.Delete("config/workflow/data/out/places.shp");

            Assert.Equal(0, Run("Load places", "-nodebug"));

            // The SP task's function stamped every place with the count of its kind.
            var table = new ObridorPGDBConnection(RepoRoot.ConnectionString).Retrieve("SELECT name FROM workflow_demo.places WHERE kind_total = 2");
            // Exactly four rows with kind_total 2 show that the CSV rows were loaded and updated
            // by the function.
            Assert.Equal(4, table.Rows.Count);
            Assert.True(File.Exists("config/workflow/data/out/places.shp"));
            Assert.True(File.Exists("config/workflow/data/out/places.qix"));
        }

        [Fact]
        public void FailingLoad_SkipsTheDependentTaskWith412_AndSilentMailsTheReport()
        {
            // A GUID-named directory keeps .eml files from other runs away from the check on
            // 1.eml.
            string sink = Path.Combine(Path.GetTempPath(), "workflow-mailsink-" + Guid.NewGuid().ToString("N"));
            Process mailSink = Process.Start(new ProcessStartInfo("python3", "stubs/MailSink/mailsink.py --port 2525 --dir " + sink) { UseShellExecute = false });
            try
            {
                // Polls up to 50 times at 100 ms, about five seconds, until the sink accepts
                // connections, before the job tries to mail.
                for (int i = 0; i < 50 && !Listening(2525); i++)
                {
                    Thread.Sleep(100);
                }

                // 412 is the exit code expected when the dependent task is skipped. -silent is the
                // switch that leads to the mailed report.
                Assert.Equal(412, Run("Failing load", "-silent", "-nodebug"));

                Assert.Contains("Subject: (ERROR) Workflow job report", File.ReadAllText(Path.Combine(sink, "1.eml")));
            }
            finally
            {
                // The sink is killed only if it is still running, so port 2525 is freed for later
                // runs.
                if (!mailSink.HasExited) mailSink.Kill();
            }
        }

        /// <summary>
        /// Returns true when a TCP connect to the loopback port succeeds. The client is disposed at
        /// once.
        /// </summary>
        private static bool Listening(int port)
        {
            try
            {
                using (new TcpClient("127.0.0.1", port)) return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        [Fact]
        public void RunScript_RunsTheVbsTaskThroughCscript()
        {
            string path = Environment.GetEnvironmentVariable("PATH");
            // Prepending the stubs directory makes the cscript found first the one in
            // stubs/WindowsShell. The original PATH is restored in finally.
            Environment.SetEnvironmentVariable("PATH", Path.GetFullPath("stubs/WindowsShell") + Path.PathSeparator + path);
            try
            {
                string output = RunWithOutput(out int code, "Run script");

                Assert.Equal(0, code);
                Assert.Contains("Task 'Say hello' completed successfully.", output);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void SyncPlaces_RunsTheDataShareSyncConsoleForTheDataSource()
        {
            string output = RunWithOutput(out int code, "Sync places");

            Assert.Equal(0, code);
            Assert.Contains("Datasource: Places synchronised successfully.", output);
        }

        [Fact]
        public void StopEarly_OutputAtStopWorkflowJobEndsTheJobBeforeTheNextTask()
        {
            string output = RunWithOutput(out int code, "Stop early");

            Assert.Equal(0, code);
            Assert.Contains("Task: 'Stop here' ordered Workflow to stop.", output);
            // No mention of Check places shows that the task after the stop never started.
            Assert.DoesNotContain("Check places", output);
        }

        [Fact]
        public void Switches_HelpPrintsUsage_VersionPrintsModules_UnknownJobGives421()
        {
            string help = RunWithOutput(out int helpCode, "-help");
            // An unknown job name with -version still prints the module line and returns 421.
            string version = RunWithOutput(out int unknownCode, "No such job", "-version");

            Assert.Equal(0, helpCode);
            Assert.Contains("ConsoleApp.exe <job-name>", help);
            Assert.Contains("Obridor.Workflow: ", version);
            Assert.Equal(421, unknownCode);

            // no ConTypes setting: no job runs, and the run fails
            string conTypes = Obridor.Shared.Config.App.Config.Workflow.ConTypes;
            // ConTypes is a shared setting, so it is emptied only inside try and restored in
            // finally.
            Obridor.Shared.Config.App.Config.Workflow.ConTypes = string.Empty;
            try
            {
                // The expected code comes from Errors.ERROR_ERROR, not from a literal.
                Assert.Equal(Obridor.Workflow.Core.Errors.ERROR_ERROR, Run("Load places", "-nodebug"));
            }
            finally
            {
                Obridor.Shared.Config.App.Config.Workflow.ConTypes = conTypes;
            }
        }
    }
}
