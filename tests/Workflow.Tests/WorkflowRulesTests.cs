using System.IO;
using Obridor.Shared.Core;
using Obridor.Tests;
using Obridor.Workflow.Connections;
using Obridor.Workflow.Jobs;
using Obridor.Workflow.Tasks;
using Xunit;

namespace Obridor.Workflow.Tests
{
    public class WorkflowRulesTests
    {
        static WorkflowRulesTests()
        {
            RepoRoot.Enter();
        }

        [Fact]
        public void Collections_SaveAndLoadTheWorkflowFileUnchanged()
        {
            // The test works on a temporary copy, so Save never rewrites the shipped Workflow.xml.
            string file = Path.GetTempFileName();
            File.Copy("config/workflow/Workflow.xml", file, true);
            var connections = new ConnectionCollection();
            var tasks = new TaskCollection();
            var jobs = new JobCollection();
            // Each Load and Save returns 0 on success. Connection types come from their own file.
            Assert.Equal(0, connections.Load("config/workflow/ConnectionTypes.xml", file));
            Assert.Equal(0, tasks.Load(file, connections));
            Assert.Equal(0, jobs.Load(file));
            Assert.Equal(0, connections.Save());
            Assert.Equal(0, tasks.Save());
            Assert.Equal(0, jobs.Save());

            // New collections read back what Save wrote, which proves the round trip.
            var connections2 = new ConnectionCollection();
            var tasks2 = new TaskCollection();
            var jobs2 = new JobCollection();
            connections2.Load("config/workflow/ConnectionTypes.xml", file);
            tasks2.Load(file, connections2);
            jobs2.Load(file);

            Assert.Equal(connections.Count, connections2.Count);
            Assert.Equal("PG:\"host=localhost port=5432 dbname=obridor user=obridor password=obridor\"", connections2["Local"].FormattedOutput);
            // An unknown name gives null rather than an exception.
            Assert.Null(connections2["No such connection"]);
            var export = (SDTTask)tasks2["Export places"];
            Assert.False(export.bProjectionBNG);
            // Same, not Equal: a task holds the very connection object from its collection.
            Assert.Same(connections2["ESRI Shapefile"], export.DestConnection);
            Assert.Equal("workflow_demo.summarise_places", ((SPTask)tasks2["Count places"]).StoredProc);
            Assert.Same(connections2["Local"], ((SPTask)tasks2["Count places"]).Connection);
            Job job = jobs2["Load places"];
            Assert.Equal(4, job.myTaskList.Count);
            Assert.False(job.myTaskList[0].isDependent);
            // myTaskList can be indexed both by position and by task name.
            Assert.True(job.myTaskList["Count places"].isDependent);
            Assert.Equal("workflow_demo.places", job.Layers[0].LayerId);
            File.Delete(file);
        }

        [Fact]
        public void OgrOutputCheck_WarningLinesOfTheErrorsXmlPass_OtherLinesFail()
        {
            // The clauses in Errors.xml decide which ogr output lines count as passing.
            var ogr = new OgrUtils("/usr/bin") { ErrorConfig = "config/workflow/Errors.xml" };

            // "Warning 6: driver CSV does not support open option FOO" matches a warning clause.
            Assert.True(ogr.OgrInfo("-ro -so -oo FOO=BAR config/workflow/data/places.csv places"));
            // Set when the passing line was a warning.
            Assert.True(ogr.bCmdWarning);

            // "FAILURE: Unable to open datasource ..." matches no clause.
            Assert.False(ogr.OgrInfo("-ro -so config/workflow/data/missing.csv"));
        }

        [Fact]
        public void Ogr2Ogr_ReportsFailureWhenTheConversionThrows()
        {
            // a destination without a file extension cannot be converted
            var ogr = new OgrUtils("/usr/bin") { SourceConnection = "config/workflow/data/places.csv", DestFormat = "ESRI Shapefile", DestName = "config/workflow/data/out/noext" };
            // A conversion that throws is reported as false, not as an exception.
            Assert.False(ogr.Ogr2Ogr());
        }
    }
}
