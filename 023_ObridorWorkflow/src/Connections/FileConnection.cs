/*
 * Ties a file-based connection to its FileConnectionType, exposing that type's format name and
 * file filter.
 */
using Obridor.Workflow.ConnectionTypes;

namespace Obridor.Workflow.Connections
{
    public class FileConnection : Connection
    {
        public FileConnectionType FileConType;

        public FileConnection()
        {
            Type = "FileCon";
        }

        public override string FormatName
        {
            get
            {
                // Requires FileConType to be set, whereas FileFilter below returns an empty string
                // when it is missing.
                return FileConType.FormatName;
            }
        }

        public override string FileFilter
        {
            get
            {
                string sFilter = string.Empty;
                if (FileConType != null)
                {
                    sFilter = FileConType.FileFilter;
                }
                return sFilter;
            }
        }

    
    }
}
