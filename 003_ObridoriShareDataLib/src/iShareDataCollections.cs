/*
 * Defines an exception that writes its message to a log4net logger when it is constructed, whether
 * or not it is thrown, plus two typed collections built on CollectionBase, one of group-name
 * strings and one of iShareDataTable objects. The table collection skips null arguments on add and
 * remove.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;

namespace Obridor.iShareData.Lib
{
    [Serializable]
    public class iShareDataException : System.ApplicationException
    {
        /// <summary>
        /// All constructors share this static logger, named "iShareDataLib".
        /// </summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("iShareDataLib");

        public enum Types { Database, XmlOperation, FileAccess, RunningInfo };
        public iShareDataException() {
            logger.Error("iShareDataModule error. No detailed information provided");
        }
        public iShareDataException(string err) {
            logger.Error(err);
        }

        public iShareDataException(string err, Types et, Exception ex) {
            // Database errors log at Fatal level and the other types at Error, with the type name
            // prefixed and ex attached; a cast value outside the four members matches no case and
            // logs nothing.
            switch (et) {
                case Types.Database:
                    logger.Fatal(et.ToString() + " " + err + "\n", ex);
                    break;
                case Types.XmlOperation:
                    logger.Error(et.ToString() + " " + err + "\n", ex);
                    break;
                case Types.FileAccess:
                    logger.Error(et.ToString() + " " + err + "\n", ex);
                    break;
                case Types.RunningInfo:
                    logger.Error(et.ToString() + " " + err + "\n", ex);
                    break;
            }
        }
    }

    public class iShareDataGroups : System.Collections.CollectionBase
    {
        public void Add(string sGroupName) {
            InnerList.Add(sGroupName);
        }
        
        public string this[int iIndex]
        {
            get { return ((string)this.InnerList[iIndex]); }
            set { this.InnerList[iIndex] = value; }
        }

    }

    [Serializable]
    public class iShareDataSet : System.Collections.CollectionBase
    {
        public iShareDataSet() { }

        public void Add(iShareDataTable isdTable)
        {
            // A null table is skipped silently, so Count stays unchanged.
            if (isdTable != null)
            {
                InnerList.Add(isdTable);
            }
        }

        public void Remove(iShareDataTable isdTable)
        {
            if (isdTable != null)
            {
                InnerList.Remove(isdTable);
            }
        }

        //Defining the Indexer
        public iShareDataTable this[int index]
        {
            get { return (iShareDataTable)InnerList[index]; }
            // The setter replaces an existing slot, so the index must already be in range.
            set { InnerList[index] = value; }
        }
    }
}
