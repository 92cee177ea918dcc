/*
 * Command-line entry point that parses switches, then runs either a synchronisation or a
 * search-index build for each named data source against one XML configuration file. Main scans the
 * arguments for flags, takes the data source list that follows -s and rebuilds the configuration
 * path from the arguments between -f and -s. It creates one Sync.iShareDataSync and calls
 * Synchronise for each comma-separated name in turn, echoing progress to the console and the log.
 * Usage text and version information are printed instead when requested, and any exception is
 * reported to both outputs before a final log entry.
 */
using System;


using Obridor.Shared.Version;

[assembly: log4net.Config.XmlConfigurator]



namespace Obridor.iShareData.SyncConsole
{
    class SyncConsole
    {
        /// <summary>
        /// Named logger used for every message in Main; the assembly-level XmlConfigurator
        /// attribute makes log4net read its settings from the application's configuration file.
        /// </summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("iShareDataSyncConsole");

        [STAThread]
        static void Main(string[] args)
        {
            // Stores the process id as a global log4net property so a layout pattern can include
            // it on every log line.
            log4net.GlobalContext.Properties["pid"] = System.Diagnostics.Process.GetCurrentProcess().Id;

            bool showVersion = false;

            bool showUsage = false;

            bool debug = false;

            string dataSources = "";

            string configFile = "";

            bool buildIndexOnly = false;


            // Logs the raw arguments, joined with single spaces, before any parsing so that a
            // failing run still records how it was invoked.
            logger.Info("Started: " + String.Format("{0}", String.Join(" ", args)));
            try
            {
                if (args.Length == 0)
                {
                    showUsage = true;
                }
                else
                {
                    // i1 and i2 hold the first and last argument index of the configuration path;
                    // both start at 0.
                    int i1 = 0;
                    int i2 = 0;
                    for (var i = 0; i < args.Length; i++)
                    {
                        if (args[i].ToLower() == "-debug")
                        {
                            debug = true;
                        }
                        else if (args[i].ToLower() == "-fullrefresh")
                        {
                            // accepted for compatibility; has no effect
                        }
                        else if (args[i].ToLower() == "-buildsearchindexonly")
                        {
                            buildIndexOnly = true;
                        }
                        else if (args[i].ToLower() == "-f")
                        {
                            // The path starts at the argument after -f, but that argument is not
                            // consumed here, so the loop still tests it and the words after it as
                            // possible switches.
                            i1 = i + 1;
                        }
                        else if (args[i].ToLower() == "-s" && i < args.Length - 1)
                        {
                            // The path ends just before -s, and the single argument after -s is
                            // the data source list; the break means no switch after that list is
                            // read. An -s that is the last argument fails the length check and is
                            // ignored, leaving dataSources empty.
                            i2 = i - 1;
                            dataSources = args[i + 1];
                            break;
                        }
                        else if (args[i].ToLower() == "-help" || args[i].ToLower() == "-?")
                        {
                            showUsage = true;
                        }
                        else if (args[i].ToLower() == "-version")
                        {
                            showVersion = true;
                        }
                    }

                    // Joining the range lets a path containing spaces arrive as several arguments:
                    // for -f C:\My Config.xml -s A,B, i1 is 1 and i2 is 2, giving "C:\My
                    // Config.xml". Without -s, i2 stays 0, so the range is empty whenever -f was
                    // found.
                    for (var i = i1; i <= i2; i++)
                    {
                        configFile += args[i] + " ";
                    }
                    configFile = configFile.Trim();
                }

                if (!showUsage && !showVersion)
                {
                    // Both values are required; a missing -s list or an empty path range falls
                    // through to the invalid-usage message.
                    if (dataSources != "" && configFile != "")
                    {
                        // One sync object is built from the configuration path and flags and
                        // reused for every data source in the list.
                        Sync.iShareDataSync s = new Sync.iShareDataSync(configFile, debug, buildIndexOnly);

                        // Names are split on commas and trimmed, so "A, B" yields A and B; an
                        // empty entry from a trailing comma is still passed on.
                        foreach (string dataSource in dataSources.Split(",".ToCharArray()))
                        {
                            if (buildIndexOnly)
                            {
                                Console.WriteLine("Building index for iShareData datasource: " + dataSource.Trim() + " ...");
                                logger.Info("Building index for iShareData datasource: " + dataSource.Trim() + " ...");
                            }
                            else
                            {
                                Console.WriteLine("Synchronising iShareData datasource: " + dataSource.Trim() + " ...");
                                logger.Info("Synchronising iShareData datasource: " + dataSource.Trim() + " ...");
                            }

                            // An exception here skips the remaining data sources and goes to the
                            // catch block; the success message is printed only after a call that
                            // returns.
                            s.Synchronise(dataSource.Trim());

                            if (buildIndexOnly)
                            {
                                Console.WriteLine("Index for: " + dataSource.Trim() + " built successfully.\n");
                                logger.Info("Index for: " + dataSource.Trim() + " built successfully.\n");
                            }
                            else
                            {
                                Console.WriteLine("Datasource: " + dataSource.Trim() + " synchronised successfully.\n");
                                logger.Info("Datasource: " + dataSource.Trim() + " synchronised successfully.");
                            }
                        }
                    }
                    else
                    {
                        string message = "ERROR: Invalid usage.  Use '-help' for proper usage";
                        logger.Error(message);
                        Console.WriteLine(message);
                    }
                }
                // Usage and version are checked independently, so -help -version prints both; an
                // empty argument list also lands here.
                if (showUsage)
                {
                    Console.WriteLine("Usage:");
                    Console.WriteLine("iShareDataSyncConsole.exe [-debug] [-fullrefresh] [-buildsearchindexonly] -f <ConfigFile> -s <DataSourceNamelist>");
                    Console.WriteLine("iShareDataSyncConsole.exe -help|-?");
                    Console.WriteLine("iShareDataSyncConsole.exe -version");
                    Console.WriteLine("");
                    Console.WriteLine("<ConfigFile> is Xml Configuration file");
                    Console.WriteLine("<DataSourceNameList> is a list of one or more Datasources");
                    Console.WriteLine("-debug for debug mode, the temporary files do not get removed" );
                    Console.WriteLine("-fullrefresh to force full delete and re-insert when syncing datatables" );
                    Console.WriteLine("-buildsearchindexonly to build a search index but not perform a sync");
                    Console.WriteLine("-version to print version of components being used");
                    Console.WriteLine("");
                    Console.WriteLine("-help or -? for this help");
                }

                if (showVersion)
                {
                    // The version text is split on carriage returns and each piece is printed as
                    // its own line.
                    foreach (string s in Obridor.Shared.Version.Version.FileVersions.Split('\r'))
                    {
                        Console.WriteLine(s);
                    }
                }

            }
            catch (Exception e)
            {
                // Prints the message and stack trace to the console and hands the exception object
                // itself to the logger.
                Console.WriteLine("ERROR: " + e.Message + "\n\n" + e.StackTrace);
                logger.Error("Exception", e);
            }
            finally
            {
                // Runs on every exit path, including after an exception, so each Started entry is
                // paired with a Finished entry.
                logger.Info("Finished");
            }
        }
    }
}
