using System;
using System.Collections.Specialized;
using System.Data;
using Obridor.iShareData.Lib;

namespace DataShareClientExample
{
    /// <summary>
    /// Does a web caller's part against the local PostgreSQL: opens the shipped DataShare config and
    /// calls Search, LocationSearch, the fault reporting calls and ReportingAddEntry, printing what comes back.
    /// Usage (from the repository root): mono DataShareClientExample.exe [rootConfig] [dataSource] [term]
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            // The defaults are paths and names relative to the repository root.
            string rootConfig = args.Length > 0 ? args[0] : "config/datashare/DataShares.xml";
            string dataSource = args.Length > 1 ? args[1] : "places";
            string term = args.Length > 2 ? args[2] : "library";

            iShareDataConfig config = new DataShare(rootConfig).GetActiveConfig();
            DataShareClient client = new DataShareClient(config, config.ClientConnection);

            // The term sits between % wildcards, so ILIKE matches it anywhere in the text,
            // ignoring case.
            string query = "^name^ ILIKE '%" + term + "%'";
            Print("Search " + dataSource + " " + query, client.Search(dataSource, query, 1, 5));
            Print("LocationSearch 'high st' (Property)", client.LocationSearch("high st", "Property", "Location", 0, 5));

            // A local time to the second keeps incidents from separate runs apart. Two runs in the
            // same second share the uid.
            string uid = "EX-" + DateTime.Now.ToString("yyyyMMddHHmmss");
            Console.WriteLine("FaultReportCreateIncident {0}: record {1}", uid,
                client.FaultReportCreateIncident("Street light out", uid, "Reported", "Lighting", "LAMP-0042", 451200, 121400));
            Console.WriteLine("FaultReportUpdateIncidentInteraction {0}: record {1}", uid,
                client.FaultReportUpdateIncidentInteraction(uid, "Acknowledged"));
            // Archives by uid here and by the returned record id below.
            Console.WriteLine("FaultReportArchiveIncident {0}: archive {1}", uid, client.FaultReportArchiveIncident(uid));
            // The "-2" suffix keeps this incident's uid apart from the first one.
            long recordId = client.FaultReportCreateIncident("Pothole", uid + "-2", "Reported", "Roads", "", 450900, 120800);
            Console.WriteLine("FaultReportArchiveIncident record {0}: archive {1}", recordId, client.FaultReportArchiveIncident(recordId));

            NameValueCollection form = new NameValueCollection
            {
                { "ASTUNTABLE:report_feedback", "" },
                { "ASTUNTABLEFIELD:report_feedback:name", "A Resident" },
                { "ASTUNTABLEFIELD:report_feedback:category", "Street lighting" },
                { "ASTUNTABLEFIELD:report_feedback:comment", "Fixed quickly, thank you" }
            };
            Console.WriteLine("ReportingAddEntry report_feedback: {0}", client.ReportingAddEntry(form));
            // Returns 0 whatever the calls returned.
            return 0;
        }

        static void Print(string title, iShareDataSet ds)
        {
            Console.WriteLine(title + ":");
            // Null and an empty set both print "(no results)".
            if (ds == null || ds.Count == 0)
            {
                Console.WriteLine("  (no results)");
                return;
            }
            foreach (iShareDataTable t in ds)
            {
                DataTable tbl = t.RawTableContent;
                // Prints nothing after "total" when the table has no Total property.
                Console.WriteLine("  {0} rows, total {1}", tbl.Rows.Count, tbl.ExtendedProperties["Total"]);
                foreach (DataRow row in tbl.Rows)
                {
                    // Convert.ToString gives an empty string for DBNull cells.
                    Console.WriteLine("  " + string.Join(" | ", Array.ConvertAll(row.ItemArray, Convert.ToString)));
                }
            }
        }
    }
}
