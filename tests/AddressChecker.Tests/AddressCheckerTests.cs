/*
 * Drives the address checker window and a DataShare client against the seeded PostgreSQL data, and
 * asserts the exact counts, ids and texts that data gives. Client() builds a client from the
 * config path named in the checker's own settings file. Field<T> reads the window's private
 * controls, so the find handler can be invoked without showing the form. Every test calls
 * RepoRoot.Enter first, which the relative config paths need. The width test rewrites the
 * checker's settings file, so it restores the saved text in a finally block, whether or not its
 * assertions pass.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using Obridor.iShareData.Lib;
using Obridor.Shared.Core;
using Obridor.Tools.CheckAddresses;
using Xunit;

namespace Obridor.Tests
{
    /// <summary>
    /// The address checker window and the DataShare client's location search, fault reporting and
    /// reporting calls, against the shipped settings and the local PostgreSQL (config/db/setup.sh).
    /// </summary>
    public class AddressCheckerTests
    {
        /// <summary>
        /// Builds a client the same way the checker does: it takes the first value of
        /// iShareDataConfigPath from the checker's config file and loads the active configuration
        /// from that path. The configuration supplies both the settings and the client connection.
        /// </summary>
        static DataShareClient Client()
        {
            RepoRoot.Enter();
            string path = XmlUtils.GetAppConfigSettings("iShareDataConfigPath", "config/checkaddresses/CheckAddresses.config")[0];
            iShareDataConfig config = new DataShare(path).GetActiveConfig();
            return new DataShareClient(config, config.ClientConnection);
        }

        /// <summary>
        /// Reads a private instance field by name through reflection. A misspelt name makes
        /// GetField return null, so the call throws NullReferenceException. A wrong T throws
        /// InvalidCastException.
        /// </summary>
        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        [Fact]
        public void CheckerFindShowsRankedMatchesCountAndTime_OrSaysNone()
        {
            RepoRoot.Enter();
            using (var form = new FormCheckAddress())
            {
                // btnFind_Click is the private click handler. Invoking it with a null sender and
                // EventArgs.Empty runs the search synchronously on the test thread, with no
                // message loop.
                MethodInfo find = typeof(FormCheckAddress).GetMethod("btnFind_Click", BindingFlags.NonPublic | BindingFlags.Instance);
                Field<TextBox>(form, "txtboxFind").Text = "high st";
                find.Invoke(form, new object[] { null, EventArgs.Empty });
                // "high st" gives nine rows in the seeded data. The time label ends with the
                // attempt count, the results start with rank 1 and uid 100000001, and the status
                // label reads "Finished." once the handler returns.
                Assert.Equal("9 Records", Field<Label>(form, "lblNo").Text);
                Assert.Matches(@"ms on 1 attempts \(1\)$", Field<Label>(form, "lblTime").Text);
                Assert.StartsWith("1 [100000001](", Field<RichTextBox>(form, "txtboxResults").Text);
                Assert.Equal("Finished.", Field<Label>(form, "lblStatus").Text);

                // A second search on the same form must overwrite the labels: a term with no match
                // sets the count to "0 Records" rather than leaving "9 Records" from the first
                // search.
                Field<TextBox>(form, "txtboxFind").Text = "zzqx";
                find.Invoke(form, new object[] { null, EventArgs.Empty });
                Assert.Equal("0 Records", Field<Label>(form, "lblNo").Text);
            }
        }

        [Fact]
        public void CheckerKeepsItsSavedWidthAcrossStarts()
        {
            RepoRoot.Enter();
            const string file = "config/checkaddresses/CheckAddresses.config";
            string saved = System.IO.File.ReadAllText(file);
            try
            {
                // Two starts: the second must read the width that the first one saved and write
                // the same value back, so 520 is stable and does not drift from one start to the
                // next.
                for (int start = 0; start < 2; start++)
                {
                    using (var form = new FormCheckAddress())
                    {
                        // Show plus DoEvents lets the load and layout handlers run. The assertion
                        // after the using block expects Width to be in the file once the form has
                        // been disposed.
                        form.Show();
                        Application.DoEvents();
                    }
                    Assert.Equal("520", XmlUtils.GetAppConfigSetting("Width", file, ""));
                }
            }
            finally
            {
                System.IO.File.WriteAllText(file, saved);
            }
        }

        [Fact]
        public void LocationSearchRanksPagesAndFallsBackToSoundsLike()
        {
            DataShareClient client = Client();
            DataTable page1 = client.LocationSearch("high", "All", "Location", 0, 3)[0].RawTableContent;
            DataTable page2 = client.LocationSearch("high", "All", "Location", 3, 3)[0].RawTableContent;
            // the street itself (shortest name) ranks first; one row more than the page says more follow
            Assert.Equal("7100001", page1.Rows[0]["uniqueid"]);
            Assert.Equal(new[] { 3, 3 }, new[] { page1.Rows.Count, page2.Rows.Count });
            // The first page of three reports a Total of 4 and the second page starts at offset 3,
            // so pages are sliced from one ranked list. The second page's first row is uid
            // 100000003.
            Assert.Equal(4L, Convert.ToInt64(page1.ExtendedProperties["Total"]));
            Assert.Equal("100000003", page2.Rows[0]["uniqueid"]);

            // "chirch" is misspelt, so the plain match finds nothing and the search falls back to
            // Level 2. The display name still bolds the matched word "Lane".
            DataTable mp = client.LocationSearch("chirch lane", "Property", "Location", 0, 10)[0].RawTableContent;
            Assert.Equal(2, Convert.ToInt32(mp.ExtendedProperties["Level"]));
            Assert.Equal("2 Church <b>Lane</b>, Kingsbridge, KB1 2DE", mp.Rows[0]["DisplayName"]);

            // sounds-like anywhere in a word, with the grand total asked for
            DataTable all = client.LocationSearch("bridge", "Property", "Location", 0, 5, false, true)[0].RawTableContent;
            // The seventh argument asks for the grand total. Here "bridge" is matched inside
            // longer words at Level 3, and GrandTotal is 24 while the page holds at most 5 rows.
            Assert.Equal(new[] { 3, 24 }, new[] { Convert.ToInt32(all.ExtendedProperties["Level"]), Convert.ToInt32(all.ExtendedProperties["GrandTotal"]) });

            // the public sounds-like searches build their conditions from the parsed words
            DataTable mpAll = client.LocationSearch("chirch lane", "Property", "AllMetaphone", 0, 10)[0].RawTableContent;
            // Unlike the Location search above, the AllMetaphone result's DisplayName carries no
            // <b> markup around the matched word.
            Assert.Equal("2 Church Lane, Kingsbridge, KB1 2DE", mpAll.Rows[0]["DisplayName"]);
            Assert.NotEmpty(client.LocationSearch("chirch lane", "Property", "Metaphone", 0, 10)[0].RawTableContent.Rows);

            // A search with no match returns an empty set, with a Count of 0, rather than a set
            // holding an empty table.
            Assert.Equal(0, client.LocationSearch("zzqx", "Property", "Location", 0, 10).Count);
            // The test expects 30 from the seeded location data.
            Assert.Equal(30L, client.LocationSearchTotal());
        }

        [Fact]
        public void IncidentIsCreatedUpdatedAndArchivedOnce()
        {
            DataShareClient client = Client();
            // A fresh GUID per run keeps the uid unique, so reruns against the same database never
            // find an incident left by an earlier run.
            string uid = "T-" + Guid.NewGuid().ToString("N");
            // a host whose locale writes a decimal comma still creates the incident
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Under de-DE, 451200.5 formats as "451200,5", so the create call is made under that
            // culture. The original culture is restored in finally so later code on this thread is
            // unaffected.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            long id;
            try
            {
                id = client.FaultReportCreateIncident("Lamp out", uid, "Reported", "Lighting", "L1", 451200.5, 121400);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
            Assert.True(id > 0);
            // An update returns the same record id that the create call gave. The raw SELECT then
            // confirms the interaction column holds the new value.
            Assert.Equal(id, client.FaultReportUpdateIncidentInteraction(uid, "Acknowledged"));
            Assert.Equal("Acknowledged", client.Connection.Retrieve("SELECT interaction FROM ishare.fl_incident WHERE recordid = " + id).Rows[0][0]);
            Assert.True(client.FaultReportArchiveIncident(uid) > 0);
            // Archiving is one-way: a second archive of the same uid returns -1, and so does an
            // update of an archived incident.
            Assert.Equal(-1, client.FaultReportArchiveIncident(uid));
            Assert.Equal(-1, client.FaultReportUpdateIncidentInteraction(uid, "Closed"));

            // A second incident, with its own uid, is archived through the overload that takes the
            // numeric record id. It shows the same -1 on a repeat.
            long id2 = client.FaultReportCreateIncident("Pothole", uid + "b", "Reported", "Roads", "", 1, 2);
            Assert.True(client.FaultReportArchiveIncident(id2) > 0);
            Assert.Equal(-1, client.FaultReportArchiveIncident(id2));
        }

        [Fact]
        public void ReportingAddsFormValuesToTheNamedTable()
        {
            DataShareClient client = Client();
            // The GUID keeps the comment unique, so the count query below matches only the row
            // this run inserts.
            string comment = "test " + Guid.NewGuid().ToString("N");
            // One key names the target table. Each field key carries the table and column in its
            // name and the value to store.
            var form = new NameValueCollection
            {
                { "ASTUNTABLE:report_feedback", "" },
                { "ASTUNTABLEFIELD:report_feedback:comment", comment }
            };
            Assert.Equal(1, client.ReportingAddEntry(form));
            Assert.Equal(1L, client.Connection.Retrieve("SELECT count(*) FROM report_feedback WHERE comment = '" + comment + "'").Rows[0][0]);
            // A collection with no table key inserts nothing, and ReportingAddEntry returns 0.
            Assert.Equal(0, client.ReportingAddEntry(new NameValueCollection { { "comment", comment } }));

            // fields may come before the table key, and a typed field fills a column of that type
            var typed = new NameValueCollection
            {
                { "ASTUNTABLEFIELD:report_feedback:comment", comment + " typed" },
                { "ASTUNTABLEFIELD:report_feedback:created:timestamptz", "2026-01-02 03:04:05+00" },
                { "ASTUNTABLE:report_feedback", "" }
            };
            // Key order does not matter. A fourth segment gives the column type, here timestamptz,
            // and the stored value is then compared as a timestamp.
            Assert.Equal(1, client.ReportingAddEntry(typed));
            Assert.Equal(1L, client.Connection.Retrieve("SELECT count(*) FROM report_feedback WHERE created = '2026-01-02 03:04:05+00' AND comment = '" + comment + " typed'").Rows[0][0]);
        }
    }
}
