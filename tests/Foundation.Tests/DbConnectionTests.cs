using Obridor.Shared.DbConnection;
using Xunit;

namespace Obridor.Tests
{
    public class DbConnectionTests
    {
        [Fact]
        public void QueriesAndWritesTheLocalDatabase()
        {
            var conn = new ObridorPGDBConnection(RepoRoot.ConnectionString);
            // Dropping the table first lets the test run again against a database left over from
            // an earlier run.
            Assert.True(conn.WriteBack("DROP TABLE IF EXISTS public.foundation_test; CREATE TABLE public.foundation_test(id int, name text); INSERT INTO public.foundation_test VALUES (1, 'one'), (2, 'two');"));
            Assert.True(conn.DoesTableExist("public", "foundation_test"));
            var table = conn.Retrieve("SELECT name FROM public.foundation_test ORDER BY id");
            Assert.Equal(new[] { "one", "two" }, new[] { (string)table.Rows[0][0], (string)table.Rows[1][0] });
            // A failing statement comes back as an exception, not as false.
            Assert.ThrowsAny<System.Exception>(() => conn.WriteBack("INSERT INTO public.no_such_table VALUES (1)"));
        }
    }
}
