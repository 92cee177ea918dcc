/*
 * Reads the text encodings allowed for task imports from an XML configuration file and keeps each
 * one as a string entry of this list. Load clears the list, checks that the file exists and hands
 * over to LoadFromConfig. LoadFromConfig expects a root ConnectionTypes element containing
 * TaskImportEncoding/Encoding elements. The status returned is 0 on success, 1 when the file is
 * missing, 2 when loading throws and 3 when the root element is not ConnectionTypes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using log4net;

namespace Obridor.Workflow.Core
{
    public class WorkflowTasksSDTImportEncodingFormats : List<string>
    {
        private static readonly ILog logger = LogManager.GetLogger("Obridor.Workflow.Core");

        /// <summary>
        /// Load the <paramref name="file"/> configuration file of the workflow.
        /// </summary>
        /// <param name="file"></param>
        /// <returns>Error? (0=no error)</returns>
        public int Load(string file)
        {
            // Clearing first means a missing or unreadable file leaves the list empty rather than
            // holding entries from an earlier load.
            this.Clear();

            if (File.Exists(file))
            {
                return this.LoadFromConfig(file);
            }
            else
            {
                logger.Error("Task import encoding configuration file not found");
                return 1; //backward compatibility.
            }
        }

        /// <summary>
        /// Load the configuration file.
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private int LoadFromConfig(string file)
        {
            int returnValue = 0;

            logger.Info("Loading the task import encoding from file: " + file);

            XmlDocument xmlDocument = new XmlDocument();

            try
            {
                xmlDocument.Load(file);

                // SelectNodes on the document matches only the root element, so a file whose root
                // has another name gives status 3 even if it contains ConnectionTypes deeper down.
                XmlNodeList connectionTypes = xmlDocument.SelectNodes("ConnectionTypes");
                if (connectionTypes.Count > 0)
                {
                    XmlNodeList encodings = connectionTypes[0].SelectNodes("TaskImportEncoding/Encoding");
                    foreach (XmlNode encoding in encodings)
                    {
                        // Each Encoding's text is trimmed, blank elements are skipped and
                        // duplicates are kept in document order; for example, ' UTF-8 ' followed
                        // by an empty element adds just 'UTF-8'.
                        if (!(String.IsNullOrEmpty(encoding.InnerText.Trim())))
                        {
                            Add(encoding.InnerText.Trim());
                        }
                    }
                }
                else
                {
                    logger.Error("No connection types were found");
                    returnValue = 3; //backward compatibility.
                }
            }
            catch (Exception ex)
            {
                logger.Error("Error loading the connection types", ex);
                returnValue = 2; //backward compatibility.
            }

            return returnValue;
        }
    }
}
