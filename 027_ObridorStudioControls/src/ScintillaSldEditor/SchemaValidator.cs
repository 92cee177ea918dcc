/*
 * Checks an XmlDocument against an SLD schema loaded from the location given at construction, and
 * reports at most one error. Validate builds reader settings that hold the schema and passes the
 * whole document through a validating reader. The first failure is turned into an Error by
 * GetError, which pulls a line, column and shorter message out of each kind of exception. Schema
 * errors are rethrown from the validation handler, so reading stops at the first one; warnings are
 * only logged.
 */
#pragma warning disable CS1591 // Suppresses missing XML documentation

#region Using Directives

using System;
using System.Xml;
using System.Xml.Schema;
using System.Text.RegularExpressions;
using log4net;
using System.Linq;
using System.IO;

#endregion

namespace Obridor.Studio.Controls.ScintillaSldEditor
{
    /// <summary>
    /// Validates XML documents against an XML schema.
    /// </summary>
    public class SchemaValidator
    {
        #region Members

        private static readonly ILog logger = LogManager.GetLogger("Obridor.Studio.Controls");
        /// <summary>
        /// Either a bare file name or a location with a directory part; Validate chooses how to
        /// load the schema from this.
        /// </summary>
        private string schemaLocation;

        #endregion

        /// <summary>
        /// Creates a validator for the given schema location
        /// </summary>
        public SchemaValidator(string schemaLocation)
        {
            this.SchemaLocation = schemaLocation;
        }

        /// <summary>
        /// Returns the XML schema location
        /// </summary>
        public string SchemaLocation
        {
            get { return this.schemaLocation; }
            private set { this.schemaLocation = value; }
        }

        /// <summary>
        /// Performs XML schema validation
        /// </summary>
        /// <param name="xml">XmlDocument with XML to validate</param>
        /// <param name="errors">List of errors found during validation</param>
        /// <returns>True if XML is valid, false otherwise</returns>
        public Boolean Validate(XmlDocument xml, out Error[] errors)
        {
            logger.Debug("Validating 'SLD' schema");

            XmlReaderSettings settings = new XmlReaderSettings()
            {
                ValidationType = ValidationType.Schema,
                Schemas = new XmlSchemaSet
                {
                    XmlResolver = new XmlUrlResolver(),
                }
            };


            // GetDirectoryName returns "" for a bare name such as "sld.xsd", which is added under
            // the SLD namespace. Anything with a directory part is parsed with XmlSchema.Read, and
            // that parser's own messages are only logged.
            if (Path.GetDirectoryName(this.SchemaLocation) == "")
            {
                logger.DebugFormat("Loading schema to validate against from local+fullpath file: {0}", this.SchemaLocation);
                settings.Schemas.Add("http://www.opengis.net/sld", this.SchemaLocation);
            }
            else
            {
                logger.DebugFormat("Loading schema to validate against from url: {0}", this.SchemaLocation);
                settings.Schemas.Add(XmlSchema.Read(new XmlTextReader(this.SchemaLocation), (object sender, ValidationEventArgs e) => logger.DebugFormat("SLD Schema.Read Validation event: {0}", e.Message)));
            }

            // Messages reported through this handler are logged. Errors are rethrown so that they
            // end up in the returned errors; warnings are only logged.
            settings.ValidationEventHandler += new ValidationEventHandler((object sender, ValidationEventArgs e) =>
            {
                logger.Debug("SLD Schema is validating ValidationEventHandler");
                logger.DebugFormat("Schema validation message: {0}", e.Message);
                if (e.Severity == XmlSeverityType.Error)
                {
                    // Throwing here ends reader.Read in the loop below, where the catch blocks
                    // record the error. Warnings fall through and reading goes on.
                    throw e.Exception;
                }
            });

            // Only logs whether a compiled schema is present; validation runs in either case.
            if (settings.Schemas.Schemas().Cast<XmlSchema>().Where(x => x.IsCompiled).Any())
            {
                logger.DebugFormat("Compiled schema: {0}", settings.Schemas.Schemas().Cast<XmlSchema>().Where(x => x.IsCompiled).First().SourceUri);
            }
            else
            {
                logger.Error("No compiled schema found for XSD validation!");
            }

            // Stays null on success, so a valid document gives null errors, not an empty array.
            errors = null;

            //Validate the document
            using (XmlNodeReader xnr = new XmlNodeReader(xml))
            using (XmlReader reader = XmlReader.Create(xnr, settings))
            {
                try
                {
                    while (reader.Read()) { };
                    logger.Debug("Schema " + this.schemaLocation + " is valid");
                }
                catch (XmlSchemaValidationException e)
                {
                    logger.Warn("Schema " + this.schemaLocation + " contains an unexpected value", e);
                    errors = new Error[] { GetError(e) };
                }
                catch (XmlException e)
                {
                    logger.Warn("Schema " + this.schemaLocation + " contains a structural error", e);
                    errors = new Error[] { GetError(e) };
                }
                catch (Exception e)
                {
                    logger.Warn("Schema " + this.schemaLocation + " contains an error", e);
                    errors = new Error[] { GetError(e) };
                }
            }

            if (errors != null)
            {
                return false;
            }

            return true;
        }

        private Error GetError(Exception ex)
        {
            // int.MinValue marks an unknown position, matching how Error treats it.
            int line = int.MinValue;
            int column = int.MinValue;
            int length = int.MinValue;
            string message = ex.Message;

            if (ex is XmlException)
            {
                XmlException xe = (XmlException)ex;
                line = xe.LineNumber;
                column = xe.LinePosition;
            }

            if (ex is XmlSchemaValidationException)
            {
                XmlSchemaValidationException xe = (XmlSchemaValidationException)ex;
                // Keeps the text after the last colon. Example: "a: b: c" gives "c".
                message = xe.Message.Split(':')[xe.Message.Split(':').Length - 1].Trim();

                // The position is taken only when there is an inner exception; an inner
                // XmlException's own position takes priority.
                if (xe.InnerException != null)
                {
                    line = xe.LineNumber;
                    column = xe.LinePosition;

                    if (xe.InnerException is XmlException)
                    {
                        XmlException ie = (XmlException)xe.InnerException;
                        line = ie.LineNumber;
                        column = ie.LinePosition;
                    }
                }

                // The doubled braces survive String.Format as literal braces around the inserted
                // text.
                string exInfo = "\r\n\r\nstackTrace:\r\n{{{0}}}";

                if (!String.IsNullOrEmpty(ex.StackTrace))
                {
                    // If the message ends with a "nothing matches ... in namespace ... in element
                    // ..." clause, that clause is used; otherwise the stack trace is used after
                    // its first line is removed.
                    Regex re = new Regex(@"nothing matches\s+(?<name>.+?)\s+in namespace\s+(?<namespace>.+?)\s+in element\s+(?<element>.+?)$");

                    Match match = re.Match(ex.Message);

                    if (match.Success)
                    {
                        exInfo = String.Format(exInfo, match.Value);
                    }
                    else
                    {
                        exInfo = String.Format(exInfo, ex.StackTrace.Remove(0, ex.StackTrace.IndexOf("\r\n")).Trim());
                    }
                }

                // The extra detail added here means the message no longer ends with a "Line N,
                // position M" suffix, so Error keeps the line and column set here.
                message = xe.Message.Split(':')[xe.Message.Split(':').Length - 1].Trim() + exInfo;
            }

            if (ex.Data != null && ex.Data.Contains("Unexpected"))
            {
                // Keeps the text after the first "-". If there is none, IndexOf gives -1, nothing
                // is removed and the whole message is trimmed. Example: "Bad - value" gives
                // "value".
                message = ex.Message.Remove(0, ex.Message.IndexOf("-") + 1).Trim();

                // A zero stored position counts as no information and keeps the earlier line or
                // column.
                if ((int)ex.Data["Unexpected Line"] != 0)
                {
                    line = (int)ex.Data["Unexpected Line"];
                }

                if ((int)ex.Data["Unexpected Position"] != 0)
                {
                    column = (int)ex.Data["Unexpected Position"];
                }
            }

            // Every result is reported as an Error. The constructor can still parse a trailing
            // "Line N, position M" out of an XmlException message.
            return new Error(ErrorType.Error, message, line, column);
        }
    }
}
