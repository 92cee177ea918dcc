using System;
using System.Data;
using System.Web;
using System.IO;
using log4net;

namespace Obridor.Shared.Core
{
    public class Template
    {
        private static readonly ILog logger = LogManager.GetLogger("Obridor.Shared.Core");

        private string _sSwitchboardUrl = string.Empty;
        private string _sUnsubscribeUrl = string.Empty;

        public string SwitchboardUrl
        {
            set { _sSwitchboardUrl = value; }
        }

        public string UnsubscribeUrl
        {
            set { _sUnsubscribeUrl = value; }
        }

        public Template()
        { }

        /// <summary>
        /// Returns an empty string when the file is missing or empty, or when no record block is
        /// found. Output is built only when both markers exist.
        /// </summary>
        public string GenerateContent(string sTemplateFile, DataTable dtData)
        {
            string sRval = string.Empty;

            string sTemplate = GetTemplateFromFile(sTemplateFile);

            if (sTemplate.Length > 0)
            {
                // Links are substituted before the record block is cut out, so links inside
                // records are replaced too. Unset URLs turn the tokens into empty text.
                sTemplate = sTemplate.Replace("##myalerts_switchboard_link##", _sSwitchboardUrl);
                sTemplate = sTemplate.Replace("##myalerts_unsubscribe_link##", _sUnsubscribeUrl);

                string sRecordBlock = GetRecordBlock(sTemplate);

                if (sRecordBlock.Length > 0)
                {
                    string sRecords = GenerateRecords(sRecordBlock, dtData);

                    // The whole block, markers included, is replaced by the generated records.
                    // With no rows the block simply disappears.
                    sRval = sTemplate.Replace(sRecordBlock, sRecords);
                }
            }

            return sRval;
        }

        private string GetTemplateFromFile(string sTemplateFile)
        {
            string sTemplate = string.Empty;

            if (!File.Exists(sTemplateFile))
            {
                logger.Error("Template file does not exists!");
            }
            else
            {
                using (StreamReader sr = File.OpenText(sTemplateFile))
                {
                    sTemplate = sr.ReadToEnd();
                }
            }

            return sTemplate;
        }

        private string GetRecordBlock(string sTemplate)
        {
            string sRval = string.Empty;

            // Only the first start marker and the first end marker are used.
            int Start = sTemplate.IndexOf("##Record-Start##");
            int End = sTemplate.IndexOf("##Record-End##");
            if (Start == -1 || End == -1 || Start > End)
            {
                logger.Error("Record block could not be found!");
            }
            else
            {
                // 14 is the length of "##Record-End##", so the block includes the end marker.
                sRval = sTemplate.Substring(Start, End + 14 - Start);
            }

            return sRval;
        }

        private string GenerateRecords(string sRecordBlock, DataTable dtData)
        {
            string sRval = string.Empty;

            if (dtData == null || dtData.Rows == null || dtData.Columns == null || dtData.Rows.Count == 0)
            {
                logger.Error("DataTable has no data!");
            }
            else
            {
                foreach (DataRow row in dtData.Rows)
                {
                    // 16 is the length of "##Record-Start##" and 30 of both markers together,
                    // which leaves only the inner record text.
                    string sRecord = sRecordBlock.Substring(16, sRecordBlock.Length - 30);
                    foreach (DataColumn column in dtData.Columns)
                    {
                        string sFieldName = "##Field-" + column.ColumnName + "##";
                        // Field tokens are "##Field-" plus the exact column name, matched
                        // case-sensitively. DBNull values print as empty text.
                        string sFieldValue = row[column.ColumnName].ToString();
                        sRecord = sRecord.Replace(sFieldName, sFieldValue);
                    }

                    sRval += sRecord;
                }
            }

            return sRval;
        }
    }
}
