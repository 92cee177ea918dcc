/*
 * Holds settings that point at external directories, files and a scheduler account, read and
 * written as XML through XmlSerializer. Every string field starts empty and the account object is
 * created up front. A value missing from the XML therefore reads back as an empty string or a
 * blank account rather than null. ShpTreeFullPath is the only computed member: XmlIgnore keeps it
 * out of the XML, and it is built on each read from a stored base path and ShpTree.
 */
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;

namespace Obridor.Shared.Config
{
    [DefaultProperty("OGRSettings")]
    public class ExternalDefinition
    {
        private string _studioPath = string.Empty, _gdalData = string.Empty, _projLib = string.Empty, _gdalCore = string.Empty, _ogrPath = string.Empty, _pythonPath = string.Empty, _shpTree = string.Empty;
        private AccountDefinition _scheduler = new AccountDefinition();

        private string _wkhtmltopdf = string.Empty;

        public ExternalDefinition()
        {
        }
        public ExternalDefinition(ConfigurationDefinition config)
        {
        }
        [Testable(Type = "Directory")]
        public string GdalData
        {
            get { return _gdalData; }
            set { _gdalData = value; }
        }
        [Testable(Type = "Directory")]
        public string ProjLib
        {
            get { return _projLib; }
            set { _projLib = value; }
        }
        [Testable(Type = "Directory")]
        public string GdalCore
        {
            get { return _gdalCore; }
            set { _gdalCore = value; }
        }
        [Testable(Type = "Directory")]
        public string OgrPath
        {
            get { return _ogrPath; }
            set { _ogrPath = value; }
        }
        [Testable(Type = "Directory")]
        public string PythonPath
        {
            get { return _pythonPath; }
            set { _pythonPath = value; }
        }
        [Testable(Type = "File")]
        public string ShpTree
        {
            get { return _shpTree; }
            set { _shpTree = value; }
        }
        [XmlIgnore]
        public string ShpTreeFullPath
        {
            // Joins with one backslash and no trimming, so base "Root" and ShpTree "tool.exe" give
            // "Root\tool.exe". A trailing backslash on the base would double the separator.
            get { return _studioPath + "\\" + ShpTree; }
        }
        [Testable(Type = "UserAccount")]
        public AccountDefinition Scheduler
        {
            get { return _scheduler; }
            set { _scheduler = value; }
        }
        [Testable(Type = "File")]
        public string Wkhtmltopdf
        {
            get { return _wkhtmltopdf; }
            set { _wkhtmltopdf = value; }
        }
    }
}
