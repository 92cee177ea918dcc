namespace Obridor.iShareData.Lib
{
    /// <summary>
    /// Contains possible types of data sources.
    /// </summary>
    public enum DataSourceTypes
    {
        /// <summary>
        /// Unknown.
        /// </summary>
        DS_Unknown = 0,
        /// <summary>
        /// Standard data source.
        /// </summary>
        DS_Standard = 1,
        /// <summary>
        /// Internal source.
        /// </summary>
        DS_Internal = 2,
        /// <summary>
        /// Internal exec source.
        /// </summary>
        DS_InternalExec = 3,
        /// <summary>
        /// Internal function source.
        /// </summary>
        DS_InternalFunction = 4,
        /// <summary>
        /// RSS source.
        /// </summary>
        DS_RSS = 5,
        /// <summary>
        /// Internal merged source.
        /// </summary>
        DS_InternalMerged = 6,
        /// <summary>
        /// Dynamic
        /// </summary>
        DS_Dynamic = 7
    }
}
