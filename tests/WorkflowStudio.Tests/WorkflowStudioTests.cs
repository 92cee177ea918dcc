/*
 * Drives Workflow Studio forms and scheduler helpers directly, without user input. The tests cover
 * the shell tree and module save, job-name checks, transfer destinations, the failed-run log
 * prompt, label layout and scheduled tasks. Studio objects built with two null arguments still
 * expose the shipped jobs, which the tests use by name. The tests that touch shared files or
 * settings read or copy them first and write them back in finally. App.LoadConfiguration then
 * reloads the restored files for later tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Obridor.iShareMaps.Studio;
using Obridor.iShareMaps.Studio.Interfaces;
using Obridor.Shared.Config;
using Obridor.Workflow.Core;
using Obridor.Workflow.Jobs;
using Obridor.Workflow.Studio;
using Xunit;

namespace Obridor.Tests
{
    public class WorkflowStudioTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the repository root is entered before
        /// every test.
        /// </summary>
        public WorkflowStudioTests() { RepoRoot.Enter(); }

        [Fact]
        public void ShellShowsTheWorkflowAndFileSaveWritesItAndTheEmailSettings()
        {
            // Both config files are kept as text because the save below can change them. They are
            // written back in finally.
            string paths = File.ReadAllText(App.PathsFile), data = File.ReadAllText(App.DataFile);
            string workflow = Path.GetTempFileName();
            File.Copy(App.Config.Workflow.Settings, workflow, true);
            try
            {
                // Pointing Settings at a temporary copy lets Save write the new job without
                // changing the shipped workflow file.
                App.Config.Workflow.Settings = workflow;
                App.Config.Workflow.Email.To = "studio-test@localhost";
                using (var shell = new MainForm())
                {
                    // Three nodes along Workflow, Jobs, Load places show that the tree is built
                    // from the workflow jobs.
                    Assert.Equal(3, shell.FindNodePath(@"Workflow\Jobs\Load places").Count);
                    TreeNode root = shell.FindNodePath("Workflow")[0];
                    // The root node's Tag holds the type index that chooses the module. The cast
                    // gives access to studio and Save.
                    var module = (WorkflowMain)shell.ActivateAndGetModule(((StudioTreeNode)root.Tag).TypeIndex, root);

                    var job = new Job { Name = "Studio test" };
                    job.myTaskList.Add(new TaskEntry { Name = "Count places" });
                    module.studio.Jobs.Add(job);
                    module.Save(root);
                }

                var saved = new JobCollection();
                // Load returns 0 and the added task reads back, showing the job was written to the
                // copy.
                Assert.Equal(0, saved.Load(workflow));
                Assert.Equal("Count places", saved["Studio test"].myTaskList[0].Name);
                // The address set before the shell opened must appear in the data file, so Save
                // also wrote the email settings.
                Assert.Contains("<To>studio-test@localhost</To>", File.ReadAllText(App.DataFile));
            }
            finally
            {
                File.WriteAllText(App.PathsFile, paths);
                File.WriteAllText(App.DataFile, data);
                App.LoadConfiguration();
                File.Delete(workflow);
            }
        }

        [Fact]
        public void JobFormRefusesAJobNameInUse()
        {
            var studio = new Obridor.Workflow.Studio.Studio(null, null);
            using (var form = new FormJobsEdit())
            {
                // Opening Failing load makes it the job being edited. Renaming it to another job's
                // name returns the message, while a free name returns an empty string.
                studio.EditJob("Failing load", form, null, -1, null, null);
                Assert.Equal("This job name is already being used.", form.RenameJob("Load places"));
                Assert.Equal("", form.ValidateJobName("Failing load again"));
            }
            // The refused rename leaves the job under its old name.
            Assert.NotNull(studio.Jobs["Failing load"]);
        }

        [Fact]
        public void TransferFormMapsTheDestinationAsTheConsoleRunsIt()
        {
            var studio = new Obridor.Workflow.Studio.Studio(null, null);
            // _ogrUtils is private, so reflection reads the OgrUtils that the form set up for each
            // task.
            var ogrUtils = typeof(FormTaskSDT).GetField("_ogrUtils", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            var tasks = new TreeNode("Tasks");
            using (var form = new FormTaskSDT())
            {
                studio.EditSDTTask("Export places", form, tasks.Nodes.Add("Export places"), -1, tasks, null);
                var toFile = (Obridor.Shared.Core.OgrUtils)ogrUtils.GetValue(form);
                // A file destination fills DestName and leaves NewLayerName empty. The table
                // destination below is the reverse.
                Assert.Equal(("config/workflow/data/out/places.shp", ""), (toFile.DestName, toFile.NewLayerName));

                // The same form is reused, and the field is read again to get the value for the
                // second task.
                studio.EditSDTTask("Load places", form, tasks.Nodes.Add("Load places"), -1, tasks, null);
                var toTable = (Obridor.Shared.Core.OgrUtils)ogrUtils.GetValue(form);
                Assert.Equal(("", "workflow_demo.places"), (toTable.DestName, toTable.NewLayerName));
            }
        }

        [Fact]
        public void FailedJobRunOffersTheConsoleLogFromTheSharedLogsFolder()
        {
            var studio = new Obridor.Workflow.Studio.Studio(null, null);
            string display = Environment.GetEnvironmentVariable("DISPLAY");
            TextWriter console = Console.Out;
            var said = new StringWriter();
            using (var running = new Form())
            {
                try
                {
                    // Without a display the message boxes answer Yes and write their text out.
                    Environment.SetEnvironmentVariable("DISPLAY", null);
                    Console.SetOut(said);
                    // A non-zero result marks the failed run. The prompts' text ends up in the
                    // captured output.
                    Assert.NotEqual(0, studio.Jobs["Failing load"].Execute(running, null, false));
                }
                finally
                {
                    Console.SetOut(console);
                    Environment.SetEnvironmentVariable("DISPLAY", display);
                }
            }
            Assert.Contains("Would you like to see the log", said.ToString());
            // The prompt must not report a missing log, and the shared logs folder must hold this
            // job's processing line.
            Assert.DoesNotContain("does not exist", said.ToString());
            Assert.Contains("Processing 'Failing load'", File.ReadAllText("logs/ConsoleApp.log"));
        }

        [Fact]
        public void JobScreenShowsEachLabelsWholeLine()
        {
            using (var form = new FormJobsEdit())
            {
                form.Show();
                // Keeps labels shorter than two font heights, that is, single-line labels. Each
                // must be taller than one line and at least as wide as its text needs.
                var lines = Labels(form).Where(l => l.Height < 2 * l.Font.Height).ToList();
                Assert.Contains(lines, l => l.Text == "Program File:");
                Assert.All(lines, l => Assert.True(l.Height > l.Font.Height && l.PreferredWidth <= l.Width, l.Text));
            }
        }

        /// <summary>
        /// Recurses through every child control, so labels inside panels are found. A Label's own
        /// children are not searched.
        /// </summary>
        private static IEnumerable<Label> Labels(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => c is Label l ? new[] { l } : Labels(c));

        [Fact]
        public void ScheduledTaskForAJobIsKeptFoundAndDeleted()
        {
            const string jobName = "Studio scheduler test";
            // Created before try so that the finally block deletes it whether the assertions pass
            // or fail.
            var task = WorkflowScheduling.CreateDefaultTaskForJob(jobName, App.Config.Workflow.ConsoleAppPath);
            // a Workflow task edited by hand, without the silent switch, is no other job's
            var edited = WorkflowScheduling.CreateDefaultTaskForJob(jobName + " edited", App.Config.Workflow.ConsoleAppPath);
            try
            {
                ((Microsoft.Win32.TaskScheduler.ExecAction)edited.Definition.Actions[0]).Arguments = "\"Studio scheduler test edited\"";
                Obridor.Shared.Core.Scheduling.UpdateTask(edited);
                var found = WorkflowScheduling.GetSingleTaskForJob(jobName);
                Assert.Equal(jobName, found.Name);
                // The default task runs the job by its quoted name with -silent and has two
                // triggers.
                Assert.Equal("\"Studio scheduler test\" -silent", ((Microsoft.Win32.TaskScheduler.ExecAction)found.Definition.Actions[0]).Arguments);
                Assert.Equal(2, found.Definition.Triggers.Count);
                using (var ts = Obridor.Shared.Core.Scheduling.GetTaskService())
                {
                    // The job name is taken by the existing task, so the helper appends " - 1".
                    Assert.Equal(jobName + " - 1", WorkflowScheduling.IterateNameUntilUnique(ts, jobName));
                }
            }
            finally
            {
                task.Folder.DeleteTask(task.Name, true);
                edited.Folder.DeleteTask(edited.Name, true);
            }
            // Once both tasks are deleted, no task is reported for the job.
            Assert.Empty(WorkflowScheduling.GetTasksForJob(jobName));
        }
    }
}
