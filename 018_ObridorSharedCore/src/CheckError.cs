using log4net;

namespace Obridor.Shared.Core
{
    #region ignore and warning classes and collections

    
    /// <summary>
    /// Holds an ignore string and an optional ExceptIn string. IgnoreClauseColl stores both in
    /// lower case and clears ExceptIn unless it contains the ignore string.
    /// </summary>
    public class IgnoreClause
    {
        #region Members
        private string _sIgnoreString = string.Empty;
        public string sIgnoreString
        {
            get
            {
                return _sIgnoreString;
            }
            set
            {
                _sIgnoreString = value;
            }
        }

        private string _sExceptIn = string.Empty;
        public string sExceptIn
        {
            get
            {
                return _sExceptIn;
            }
            set
            {
                _sExceptIn = value;
            }
        }
        #endregion
    }
   
    /// <summary>
    /// Same shape as IgnoreClause, filled by WarningClauseColl under the same lower-case and
    /// ExceptIn rules.
    /// </summary>
    public class WarningClause
    {
        #region Members

        private string _sWarningString = string.Empty;
        public string sWarningString
        {
            get
            {
                return _sWarningString;
            }
            set
            {
                _sWarningString = value;
            }
        }

        private string _sExceptIn = string.Empty;
        public string sExceptIn
        {
            get
            {
                return _sExceptIn;
            }
            set
            {
                _sExceptIn = value;
            }
        }

        #endregion
    }

     #endregion



    /// <summary>
    /// Holds the warning and ignore clauses, both read from the same CheckError XML file.
    /// </summary>
    public class CheckError
	{
        #region Members

        /// <summary>
        /// Warning Clause Collection
        /// </summary>
        private WarningClauseColl myWCC;
        /// <summary>
        /// Ignore Clause Collection
        /// </summary>
        private IgnoreClauseColl myICC;

        public IgnoreClause GetIgnoreClause(int index)
        {
            // The index must be below IgnoreClauseCount(); otherwise the underlying list throws.
            return myICC[index];
        }

        public WarningClause GetWarningClause(int index)
        {
            return myWCC[index];
        }

        public int IgnoreClauseCount()
        {
            int result = 0;
            // Both constructors assign the collections, so this normally returns the real count, 0
            // when none loaded.
            if (myICC != null)
            {
                result = myICC.Count;
            }
            return result;
        }

        public int WarningClauseCount()
        {
            int result = 0;
            if (myWCC != null)
            {
                result = myWCC.Count;
            }
            return result;
        }



        #endregion

        /// <summary>
        /// default constructor
        /// </summary>
        public CheckError()
		{
            WarningClauseColl newWCC = new WarningClauseColl();
            IgnoreClauseColl newICC = new IgnoreClauseColl();
            myWCC = newWCC;
            myICC = newICC;
		}

        /// <summary>
        /// constructor loading the clauses from a file
        /// </summary>
        /// <param name="sFilename"></param>
        public CheckError(string sFilename)
        {
            // Both collections read the same file, each taking its own section. sFilename must not
            // be null, since each constructor reads its Length.
            WarningClauseColl newWCC = new WarningClauseColl(sFilename);
            IgnoreClauseColl newICC = new IgnoreClauseColl(sFilename);
            myWCC = newWCC;
            myICC = newICC;
        }
    }
}
