/*
 * Holds the state behind a language-editing studio: the parent control, a LanguageDef to save
 * through, and a dirty marker on each tree node. Save looks at the selected node's StudioTreeNode
 * type and passes the work to the LanguageDef. ViewLog opens an existing log in Notepad through
 * DoShellExecute. Dirty state is kept twice on each node, as a trailing asterisk on its text and
 * as the IsDirty flag on its tag. setDirtyTag keeps a Lang node and its LanguageDefinition parent
 * in step. Every public member catches and logs its own exceptions, so callers get false or
 * nothing back rather than a throw.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows.Forms;

using Obridor.Languages.Core;
using Obridor.Shared.Core;
using Obridor.iShareMaps.Studio.Interfaces;

namespace Obridor.Languages.Studio
{
    public class Studio
    {
        /// <summary>
        /// Every catch block in this class writes the current method name and the exception message
        /// here.
        /// </summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("Obridor.Languages.Studio");

        /// <summary>
        /// Used as the owner of message boxes, and Save casts it to StudioMain, so in the Lang case
        /// the parent must be a StudioMain.
        /// </summary>
        private Control _myparent;
        /// <summary>
        /// Set only by the constructor, when LoadSettingsAndData returns false.
        /// </summary>
        private bool _bLoadErrors;
        /// <summary>
        /// Set through setLanguageDef; until then Save fails on a null reference and returns false.
        /// </summary>
        private LanguageDef _languageDef;

        #region "Properties"

        /// <summary>
        /// A constructor cannot return a status, so callers read this after construction to learn
        /// whether loading failed.
        /// </summary>
        public bool LoadErrors
        {
            get { return _bLoadErrors; }
        }

        public string ModuleName
        {
            get { return _sModuleName; }
        }
        private string _sModuleName = String.Empty;
        #endregion

        #region "Constructors"

        public Studio(Control parent)
        {
            try
            {
                // set reference to main form
                _myparent = parent;

                // load config and fixed data into memory
                if (!LoadSettingsAndData())
                {
                    _bLoadErrors = true;
                    AutoMessageBox.Show(_myparent,
                                       "Errors orccured loading the Settings and Data",
                                        Application.ProductName,
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Exclamation);
                }
            }
            catch (Exception ex)
            {
                // If an exception escapes here, LoadErrors keeps its current value and no message
                // box is shown.
                logger.Error(ErrUtils.getCurrentMethodName() + ": " + ex.Message);
            }
        }
        #endregion

        #region "Public methods"

        /// <summary>
        /// Returns LoadData's result, or false if an exception is thrown before it returns.
        /// </summary>
        public bool LoadSettingsAndData()
        {
            bool bSuccess = false;

            try
            {
                // config file
                string configfile = Application.ExecutablePath + ".config";

                // load fixed data into memory
                bSuccess = LoadData();

            }
            catch (Exception ex)
            {
                logger.Error(ErrUtils.getCurrentMethodName() + ": " + ex.Message);
            }

            return bSuccess;
        }

        public bool Save(TreeNode tn)
        {
            try
            {
                // If the tag is not a StudioTreeNode, the cast throws and Save returns false. Node
                // types other than the two cases below do nothing and still return true.
                switch (((StudioTreeNode)tn.Tag).Type)
                {
                    case StudioTreeNodeType.LanguageDefinition:
                        // language definition
                        _languageDef.savefrmLangDef();
                        break;
                    // Runs the local-language form's apply handler directly, so pending edits
                    // reach the form before they are saved under the node's text as the language
                    // name.
                    case StudioTreeNodeType.Lang:
                        ((StudioMain)_myparent).frmLangLocal().btnApply_Click(null,null);
                        _languageDef.savefrmLangLocal(tn.Text);
                        break;
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ErrUtils.getCurrentMethodName() + ": " + ex.Message);
                return false;
            }
        }

        public void ViewLog(string sLog)
        {
            try
            {
                // A missing file only shows an information box; nothing is launched.
                if (File.Exists(sLog))
                {
                    // With bDoCheck false, no output is read, and the success result is ignored
                    // here.
                    DoShellExecute("View Log", "NOTEPAD.EXE", sLog, false);
                }
                else
                {
                    AutoMessageBox.Show(_myparent,
                                        "Log file '" + sLog + "' does not exist.",
                                        Application.ProductName,
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Asterisk);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ErrUtils.getCurrentMethodName() + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Must be called before Save on either node type.
        /// </summary>
        public void setLanguageDef(LanguageDef oLanDef)
        {
            try
            {
                _languageDef = oLanDef;
            }
            catch (Exception ex)
            {
                logger.Error(ErrUtils.getCurrentMethodName() + ": " + ex.Message);
            }
        }
        #endregion

        #region "Private methods"

        #region "Load Data"

        /// <summary>
        /// Always returns true, so LoadSettingsAndData fails only through an exception.
        /// </summary>
        private bool LoadData()
        {
            return true;
        }

        #endregion
        #region "Shell"

        /// <summary>
        /// Starts sFilename without the shell or a window, with all three standard streams
        /// redirected. Returns false if the start throws. When bDoCheck is true, it also returns
        /// false if stderr has any text or stdout contains "error" or "failed" in any case.
        /// </summary>
        private bool DoShellExecute(string sTaskName, string sFilename, string sArgument, bool bDoCheck)
        {
            bool bSuccess = true;
            string sOutput = String.Empty;
            string sError = String.Empty;
            string sArgPrePend = String.Empty;
            bool bError = false;
            char[] achSeparators = " ".ToCharArray();

            try
            {
                // execute task
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                // wrap arguments in quotes if they contain spaces
                if (sArgument.IndexOfAny(achSeparators) > -1)
                {
                    sArgument = "\"" + sArgument + "\"";
                }
                p.StartInfo.FileName = sFilename;
                p.StartInfo.Arguments = sArgument;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardInput = true;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.CreateNoWindow = true;
                p.Start();
                if (bDoCheck)
                {
                    // These reads block until the process closes each stream, so with bDoCheck
                    // this call waits for the process to finish its output.
                    sOutput = p.StandardOutput.ReadToEnd();
                    sError = p.StandardError.ReadToEnd();
                }
                // When bDoCheck is false, both strings stay empty and neither test can mark an
                // error.
                if (sError.Length > 0)
                {
                    bError = true;
                }
                else if (sOutput.ToLower().IndexOf("error") != -1 || sOutput.ToLower().IndexOf("failed") != -1)
                {
                    bError = true;
                }
            }
            catch (Exception e)
            {
                // Any exception while setting up or starting the process counts as failure.
                bError = true;
                string emsg = e.ToString();
            }
            finally
            {
                if (bError)
                {
                    bSuccess = false;
                }
            }
            return bSuccess;
        }
        #endregion

        #region "Dirty Tag"

        /// <summary>
        /// Appends an asterisk to the end of the node name and updates the tag's IsDirty property if bDirty is set to true.
        /// Removes an asterisk from the end of the node name and resets the tag's IsDirty property if bDirty is set to false.
        /// </summary>
        /// <param name="tn"></param>
        /// <param name="bDirty"></param>
        private static void setNodeDirty(TreeNode tn, bool bDirty)
        {
            try
            {
                string sName = tn.Text;
                // Empty node text makes Substring throw. The exception is logged, and the tag's
                // IsDirty is left unchanged.
                string sLastChar = sName.Substring(sName.Length - 1, 1);
                // "French" with bDirty true becomes "French*", and "French*" with false becomes
                // "French". Repeated calls never add a second asterisk.
                if ((sLastChar != "*") & bDirty)
                {
                    tn.Text = tn.Text + "*";
                }
                else if ((sLastChar == "*") && !bDirty)
                {
                    tn.Text = tn.Text.Substring(0, sName.Length - 1);
                }
                ((StudioTreeNode)tn.Tag).IsDirty = bDirty;
            }
            catch (Exception ex)
            {
                logger.Error(ErrUtils.getCurrentMethodName() + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Looks only at direct children and stops at the first dirty one. A node with no children,
        /// or a scan that throws, gives false.
        /// </summary>
        public static bool HasDirtyChildren(TreeNode nde)
        {
            bool bIsDirty = false;
            try
            {
                foreach (TreeNode child in nde.Nodes)
                {
                    if (((StudioTreeNode)child.Tag).IsDirty)
                    {
                        bIsDirty = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ErrUtils.getCurrentMethodName() + ": " + ex.Message);
                bIsDirty = false;
            }
            return bIsDirty;
        }

        /// <summary>
        /// Convenience overload that passes true as bFirstLevel.
        /// </summary>
        public static void setDirtyTag(TreeNode tn, bool bDirty)
        {
            try
            {
                setDirtyTag(tn, bDirty, true);
            }
            catch (Exception ex)
            {
                logger.Error(ErrUtils.getCurrentMethodName() + ": " + ex.Message);
            }
        }

        public static void setDirtyTag(TreeNode tn, bool bDirty, bool bFirstLevel)
        {
            try
            {
                switch (((StudioTreeNode)tn.Tag).Type)
                {
                    // The master folder can be cleared only when none of its languages is dirty,
                    // so it stays marked while any language has unsaved changes.
                    case StudioTreeNodeType.LanguageDefinition:
                        // this is master folder
                        if (!bDirty)
                        {
                            if (!HasDirtyChildren(tn))
                            {
                                setNodeDirty(tn, false);
                            }
                        }
                        else
                        {
                            setNodeDirty(tn, bDirty);
                        }
                        break;
                    // The language is updated first, so its own IsDirty is already false when the
                    // parent's children are scanned below.
                    case StudioTreeNodeType.Lang:
                        // this is a language
                        setNodeDirty(tn, bDirty);
                        if (!bDirty)
                        {
                            //set parent dirty to false if nothing else is dirty
                            if (HasDirtyChildren(tn.Parent))
                            {
                                setNodeDirty(tn.Parent, true);
                            }
                            else
                            {
                                setNodeDirty(tn.Parent, false);
                            }
                        }
                        else
                        {
                            // Marking any language dirty always marks its parent folder dirty as
                            // well.
                            setNodeDirty(tn.Parent, true);
                        }
                        break;
                }

            }
            catch (Exception ex)
            {
                logger.Error(ErrUtils.getCurrentMethodName() + ": " + ex.Message);
            }
        }

        #endregion
        #endregion
    }
}
