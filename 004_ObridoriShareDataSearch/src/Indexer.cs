/*
 * Builds a Lucene index from the rows of a SQL query, using the field list of a search
 * configuration read from a data source XML node. GetData wraps the query so only the configured
 * columns are selected. Each row becomes one document holding a lowercased value per field, an
 * unchanged RAW copy of non-date fields, and an is_indexed marker. CreateIndex writes documents in
 * chunks to a temporary RAM or disk directory, then copies and merges them into the configured
 * index folder, replacing what was there. CreateIndexInRAM instead returns one in-memory index for
 * the caller to search.
 */
using System;
using System.IO;
using System.Data;
using System.Xml;
using Lucene.Net.Index;
using Lucene.Net.Documents;
using Lucene.Net.Util;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Store;
using Obridor.Shared.DbConnection;

using System.Linq;
using log4net;

namespace Obridor.iShareData.Search
{

    public class Indexer
    {
       
        private static readonly ILog logger = LogManager.GetLogger("iShareDataLib");

        private readonly SearchConfig _Config;
        private readonly ObridorPGDBConnection _connection;
        /// <summary>
        /// Index folder taken from the configuration; CreateIndex appends a trailing separator to
        /// it, and that change stays for later calls.
        /// </summary>
        private string _FilePath = string.Empty;
        private readonly string _sSQL = string.Empty;

        /// <summary>
        /// Reads the search configuration from the data source node and copies the connection's DSN
        /// into it; sSQL is kept as the inner query that GetData wraps.
        /// </summary>
        public Indexer(XmlNode xmlDataSource, string sSQL, ObridorPGDBConnection connection)
        {
            SearchConfig cfg = new SearchConfig(xmlDataSource);
            _Config = cfg;
            _FilePath = _Config.IndexDirectory;
            _sSQL = sSQL;
            _connection = connection;
            _Config.DSN = _connection.DSNConnection;
        }

        #region Index creation

        /// <summary>
        /// Collects the chunks in a RAMDirectory before the final merge.
        /// </summary>
        public bool CreateIndex()
        {
            return CreateIndex(false);
        }

        /// <summary>
        /// bDiskOnly picks where chunks are collected before the final merge: a tmp subfolder of
        /// the index folder instead of a RAMDirectory. Returns true once the folder holds the
        /// merged index, and false only if the folder still does not exist after creation. Any
        /// exception is logged and rethrown, and the folder handle and data table are disposed
        /// either way.
        /// </summary>
        public bool CreateIndex(bool bDiskOnly)
        {

            var analyser = new StandardAnalyzer(LuceneVersion.LUCENE_48);
            DataTable myData = null;
            FSDirectory fsDir = null;
            var tempDirFolder = string.Empty;

            // Stop words mean these words aren't indexed.
            // and, or etc. are all deemed too common to be useful since Ishare Data products are specifically looking for occurrence of all the search terms given. 

            try
            {   

                myData = GetData();
                logger.Debug("Datatable created with " + myData.Rows.Count.ToString() + " rows");

                // The trailing separator is needed because the temporary folder path is built by
                // appending "tmp" straight onto this path.
                if (!_FilePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    _FilePath += Path.DirectorySeparatorChar;
                }

                // Create folder if required
                if (!System.IO.Directory.Exists(_FilePath)) 
                { 
                    System.IO.Directory.CreateDirectory(_FilePath); 
                }

                if (System.IO.Directory.Exists(_FilePath))
                {
                    fsDir = FSDirectory.Open(_FilePath);
                    Lucene.Net.Store.Directory ramDir = null;

                    if (bDiskOnly)
                    {
                        tempDirFolder = _FilePath + "tmp";

                        if (!System.IO.Directory.Exists(tempDirFolder)) 
                        { 
                            System.IO.Directory.CreateDirectory(tempDirFolder); 
                        }
                        else
                        {
                            // An existing temporary folder is deleted and recreated so it starts
                            // empty for this run.
                            System.IO.Directory.Delete(tempDirFolder, true);
                            System.IO.Directory.CreateDirectory(tempDirFolder); 
                        }

                        ramDir = FSDirectory.Open(tempDirFolder);
                        logger.Debug("Creating index in " + tempDirFolder);
                    }
                    else
                    {                        
                        ramDir = new RAMDirectory();
                        logger.Debug("Creating index in RAM");
                    }

              
                    // Add lucene documents to disk directory in chuncks to relieve memory problems
                    // Especially important on 32 bit OS - creating a single index from 500,000 records 
                    // in one operation can throw OutOfMemoryException

                    int DocumentsPerChunk = 10000;
                    int chunkEnd = 0;
                    int chunkStart = 0;

                    do
                    {

                        chunkStart = chunkEnd;
                        // Each chunk covers at most DocumentsPerChunk rows. For example, 25,000
                        // rows give chunks 0-10000, 10000-20000 and 20000-25000. With zero rows
                        // the loop still runs once, so an empty index is created.
                        chunkEnd = (chunkStart + DocumentsPerChunk < myData.Rows.Count ? chunkStart + DocumentsPerChunk : myData.Rows.Count);

                        // A new writer is opened for each chunk. The first chunk (chunkStart 0)
                        // uses CREATE to discard anything already in the temporary directory, and
                        // later chunks append; disposing the writer at the end of the chunk
                        // commits that chunk's documents.
                        IndexWriter indexWriter = new IndexWriter(ramDir, new IndexWriterConfig(LuceneVersion.LUCENE_48, analyser) { OpenMode = chunkStart == 0 ? OpenMode.CREATE : OpenMode.CREATE_OR_APPEND }); // Overwrite index of first chunk
                        logger.Debug("Temporary indexWriter created, overwrite = " + Convert.ToString(chunkStart == 0));

                        for (int i = chunkStart; i < chunkEnd; i++)
                        {

                            DataRow dr = myData.Rows[i];

                            Document doc = new Document();

                            foreach (SearchField sf in _Config.searchFields)
                            {
                                // Reads the column named FieldName; DataRow throws if the query
                                // did not return it, and ToString turns DBNull into an empty
                                // string.
                                string sData = dr[sf.FieldName].ToString();

                                // DATE values are normalised to yyyyMMdd so that string order
                                // matches date order when Searcher sorts on them; unparseable
                                // values become empty.
                                if (sf.SearchType == "DATE")
                                {
                                    sData = ParseDate(sData);
                                    if (sData == string.Empty)
                                    {
                                        sData = "";
                                    }
                                }
                                else
                                {
                                    // RegExp defaults to an empty string and the XML constructor
                                    // reads a missing attribute as empty, so fields from
                                    // configuration get this RAW copy whether or not a RegExp is
                                    // given; Searcher sorts and displays from it.
                                    if (sf.RegExp != null)
                                    {
                                        // Create raw version of highlightable fields - raw fields are not tokenised, 
                                        // so values will be displayed as tokenised if present
                                        Field rf = new Field(sf.IndexName + "RAW", sData, Field.Store.YES, Field.Index.NOT_ANALYZED, Field.TermVector.NO);
                                        doc.Add(rf);
                                        rf = null;
                                    }
                                }

                                // The searchable value is lowercased before indexing, so stored
                                // values come back lowercased; storing, tokenising and term
                                // vectors follow the field's Index settings.
                                Field f = new Field(sf.IndexName, sData.ToLower(), sf.StoreInIndex, sf.Tokenized, sf.TermVector);
                                doc.Add(f);
                                f = null;
                            }

                            // Every document carries is_indexed=1 as a stored, untokenised marker.
                            Field a = new Field("is_indexed", "1", Field.Store.YES, Field.Index.NOT_ANALYZED, Field.TermVector.NO);
                            doc.Add(a);
                            a = null;
                    
                            indexWriter.AddDocument(doc);
                            doc = null;

                        }

                        logger.Info(indexWriter.NumDocs.ToString() + " documents added to temporary indexWriter");

                        indexWriter.Dispose();
                        indexWriter = null;
                        logger.Debug("Temporary indexWriter closed");

                        // Report memory usage
                        long memSize = System.GC.GetTotalMemory(false);
                        // GetTotalMemory(false) reports without forcing a collection; for example,
                        // 52,345,678 bytes is logged as 52.35MB.
                        logger.Info("Memory in use: " + Math.Round(memSize / (decimal)1000000, 2) + "MB");
                        // Blocks until queued finalizers have run before the next chunk starts.
                        System.GC.WaitForPendingFinalizers();

                    } while (chunkEnd < myData.Rows.Count);

                    logger.Info("Indexes built");

                    // Load indexes into final file directory
                    IndexWriter finalWriter = new IndexWriter(fsDir, new IndexWriterConfig(LuceneVersion.LUCENE_48, analyser) { OpenMode = OpenMode.CREATE });
                    logger.Debug("Final indexWriter created");
                    
                    // The final writer was opened with CREATE, which replaces the old index.
                    // AddIndexes copies every chunk segment from the temporary directory, and
                    // ForceMerge(1) then combines them into one segment.
                    finalWriter.AddIndexes(new[] { ramDir });
                    logger.Debug("Temporary indexes added to final indexWriter");

                    finalWriter.ForceMerge(1);
                    logger.Debug("Final indexWriter optimized");

                    logger.Debug("Final indexWrite contains " + finalWriter.NumDocs.ToString() + " documents");

                    finalWriter.Dispose();
                    finalWriter = null;
                    logger.Debug("Final indexWriter closed");

                    // Disposing the temporary directory releases the RAM copy; a disk temp folder
                    // is also removed below.
                    ramDir.Dispose();
                    ramDir = null;

                    if (bDiskOnly && System.IO.Directory.Exists(tempDirFolder))
                    {
                        System.IO.Directory.Delete(tempDirFolder, true);
                        logger.Debug("Temporary index folder deleted");
                    }

                    return true;

                }
                // Reached only when the folder is still missing after CreateDirectory.
                logger.Error("Couldn't create index folder");
                return false;

            }
            catch (Exception ex)
            {
                logger.Fatal("Error building index " + _FilePath, ex);
                throw;
            }
            finally
            {
                fsDir?.Dispose();
                myData?.Dispose();
            }
        }

        /// <summary>
        /// Builds the whole result set into one RAMDirectory with a single writer and no chunking,
        /// using the same per-row field layout as CreateIndex. The caller owns the returned
        /// directory. Errors are logged and rethrown, and the data table is disposed in every case.
        /// </summary>
        public RAMDirectory CreateIndexInRAM()
        {
            var analyser = new StandardAnalyzer(LuceneVersion.LUCENE_48);
            DataTable myData = null;

            try
            {
                myData = GetData();

                var ramDir = new RAMDirectory();
                var writer = new IndexWriter(ramDir, new IndexWriterConfig(LuceneVersion.LUCENE_48, analyser) { OpenMode = OpenMode.CREATE });

                foreach (DataRow dr in myData.Rows)
                {

                    Document doc = new Document();

                    foreach (SearchField sf in _Config.searchFields)
                    {
                        string sData = dr[sf.FieldName].ToString();

                        if (sf.SearchType == "DATE")
                        {
                            sData = ParseDate(sData);
                            if (sData == string.Empty)
                            {
                                sData = "";
                            }
                        }
                        else
                        {
                            if (sf.RegExp != null)
                            {
                                Field rf = new Field(sf.IndexName + "RAW", sData, Field.Store.YES, Field.Index.NOT_ANALYZED, Field.TermVector.NO);
                                doc.Add(rf);
                                rf = null;
                            }
                        }

                        Field f = new Field(sf.IndexName, sData.ToLower(), sf.StoreInIndex, sf.Tokenized, sf.TermVector);
                        doc.Add(f);
                        f = null;
                    }

                    Field a = new Field("is_indexed", "1", Field.Store.YES, Field.Index.NOT_ANALYZED, Field.TermVector.NO);
                    doc.Add(a);
                    a = null;

                    writer.AddDocument(doc);
                    doc = null;
                }

                // The index is merged to one segment and committed by Dispose before the directory
                // is handed out.
                writer.ForceMerge(1);
                writer.Dispose();

                return ramDir;

            }
            catch (Exception ex)
            {
                logger.Fatal("Error building RAM Directory " , ex);
                throw;
            }
            finally
            {
                myData?.Dispose();
            }

        }

        /// <summary>
        /// Selects just the configured columns from the configured SQL used as a subquery; for
        /// example, fields Name and Town give SELECT a."Name",a."Town" FROM (&lt;sql&gt;) a. Fields
        /// with an empty FieldName are left out, and TrimEnd drops the last comma.
        /// </summary>
        private DataTable GetData()
        {
            const string sqlstart = "SELECT ";

            var sqlfields = string.Empty;
            foreach (SearchField sf in _Config.searchFields)
            {
                if (!string.IsNullOrEmpty(sf.FieldName))
                {
                    sqlfields += "a.\"" + sf.FieldName + "\","; // Quotes added to comply with Obridor PosgreSQL standards, for some reason Postgres is changing the case of the SQL inside views
                }
            } 
            sqlfields = sqlfields.TrimEnd(',');

            var mysql = sqlstart + sqlfields + " FROM (" + _sSQL + ") a";
            return _connection.Retrieve(mysql, -1);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Parses with Convert.ToDateTime under the current culture and returns yyyyMMdd, or an
        /// empty string if parsing fails for any reason.
        /// </summary>
        private static string ParseDate(string sDate)
        {
            try
            {
                DateTime myDate = Convert.ToDateTime(sDate);
                return (myDate.ToString("yyyyMMdd"));
            }
            catch
            {
                return string.Empty;
            }
        }

        #endregion


    }
}
