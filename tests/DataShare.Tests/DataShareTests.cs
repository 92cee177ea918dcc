/*
 * Runs the DataShare sync console through its entry point, and the search, chart, link, config and
 * template classes, against the shipped config and a local PostgreSQL. The static constructor
 * drops the three target tables and syncs every source once. The tests then read those tables and
 * the search indexes the sync wrote, so they share state and must not run in parallel. Sql opens a
 * new connection for each scalar query. RunConsole swaps the process-wide Console.Out to capture
 * what the console prints.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Web;
using Npgsql;
using Obridor.iShareData.Lib;
using Obridor.Tests;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obridor.DataShare.Tests
{
    /// <summary>
    /// The DataShare jobs through their own entry points with the shipped settings
    /// (config/datashare/iShareData.xml, sample sources from 005_ObridoriShareDataSync/sql).
    /// </summary>
    public class DataShareTests
    {
        private const string Config = "config/datashare/iShareData.xml";
        private const string Pg = "Server=localhost;Port=5432;Database=obridor;User Id=obridor;Password=obridor;";
        private static readonly string SyncOutput;

        // One sync of every shipped source, from empty target tables, for all tests.
        static DataShareTests()
        {
            // Runs once, before the first test of the class. Dropping the tables first means the
            // sync creates them from empty, so the counts do not include rows from earlier runs.
            RepoRoot.Enter();
            Sql("DROP TABLE IF EXISTS datashare.places, datashare.news, datashare.population");
            SyncOutput = RunConsole("-f", Config, "-s", "places,news,population");
        }

        /// <summary>
        /// Returns the first column of the first row. count(*) comes back as a bigint, boxed as
        /// long, hence the 6L and 0L in the assertions.
        /// </summary>
        private static object Sql(string sql)
        {
            using (var conn = new NpgsqlConnection(Pg))
            {
                conn.Open();
                return new NpgsqlCommand(sql, conn).ExecuteScalar();
            }
        }

        private static string RunConsole(params string[] args)
        {
            var output = new StringWriter();
            var stdout = Console.Out;
            Console.SetOut(output);
            // The console's Main is found by name as the assembly's EntryPoint, and the argument
            // array is wrapped as its single parameter. Console.Out is restored in finally even
            // when Main throws.
            try { System.Reflection.Assembly.Load("iShareDataSyncConsole").EntryPoint.Invoke(null, new object[] { args }); }
            finally { Console.SetOut(stdout); }
            return output.ToString();
        }

        private static string[] Names(System.Data.DataTable t) => t.Rows.Cast<System.Data.DataRow>().Select(r => r["name"].ToString()).ToArray();
        /// <summary>
        /// Strips the highlight spans that search results put around matched words.
        /// </summary>
        private static string Plain(string s) => s.Replace("<span class='match'>", "").Replace("</span>", "");

        [Fact]
        public void SyncCopiesPostgresAndRssSourcesIntoTheDataShare()
        {
            Assert.Contains("Datasource: news synchronised successfully.", SyncOutput);
            Assert.Equal(6L, Sql("SELECT count(*) FROM datashare.places"));
            Assert.Equal("Castle Park playground reopens", Sql("SELECT title FROM datashare.news WHERE link = 'http://localhost/news/2'"));
            // The previous live table is parked in _working; the new one carries its index on the QueryField
            Assert.Equal(1L, Sql("SELECT count(*) FROM pg_indexes WHERE schemaname = 'datashare' AND indexname = 'idx_places_id'"));
        }

        [Fact]
        public void IndexOnlyBuildFindsExactAndFuzzyWords()
        {
            // Removes the places index so that the index-only run must rebuild it.
            // Directory.Delete throws DirectoryNotFoundException when the folder is missing, so
            // this relies on the static sync having written it.
            Directory.Delete("Temp/index/places", true);
            // Dropping the news working table first means its absence after the run shows that no
            // data was copied.
            Sql("DROP TABLE IF EXISTS _working.\"datashare__news_LASTUPDATE\"");
            RunConsole("-buildsearchindexonly", "-f", Config, "-s", "places,news");
            // index only: nothing was copied
            Assert.Equal(0L, Sql("SELECT count(*) FROM pg_tables WHERE schemaname = '_working' AND tablename = 'datashare__news_LASTUPDATE'"));

            // Page 1 of up to 10 rows. ExactMatch is true because "library" is indexed as written,
            // and both names come back with the word wrapped in a match span.
            var exact = DataShareClient.Active.Search("places", "^name^ ILIKE '%library%'", 1, 10)[0].RawTableContent;
            Assert.True((bool)exact.ExtendedProperties["ExactMatch"]);
            Assert.Equal(new[] { "Northgate <span class='match'>Library</span>", "Riverside <span class='match'>Library</span>" }, Names(exact).OrderBy(n => n));

            // "norwey" matches no indexed word, so the search falls back to a fuzzy match and
            // flags ExactMatch false.
            var fuzzy = DataShareClient.Active.Search("places", "^name^ ILIKE '%norwey%'", 1, 10)[0].RawTableContent;
            Assert.False((bool)fuzzy.ExtendedProperties["ExactMatch"]);
            Assert.Equal("Norway House", Plain(Assert.Single(Names(fuzzy))));
        }

        [Fact]
        public void SearchRulesFilterSortAndPage()
        {
            var client = DataShareClient.Active;
            // an equals filter is a MUST term on the untokenised field
            var filtered = client.Search("places", "^category^= 'Museum'^", 1, 10)[0].RawTableContent;
            Assert.Equal("Norway House", Plain(Assert.Single(Names(filtered))));
            // sorted on the RAW copy of name, paged: page 2 at 1 per page; descending reverses it
            var page = client.Search("places", "^name^ ILIKE '%library%'", "name", true, 2, 1)[0].RawTableContent;
            // Two libraries match in all. At one row per page, page 2 holds the second name in
            // ascending order, and the first name in descending order.
            Assert.Equal(2, page.ExtendedProperties["Total"]);
            Assert.Equal("Riverside Library", Plain(Assert.Single(Names(page))));
            Assert.Equal("Northgate Library", Plain(Names(client.Search("places", "^name^ ILIKE '%library%'", "name", false, 2, 1)[0].RawTableContent).Single()));
        }

        [Fact]
        public void SearchTextKeepsEachIlikeWordAndDropsEveryPatternMatch()
        {
            var config = new Obridor.iShareData.Search.SearchConfig();
            config.searchFields.Add(new Obridor.iShareData.Search.SearchField { FieldName = "name", SearchType = "FULLTEXT" });
            config.searchFields.Add(new Obridor.iShareData.Search.SearchField { FieldName = "postcode", SearchType = "EXACTMATCH", RegExp = @"[a-z]{2}\d \d[a-z]{2}" });
            // Two ILIKE conditions joined by "^,". The postcode field's pattern matches "kb1 1ab"
            // and "kb2 2cd".
            var query = new Obridor.iShareData.Search.SearchQuery("^name^ ILIKE '%northgate kb1 1ab%'^,^name^ ILIKE '%kb2 2cd library%'^", null);

            query.BuildSearchQuery(config, true, "");

            // The postcode-shaped tokens are dropped and the plain words stay, in order:
            // "northgate", then "library".
            Assert.Equal(new[] { "northgate", "library" }, query.SearchWords);
        }

        [Fact]
        public void SearchShowsAPlainFieldWhoseNameEndsAHighlightedOne()
        {
            var source = new System.Xml.XmlDocument();
            source.LoadXml("<DataSource><Name>parks</Name><DisplayName>Parks</DisplayName><SearchFields IndexDirectory=\"Temp/index/parks\">" +
                "<SearchField Name=\"parkname\" SearchType=\"FULLTEXT\" Highlight=\"YES\"><Index Name=\"parkname\" Store=\"YES\" Tokenized=\"YES\" /></SearchField>" +
                "<SearchField Name=\"name\" SearchType=\"FULLTEXT\"><Index Name=\"name\" Store=\"YES\" Tokenized=\"YES\" /></SearchField></SearchFields></DataSource>");
            // The index is built from a one-row inline SELECT. "name" is the tail of "parkname",
            // and only parkname is highlighted.
            var indexer = new Obridor.iShareData.Search.Indexer(source.DocumentElement, "SELECT 'Castle Park Gardens' AS parkname, 'Castle Park' AS name",
                new Obridor.Shared.DbConnection.ObridorPGDBConnection(RepoRoot.ConnectionString));

            var found = new Obridor.iShareData.Search.Searcher(source.DocumentElement, indexer).Search("^parkname^ ILIKE '%gardens%'", "", true, 1, 10, true);

            // The plain name field must keep its own value, "Castle Park", and not the highlighted
            // parkname text.
            Assert.Equal("Castle Park", found.Rows[0]["name"]);
        }

        [Fact]
        public void LinkFieldShowsItsValueAsTextInTheLink()
        {
            var table = new System.Data.DataTable("places");
            table.Columns.Add("name");
            table.Rows.Add("Fish & Chips");
            var links = new Obridor.Shared.Core.LinkFieldsCollection { new Obridor.Shared.Core.LinkFieldDefinition { Name = "name", BaseUrl = "http://localhost/place?name={0}" } };

            // The table is passed by ref. The name value fills {0} in BaseUrl and is also the link
            // text, and both are HTML-encoded.
            new iShareDataSource().SetLinkFields(ref table, links);

            Assert.Equal("<a  href=\"http://localhost/place?name=Fish &amp; Chips\">Fish &amp; Chips</a>", table.Rows[0]["name"]);
        }

        [Fact]
        public void SimplifiedFilledLineChartWithoutATitleRaisesItsTop()
        {
            var table = new System.Data.DataTable("population");
            table.Columns.Add("year", typeof(double));
            table.Columns.Add("people", typeof(double));
            table.Rows.Add(2020.0, 60.0);
            table.Rows.Add(2021.0, 120.0);
            var chart = new Obridor.Graphics.Core.ZedGraphUtils { Width = 400, Height = 300 };
            chart.AddLinePlot(ref table, "population", "year", "people", System.Drawing.Color.Blue, false, "Line-Symbol-Fill", 0, 0, 1, false, 0, "");
            chart.RefreshChart("Line-Symbol-Fill");
            // The Y-axis maximum is recorded before SimplifyXAxis.
            double top = ((ZedGraph.GraphPane)chart.GraphPanes[0]).YAxis.Scale.Max;

            chart.SimplifyXAxis();

            // With no title, simplifying raises the top by one twelfth: a top of 120 becomes 130.
            Assert.Equal(top * 13 / 12, ((ZedGraph.GraphPane)chart.GraphPanes[0]).YAxis.Scale.Max);
        }

        [Fact]
        public void ConsoleArgumentsUsageAndVersion()
        {
            // -f alone, without -s, is invalid usage. -version and -help print without running a
            // sync.
            Assert.Contains("ERROR: Invalid usage.  Use '-help' for proper usage", RunConsole("-f", Config));
            Assert.Contains("iShareDataSyncConsole: ", RunConsole("-version"));
            Assert.Contains("-buildsearchindexonly to build a search index", RunConsole("-help"));
        }

        [Fact]
        public void ConfigRemoveAndSaveAsRoundTrip()
        {
            var config = new iShareDataConfig(Config);
            // The saved file keeps the other two sources in order. The News transform path and the
            // Places searchable flag survive the save and reload.
            config.RemoveDataSource("Population");
            string path = Path.Combine(Path.GetTempPath(), "datashare-saveas.xml");
            config.SaveAs(path);

            var saved = new iShareDataConfig(path);
            Assert.Equal(new[] { "places", "news" }, saved.iShareDataSources.Cast<iShareDataSource>().Select(d => d.sName));
            Assert.Equal("config/datashare/xsl/rss.xslt", saved.GetDataSource("News").XmlTransform);
            Assert.True(saved.GetDataSource("Places").bSearchable);
        }

        [Theory]
        [InlineData("PopulationLine")]
        [InlineData("PopulationBar")]
        public void DoChartDrawsThePngOfAViewChart(string chart)
        {
            bool needStream = false;
            byte[] png = null;
            // needStream and png are passed by ref. needStream true means png holds the image, and
            // the returned error text is the failure message.
            string error = new iShareDataChart().DoChart(ref needStream, new[] { "datasource=population", "chartname=" + chart }, ref png);

            Assert.True(needStream, error);
            Directory.CreateDirectory("Temp/charts");
            File.WriteAllBytes("Temp/charts/" + chart + ".png", png);
            // Writing the bytes out and reloading them checks they are a readable image, 500
            // pixels wide.
            using (var image = System.Drawing.Image.FromFile("Temp/charts/" + chart + ".png"))
                Assert.Equal(500, image.Width);
        }

        [Fact]
        public void FilterQueryStillFindsTheSyncedTableThroughASavedConfig()
        {
            // a save writes the DSN without a schema; the synced tables are found through the role's search path
            string path = Path.Combine(Path.GetTempPath(), "datashare-saved.xml");
            new iShareDataConfig(Config).SaveAs(path);
            var saved = new iShareDataConfig(path);
            // Filters on area South, sorted on year, from row 0, up to 100 rows. Six rows match.
            iShareDataSet south = new DataShareClient(saved, saved.ClientConnection).FilterQuery("population", "^area^= 'South'^", "year", true, 0, 100);
            Assert.Equal(6, south[0].RawTableContent.Rows.Count);
        }

        [Fact]
        public void PublisherTemplateRendersSearchResults()
        {
            // PublisherTemplate reads HttpContext.Current, so a fake context is set, with a
            // response writing into a StringWriter.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/getdata.aspx", ""), new HttpResponse(new StringWriter()));
            var html = new PublisherTemplate("config/datashare/templates/places.tmplt", "^name^ ilike '%library%'", "",
                "http://localhost/", "", "getdata.aspx", 10, 1, 100, true, new NameValueCollection()).Render();

            Assert.Contains("(Library): Branch library with a children's section</li>", html);
            Assert.Contains("Riverside", html);
            // No "##" is left in the output after rendering.
            Assert.DoesNotContain("##", html);
        }
    }
}
