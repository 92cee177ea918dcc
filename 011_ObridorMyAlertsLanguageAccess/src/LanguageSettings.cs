/*
 * Looks up a language string by key in the language set configured for a workspace, or in the
 * "Default" set when no workspace is given. Each workspace lookup reloads the workspace map from
 * the root map source XML. CDATA markers are stripped from every result, and an HTML-decoded
 * variant wraps the same lookup.
 */
using Obridor.Languages.Core;
using Obridor.Shared.Config;
using System;
using System.Web;
using System.Xml;
namespace Obridor.MyAlerts.LanguageAccess
{
    public class LanguageSettings
    {
        #region GetLanguageSettings   
        public string GetLanguageSetting(string Workspace, string Key)
        {
            if (!string.IsNullOrEmpty(Workspace))
            {
                try
                {
                    //use workspace details to get language
                    var workspaces = new WorkspacesCollection();
                    var mapSourcePathXml = new XmlDocument();
                    mapSourcePathXml.Load(App.Config.GetRootMapSourcePath());
                    workspaces.LoadUp(mapSourcePathXml);
                    // Workspace name resolves to a language name, which then indexes
                    // App.Languages; an unknown workspace or language throws into the catch below.
                    var inst = App.Languages[workspaces[Workspace].Language];
                    return RemoveCDATA(inst.Get(Key));
                }
                catch (Exception ex)
                {
                    // Failures come back as a message string instead of an exception.
                    return "Problem getting language string " + ex.Message;
                }
            }
            else
            {
                //can't be sure what default language is
                var inst = App.Languages["Default"];
                // This branch has no try, so errors here propagate to the caller.
                return RemoveCDATA(inst.Get(Key));
            }
        }
        public string GetLanguageSettingHTMLDecoded(string Workspace, string Key)
        {
            return HttpUtility.HtmlDecode(GetLanguageSetting(Workspace, Key));
        }

        //  <![CDATA[ 1. Only records that meet filter criteria will be shown.]]>
        private string RemoveCDATA(string val)
        {
            // Markers are removed wherever they occur, not just at the ends, e.g. "<![CDATA[Hi]]>"
            // becomes "Hi".
            return val.Replace("<![CDATA[", "").Replace("]]>", "");
        }
        #endregion
    }
}
