/*
 * Strongly typed list of WorkspaceDefinition objects, built either from the
 * /MapSpur/Workspaces/Workspace nodes of a configuration document or from a given node list.
 * Workspaces can be found by position or by case-insensitive name. Name lookup never returns null,
 * so callers such as WorkspaceHasMapSource always get a definition back.
 */
using System;
using System.Xml;
using System.Collections;
using System.Security.Permissions;
using log4net;


namespace Obridor.Shared.MapSource
{
    /// <summary>
    /// A strongly-typed collection of <see cref="WorkspaceDefinition">WorkspaceDefinition</see> objects.
    /// </summary>
    [Serializable()]
    public class WorkspacesCollection: CollectionBase
    {

        private static readonly ILog log = LogManager.GetLogger("MapSource");

        private XmlDocument _configXmlDoc;

        public void LoadUp(XmlDocument configXmlDoc)
        {
            XmlNodeList worNodes = configXmlDoc.SelectNodes("/MapSpur/Workspaces/Workspace");
            foreach (XmlNode worNode in worNodes)
            {
                WorkspaceDefinition wd = new WorkspaceDefinition();
                wd.LoadUp(worNode);
                InnerList.Add(wd);
            }

            _configXmlDoc = configXmlDoc;
        }

        /// <summary>
        /// An unknown workspace name yields an empty definition, so the result is false. The map
        /// name is matched with IndexOf, which is case-sensitive, unlike the Has methods of
        /// WorkspaceDefinition. MyHouse is checked first, then MyMaps.
        /// </summary>
        public bool WorkspaceHasMapSource(string workspacename, MapSourceDefinition msd)
        {
            bool bFound = false;
            WorkspaceDefinition wd = this[workspacename];
            if (wd.Name.ToLower() == workspacename.ToLower())
            {
                bFound = (wd.MyHouseMapSources.IndexOf(msd.MapName) > -1);
            }
            if (!bFound)
            {
                bFound = (wd.MyMapsMapSources.IndexOf(msd.MapName) > -1);
            }
            return bFound;
        }

        #region Standard Collection Functions

        public void Add(WorkspaceDefinition wd)
        {
            InnerList.Add(wd);
        }

        public WorkspaceDefinition this[int index]
        {
            get { return (WorkspaceDefinition)InnerList[index]; }
            set { InnerList[index] = value; }
        }

        /// <summary>
        /// Returns the first workspace whose name matches ignoring case. For an unknown name it
        /// returns a new empty definition that is not added to the collection.
        /// </summary>
        public WorkspaceDefinition this[string workspacename]        {
            get {
                bool bFound = false;

                WorkspaceDefinition wd = new WorkspaceDefinition();
                for (int pos = 0; pos < this.Count; pos++)
                {
                    wd = this[pos];
                    if (wd.Name.ToLower() == workspacename.ToLower())
                    {
                        bFound = true;
                        break;
                    }
                }
                if (!bFound)
                {
                    wd = new WorkspaceDefinition();
                }
                return wd;
            }
        }
        #endregion


        /// <summary>
        /// Builds definitions the same way LoadUp does and appends them, without storing any
        /// document.
        /// </summary>
        public void LoadNodeList(XmlNodeList oNodeList)
        {
            WorkspaceDefinition wd;
            foreach (XmlNode node in oNodeList)
            {
                wd = new WorkspaceDefinition();
                wd.LoadUp(node);
                InnerList.Add(wd);
            }
        }
    }

}
